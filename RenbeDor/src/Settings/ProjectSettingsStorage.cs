/*
 * Stores settings as properties of an MSBuild project that the delegate returns afresh on each
 * call, so every operation acts on whatever project it currently supplies; Save and Remove write
 * the project file immediately.
 */
using System;
using Microsoft.Build.Evaluation;

namespace RenbeDor.Settings
{
    public class ProjectSettingsStorage : IProjectSettingsStorage
    {
        private readonly Func<Project> _getProject;

        public ProjectSettingsStorage(Func<Project> getProject)
        {
            _getProject = getProject;
        }

        public void Save(string name, bool value)
        {
            var project = _getProject();
            project.SetProperty(name, value.ToString());
            project.Save();
        }

        public void Remove(string name)
        {
            var project = _getProject();
            var property = project.GetProperty(name);

            if (property != null)
            {
                project.RemoveProperty(property);
                project.Save();
            }
        }

        /// <summary>
        /// A missing property reads as an empty string, which Convert.ToBoolean rejects, so unset
        /// or unparseable values give null; the True or False text written by Save parses back.
        /// </summary>
        public bool? GetBoolean(string name)
        {
            try
            {
                return Convert.ToBoolean(GetString(name));
            }
            catch
            {
                return null;
            }
        }

        public string GetString(string name)
        {
            var project = _getProject();
            return project.GetPropertyValue(name);

        }
    }
}
