/*
 * Finds the MSBuild ProjectInstance behind a task's build engine by reflection. It reads the
 * engine's target-builder callback field, then reads that callback's project instance field. For
 * each field it tries the name without a leading underscore first, then with one.
 */
using System;
using System.Reflection;
using Microsoft.Build.Execution;
using Microsoft.Build.Framework;

namespace RenbeDor
{
    public static class ProjectInstanceProvider
    {
        /// <summary>
        /// Instance plus NonPublic lets GetField find private instance fields, and FlattenHierarchy
        /// also covers fields declared on base types.
        /// </summary>
        private const BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.NonPublic;
        public static ProjectInstance GetProjectInstance(IBuildEngine buildEngine)
        {
            var typeOfEngine = buildEngine.GetType();
            var targetBuilderCallbackField = typeOfEngine.GetField("targetBuilderCallback", bindingFlags)
                ?? typeOfEngine.GetField("_targetBuilderCallback", bindingFlags);

            // Neither field name matched, so the message names the concrete engine type.
            if (targetBuilderCallbackField == null) throw new Exception("Could not extract targetBuilderCallback from " + typeOfEngine.FullName);
            var targetBuilderCallback = targetBuilderCallbackField.GetValue(buildEngine);

            var typeOfTargetBuilderCallback = targetBuilderCallback.GetType();
            var projectInstanceField = typeOfTargetBuilderCallback.GetField("projectInstance", bindingFlags)
                                       ?? typeOfTargetBuilderCallback.GetField("_projectInstance", bindingFlags);

            if (projectInstanceField == null) throw new Exception("Could not extract projectInstance from " + typeOfTargetBuilderCallback.FullName);

            // Nothing checks the field's value for null before it is cast and returned.
            return (ProjectInstance)projectInstanceField.GetValue(targetBuilderCallback);
        }
    }
}
