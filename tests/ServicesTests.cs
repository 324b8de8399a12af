using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.App.VersionTracker;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.GameConfig;
using BrataRen.Framework.Services.Notifications;
using BrataRen.Framework.Services.User;
using StandIns;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ServicesTests
{
    // A fresh process as far as the framework's statics go, on the given data folder.
    static void NewRun(string folder)
    {
        if (ServiceLocator.Instance.isBooted) GameServices.Destroy();
        typeof(ServiceLocator).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(GGAppVersionTracker).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Engine.Reset(folder);
        // The app's build hands the framework the secret its backends sign their answers with.
        BrataRen.Framework.Context.Context.GetInstance().PutData(BrataRen.Framework.Core.CoreConsts.Context.NAME,
            BrataRen.Framework.Core.CoreConsts.Context.KEY__GG_API_SHARED_SECRET, StandIns.Server.StandInServer.SharedSecret, false);
    }

    static string Folder()
    {
        return Path.Combine(Path.GetTempPath(), "services-tests", Guid.NewGuid().ToString("N"));
    }

    static void Boot()
    {
        bool completed = false;
        GameServices.Initialize(() => completed = true);
        Assert.True(completed);
    }

    [Fact]
    public void BootRegistersFrameworkServicesFirstAndCompletesWithoutWaitingForGdpr()
    {
        NewRun(Folder());
        var startedAtInit = new List<Type>();
        bool gdprDoneAtInit = false, gdprDone = false;
        EventDispatcher.AddEventListener("gdpr-boot-complete", (t, p) => gdprDone = true, true);
        EventDispatcher.AddEventListener("ggapp-init-complete", (t, p) =>
        {
            gdprDoneAtInit = gdprDone;
            foreach (var type in new[] { typeof(IPersistencyService), typeof(IUserService), typeof(IAnalyticsService), typeof(IGDPRClientService), typeof(IABTestService) })
                if (ServiceLocator.Instance.IsServiceStarted(type)) startedAtInit.Add(type);
        }, true);

        Boot();

        Assert.Equal(new[] { typeof(IPersistencyService), typeof(IUserService), typeof(IAnalyticsService), typeof(IGDPRClientService), typeof(IABTestService) }, startedAtInit);
        Assert.False(gdprDoneAtInit);
        Assert.NotNull(GameServices.GetGameConfig());
        Assert.NotNull(GameServices.GetLocalization().GetString(Dict.REMOVE_ADS_PANEL_TITLE));
        Assert.Equal(Device.VersionName, GGApp.AppVersion);
        Assert.Equal(Device.VersionCode, GGApp.AppBuildNumber);
    }

    class CountingMigrator : AbstractVersionChangeMigrator
    {
        public int Runs;
        public CountingMigrator(string from, string to) : base(from, to) { }
        public override void Backup() { }
        public override bool Migrate() { Runs++; return true; }
        public override void Rollback() { }
        public override void Destroy() { }
    }

    static void InitApp(string folder, string version, IVersionChangeMigrator migrator)
    {
        NewRun(folder);
        Device.VersionName = version;
        GGApp.Init(new GGAppConfig("YOUR_GAME_ID", null, null, null, null, null, null, false), new List<IVersionChangeMigrator> { migrator });
    }

    // J29: the first run records an install; a new version records an update and runs the
    // migrator registered for that change once; the same version again records nothing.
    [Fact]
    public void VersionTrackingRecordsInstallThenUpdateAndRunsTheMigratorOnce()
    {
        string folder = Folder();
        string version = Device.VersionName;
        var migrator = new CountingMigrator("1.0", "1.1");
        try
        {
            InitApp(folder, "1.0", migrator);
            Assert.Equal(EnumAction.INSTALL, GGAppVersionTracker.TrackData.VersionChangeHistory.Single().Action);

            InitApp(folder, "1.1", migrator);
            InitApp(folder, "1.1", migrator);
        }
        finally
        {
            Device.VersionName = version;
        }

        Assert.Equal(1, migrator.Runs);
        var history = GGAppVersionTracker.TrackData.VersionChangeHistory;
        Assert.Equal(2, history.Count);
        Assert.Equal(EnumAction.UPDATE, history[1].Action);
        Assert.Equal("1.0", history[1].FromVersion);
        Assert.Equal("1.1", history[1].ToVersion);
    }

    // J23: pausing schedules the day-1 and day-7 reminders, resuming cancels them, and with the
    // NOTIFICATION setting off nothing is scheduled.
    [Fact]
    public void PauseSchedulesTheTwoRemindersResumeCancelsSettingOffSendsNone()
    {
        NewRun(Folder());
        Boot();
        (GameServices.GetNotification() as NotificationProvider).RegisterNotificationService();

        Engine.Pause(true);
        var pending = Device.PendingNotifications.OrderBy(n => n.At).ToArray();
        Assert.Equal(new[] { 86400f, 7 * 86400f }, pending.Select(n => n.At));
        Assert.All(pending, n => Assert.False(string.IsNullOrEmpty(n.Extras["message"])));

        Engine.Pause(false);
        Assert.Empty(Device.PendingNotifications);

        GameServices.GetSettings().SetSetting(SettingsType.NOTIFICATION, false);
        Engine.Pause(true);
        Assert.Empty(Device.PendingNotifications);
    }

    [Fact]
    public void SettingsAndHighScoreSurviveARestart()
    {
        string folder = Folder();
        NewRun(folder);
        Boot();
        GameServices.GetSettings().SetSetting(SettingsType.SFX, false);
        GameServices.GetHighScore().NewScore(120);
        GameServices.GetHighScore().NewScore(80);
        GameServices.GetDB().PersistData();
        PlayerPrefs.Save();

        NewRun(folder);
        Boot();
        Assert.False(GameServices.GetSettings().GetSettingBool(SettingsType.SFX));
        Assert.True(GameServices.GetAudio().IsMuted());
        Assert.Equal(120, GameServices.GetHighScore().GetHighScore());
    }
}
