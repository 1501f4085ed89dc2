/*
 * Runs a SQL script through the SQLCMD command-line tool and turns a failed run into an MSBuild
 * error or a DeploymentException. ExecuteSqlCmdScript finds the tool, builds the argument string
 * and starts the process with both output streams redirected. While it runs, stdout is scanned for
 * migration and pre/post-deployment markers, so the most recently started script can be blamed if
 * an error follows. The code waits for either process exit or cancellation, and kills the process
 * if cancelled. A positive exit code passes the collected output to _reportError, which tries to
 * attach the error to that script's file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Microsoft.Win32.SafeHandles;
using RenbeDor.Connections;
using RenbeDor.Entities;
using RenbeDor.Extensions;
using RenbeDor.Filesystem;
using RenbeDor.Migrations;
using log4net;

namespace RenbeDor
{
    public static class SqlCmdExecutor
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SqlCmdExecutor));

        private const string Sql110Subpath = @"Microsoft SQL Server\110";
        private const string SqlCmdToolSubpath = @"Tools\Binn\SqlCmd.exe";
        private const string SqlCmdOdbcToolSubpath = @"SqlCmd.exe";

        const int MaxErrorMessageLength = 512;

        const string WindowsAuthArgument = "-E";
        private const string outputSeparator = @"---------------------------------------------------------------";
        private const int ExitWaitMilliseconds = 1000;

        /// <summary>
        /// Returns without running anything once the logger has recorded an error, so an earlier
        /// failure stops later scripts; with no logger the script always runs.
        /// </summary>
        public static void ExecuteSqlCmdScriptIfNoErrors(IDatabaseProject databaseProject, IConnProperties targetDatabaseServer, FileInfo cmdFile, String additionalCmdArgs = "", TaskLoggingHelper logger = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (logger != null && logger.HasLoggedErrors)
            {
                return;
            }

            ExecuteSqlCmdScript(targetDatabaseServer, cmdFile, additionalCmdArgs, logger, databaseProject, cancellationToken);
        }

        public static void ExecuteSqlCmdScript(IConnProperties connProperties, FileInfo inputFile, String additionalCmdArgs, TaskLoggingHelper logger, IDatabaseProject databaseProject, CancellationToken cancellationToken)
        {
            // A new FileInfo built from the full path has fresh state, so Exists reflects the file
            // as it is now.
            inputFile = new FileInfo(inputFile.FullName);
            if (!inputFile.Exists)
            {
                throw new Exception(String.Format("Deployment script not found: {0}", inputFile));
            }

            var sqlCmdFile = _getSqlCmdLocation();
            if (sqlCmdFile == null)
            {
                throw new Exception("Cannot find any version of SQLCMD on this machine. To fix this, please install the SQL Command Line Utilities from microsoft.com.");
            }

            var authenticationDescription = connProperties.WindowsAuthentication ? "Windows Authentication" : "SQL Server Authentication";
            // The -b switch makes SQLCMD exit with a nonzero code when a SQL error occurs.
            // additionalCmdArgs is placed straight after -v ahead of DatabaseName, so it must hold
            // name=value pairs; for example, Env="Test" yields -v Env="Test" DatabaseName="...".
            var arguments = String.Format("-b -S \"{0}\" -i \"{1}\" -v {2} DatabaseName=\"{3}\"",
                FileStringHelpers.EscapeCmdLineArg(connProperties.DatabaseServer),
                FileStringHelpers.EscapeCmdLineArg(inputFile.FullName),
                additionalCmdArgs,
                FileStringHelpers.EscapeCmdLineArg(connProperties.DatabaseName));
            // Azure connections also pass -d so the named database is selected when connecting.
            if (connProperties.IsAzure())
            {
                arguments += String.Format(" -d \"{0}\"", FileStringHelpers.EscapeCmdLineArg(connProperties.DatabaseName));
            }

            // The logged text is built before the authentication argument is appended, so
            // credentials do not appear in the debug log or the MSBuild log.
            var executionMessage = String.Format("Executing \"{0}\" using {1} with the following arguments: {2}", sqlCmdFile.FullName, authenticationDescription, arguments);
            Log.Debug(executionMessage);
            if (logger != null)
            {
                logger.LogMessage(MessageImportance.Low, executionMessage);
            }

            var authArgument = connProperties.WindowsAuthentication ? WindowsAuthArgument : _getSqlServerAuthArgument(connProperties);
            var fullArguments = arguments + " " + authArgument;

            var startInfo = new ProcessStartInfo(sqlCmdFile.FullName, fullArguments)
            {
                CreateNoWindow = true,
                ErrorDialog = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };

            using (var process = Process.Start(startInfo))
            {
                var lastMigrationStatement = String.Empty;
                var lastMigrationIdString = String.Empty;
                var processOutput = new StringBuilder();
                var processErrorOutput = new StringBuilder();
                // Output from a Shadow database is logged at low importance, which keeps it out of
                // normal-verbosity build output.
                var loggingImportance = connProperties.DatabaseType == DatabaseType.Shadow ? MessageImportance.Low : MessageImportance.High;
                var sqlErrorRaised = false;

                // These handlers run on threads other than the caller's and write to the locals
                // captured above.
                process.OutputDataReceived += (sendingProcess, outLine) =>
                {
                    if (outLine.Data == null) return;

                    if (databaseProject != null)
                    {
                        // Each marker line replaces the remembered script: the text between the
                        // quotes becomes the statement, and the text between braces becomes the
                        // migration id string.
                        if (outLine.Data.StartsWith("***** EXECUTING MIGRATION")
                            || outLine.Data.StartsWith("----- executing pre-deployment script")
                            || outLine.Data.StartsWith("----- executing post-deployment script"))
                        {
                            lastMigrationStatement = StringExtensions.Between(outLine.Data, "\"", "\"", 0, true, true, true);
                            lastMigrationIdString = StringExtensions.Between(outLine.Data, "{", "}", 0, false, true, true);
                        }
                    }

                    // When a line starts with "Msg ", which is SQL Server's error prefix, that
                    // line and every later stdout line are collected as error output.
                    if (outLine.Data.StartsWith("Msg ") | sqlErrorRaised)
                    {
                        processErrorOutput.Append(outLine.Data + "\r\n");
                        sqlErrorRaised = true;
                    }

                    // With a logger, stdout lines go straight to the build log and never reach
                    // processOutput, so processOutput then holds only stderr lines.
                    if (logger != null)
                    {
                        logger.LogMessage(loggingImportance, outLine.Data);
                        return;
                    }
                    processOutput.AppendLine(outLine.Data);
                };

                process.ErrorDataReceived += (sendingProcess, errorLine) =>
                {
                    if (errorLine.Data == null) return;
                    processErrorOutput.AppendLine(errorLine.Data);
                    processOutput.AppendLine(errorLine.Data);
                };

                // Asynchronous reading starts only after both handlers are attached, so no early
                // lines are missed.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // ownsHandle is false, so disposing this wrapper leaves the Process object's own
                // handle open. Putting the process handle into the event lets WaitAny wait on
                // process exit and cancellation together; index 1 means the token fired.
                using (var processHandle = new SafeWaitHandle(process.Handle, false))
                using (var processExited = new ManualResetEvent(false))
                {
                    processExited.SafeWaitHandle = processHandle;
                    if (WaitHandle.WaitAny(new WaitHandle[] { processExited, cancellationToken.WaitHandle }) == 1)
                    {
                        // After killing the process, this waits up to 1000 ms for it to exit and
                        // up to 1000 ms for the input file to unlock before throwing.
                        process.Kill();
                        if (!process.HasExited)
                        {
                            process.WaitForExit(ExitWaitMilliseconds);
                        }
                        if (FileInfoExtensions.IsFileLocked(inputFile))
                        {
                            FileInfoExtensions.WaitForUnlock(inputFile, ExitWaitMilliseconds);
                        }
                        throw new OperationCanceledException("SQL Command Execution was cancelled");
                    }
                }

                // Waits for the async output handlers to receive the rest of the redirected output.
                process.WaitForExit();

                if (processOutput.Length > 0)
                {
                    Log.Debug(processOutput);
                }

                // Only a positive exit code counts as a failure; zero means SQLCMD finished
                // without an error that -b turned into an exit code.
                if (process.ExitCode > 0)
                {
                    _reportError((processOutput.ToString().Trim() + Environment.NewLine + processErrorOutput.ToString().Trim()).Trim(),
                        lastMigrationStatement, lastMigrationIdString, databaseProject, logger);
                }
            }
        }

        /// <summary>
        /// Each embedded double quote is doubled before the value is escaped and wrapped in quotes.
        /// </summary>
        private static string _getSqlServerAuthArgument(IConnProperties connProperties)
        {
            return String.Format("-U \"{0}\" -P \"{1}\"",
                FileStringHelpers.EscapeCmdLineArg(connProperties.UserName.Replace("\"", "\"\"")),
                FileStringHelpers.EscapeCmdLineArg(connProperties.Password.Replace("\"", "\"\"")));
        }

        /// <summary>
        /// There are three outcomes. With a logger that has no errors yet, one MSBuild error is
        /// logged: the raw output against the blamed script's file when one is found, otherwise the
        /// summary message. With a logger that already has errors, nothing more is reported. With
        /// no logger, a DeploymentException is thrown.
        /// </summary>
        private static void _reportError(string errorMessage, string lastMigrationStatement, string lastMigrationIdString, IDatabaseProject databaseProject, TaskLoggingHelper logger)
        {
            var message = "An error occurred while deploying the script. Output from SQL Server follows."
                + Environment.NewLine + Environment.NewLine + outputSeparator + Environment.NewLine
                + _getEndingCharactersOnly(errorMessage, MaxErrorMessageLength);
            if (lastMigrationStatement.Length > 0)
            {
                message = message + Environment.NewLine + outputSeparator + Environment.NewLine + Environment.NewLine
                    + "***This error may have originated in the following script: " + lastMigrationStatement;
            }

            if (logger != null && !logger.HasLoggedErrors)
            {
                var fileToUse = _getFileToUse(databaseProject, lastMigrationIdString, lastMigrationStatement);
                if (fileToUse != null)
                {
                    logger.LogError("", "", "", fileToUse.FullName, 0, 0, 0, 0, errorMessage, null);
                    return;
                }
                logger.LogError(message);
                return;
            }

            if (logger == null)
            {
                throw new DeploymentException(message, errorMessage, lastMigrationStatement);
            }
        }

        /// <summary>
        /// This prefers the matched migration's file. Otherwise it treats the statement as a path
        /// relative to the project root, and it returns null when no marker line was seen.
        /// </summary>
        private static FileInfo _getFileToUse(IDatabaseProject databaseProject, string lastMigrationIdString, string lastMigrationStatement)
        {
            var lastMigration = _getLastMigration(databaseProject, lastMigrationIdString, lastMigrationStatement);
            if (lastMigration != null)
            {
                return lastMigration.MigrationFile;
            }
            if (lastMigrationStatement.Length > 0)
            {
                return new FileInfo(Path.Combine(databaseProject.ProjectRootFolder.FullName, lastMigrationStatement));
            }
            return null;
        }

        /// <summary>
        /// A match is attempted only when the id string parses as a GUID. Migrations are loaded
        /// into the project only if it has none yet, and the result can still be null when nothing
        /// matches.
        /// </summary>
        private static Migration _getLastMigration(IDatabaseProject databaseProject, string lastMigrationIdString, string lastMigrationStatement)
        {
            Guid migrationId;
            if (Guid.TryParse(lastMigrationIdString, out migrationId))
            {
                if (databaseProject.MigrationCount == 0)
                {
                    DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(databaseProject, null, null, false);
                }
                return databaseProject.GetMatchingMigration(lastMigrationStatement, migrationId);
            }
            return null;
        }

        /// <summary>
        /// The search order is the SQL Server 110 tools folder under Program Files, then the ODBC
        /// tools folder, then the DSP-based folder. This method throws rather than return null.
        /// </summary>
        private static FileInfo _getSqlCmdLocation()
        {
            var sql110File = new FileInfo(Path.Combine(ProgramFilesDirectoryProvider.GetProgramFilesArchitectureAgnostic(), Sql110Subpath, SqlCmdToolSubpath));
            if (sql110File.Exists)
            {
                return sql110File;
            }

            var toolFile = ConnProperties.GetODBCToolsVersionDir(SqlCmdOdbcToolSubpath);
            if (toolFile != null)
            {
                return toolFile;
            }

            toolFile = ConnProperties.GetSqlDSPDir(SqlCmdToolSubpath, true);
            if (toolFile != null)
            {
                return toolFile;
            }

            throw new Exception("Cannot find any version of the SQLCMD Utility on this machine. Please install the SQL Command Line Utilities from microsoft.com.");
        }

        /// <summary>
        /// For example, a 600-character text with a limit of 512 returns "..." plus the last 512
        /// characters, 515 in total. Text of 512 characters or fewer is returned unchanged.
        /// </summary>
        private static string _getEndingCharactersOnly(string text, int numberOfCharacters)
        {
            if (text.Length <= numberOfCharacters)
            {
                return text;
            }
            return "..." + text.Substring(text.Length - numberOfCharacters);
        }
    }
}
