/*
 * Tests that load a prepared database project's migration scripts, verify them, and cancel a new
 * migration. CoreTestProject opens each project by name. The loader and the verifier write faults
 * to its Log, and the tests read them from Errors as file, line and message. Loading alone reports
 * nothing for these projects, so any fault found in a script shows up only when it is verified.
 */
using System.IO;
using System.Linq;
using RenbeDor.Migrations;
using RenbeDor.Services;
using Xunit;

namespace RenbeDor.Tests.Core
{
    public class MigrationVerificationTests
    {
        [Fact]
        public void VerifyReportsThreePartReferenceAndUseOfTheProjectDatabase()
        {
            var shop = new CoreTestProject("CrossDatabaseProject");
            DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(shop.Project, shop.Log);
            // Loading lists the migrations in file-name order and reports no errors, even for the
            // faulty 0002 script.
            Assert.Equal(new[] { "0001_CreateCustomer.sql", "0002_CopyCustomers.sql", "0003_IndexCustomerName.sql" }, shop.Project.Migrations.Select(m => m.MigrationFile.Name));
            Assert.Empty(shop.Errors);

            // The file list is empty, yet the errors below come from 0002, so that script is still
            // verified.
            VerifyService.VerifyProjectScripts(shop.Project, new FileInfo[0], shop.Log);

            Assert.Equal(2, shop.Errors.Count);
            Assert.All(shop.Errors, e => Assert.EndsWith("0002_CopyCustomers.sql", e.File));
            Assert.Contains(shop.Errors, e => e.Message.Contains("USE [Shop]") && e.LineNumber == 2);
            Assert.Contains(shop.Errors, e => e.LineNumber == 4 && !e.Message.Contains("USE"));
        }

        [Fact]
        public void FilteredLoadKeepsDeployOrderWithoutIndexes()
        {
            var shop = new CoreTestProject("CrossDatabaseProject");
            // The filter leaves out 0001 and is in reverse order. Migrations still come out as
            // 0002 then 0003, so the loader sorts them itself.
            var filter = shop.Project.MigrationsDirectory.GetFiles("*.sql").Where(f => !f.Name.StartsWith("0001")).OrderByDescending(f => f.Name).ToList();

            // Ten loads into the same project still leave exactly two migrations, so a reload
            // replaces the list instead of adding to it.
            for (var i = 0; i < 10; i++)
            {
                DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(shop.Project, shop.Log, filter);

                Assert.True(shop.Project.IsFiltered);
                Assert.All(shop.Project.Migrations, m => Assert.Null(m.Index));
                Assert.Equal(new[] { "0002_CopyCustomers.sql", "0003_IndexCustomerName.sql" }, shop.Project.Migrations.Select(m => m.MigrationFile.Name));
            }
        }

        // Inline dependencies are turned on before any "{file}" placeholder is written.
        [Fact]
        public void VerifyPassesAnInlineDependencyScriptWithoutPlaceholders()
        {
            var shop = new CoreTestProject("InlineProject");
            DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(shop.Project, shop.Log);

            VerifyService.VerifyProjectScripts(shop.Project, new FileInfo[0], shop.Log);

            Assert.Empty(shop.Errors);
            Assert.NotNull(shop.Project.Migrations.Single().MigrationScript);
        }

        // A caller without a build log checks a few files: the validator logs nothing and throws
        // only for a fault.
        [Fact]
        public void FilteredVerifyWithoutALoggerPassesValidScripts()
        {
            var shop = new CoreTestProject("ShopProject");
            var filter = shop.Project.MigrationsDirectory.GetFiles("0002*.sql");
            // The log is null here, so loading must not try to log through it.
            DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(shop.Project, null, filter);

            VerifyService.VerifyProjectScripts(shop.Project, filter, null);

            Assert.Equal("0002_AddCustomerEmail.sql", shop.Project.Migrations.Single().MigrationFile.Name);
        }

        [Fact]
        public void CancellingANewMigrationDeletesItsScript()
        {
            var shop = new CoreTestProject("ShopProject");

            // A new DeployOnce migration gets a script file, and the test writes text into it
            // before cancelling.
            var migration = MigrationFactory.CreateNewMigrationFromProject(shop.Project, Entities.MigrationType.DeployOnce);
            File.WriteAllText(migration.MigrationFile.FullName, "SELECT 1;");
            migration.Cancel();

            Assert.True(migration.IsCancelled);
            Assert.False(File.Exists(migration.MigrationFile.FullName));
        }
    }
}
