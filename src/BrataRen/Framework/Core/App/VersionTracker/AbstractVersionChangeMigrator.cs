/*
 * Base for version migrators. A subclass fixes its from and to versions through the protected
 * constructor and implements the four steps GGAppVersionTracker calls: Backup, Migrate, Rollback
 * on exception, then Destroy. EmptyVersionChangeMigrator does nothing and reports success.
 */
using UnityEngine;

namespace BrataRen.Framework.Core.App.VersionTracker
{
    public abstract class AbstractVersionChangeMigrator : IVersionChangeMigrator
    {

        #region Variables      

        protected string fromVersion;

        protected string toVersion;

        #endregion

        #region Properties

        public string FromVersion
        {
            get { return fromVersion; }
        }

        public string ToVersion
        {
            get { return toVersion; }
        }

        public string MigratorKey
        {
            // Same "from_to" format the tracker builds for lookup; two migrators with the same
            // versions share a key, and the later one in the list wins.
            get { return this.fromVersion + "_" + this.toVersion; }
        }

        #endregion

        #region c'tors
        /// <summary>
        /// Private, so every subclass must pass both versions.
        /// </summary>
        private AbstractVersionChangeMigrator()
        {

        }

        protected AbstractVersionChangeMigrator(string i_fromVersion, string i_toVersion)
        {
            this.fromVersion = i_fromVersion;
            this.toVersion = i_toVersion;
        }

        #endregion

        #region Migration Operationals
        public abstract void Backup();

        public abstract bool Migrate();

        public abstract void Rollback();

        public abstract void Destroy();

        #endregion
    }

    public class EmptyVersionChangeMigrator : AbstractVersionChangeMigrator
    {
        public EmptyVersionChangeMigrator(string i_fromVersion, string i_toVersion) : base(i_fromVersion, i_toVersion)
        {

        }

        #region Implementations of IVersionChangeMigrator

        public override void Backup()
        {

        }

        /// <summary>
        /// Reports success without touching any data.
        /// </summary>
        public override bool Migrate()
        {
            return true;
        }

        public override void Rollback()
        {

        }

        public override void Destroy()
        {

        }
        #endregion
    }
}
