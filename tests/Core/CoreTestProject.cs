/*
 * Builds a "Shop" DatabaseProject from a data folder found relative to the calling test's source
 * file rather than the working directory. Errors are collected through a minimal IBuildEngine into
 * the public Errors list. A test passes Project and Log to the code under test and then asserts on
 * Errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using RenbeDor.Entities;

namespace RenbeDor.Tests.Core
{
    /// <summary>
    /// Opens a project folder from tests/Core/Data the way the build tasks do (project folder
    /// "Foo" under the root, every script listed as a None item), with a logger that keeps the
    /// errors.
    /// </summary>
    internal class CoreTestProject
    {
        public readonly List<BuildErrorEventArgs> Errors = new List<BuildErrorEventArgs>();
        public readonly DatabaseProject Project;
        public readonly TaskLoggingHelper Log;

        /// <summary>
        /// sourceFile is filled in at the call site with the caller's own path, so Data is looked
        /// up beside the calling test file; a caller outside tests/Core would look in a different
        /// folder.
        /// </summary>
        public CoreTestProject(string dataFolder, [CallerFilePath] string sourceFile = "")
        {
            var root = new DirectoryInfo(Path.Combine(Path.GetDirectoryName(sourceFile), "Data", dataFolder));
            Project = DatabaseProjectFactory.CreateDatabaseProject("Shop", new DirectoryInfo(Path.Combine(root.FullName, "Foo")), null, null, SqlDSP.Sql130, "Latin1_General_CI_AS");
            Project.Settings.RenbeDorToolsVersion = "1.12";
            // Every .sql file under the data root becomes a None item by full path, including
            // files in subfolders and files outside Foo.
            Project.Settings.None = root.GetFiles("*.sql", SearchOption.AllDirectories).Select(f => (ITaskItem)new TaskItem(f.FullName)).ToList();
            Log = new TaskLoggingHelper(new Engine(Errors), "CoreTest");
        }

        /// <summary>
        /// Only error events are kept; warnings, messages and custom events are dropped, and
        /// BuildProjectFile reports failure. The lock lets tasks that log from several threads add
        /// to the shared list.
        /// </summary>
        private class Engine : IBuildEngine
        {
            private readonly List<BuildErrorEventArgs> _errors;
            public Engine(List<BuildErrorEventArgs> errors) { _errors = errors; }
            public void LogErrorEvent(BuildErrorEventArgs e) { lock (_errors) _errors.Add(e); }
            public void LogWarningEvent(BuildWarningEventArgs e) { }
            public void LogMessageEvent(BuildMessageEventArgs e) { }
            public void LogCustomEvent(CustomBuildEventArgs e) { }
            public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs) { return false; }
            public bool ContinueOnError => false;
            public int LineNumberOfTaskNode => 0;
            public int ColumnNumberOfTaskNode => 0;
            public string ProjectFileOfTaskNode => "Shop.sqlproj";
        }
    }
}
