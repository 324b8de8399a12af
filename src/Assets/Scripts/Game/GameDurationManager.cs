/*
 * Measures play time of a game across pauses and app restarts by keeping a start timestamp, an
 * accumulated total, a last-activity timestamp and the state in the GameServices DB, all in
 * milliseconds. BeginGameDuration opens a run, PauseGameDuration adds the elapsed interval to the
 * total, ContinueGameDuration stamps a new start, and CompleteGameDuration pauses, returns the
 * total and resets it. Each method checks the state first and on a wrong one only logs a warning,
 * so calls must go from NOT_RUNNING or STOPPED to RUNNING, between RUNNING and PAUSED, then to
 * STOPPED.
 */
using BrataRen.Framework.Services;
using UnityEngine;
using Util = BrataRen.Framework.Util;

namespace Assets.Scripts.Game
{
    public class GameDurationManager
    {
        const string GAME_START_TIME = "GameStartTime";
        const string GAME_DURATION = "GameDuration";
        const string GAME_LAST_ACTIVITY = "GameLastActivity";
        const string GAME_DURATION_LAST_STATE = "GameDurationLastState";

        public DurationState state { get; internal set; }

        /// <summary>
        /// Static, so only the first BeginGameDuration in the process can recover time from a run
        /// the DB still marks RUNNING.
        /// </summary>
        private static bool startedAtLeastOnce = false;

        public bool isNewGame;

        public void BeginGameDuration(bool isNewGame)
        {
            this.isNewGame = isNewGame;
            if (state == DurationState.RUNNING || state == DurationState.PAUSED)
            {
                Debug.LogWarning("[GameDuration] To start new duration state should be NOT_RUNNING or STOPPED.");
                return;
            }

            if (!this.isNewGame)
            {
                if (!startedAtLeastOnce && GetSavedState() == DurationState.RUNNING)
                {
                    long savedStartTime = GameServices.GetDB().GetLong(GAME_START_TIME, 0);

                    // A start time of 0 means none was stored or CompleteGameDuration cleared it,
                    // so nothing is recovered.
                    if (savedStartTime > 0)
                    {
                        // Counts the interrupted run up to its last saved activity; example: start
                        // 1,000, last activity 61,000 and stored total 30,000 give 90,000.
                        long previousGameTime = GetLastActivity() - savedStartTime + GetTotalGameDuration();
                        SetTotalGameDuration(previousGameTime);
                        Debug.Log("[GameDuration] Game is loaded from Data. Calculated previous total duration is: " + previousGameTime);
                    }
                }
            }
            else
            {
                // A new game counts from zero, whatever an unfinished earlier game left stored.
                SetTotalGameDuration(0);
            }
            
            // For a continued game without recovery, the stored total is kept and only a new start
            // is stamped.
            GameServices.GetDB().SetLong(GAME_START_TIME, Util.Util.GetUnixTimestampMS(), false);
            Debug.Log("[GameDuration] Game is started at: " + Util.Util.GetUnixTimestampMS());

            SaveLastActivity();
            startedAtLeastOnce = true;
            SetState(DurationState.RUNNING);
        }

        public long CompleteGameDuration()
        {
            if (state == DurationState.NOT_RUNNING || state == DurationState.STOPPED)
            {
                Debug.LogWarning("[GameDuration] To complete current duration state should be RUNNING or PAUSED.");
                return 0;
            }

            // Pausing first adds the running interval to the total before it is read; when already
            // PAUSED the stored total is read as is.
            PauseGameDuration();

            long totalDuration = GetTotalGameDuration();

            // Start time reset to 0 so a later load finds no run to recover.
            GameServices.GetDB().SetLong(GAME_START_TIME, 0, false);
            SetTotalGameDuration(0);

            Debug.Log("[GameDuration] Game completed at: " + Util.Util.GetUnixTimestampMS() + " Total Duration: " + totalDuration);

            SetState(DurationState.STOPPED);

            return totalDuration;
        }

        public void PauseGameDuration()
        {
            if (state != DurationState.RUNNING)
            {
                Debug.LogWarning("[GameDuration] To pause current duration state should be RUNNING.");
                return;
            }

            long startTime = GameServices.GetDB().GetLong(GAME_START_TIME, 0);
            // Example: start 10,000, now 25,000 and stored total 5,000 give a new total of 20,000.
            long previousTime = Util.Util.GetUnixTimestampMS() - startTime + GetTotalGameDuration();
            SetTotalGameDuration(previousTime);

            SaveLastActivity();
            Debug.Log("[GameDuration] Game paused at: " + Util.Util.GetUnixTimestampMS() + " Total Duration: " + previousTime);

            SetState(DurationState.PAUSED);
        }

        public void ContinueGameDuration()
        {
            if (state != DurationState.PAUSED)
            {
                Debug.LogWarning("[GameDuration] To continue current duration state should be PAUSED.");
                return;
            }

            // The total saved at the pause already holds the earlier time, so only the start is
            // restamped.
            GameServices.GetDB().SetLong(GAME_START_TIME, Util.Util.GetUnixTimestampMS(), false);
            SaveLastActivity();
            Debug.Log("[GameDuration] Game is continuing at: " + Util.Util.GetUnixTimestampMS());

            SetState(DurationState.RUNNING);
        }

        public void SaveLastActivity()
        {
            GameServices.GetDB().SetLong(GAME_LAST_ACTIVITY, Util.Util.GetUnixTimestampMS(), false);
        }

        public long GetLastActivity()
        {
            return GameServices.GetDB().GetLong(GAME_LAST_ACTIVITY, 0);
        }

        public void SetTotalGameDuration(long duration)
        {
            GameServices.GetDB().SetLong(GAME_DURATION, duration, false);
        }

        public long GetTotalGameDuration()
        {
            return GameServices.GetDB().GetLong(GAME_DURATION, 0);
        }

        void SetState(DurationState state)
        {
            this.state = state;
            // The state is written to the DB on every change so the next session can tell whether
            // a run was interrupted.
            GameServices.GetDB().SetInt(GAME_DURATION_LAST_STATE, (int)state, false);
        }

        DurationState GetSavedState()
        {
            DurationState state = DurationState.NOT_RUNNING;
            int savedState = GameServices.GetDB().GetInt(GAME_DURATION_LAST_STATE, -1);
            // -1 marks no saved state and maps to NOT_RUNNING; any other stored int is cast back
            // to the enum.
            if (savedState != -1)
            {
                state = (DurationState)savedState;
            }

            return state;
        }
    }
}
