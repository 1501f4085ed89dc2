/*
 * Loads migrations from a test project whose folders are named as versions, with semver ordering
 * and an initial baseline switched on. It checks that the folders come back in version order and
 * that the baseline and last versions come from the first and last folders. It also checks that
 * the baseline provider returns exactly one migration.
 */
using System.Linq;
using RenbeDor.Baseline;
using RenbeDor.Migrations;
using Xunit;

namespace RenbeDor.Tests.Core
{
    public class SemverBaselineTests
    {
        [Fact]
        public void VersionFoldersLoadInVersionOrderAndTheFirstIsTheBaseline()
        {
            var shop = new CoreTestProject("SemverProject");
            shop.Project.Settings.DeployOnceUseSemver = true;
            shop.Project.Settings.SemverInitialBaseline = true;

            DatabaseProjectMigrationLoader.LoadMigrationsIntoProject(shop.Project, shop.Log);

            Assert.Empty(shop.Errors);
            // 1.10.0 sorts after 1.9.0 as a version, though not as text.
            Assert.Equal(new[] { "1.9.0", "1.10.0" }, shop.Project.Migrations.Select(m => m.MigrationFile.Directory.Name));
            // The baseline version is the first folder in version order, so 1.9.0 is chosen even
            // though 1.10.0 would come first as plain text.
            Assert.Equal("1.9.0", shop.Project.BaselineVersion.ToString());
            Assert.Equal("1.10.0", shop.Project.LastMigrationVersion.ToString());
            var baseline = BaselineMigrationProvider.GetBaselineMigrations(shop.Project.Migrations, shop.Project.BaselineVersion, shop.Project.Settings);
            Assert.Equal("001_CreateCustomer.sql", baseline.Single().MigrationFile.Name);
        }
    }
}
