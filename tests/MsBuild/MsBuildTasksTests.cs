using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using Microsoft.Build.Execution;
using Microsoft.Build.Framework;
using Microsoft.Build.Logging;
using Xunit;

namespace RenbeDor.Tests.MsBuild
{
    /// <summary>
    /// Runs the MSBuild engine in-process on a copy of examples/SampleDatabase, with the RenbeDor
    /// targets and tasks from this test's output folder.
    /// </summary>
    public class MsBuildTasksTests
    {
        // Nothing listens on port 1 of the loopback address, so every connection is refused at once.
        private const string UnreachableServer = "TargetConnectionString=Data Source=127.0.0.1,1;User ID=sa;Password=unused;Connect Timeout=2";

        static MsBuildTasksTests()
        {
            // As in the MSBuild host: the engine looks for its toolset beside the program named
            // here, and cannot start in a test runner without it.
            Environment.SetEnvironmentVariable("MSBUILD_EXE_PATH", typeof(MsBuildTasksTests).Assembly.Location);
        }

        [Fact]
        public void Build_VerifiesScripts_AndFailsNamingAScriptMissingFromTheProject()
        {
            var projectDir = CopySample();
            Assert.True(Build(projectDir, "Build", out var log), log);

            File.WriteAllText(Path.Combine(projectDir, "Migrations", "0004_NotInProject.sql"), "-- <Migration ID=\"0b6f4f5e-3c1d-4a7e-9d2b-5e8f1a2c3d04\" />\nGO\nSELECT 1;\n");
            Assert.False(Build(projectDir, "Build", out log));
            Assert.Contains("0004_NotInProject.sql: This script is excluded from the project", log);
        }

        [Fact]
        public void Build_WithGenerateCreateScript_WritesThePackageScript_WhenNoPackageVersionIsSet()
        {
            var projectDir = CopySample();
            var projectFile = Path.Combine(projectDir, "SampleDatabase.sqlproj");
            File.WriteAllText(projectFile, File.ReadAllText(projectFile).Replace("<DatabasePackageVersion>1.0.0</DatabasePackageVersion>", ""));
            Assert.True(Build(projectDir, "Build", out var log, "GenerateCreateScript=true"), log);

            var script = File.ReadAllText(Path.Combine(projectDir, "bin", "Debug", "SampleDatabase_Package.sql"));
            Assert.Contains("CREATE TABLE [dbo].[CustomerOrder]", script);
            Assert.Contains("c5e9f0a3-7b2d-4e18-8c6f-1d0a4b3e9f03", script);
            // sqlcmd stops at a variable that no :setvar has defined before its first use.
            var setVar = script.IndexOf(":setvar PackageVersion \"(undefined)\"");
            Assert.InRange(setVar, 0, script.IndexOf("'$(PackageVersion)'"));
        }

        [Fact]
        public void Build_RejectsAProjectThatSetsMigrationLogTableName()
        {
            Assert.False(Build(CopySample(), "Build", out var log, "MigrationLogTableName=MyLog"));
            Assert.Contains("Customising the RenbeDor migration log table and view is no longer supported", log);
        }

        [Fact]
        public void Build_InsideVisualStudio_IsRefusedByTheLicenceCheck()
        {
            Assert.False(Build(CopySample(), "Build", out var log, "BuildingInsideVisualStudio=true"));
            Assert.Contains("To enable RenbeDor, follow the instructions in the RenbeDor window.", log);
        }

        /// <summary>
        /// Patch and Clean meet the refused connection; Deploy stops earlier, at the script or at
        /// sqlcmd, which is not installed here. Each fails with its own error rather than an
        /// unhandled exception (MSB4018).
        /// </summary>
        [Theory]
        [InlineData("Patch", "error : An error occurred while attempting to create a patch script: ")]
        [InlineData("Deploy", "error : An error occurred while attempting to deploy the patch deployment script: ")]
        [InlineData("Clean", "error : The task failed: ")]
        public void TargetsThatNeedSqlServer_FailWithTheirError_WhenNoServerAnswers(string target, string error)
        {
            Assert.False(Build(CopySample(), target, out var log, UnreachableServer));
            Assert.Contains(error, log);
            Assert.DoesNotContain("MSB4018", log);
        }

        private static string CopySample([CallerFilePath] string thisFile = "")
        {
            var sampleDir = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", "examples", "SampleDatabase"));
            var projectDir = Path.Combine(Path.GetTempPath(), "renbedor-msbuild-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(projectDir, "Migrations"));
            File.Copy(Path.Combine(sampleDir, "SampleDatabase.sqlproj"), Path.Combine(projectDir, "SampleDatabase.sqlproj"));
            foreach (var script in Directory.GetFiles(Path.Combine(sampleDir, "Migrations"), "*.sql"))
            {
                File.Copy(script, Path.Combine(projectDir, "Migrations", Path.GetFileName(script)));
            }
            return projectDir;
        }

        private static bool Build(string projectDir, string target, out string log, params string[] properties)
        {
            var globalProperties = new Dictionary<string, string>
            {
                ["RenbeDorTargetsPath"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RenbeDor.targets")
            };
            foreach (var property in properties)
            {
                var nameAndValue = property.Split(new[] { '=' }, 2);
                globalProperties[nameAndValue[0]] = nameAndValue[1];
            }

            var output = new StringBuilder();
            var parameters = new BuildParameters { Loggers = new ILogger[] { new ConsoleLogger(LoggerVerbosity.Normal, x => output.Append(x), null, null) }, MaxNodeCount = 1, EnableNodeReuse = false };
            var request = new BuildRequestData(Path.Combine(projectDir, "SampleDatabase.sqlproj"), globalProperties, null, new[] { target }, null);
            var result = BuildManager.DefaultBuildManager.Build(parameters, request);
            log = output.ToString();
            return result.OverallResult == BuildResultCode.Success;
        }
    }
}
