/*
 * Registers configuration for two services through a fluent builder. The analytics context gets an
 * application id, event tokens, a per-event token map and payload extras. The privacy context gets
 * a hash value and a time-scale value. Each context is opened, filled with key/value data and
 * closed before the next one starts.
 */
using Assets.Scripts.Game;
using BrataRen.Framework.Context;
using System.Collections.Generic;

public static class ContextInitializer
{
    public static void Initialize()
    {
        // The map stores the delegate itself, not its result, so the game index is computed only
        // when the delegate is invoked, not at initialization.
        var analyticsPayload = new Dictionary<string, System.Func<string>>
        {
            { "game_index", getGameIndex }
        };

        ContextBuilder
            .Create()
                .BeginContext("AnalyticsService")
                    .PutData("ApplicationId", "YOUR_APPLICATION_ID", false)
                    .PutData("AdjustAppToken", "YOUR_ADJUST_APP_TOKEN", false)
                    .PutData("AdjustAttributionEventToken", string.Empty, false)
                    .PutData("AdjustRevenueEventToken", "YOUR_ADJUST_REVENUE_EVENT_TOKEN", false)
                    .PutData("AdjustCustomEventTokenMap", new Dictionary<string, string>()
                    {
                        { "iap", "YOUR_ADJUST_IAP_EVENT_TOKEN" },
                        { "start", "YOUR_ADJUST_START_EVENT_TOKEN" },
                        { "gameover", "YOUR_ADJUST_GAMEOVER_EVENT_TOKEN" },
                        { "backtomenu", "YOUR_ADJUST_MENU_EVENT_TOKEN" },
                        { "facebookShare_gif", "YOUR_ADJUST_FACEBOOKSHARE_GIF_EVENT_TOKEN" },
                        { "facebookShare_score", "YOUR_ADJUST_FACEBOOKSHARE_SCORE_EVENT_TOKEN" },
                        { "twitterShare_gif", "YOUR_ADJUST_TWITTERSHARE_GIF_EVENT_TOKEN" },
                        { "twitterShare_score", "YOUR_ADJUST_TWITTERSHARE_SCORE_EVENT_TOKEN" },
                        { "gifStart", "YOUR_ADJUST_GIFSTART_EVENT_TOKEN" },
                        { "gifCancel", "YOUR_ADJUST_GIFCANCEL_EVENT_TOKEN" },
                        { "gifFinish", "YOUR_ADJUST_GIFFINISH_EVENT_TOKEN" },
                        { "1000_score_reached", "YOUR_ADJUST_1000SCOREREACHED_EVENT_TOKEN" }
                    }, false)
                    .PutData("PayloadExtras", analyticsPayload, false)
                .EndContext();

        ContextBuilder
            .Create()
                .BeginContext("GDPRClientService")
                    .PutData("HashSecretCode", "YOUR_GDPR_HASH_SECRET", false)
                    .PutData("RollbackTimeScaleValue", 1f, false)
                .EndContext();
    }

    private static string getGameIndex()
    {
        // Returns the board's current game index as a string to fit the Func<string> shape of the
        // payload map.
        return Assets.Scripts.Game.Board.GetGameIndex().ToString();
    }
}
