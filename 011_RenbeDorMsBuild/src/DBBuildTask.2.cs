namespace RenbeDor.MsBuild
{
    using Autofac;
    using Microsoft.Build.Framework;
    using RenbeDor.MsBuild.Implementation;

    public class DBBuildTask : RenbeDorTask
    {
        [Required]
        public string[] PropertiesFile { get; set; }
        [Required]
        public string[] Scripts { get; set; }
        [Required]
        public string OutputDirectory { get; set; }
        [Required]
        public string DeploymentScriptName { get; set; }
        [Required]
        public bool GenerateCreateScript { get; set; }
        public bool GenerateOctopusNuPkg { get; set; }
        public string ShadowConnectionString { get; set; }
        public string ShadowDatabase { get; set; }
        public bool ShowDacPacDeprecatedWarning { get; set; }
        public string DatabasePackageVersion { get; set; }
        [Output]
        public ITaskItem[] IntermediateFileWrites { get; set; }
        [Output]
        public ITaskItem[] OutputFileWrites { get; set; }
        [Output]
        public string SqlCmdExeArgumentsWithValues { get; set; }

        /// <summary>
        /// Executes and calls the build task from the corresponding TaskLogic
        /// </summary>
        /// <param name="succeeded"></param>
        protected override void Execute(out bool succeeded)
        {
            // The wrapper lets the implementation class log without depending on the MSBuild Task
            // base type, so it can run apart from this task.
            var logHelper = new TaskLoggingHelperWrapper(Log);
            var task = new DBBuildTaskRequest
            {
                ProjectFolder = ProjectFolder,
                ShowDacPacDeprecatedWarning = ShowDacPacDeprecatedWarning,
                DeploymentScriptName = DeploymentScriptName,
                DatabaseName = DatabaseName,
                Scripts = Scripts,
                GenerateCreateScript = GenerateCreateScript,
                OutputDirectory = OutputDirectory,
                DatabasePackageVersion = DatabasePackageVersion,
                PropertiesFile = PropertiesFile,
                ShadowConnectionString = ShadowConnectionString,
                GenerateOctopusNuPkg = GenerateOctopusNuPkg,
                ShadowDatabase = ShadowDatabase,
                DatabaseSchemaProviderName = DatabaseSchemaProviderName
            };

            // Licence checking and file generation live in the implementation class. This wrapper
            // only copies inputs in and results back out.
            var executor = new Implementation.DBBuildTask(BuildEngine, logHelper, factory, Sentry, task);
            var result = executor.Execute();
            // The result's file lists and SqlCmd arguments are left unset when the build fails
            // early, so these outputs may be null on failure.
            IntermediateFileWrites = result.IntermediateFileWrites;
            OutputFileWrites = result.OutputFileWrites;
            SqlCmdExeArgumentsWithValues = result.SqlCmdExeArgumentsWithValues;

            // Success comes only from the implementation result, not from Log.HasLoggedErrors, so
            // a failure path that logs nothing still fails the task.
            succeeded = result.Succeeded;
        }
    }
}
