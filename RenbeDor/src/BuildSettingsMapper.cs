/*
 * Fills a DatabaseProjectSettings object from an MSBuild project by reflection, matching each
 * public field name first against a project property and, failing that, against an item type of
 * the same name. Property values are converted by the field's type: bool, string, or a
 * semicolon-separated list of strings. Item groups become a list of TaskItems that carry each
 * item's evaluated include and metadata. One entry point takes an evaluated Project and creates
 * new settings; the other takes a ProjectInstance and fills settings supplied by the caller. Both
 * share the same conversion helpers.
 */
using Microsoft.Build.Evaluation;
using Microsoft.Build.Execution;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenbeDor
{
    public static class BuildSettingsMapper
    {
        //Map project properties to settings
        public static DatabaseProjectSettings MapMsBuildSettingsToProject(Project msbuildProj)
        {
            var settings = new DatabaseProjectSettings();

            // GetFields() with no binding flags returns public fields only, so a setting exposed
            // as a C# property is never looked up or mapped.
            var fields = settings.GetType().GetFields();

            foreach (var field in fields)
            {
                // A property takes precedence: if a name is defined both as a property and as an
                // item type, only the property value is used.
                var property = msbuildProj.GetProperty(field.Name);
                if (property != null)
                {
                    _mapPropertyToProjectSetting(
                        settings,
                        property.EvaluatedValue,
                        field);
                }
                else
                {
                    var items = msbuildProj.GetItems(field.Name);
                    // When no property matches and the item group is empty, the field keeps the
                    // default it got from the DatabaseProjectSettings constructor.
                    if (items.Count > 0)
                    {
                        _mapItemGroupToProjectSetting(
                            settings,
                            items,
                            field);
                    }
                }
            }
            return settings;
        }

        //Map project properties to settings
        public static void MapMsBuildSettingsToProject(ProjectInstance projectInstance, DatabaseProjectSettings settings)
        {
            // Fields not found in the instance keep whatever value the caller's settings object
            // already holds, so this overload can layer values onto existing settings.
            var fields = settings.GetType().GetFields();

            foreach (var field in fields)
            {
                var property = projectInstance.GetProperty(field.Name);
                if (property != null)
                {
                    _mapPropertyToProjectSetting(
                        settings,
                        property.EvaluatedValue,
                        field);
                }
                else
                {
                    var items = projectInstance.GetItems(field.Name);
                    if (items.Count > 0)
                    {
                        _mapItemGroupToProjectSetting(
                            settings,
                            items,
                            field);
                    }
                }
            }
        }

        private static void _mapPropertyToProjectSetting(DatabaseProjectSettings settings,
            string evaluatedValue,
            System.Reflection.FieldInfo field)
        {
            if (field.FieldType == typeof(bool))
            {
                // The comparison ignores case, so "True" and "TRUE" give true, while any other
                // text, such as "yes", "1" or an empty string, gives false.
                field.SetValue(settings, evaluatedValue.ToLower() == "true");
            }
            else if (field.FieldType == typeof(string))
            {
                field.SetValue(settings, evaluatedValue);
            }
            else if (field.FieldType == typeof(List<string>))
            {
                // Blank entries are dropped and the rest are trimmed. For example, " a; ;b ;"
                // becomes the list ["a", "b"].
                field.SetValue(settings,
                    evaluatedValue.Split(';')
                        .Where(x => x != null && x.Trim().Length > 0)
                        .Select(x => x.Trim())
                        .ToList());
            }
            else
            {
                // Any other field type, such as int, throws and aborts the whole mapping loop, so
                // a new settings field of another type needs a branch here if a property of the
                // same name can exist.
                throw new Exception(field.FieldType + " field type of '" + field.Name + "' not mappable.");
            }
        }

        /// <summary>
        /// Builds a List&lt;ITaskItem&gt; without checking the field's type, so the field must
        /// accept that list or SetValue throws. The same logic is repeated for Project items below,
        /// so both copies must be changed together.
        /// </summary>
        private static void _mapItemGroupToProjectSetting(DatabaseProjectSettings settings,
            ICollection<ProjectItemInstance> items,
            System.Reflection.FieldInfo field)
        {
            var result = new List<ITaskItem>();
            foreach (var item in items)
            {
                // The item spec is the item's evaluated include, and every metadata entry is
                // copied with its evaluated value.
                var taskItem = new TaskItem(item.EvaluatedInclude);
                foreach (var meta in item.Metadata)
                {
                    taskItem.SetMetadata(meta.Name, meta.EvaluatedValue);
                }
                result.Add(taskItem);
            }
            field.SetValue(settings, result);
        }

        private static void _mapItemGroupToProjectSetting(DatabaseProjectSettings settings,
            ICollection<ProjectItem> items,
            System.Reflection.FieldInfo field)
        {
            var result = new List<ITaskItem>();
            foreach (var item in items)
            {
                var taskItem = new TaskItem(item.EvaluatedInclude);
                foreach (var meta in item.Metadata)
                {
                    taskItem.SetMetadata(meta.Name, meta.EvaluatedValue);
                }
                result.Add(taskItem);
            }
            field.SetValue(settings, result);
        }
    }
}
