/*
 * Tests the app-level boot. GameServices.Initialize starts the core framework services and
 * completes before the GDPR boot event fires. GGApp's version tracker records an install on the
 * first start and an update only on the first start of a new version, and a registered migrator
 * runs once across repeated starts. Pausing the app schedules the two reminders while the
 * notification setting is on, and resuming cancels them. Tests that change Device.VersionName put
 * it back in a finally block so later tests see the original value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.App.VersionTracker;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.GameConfig;
using BrataRen.Framework.Services.User;
using StandIns;
using Xunit;

[Collection("Engine")]
public class ServicesTests
{
    [Fact]
    public void BootRegistersFrameworkServicesFirstAndCompletesWithoutWaitingForGdpr()
    {
        NewProcess(NewDataFolder());
        // The listeners take a snapshot of the state at the moment "ggapp-init-complete" fires;
        // the assertions run after Initialize returns.
        var startedAtInit = new List<Type>();
        bool gdprDoneAtInit = false, gdprDone = false, completed = false;
        EventDispatcher.AddEventListener("gdpr-boot-complete", (t, p) => gdprDone = true, true);
        EventDispatcher.AddEventListener("ggapp-init-complete", (t, p) =>
        {
            gdprDoneAtInit = gdprDone;
            // The list is filled in this loop's fixed order, so the check at 301 proves that all
            // five services were started, not the order in which they started.
            foreach (var type in new[] { typeof(IPersistencyService), typeof(IUserService), typeof(IAnalyticsService), typeof(IGDPRClientService), typeof(IABTestService) })
                if (ServiceLocator.Instance.IsServiceStarted(type)) startedAtInit.Add(type);
        }, true);

        GameServices.Initialize(() => completed = true);

        // completed is already true when Initialize returns, so in this setup the completion
        // callback runs before the call returns.
        Assert.True(completed);
        Assert.Equal(new[] { typeof(IPersistencyService), typeof(IUserService), typeof(IAnalyticsService), typeof(IGDPRClientService), typeof(IABTestService) }, startedAtInit);
        // The GDPR boot had not finished when init completed.
        Assert.False(gdprDoneAtInit);
        Assert.NotNull(GameServices.GetGameConfig());
        Assert.NotNull(GameServices.GetLocalization().GetString(Dict.REMOVE_ADS_PANEL_TITLE));
        // GGApp's version name and build number come from the Device values.
        Assert.Equal(Device.VersionName, GGApp.AppVersion);
        Assert.Equal(Device.VersionCode, GGApp.AppBuildNumber);
    }

    // J29: the first start records an install (and is the first launch); the first start of a new
    // version records the update; the same version again records nothing.
    [Fact]
    public void J29_TheFirstStartRecordsTheInstallAndANewVersionsFirstStartTheUpdate()
    {
        string folder = NewDataFolder(), version = Device.VersionName;
        try
        {
            // The first start on 1.0 leaves exactly one history entry, an INSTALL, and counts as
            // the first launch.
            Device.VersionName = "1.0";
            Start(folder);
            Assert.Equal(EnumAction.INSTALL, GGAppVersionTracker.TrackData.VersionChangeHistory.Single().Action);
            Assert.True(GameConfigProvider.IsFirstLaunch());

            // Changing to 1.1 between runs is the version change. The second restart on 1.1 must
            // add nothing.
            Device.VersionName = "1.1";
            Restart(folder);
            Assert.False(GameConfigProvider.IsFirstLaunch());
            Restart(folder);
        }
        finally { Device.VersionName = version; }

        // The history is read after the finally block. It holds two entries: the INSTALL, then one
        // UPDATE from 1.0 to 1.1.
        var history = GGAppVersionTracker.TrackData.VersionChangeHistory;
        Assert.Equal(2, history.Count);
        Assert.Equal(EnumAction.UPDATE, history[1].Action);
        Assert.Equal("1.0", history[1].FromVersion);
        Assert.Equal("1.1", history[1].ToVersion);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Only Migrate counts its calls; it always reports success. The other steps do nothing.
    /// </summary>
    class CountingMigrator : AbstractVersionChangeMigrator
    {
        public int Runs;
        public CountingMigrator(string from, string to) : base(from, to) { }
        public override void Backup() { }
        public override bool Migrate() { Runs++; return true; }
        public override void Rollback() { }
        public override void Destroy() { }
    }

    // A migrator registered with GGApp for a version change runs once, at the change.
    [Fact]
    public void AMigratorRegisteredForTheVersionChangeRunsOnce()
    {
        string folder = NewDataFolder(), version = Device.VersionName;
        // One instance is shared by all three runs, so Runs counts across the simulated processes.
        var migrator = new CountingMigrator("1.0", "1.1");
        try
        {
            // The versions go 1.0, then 1.1, then 1.1 again. The change happens only at the second
            // run, so exactly one Runs is expected.
            foreach (var run in new[] { "1.0", "1.1", "1.1" })
            {
                NewProcess(folder);
                Device.VersionName = run;
                GGApp.Init(new GGAppConfig("YOUR_GAME_ID", null, null, null, null, null, null, false), new List<IVersionChangeMigrator> { migrator });
            }
        }
        finally { Device.VersionName = version; }
        Assert.Equal(1, migrator.Runs);
    }

    // J23: with the notification setting on, the app going to the background (as the host pauses it)
    // schedules the day-1 and day-7 reminders, and coming back cancels them; with it off, none.
    [Fact]
    public void J23_PausingSchedulesTheTwoRemindersResumingCancelsThemSettingOffSendsNone()
    {
        Start(NewDataFolder());
        Pause();
        var pending = Device.PendingNotifications.OrderBy(n => n.At).ToArray();
        // After sorting by At, the reminders are at 86400 s (one day) and 604800 s (seven days).
        Assert.Equal(new[] { 86400f, 7 * 86400f }, pending.Select(n => n.At));
        Assert.All(pending, n => Assert.False(string.IsNullOrEmpty(n.Extras["message"])));

        Resume();
        // The cancel log entries are compared as sorted strings, "1" then "7", one for each
        // reminder.
        Assert.Equal(new[] { "1", "7" }, Device.Log.Where(e => e.Kind == "notification-cancel").Select(e => e.Data).OrderBy(d => d));
        Assert.Empty(Device.PendingNotifications);

        // With the setting off, the same pause must schedule nothing.
        GameServices.GetSettings().SetSetting(SettingsType.NOTIFICATION, false);
        Pause();
        Assert.Empty(Device.PendingNotifications);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Pause takes away focus and then pauses; Resume does the reverse. Each ends with one frame so
    /// the app reacts before the assertions.
    /// </summary>
    static void Pause() { Engine.Focus(false); Engine.Pause(true); Engine.Frame(); }
    static void Resume() { Engine.Pause(false); Engine.Focus(true); Engine.Frame(); }
}
