/*
 * Tests the data store the way the game calls it. PersistencyService runs over a
 * PlayerPrefsAdapter and a SqlitePrefsAdapterFuture, and typed values, removals and DeleteAll must
 * still hold after the service is destroyed and booted again. When the SQLite copy is changed
 * directly, the read still returns the primary value and the difference is reported to analytics.
 * Separately, SQLite adapters with different prefixes share one store, but each lists only its own
 * keys. Each test begins with NewProcess over a folder from NewDataFolder.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using Xunit;

/// <summary>
/// The Engine collection keeps xUnit from running these tests in parallel with other classes in
/// that collection, since they share singletons such as ServiceLocator.Instance.
/// </summary>
[Collection("Engine")]
public class PersistencyTests
{
    // What the analytics service is told: the inconsistency report goes there.
    class RecordingAnalytics : IAnalyticsService
    {
        /// <summary>
        /// Events are kept in call order, and each dictionary is kept as passed. TrackEvent is the
        /// only member that records anything; the rest do nothing.
        /// </summary>
        public readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();
        public object CreateServerRevenueEvent(string i_implementation, int i_amount, Dictionary<string, string> i_parameters = null) { return null; }
        public void TrackRevenue(int amount, Dictionary<string, string> parameters = null) { }
        public void TrackEvent(string eventName, Dictionary<string, string> eventData = null) { Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventData)); }
        public void PublishEvent(AnalyticsImplementationEvent e) { }
        public void DestroyAnalyticsData() { }
        public void Awake() { }
        public void Start() { }
        public void Destroy() { }
    }

    // A start of the app: the data store over the primary adapter and the future adapter, booted
    // with the service lifecycle.
    static ServiceDecorator StartDB(out IPersistencyService db)
    {
        // Adapter order matters. The mismatch test shows that reads return the
        // PlayerPrefsAdapter's value, while the SQLite value is only compared against it.
        var service = new PersistencyService(new IDataStoreAdapter[] { new PlayerPrefsAdapter(), new SqlitePrefsAdapterFuture() });
        var decorator = new ServiceDecorator(service);
        // Awake and then Start, in that order. The decorator is returned so the caller can Destroy
        // it to end the run; db is the undecorated service.
        decorator.Awake();
        decorator.Start();
        db = service;
        return decorator;
    }

    // J27, called as the game's callers call the data store.
    [Fact]
    public void J27_TypedValuesSurviveARestart()
    {
        NewProcess(NewDataFolder());
        IPersistencyService db;
        var run = StartDB(out db);
        db.SetInt("score", 1200);
        db.SetLong("best", 9876543210L);
        db.SetFloat("volume", 0.25f);
        db.SetString("savegame", "{\"grid\":[1,0,1]}");
        // The stored value is false, so the read at 208 can tell it apart from that read's default
        // of true.
        db.SetBool("ads_enabled", false, save: true);
        // A key that is set and then removed must not come back after the restart.
        db.SetString("gone", "x");
        db.Remove("gone");
        run.Destroy();

        // A second StartDB builds new adapters over the same folder, which is what stands for the
        // app starting again.
        run = StartDB(out db);
        Assert.Equal(1200, db.GetInt("score"));
        // 9876543210 is larger than int.MaxValue (2147483647), so it only survives if SetLong
        // keeps all 64 bits.
        Assert.Equal(9876543210L, db.GetLong("best"));
        // 0.25 is exact in binary, so an exact float comparison is sound here.
        Assert.Equal(0.25f, db.GetFloat("volume"));
        Assert.Equal("{\"grid\":[1,0,1]}", db.GetString("savegame"));
        Assert.True(db.HasKey("ads_enabled"));
        Assert.False(db.GetBool("ads_enabled", true));
        Assert.False(db.HasKey("gone"));
        // The string was removed and no default is passed, so the read gives null.
        Assert.Null(db.GetString("gone"));
        // GetKeys returns objects in no fixed order. They are turned into strings and sorted
        // ordinally, so the check is exactly these five keys, without "gone".
        var keys = Array.ConvertAll(db.GetKeys(), k => k.ToString());
        Array.Sort(keys, StringComparer.Ordinal);
        Assert.Equal(new[] { "ads_enabled", "best", "savegame", "score", "volume" }, keys);

        // DeleteAll must also survive a restart; after it, a missing int reads as 0.
        db.DeleteAll();
        run.Destroy();
        run = StartDB(out db);
        Assert.Empty(db.GetKeys());
        Assert.Equal(0, db.GetInt("score"));
    }

    [Fact]
    public void FutureAdapterMismatchIsReported()
    {
        NewProcess(NewDataFolder());
        // The recorder is registered in the locator so the data store's report reaches it. It is
        // cleared before the store starts so that only this test's events are counted.
        ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService> { { typeof(IAnalyticsService), new RecordingAnalytics() } });
        var analytics = Assert.IsType<RecordingAnalytics>(ServiceLocator.Instance.GetService<IAnalyticsService>());
        analytics.Events.Clear();

        IPersistencyService db;
        StartDB(out db);
        db.SetInt("stars", 7);
        Assert.Equal(7, db.GetInt("stars"));
        // A read where both adapters agree reports nothing.
        Assert.Empty(analytics.Events);

        // The SQLite file is changed behind the data store's back.
        new SqlitePrefsAdapter().SetInt("stars", 3);

        // The read still returns 7, the primary value. The single report names the SQLite adapter
        // and the key, with "actual_data" 7 (the returned value) and "data" 3 (the differing
        // SQLite value).
        Assert.Equal(7, db.GetInt("stars"));
        var report = Assert.Single(analytics.Events);
        Assert.Equal("data_adapter_inconsistency", report.Key);
        Assert.Equal("Sqlite", report.Value["adapter"]);
        Assert.Equal("stars", report.Value["storage_key"]);
        Assert.Equal("7", report.Value["actual_data"]);
        Assert.Equal("3", report.Value["data"]);
    }

    // Adapters with their own prefixes share the SQLite table: each lists its own keys alone. A string
    // set and then removed reads back as the caller's default.
    [Fact]
    public void APrefixedAdapterListsItsOwnKeysAndARemovedStringReadsAsTheDefault()
    {
        NewProcess(NewDataFolder());
        // Three adapters write into one store: "player_", "cloud_" and no prefix.
        var player = new SqlitePrefsAdapter("player_");
        new SqlitePrefsAdapter("cloud_").SetInt("stars", 3);
        new SqlitePrefsAdapter().SetInt("plain", 1);
        player.SetString("name", "Ann");
        // Only "name" is listed, without its "player_" prefix; "stars" and "plain" belong to the
        // other adapters.
        Assert.Equal(new object[] { "name" }, player.GetKeys());

        player.Remove("name");
        Assert.Null(player.GetString("name", null));
    }
}
