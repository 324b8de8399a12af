/*
 * Contract for a version-to-version data migration step with backup, migrate, rollback and
 * teardown hooks.
 */
namespace BrataRen.Framework.Core.App.VersionTracker
{
    public interface IVersionChangeMigrator
    {
        string FromVersion { get; }
        string ToVersion { get; }
        string MigratorKey { get; }

        void Backup();

        bool Migrate();

        void Rollback();

        void Destroy();
    }
}
