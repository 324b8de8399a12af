// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi). The
// player signs in to a local account; the account's leaderboard scores and achievement progress
// are kept in playgames.json in the data folder, as the games service keeps them for the player.
// Each score and progress report, and the leaderboard "UI" (the account's rows), is written to the log.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardStart { PlayerCentered = 2 }
    public enum LeaderboardCollection { Public = 1 }
    public enum LeaderboardTimeSpan { AllTime = 3 }

    public class PlayGamesScore : IScore
    {
        public PlayGamesScore(long value) { this.value = value; }
        public long value { get; set; }
    }

    public class LeaderboardScoreData
    {
        public string Id { get; internal set; }
        public IScore PlayerScore { get; internal set; }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        class Account
        {
            public Dictionary<string, long> scores = new Dictionary<string, long>();
            public Dictionary<string, double> achievements = new Dictionary<string, double>();
        }

        static PlayGamesPlatform instance;
        bool signedIn;
        string defaultLeaderboard;

        // The engine starting over is a fresh device: nobody signed in.
        static PlayGamesPlatform()
        {
            StandIns.Engine.Resetting += () => { if (instance != null) instance.signedIn = false; };
        }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return this; } }

        public bool authenticated { get { return signedIn; } }

        static string AccountFile { get { return Path.Combine(Application.persistentDataPath, "playgames.json"); } }

        static Account Load()
        {
            return File.Exists(AccountFile) ? JsonConvert.DeserializeObject<Account>(File.ReadAllText(AccountFile)) : new Account();
        }

        static void Save(Account account)
        {
            File.WriteAllText(AccountFile, JsonConvert.SerializeObject(account));
        }

        public void Authenticate(Action<bool> callback)
        {
            signedIn = true;
            Debug.Log("[PlayGames] signed in");
            callback(true);
        }

        public void SignOut()
        {
            signedIn = false;
            Debug.Log("[PlayGames] signed out");
        }

        /// <summary>No ID token was asked for in the client configuration, so there is none.</summary>
        public string GetIdToken()
        {
            return string.Empty;
        }

        public void SetDefaultLeaderboardForUI(string leaderboardId)
        {
            defaultLeaderboard = leaderboardId;
        }

        /// <summary>The leaderboard keeps the player's best score.</summary>
        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!signedIn) { callback(false); return; }
            Debug.Log("[PlayGames] score " + board + " " + score);
            var account = Load();
            long best;
            if (!account.scores.TryGetValue(board, out best) || score > best)
            {
                account.scores[board] = score;
                Save(account);
            }
            callback(true);
        }

        /// <summary>Progress in percent; an achievement never goes back, 100 unlocks it.</summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!signedIn) { callback(false); return; }
            Debug.Log("[PlayGames] progress " + achievementID + " " + progress.ToString(System.Globalization.CultureInfo.InvariantCulture));
            var account = Load();
            double current;
            if (!account.achievements.TryGetValue(achievementID, out current) || progress > current)
            {
                account.achievements[achievementID] = Math.Min(progress, 100.0);
                Save(account);
            }
            callback(true);
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            long best = 0;
            if (signedIn) Load().scores.TryGetValue(leaderboardId, out best);
            // The scores come over the network: the answer reaches the game on a later frame.
            var data = new LeaderboardScoreData { Id = leaderboardId, PlayerScore = new PlayGamesScore(best) };
            System.Threading.SynchronizationContext.Current.Post(_ => callback(data), null);
        }

        public void ShowLeaderboardUI()
        {
            if (!signedIn) { Debug.LogWarning("[PlayGames] not signed in"); return; }
            long best;
            Load().scores.TryGetValue(defaultLeaderboard ?? string.Empty, out best);
            Debug.Log("[PlayGames] leaderboard " + defaultLeaderboard + ": you " + best);
        }
    }
}
