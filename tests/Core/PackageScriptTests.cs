/*
 * Loads the ShopProject migrations into a project, generates a package deployment script to a
 * temporary file and splits it into batches at GO lines. For each of the two migrations, it checks
 * the batches that name the migration id.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using RenbeDor.Migrations;
using RenbeDor.Services;
using Xunit;

namespace RenbeDor.Tests.Core
{
    public class PackageScriptTests
    {
        [Fact]
        public void PackageScriptRunsEachMigrationOnceBehindItsLogGuard()
        {
            var shop = new CoreTestProject("ShopProject");
            DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(shop.Project, shop.Log);
            var output = new FileInfo(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".sql"));
            try
            {
                GeneratePackageService.GeneratePackageDeploymentScript(shop.Project, "Shop", output, shop.Log);

                Assert.Empty(shop.Errors);
                // With Multiline, ^GO\r?$ splits only on a line holding just GO, with or without a
                // CR before the line feed; a GO inside a longer line does not split.
                var batches = Regex.Split(File.ReadAllText(output.FullName), @"^GO\r?$", RegexOptions.Multiline);
                var bodies = new[] { "CREATE TABLE [dbo].[Customer]", "ADD [Email]" };
                Assert.Equal(2, shop.Project.Migrations.Count);
                for (var i = 0; i < bodies.Length; i++)
                {
                    // Migrations[i] is paired with bodies[i], so the test depends on load order:
                    // the Customer table is created first, then the Email column is added.
                    var id = shop.Project.Migrations[i].MigrationId;
                    var guard = "IF NOT EXISTS (SELECT 1 FROM [$(DatabaseName)].[dbo].[__MigrationLogCurrent] WHERE [migration_id] = CAST ('" + id + "' AS UNIQUEIDENTIFIER))";
                    // Batches are picked by the same id text that the guard embeds.
                    var ownBatches = batches.Where(b => b.Contains(id.ToString())).ToList();

                    // The body and the log insert each come once, and every batch naming the
                    // migration only runs while the log does not hold it.
                    Assert.All(ownBatches, b => Assert.StartsWith(guard, b.Trim()));
                    // Exactly one of the migration's batches runs its body through EXECUTE, and
                    // that batch holds the expected statement.
                    Assert.Contains(bodies[i], ownBatches.Single(b => b.Contains("EXECUTE (")));
                    // Searches all batches, not only this migration's, so the body appears nowhere
                    // else in the script.
                    Assert.Single(batches, b => b.Contains(bodies[i]));
                    Assert.Single(ownBatches, b => b.Contains("INSERT [$(DatabaseName)].[dbo].[__MigrationLog]"));
                }
            }
            finally
            {
                output.Delete();
            }
        }
    }
}
