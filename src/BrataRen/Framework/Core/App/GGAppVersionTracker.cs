/*
 * Records, once per launch, how the installed app version differs from the one last seen, keeping
 * a persisted JSON history of version changes and running a matching data migrator. Init reads a
 * list of migrators from the shared Context and indexes them by key. Track calls Init if needed,
 * loads the stored VersionTrackData, appends a VersionChangeRecord when the version string
 * changed, saves the history back, and then calls runMigrator with the from and to versions.
 * runMigrator looks up a migrator by its "from_to" key and drives it through backup, migrate,
 * rollback on exception, and destroy. VersionTrackData and VersionChangeRecord are the serialized
 * shapes of that history.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.Core.App.VersionTracker;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.User;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Core.App
{
    public static class GGAppVersionTracker
    {
        #region Constants

        /// <summary>
        /// Placeholder "from" version for a first record; on the UPDATE path of an empty store,
        /// runMigrator receives "0.0.0", so only a migrator keyed "0.0.0_&lt;current version&gt;"
        /// would run.
        /// </summary>
        public const string EMPTY_VERSION = "0.0.0";
        public const int EMPTY_BUILD_NUMBER = 0;

        /// <summary>
        /// Persistency key under which the whole VersionTrackData is saved as JSON; changing it
        /// makes every existing install look as if it had no history.
        /// </summary>
        private const string PERSISTENCY__CORE_APP_VERSION_TRACK_DATA = "sttg/coreapp/versiontrackdata";

        #endregion

        #region Private Variables

        private static readonly LogWriter logger = GGLogger.GetLogWriter(typeof(GGAppVersionTracker), false);
        private static bool initialized = false;
        private static IPersistencyService persistencyService;

        /// <summary>
        /// Lookup from MigratorKey to migrator, built once in Init and read by runMigrator; after
        /// Init it is never null, though it may be empty.
        /// </summary>
        private static Dictionary<string, IVersionChangeMigrator> migratorMap;

        #endregion

        #region Properties

        /// <summary>
        /// Null until Track runs; afterwards it holds the loaded or newly created history, the same
        /// instance that was last saved.
        /// </summary>
        public static VersionTrackData TrackData
        {
            get;
            private set;
        }

        #endregion

        #region Public API


        #region Class Core Life-cycle

        /// <summary>
        /// Builds migratorMap from the Context entry on the first call only, so migrators added to
        /// the Context later are never seen. A missing entry, a value of another type (the as cast
        /// yields null) and an empty list all leave an empty map.
        /// </summary>
        public static void Init()
        {
            if (!initialized)
            {
                persistencyService = ServiceLocator.Instance.GetService<IPersistencyService>();

                if (Context.Context.GetInstance().ContainsData(CoreAppConsts.Context.NAME, CoreAppConsts.Context.KEY__VERSION_CHANGE_MIGRATOR_MAP))
                {
                    var migratorList = Context.Context.GetInstance().GetData(CoreAppConsts.Context.NAME, CoreAppConsts.Context.KEY__VERSION_CHANGE_MIGRATOR_MAP) as List<IVersionChangeMigrator>;

                    if (migratorList != null && migratorList.Count > 0)
                    {
                        migratorMap = new Dictionary<string, IVersionChangeMigrator>();

                        foreach (var migrator in migratorList)
                        {
                            if (migrator != null)
                            {
                                // Null entries are skipped, and a later migrator with the same key
                                // replaces an earlier one.
                                migratorMap[migrator.MigratorKey] = migrator;
                            }
                        }
                    }
                    else
                    {
                        migratorMap = new Dictionary<string, IVersionChangeMigrator>();
                    }
                }
                else
                {
                    migratorMap = new Dictionary<string, IVersionChangeMigrator>();
                }

                initialized = true;
            }
        }

        #endregion


        #region Operational Methods

        /// <summary>
        /// Compares only the version string, so a new build number under the same version records
        /// nothing. Example: with stored LastTrackedVersion "1.2.0" and CurrentIndex 3, running app
        /// version "1.3.0" build 42 appends record 4 from "1.2.0" to "1.3.0", saves it, then looks
        /// for migrator "1.2.0_1.3.0".
        /// </summary>
        public static void Track()
        {
            // Init must come first, because persistencyService and migratorMap are assigned there.
            if (!initialized) { Init(); }

            var data = persistencyService.GetString(GGAppVersionTracker.PERSISTENCY__CORE_APP_VERSION_TRACK_DATA, null);

            // No saved history, so the first record is created with index 1 and empty from-values.
            if (String.IsNullOrEmpty(data))
            {
                logger.Info("No tracking data found, creating a new one.");

                var versionChangeRecord = new VersionChangeRecord();
                // The user service decides between a fresh install and an existing install with no
                // tracking data; only the second case runs a migrator.
                versionChangeRecord.Action = ServiceLocator.Instance.GetService<IUserService>().IsFirstInstall() ? EnumAction.INSTALL : EnumAction.UPDATE;
                versionChangeRecord.Timestamp = TimeUtils.GetEpochTimestamp().ToString();
                versionChangeRecord.FromBuildNumber = EMPTY_BUILD_NUMBER;
                versionChangeRecord.FromVersion = EMPTY_VERSION;
                versionChangeRecord.ToBuildNumber = GGApp.AppBuildNumber;
                versionChangeRecord.ToVersion = GGApp.AppVersion;
                versionChangeRecord.Index = 1;

                var trackData = new VersionTrackData();
                trackData.CurrentIndex = 1;
                trackData.LastTrackedBuildNumber = GGApp.AppBuildNumber;
                trackData.LastTrackedVersion = GGApp.AppVersion;
                trackData.VersionChangeHistory = new List<VersionChangeRecord>() { versionChangeRecord };

                data = JsonConvert.SerializeObject(trackData);

                // Saved before any migrator runs, so a migrator failure does not cause the same
                // change to be recorded again on the next launch.
                persistencyService.SetString(GGAppVersionTracker.PERSISTENCY__CORE_APP_VERSION_TRACK_DATA, data, true);
                GGAppVersionTracker.TrackData = trackData;

                logger.Info("Version change tracked: " + JsonConvert.SerializeObject(versionChangeRecord));

                if(versionChangeRecord.Action == EnumAction.UPDATE)
                {
                    GGAppVersionTracker.runMigrator(versionChangeRecord.FromVersion, versionChangeRecord.ToVersion);
                }
            }
            else
            {
                GGAppVersionTracker.TrackData = JsonConvert.DeserializeObject<VersionTrackData>(data);

                // Any difference counts, including a downgrade, which is recorded as an UPDATE in
                // the same way.
                if (GGAppVersionTracker.TrackData.LastTrackedVersion != GGApp.AppVersion)
                {
                    VersionChangeRecord lastTrackedRecord = null;
                    
                    // Finds the record whose Index equals CurrentIndex, the last change appended,
                    // so its "to" values become the new record's "from" values.
                    foreach (var versionChange in GGAppVersionTracker.TrackData.VersionChangeHistory)
                    {
                        if(GGAppVersionTracker.TrackData.CurrentIndex == versionChange.Index)
                        {
                            lastTrackedRecord = versionChange;
                            break;
                        }
                    }

                    var versionChangeRecord = new VersionChangeRecord();
                    versionChangeRecord.Action = EnumAction.UPDATE;
                    versionChangeRecord.Timestamp = TimeUtils.GetEpochTimestamp().ToString();
                    versionChangeRecord.FromBuildNumber = (lastTrackedRecord != null) ? lastTrackedRecord.ToBuildNumber : EMPTY_BUILD_NUMBER;
                    versionChangeRecord.FromVersion = (lastTrackedRecord != null) ? lastTrackedRecord.ToVersion : EMPTY_VERSION;
                    versionChangeRecord.ToBuildNumber = GGApp.AppBuildNumber;
                    versionChangeRecord.ToVersion = GGApp.AppVersion;
                    // If no record matches CurrentIndex, the from-values fall back to "0.0.0" and
                    // build 0, and the index continues from CurrentIndex; for example, 3 gives 4.
                    versionChangeRecord.Index = (lastTrackedRecord != null) ? lastTrackedRecord.Index + 1 : GGAppVersionTracker.TrackData.CurrentIndex + 1;

                    GGAppVersionTracker.TrackData.VersionChangeHistory.Add(versionChangeRecord);
                    GGAppVersionTracker.TrackData.CurrentIndex = versionChangeRecord.Index;
                    GGAppVersionTracker.TrackData.LastTrackedVersion = versionChangeRecord.ToVersion;
                    GGAppVersionTracker.TrackData.LastTrackedBuildNumber = versionChangeRecord.ToBuildNumber;

                    data = JsonConvert.SerializeObject(GGAppVersionTracker.TrackData);

                    persistencyService.SetString(GGAppVersionTracker.PERSISTENCY__CORE_APP_VERSION_TRACK_DATA, data, true);
                    logger.Info("Version change tracked: " + JsonConvert.SerializeObject(versionChangeRecord));

                    // Runs after the save, as on the empty-history path.
                    GGAppVersionTracker.runMigrator(versionChangeRecord.FromVersion, versionChangeRecord.ToVersion);
                }
                else
                {
                    logger.Info("Version change is not detected, skipping tracking action [lastTracked:"
                        + GGAppVersionTracker.getVersionStr(GGAppVersionTracker.TrackData.LastTrackedVersion, GGAppVersionTracker.TrackData.LastTrackedBuildNumber)
                        + "| current:"
                        + GGAppVersionTracker.getVersionStr(GGApp.AppVersion, GGApp.AppBuildNumber) + "]");
                }
            }
        }
        #endregion


        #endregion
        #region Private API

        private static string getVersionStr(string i_versionNumber, int i_buildNumber)
        {
            return (i_versionNumber + "(" + i_buildNumber + ")");
        }

        /// <summary>
        /// Must produce the same "from_to" format as AbstractVersionChangeMigrator.MigratorKey, or
        /// lookups in migratorMap never match.
        /// </summary>
        private static string getMigratorKey(string i_fromVersion, string i_toVersion)
        {
            return (i_fromVersion + "_" + i_toVersion);
        }

        /// <summary>
        /// Returns true only when a migrator was found and its Migrate returned true without
        /// throwing; empty versions or a missing migrator return false. Every step's exception is
        /// logged and not rethrown, so Track always carries on.
        /// </summary>
        private static bool runMigrator(string i_fromVersion, string i_toVersion)
        {
            var isMigrated = false;

            if (!String.IsNullOrEmpty(i_fromVersion) && !String.IsNullOrEmpty(i_toVersion))
            {
                logger.Info("Trying to run migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion);

                IVersionChangeMigrator migrator = null;

                var migratorKey = GGAppVersionTracker.getMigratorKey(i_fromVersion, i_toVersion);

                if (GGAppVersionTracker.migratorMap.ContainsKey(migratorKey))
                {
                    migrator = GGAppVersionTracker.migratorMap[migratorKey];
                }

                if (migrator != null)
                {
                    try
                    {
                        logger.Info("Running BACKUP operation for migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + "\" [" + migrator.GetType().Name + "]");
                        // A failed backup is only logged, and Migrate still runs.
                        migrator.Backup();
                    }
                    catch (Exception ex)
                    {
                        logger.Critical("An exception occured during migrator backup execution with key \""
                           + migratorKey + "\"!!! [" + migrator.GetType().Name + "]\n\tException: " + ex);
                    }

                    try
                    {
                        logger.Info("Running MIGRATE operation for migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + "\" [" + migrator.GetType().Name + "]");
                        isMigrated = migrator.Migrate();
                    }
                    catch (Exception ex)
                    {
                        logger.Critical("An exception occured during migrator MIGRATE execution with key \""
                              + migratorKey + "\"!!! [" + migrator.GetType().Name + "]\n\tException: " + ex);

                        try
                        {
                            logger.Info("Running ROLLBACK operation for migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + "\" [" + migrator.GetType().Name + "]");
                            // Rollback runs only when Migrate throws, not when it returns false.
                            migrator.Rollback();
                        }
                        catch (Exception ex2)
                        {
                            logger.Critical("An exception occured during migrator ROLLBACK execution with key \""
                                  + migratorKey + "\"!!! [" + migrator.GetType().Name + "]\n\tException: " + ex2);
                        }
                    }
                    finally
                    {
                        logger.Info("Execution completed for migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + "\" [" + migrator.GetType().Name + "]");
                        try
                        {
                            logger.Info("Running DESTROY operation for migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + "\" [" + migrator.GetType().Name + "]");
                            // Inside finally, so Destroy follows every found migrator whatever
                            // Migrate did.
                            migrator.Destroy();
                        }
                        catch (Exception ex)
                        {
                            logger.Critical("An exception occured during migrator DESTROY execution with key \""
                                   + i_fromVersion + "_" + i_toVersion + "\"!!! [" + migrator.GetType().Name + "]\n\tException: " + ex);
                        }
                    }
                }
                else
                {
                    logger.Info("Cannot find migrator from \"" + i_fromVersion + "\" to \"" + i_toVersion + ", so skipping it.");
                }
            }

            return isMigrated;
        }

        #endregion

    }

    /// <summary>
    /// Persisted shape of the history; the JsonProperty names are the stored keys, so renaming them
    /// stops data that is already saved from being read into these fields.
    /// </summary>
    public class VersionTrackData
    {

        [JsonProperty(PropertyName = "versionChangeHistory")]
        public List<VersionChangeRecord> VersionChangeHistory;

        [JsonProperty(PropertyName = "lastTrackedVersion")]
        public string LastTrackedVersion;

        [JsonProperty(PropertyName = "lastTrackedBuildNumber")]
        public int LastTrackedBuildNumber;

        /// <summary>
        /// Index of the last appended record; Track uses it to find that record in
        /// VersionChangeHistory.
        /// </summary>
        [JsonProperty(PropertyName = "currentIndex")]
        public int CurrentIndex;

        public VersionTrackData()
        {

        }

        public string ToLogString()
        {
            return JsonConvert.SerializeObject(this);
        }

    }

    /// <summary>
    /// One version transition; Index starts at 1 and rises by one for each appended record.
    /// </summary>
    public class VersionChangeRecord
    {
        [JsonProperty(PropertyName = "index")]
        public int Index;

        /// <summary>
        /// With Json.NET's default settings an enum is written as its number, so reordering
        /// EnumAction would change the meaning of records already stored.
        /// </summary>
        [JsonProperty(PropertyName = "action")]
        public EnumAction Action;

        /// <summary>
        /// Epoch timestamp kept as text, in the form Track produces it.
        /// </summary>
        [JsonProperty(PropertyName = "timestamp")]
        public string Timestamp;

        [JsonProperty(PropertyName = "fromVersion")]
        public string FromVersion;

        [JsonProperty(PropertyName = "fromBuildNumber")]
        public int FromBuildNumber;

        [JsonProperty(PropertyName = "toVersion")]
        public string ToVersion;

        [JsonProperty(PropertyName = "toBuildNumber")]
        public int ToBuildNumber;

        public VersionChangeRecord()
        {

        }

        public string ToLogString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
