/*
 * Signs in to Google Play Games and, once signed in, posts the best score stored in DB, unlocking
 * every achievement whose threshold that score reaches. showLeaderboard opens the weekly
 * leaderboard when signed in and otherwise starts sign-in again.
 */
using UnityEngine;

internal class GCManager
{
    public static void init ()
    {
        authenticatePlayer ();
    }

    #region ---------- Public Methods ----------

    static void authenticatePlayer ()
    {
        // Sign-in success is handled by authenticationSucceededEvent, which posts the stored best
        // score.
        GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
        PlayGameServices.setAchievementToastSettings (GPGToastPlacement.Top, 0);
        PlayGameServices.authenticate ();
    }

    static void onPlayerAuthenticated ()
    {
        int score = DB.getInt ("bestScore");
        postScore (score);
    }

    static void authenticationSucceededEvent (string param)
    {
        int score = DB.getInt ("bestScore");
        postScore (score);
    }

    public static void showLeaderboard ()
    {
        if (PlayGameServices.isSignedIn ())
            PlayGameServices.showLeaderboard ("YOUR_LEADERBOARD_ID", GPGLeaderboardTimeScope.ThisWeek);
        else
            authenticatePlayer ();
    }

    /// <summary>
    /// Does nothing when signed out. The thresholds add up: a score of 5000 unlocks the 800, 2000
    /// and 5000 achievements, then the score is submitted to the leaderboard.
    /// </summary>
    public static void postScore (long score)
    {
        if (PlayGameServices.isSignedIn ())  // make sure to check isSignedIn before doing anything
        {
            if(score >= 800)
                PlayGameServices.unlockAchievement ("YOUR_ACHIEVEMENT_ID_1", true);
            if(score >= 2000)
                PlayGameServices.unlockAchievement ("YOUR_ACHIEVEMENT_ID_2", true);
            if(score >= 5000)
                PlayGameServices.unlockAchievement ("YOUR_ACHIEVEMENT_ID_3", true);
            if(score >= 10000)
                PlayGameServices.unlockAchievement ("YOUR_ACHIEVEMENT_ID_4", true);
            if(score >= 18000)
                PlayGameServices.unlockAchievement ("YOUR_ACHIEVEMENT_ID_5", true);
            if(score >= 40000)
                PlayGameServices.unlockAchievement ("YOUR_ACHIEVEMENT_ID_6", true);
            if(score >= 100000)
                PlayGameServices.unlockAchievement ("YOUR_ACHIEVEMENT_ID_7", true);
            PlayGameServices.submitScore ("YOUR_LEADERBOARD_ID", score);
        }
    }

    #endregion
}
