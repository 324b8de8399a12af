/*
 * Runs one game session as a Unity component: Init builds the grid, the piece tray and the score
 * and achievement controllers around one shared message bus from a saved GameData, then starts
 * timing, analytics and the banner ad. Each placement or tray change runs UpdateBoard, which
 * clears complete lines, publishes the score, saves the game and checks whether any piece still
 * fits. When none fits, TryContinueRv either offers the rewarded continue panel or calls GameOver,
 * which sends analytics, resets per-game counters, records the high score and may show an
 * interstitial before publishing GameLost. Static helpers keep cross-game counters and flags in
 * the DB service. Init must run before any other instance method, and Destroy undoes every
 * registration Init makes.
 */
using Assets.Scripts.Game.Component.Controllers;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using Assets.Scripts.Game.Component.Pieces;
using Assets.Scripts.Game.Data;
using BrataRen;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Util;
using System;
using System.Collections.Generic;
using BrataRen.Framework.DataTypes.EventSystem;
using UnityEngine;
using Object = UnityEngine.Object;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game
{
    public class Board : MonoBehaviour, Subscriber
    {
        private const string GAME_INDEX = "GameIndex";
        private const string DESTROY_LINE = "GameDestroyLine";
        private const string HIGHSCORE_EVENT_FLAG = "HighScoreEventFlag";
        private const string GAME_OVER_TRACKED = "GameOverAdjustTracked";

        /// <summary>
        /// Size of one grid cell in world units; GetCubeSize exposes it statically so other code
        /// can lay out blocks without a board instance.
        /// </summary>
        private static float CUBESIZE { get { return 1; } }
        private static float SPACING { get { return 0.06f; } }

        private Assets.Scripts.Game.Component.Controllers.AchievementsController _achievementsController;

        private Assets.Scripts.Game.Component.Pieces.Controller _controller;
        /// <summary>
        /// True from StartGame until GameOver finishes; read through InProgress.
        /// </summary>
        private bool _gameInProgress;
        private double _gameStart;
        private Assets.Scripts.Game.Component.Grid.Grid _grid;
        private Assets.Scripts.Game.Component.MBus.MessageBus _messageBus;
        private Assets.Scripts.Game.Component.Pieces.PieceTray _pieceTray;
        private Assets.Scripts.Game.Component.Controllers.ScoreController _scoreController;
        /// <summary>
        /// Chooses whether Init bumps the game index, whether duration timing starts fresh and
        /// whether the "start" event reports "newg" or "midg".
        /// </summary>
        private bool isNewGame;
        /// <summary>
        /// Loaded from the DB in InitComponents and set true on the first natural game over;
        /// nothing in this class sets it back to false, so the "gameover" analytics event is sent
        /// at most once while the stored flag stays true.
        /// </summary>
        private bool gameOverTracked;

        /// <summary>
        /// Created in Init; it times the game across pauses, backgrounding and resumes, and its
        /// totals feed every analytics event that carries a duration.
        /// </summary>
        public GameDurationManager durationManager { get;  internal set; }

        // game move counter
        private int GameMoveCount;
        private readonly string MOVE_COUNT = "GameMoveCount";

        // flipAnimation
        private bool isFlipAnimationPlaying;
        /// <summary>
        /// Restored from the saved game, so a resumed game keeps the single rewarded continue it
        /// may already have used.
        /// </summary>
        private bool usedRvContinue;

        private bool bannerShowRequested = false;
        /// <summary>
        /// Handle of the pending 15-second banner retry; it is kept so ShowBanner, HideBanner and a
        /// successful show can cancel it, which leaves at most one retry pending.
        /// </summary>
        private LTDescr bannerLoadToken;
        private LTDescr rewardedVideoLoadToken;
        /// <summary>
        /// Set by the first successful banner; after that, banner failures no longer schedule
        /// retries.
        /// </summary>
        private bool bannerFirstTimeLoaded = false;
        private bool isBannerVisible = false;

        /// <summary>
        /// Order matters: the duration manager must exist before InitComponents, because StartGame
        /// calls BeginGameDuration on it, and the grid and tray must exist before UpdateBoard reads
        /// them.
        /// </summary>
        public void Init(GameData gameData, bool newGame)
        {
            // If consent was still unanswered when StartGame asked for the banner, this listener
            // shows it once the consent service has booted.
            EventDispatcher.AddEventListener("gdpr-boot-complete", continueInitAfterGDPRServiceBootComplete);

            durationManager = new GameDurationManager();

            _gameStart = Util.GetTime();
            isNewGame = newGame;

            // Sends a high-score event left pending by an earlier session before this game can
            // raise a new one.
            ProcessHighScoreTrackEvent();

            if (isNewGame)
            {
                IncreaseGameIndex();
            }

            InitComponents(gameData);

            UpdateBoard();

            UIBridge.AddListener(UIEvent.BackClicked, UpdateScoreDBWhenBackClicked);
            UIBridge.AddListener(UIEvent.PauseClicked, OnPauseClicked);
            UIBridge.AddListener(UIEvent.PauseMenuDismissed, OnPauseMenuDismissed);

            GameServices.GetAdvertising().AddListener(AdEvent.BANNER_SHOWN, HandleBannerShown, false);
            GameServices.GetAdvertising().AddListener(AdEvent.BANNER_FAILED, HandleBannerFailed, false);
            GameServices.GetAdvertising().AddListener(AdEvent.BANNER_CLICKED, HandleBannerFailed, false);
        }

        /// <summary>
        /// Goes straight to the advertising service and does not pass through the settings and
        /// consent checks in ShowBanner.
        /// </summary>
        private void continueInitAfterGDPRServiceBootComplete(string i_eventtype, Dictionary<string, object> i_eventpayload)
        {
            GameServices.GetAdvertising().ShowBanner();
        }

        public static float GetCubeSize()
        {
            return CUBESIZE;
        }

        public static float GetSpacing()
        {
            return SPACING;
        }

        public Assets.Scripts.Game.Component.MBus.MessageBus GetMessageBus()
        {
            return _messageBus;
        }

        /// <summary>
        /// Both sizes scale with the grid's largest margin: a margin of 6 gives a camera size of 12
        /// and a drag shift of 2.
        /// </summary>
        public float GetCameraSize()
        {
            return _grid.GetMaxMargin() * 2;
        }

        public float GetDragShift()
        {
            return _grid.GetMaxMargin() / 3;
        }

        public bool IsPlacementAvailable(Component.Pieces.Piece piece)
        {
            return _grid.IsPlacementAvailable(piece);
        }

        /// <summary>
        /// Every successful placement counts as one move before the board is re-evaluated.
        /// </summary>
        public void OnPiecePlaced()
        {
            GameMoveCount++;
            UpdateBoard();
        }

        public void SaveMoveCount()
        {
            GameServices.GetDB().SetInt(MOVE_COUNT, GameMoveCount);
        }

        public void ResetMoveCount()
        {
            GameMoveCount = 0;
            GameServices.GetDB().SetInt(MOVE_COUNT, 0);
        }

        public void OnPieceRemovedFromTray()
        {
            UpdateBoard();
        }

        /// <summary>
        /// Starting a new game also clears the star count tracked per game.
        /// </summary>
        public static void IncreaseGameIndex()
        {
            int i = GameServices.GetDB().GetInt(GAME_INDEX) + 1;
            GameServices.GetDB().SetInt(GAME_INDEX, i); // No need to save after incerement, it will save after game over
            GameServices.GetStarService().ResetStarCountPerGame();
        }

        /// <summary>
        /// Defaults to 1 when no index has been stored yet.
        /// </summary>
        public static int GetGameIndex()
        {
            return GameServices.GetDB().GetInt(GAME_INDEX, 1);
        }

        /// <summary>
        /// Adds to the persisted total and writes it to storage at once; with 5 lines stored,
        /// clearing 2 together stores 7.
        /// </summary>
        public static void IncreaseDestroyLineCount(int totalLine = 1)
        {
            int i = GetDestroyLineCount();
            GameServices.GetDB().SetInt(DESTROY_LINE, i + totalLine);
            GameServices.GetDB().PersistData();
        }
        public static int GetDestroyLineCount()
        {
            return GameServices.GetDB().GetInt(DESTROY_LINE);
        }
        public static void ResetDestroyLineCount()
        {
            GameServices.GetDB().SetInt(DESTROY_LINE, 0);
            GameServices.GetDB().PersistData();
        }

        public static void SetHighScoreEventFlag()
        {
            GameServices.GetDB().SetBool(HIGHSCORE_EVENT_FLAG, true);
            GameServices.GetDB().PersistData();
        }

        public static void RemoveHighScoreEventFlag()
        {
            GameServices.GetDB().SetBool(HIGHSCORE_EVENT_FLAG, false);
            GameServices.GetDB().PersistData();
        }

        public static bool HasHighScoreEventFlag()
        {
            return GameServices.GetDB().GetBool(HIGHSCORE_EVENT_FLAG, false);
        }

        /// <summary>
        /// Reports the stored high score rather than the current game's score; the two match only
        /// after UpdateScoreDB has recorded a new best.
        /// </summary>
        public static void SendHighScoreTrackEvent()
        {
            var eventParams = new Dictionary<string, string> { { "score", GameServices.GetHighScore().GetHighScore().ToString() } };
            GameServices.GetAnalytics().TrackEvent("highscore", eventParams);
        }

        /// <summary>
        /// Sends a pending high-score event at most once: the flag is cleared right after sending,
        /// and UpdateScoreDB sets it again only on a later new best.
        /// </summary>
        public static void ProcessHighScoreTrackEvent()
        {
            if (HasHighScoreEventFlag())
            {
                SendHighScoreTrackEvent();
                RemoveHighScoreEventFlag();
            }
        }

        /// <summary>
        /// Lines are cleared first so that the published score and the saved snapshot reflect the
        /// cleared grid; the game-over check runs after the save, and the last-activity time is
        /// refreshed at the end.
        /// </summary>
        public void UpdateBoard()
        {
            _grid.HitComplete();
            UpdateUI();
            SaveMoveCount();
            GameServices.GetGameSettings().SaveGame(GetGameData());
            CheckGameOver();
            durationManager.SaveLastActivity();
        }

        public void UpdateUI()
        {
            UIBridge.PublishEvent(GameEvent.ScoreUpdate, new Dictionary<string, object> { { "score", _scoreController.GetScore() } });
        }

        /// <summary>
        /// An empty tray is refilled with three pieces before the fit check, so game over is
        /// declared only when no piece of the current batch fits anywhere on the grid.
        /// </summary>
        private void CheckGameOver()
        {
            if (_pieceTray.GetPieceCount() == 0)
            {
                _pieceTray.NewBatch(3);
            }

            bool hasAvailableMove = _pieceTray.HasAvailableMove(_grid);
            if (!hasAvailableMove)
            {
                // use custom game over sound fx for new highscore if new high score
                // check  _scorecontroller score with highest available score
                // to determine if new high score
                if (_scoreController.GetScore() > GameServices.GetHighScore().GetHighScore())
                {
                    // The score must be strictly above the stored best to play the high-score
                    // sound; equalling it plays the normal one.
                    GameServices.GetAudio().PlayEffect("gameover_highscore");
                }
                else
                {
                    GameServices.GetAudio().PlayEffect("gameover");
                }
                // Game over always goes through TryContinueRv, which decides between the continue
                // panel and the real game over.
                TryContinueRv(back: false, gameOver: true, didRestart: false);
            }
        }

        private void ClearDistances()
        {
            _grid.ClearDistances();
        }

        /// <summary>
        /// Adds the controller component only if none exists, so repeated calls never stack
        /// controllers.
        /// </summary>
        public void EnableControls()
        {
            if (_controller == null)
            {
                _controller = gameObject.AddComponent<Component.Pieces.Controller>();
                _controller.Init(this);
            }
        }

        /// <summary>
        /// The controller's own teardown runs before the Unity component is removed, and the field
        /// is cleared so EnableControls can attach a new one later.
        /// </summary>
        public void DisableControls()
        {
            if (_controller != null)
            {
                _controller.Destroy();
                Destroy(_controller);
                _controller = null;
            }
        }

        private void InitComponents(GameData gameData)
        {
            // The bus must exist before the controllers, because each one is constructed with it.
            _messageBus = new Component.MBus.MessageBus();
            GetMessageBus().Subscribe(Topic.BlocksPlace, this);
            GetMessageBus().Subscribe(Topic.DestroyLine, this);
            GetMessageBus().Subscribe(Topic.ScoreUpdate, this);
            GetMessageBus().Subscribe(Topic.PieceTrayNew, this);
            GetMessageBus().Subscribe(Topic.PieceTrayRemove, this);
            // The saved score comes as an AddScore once the controller is stored: its 1000-point
            // report reads the score back through this board.
            _scoreController = new Component.Controllers.ScoreController(_messageBus, 0, this);
            _messageBus.Publish(new Event(Topic.AddScore, this, new Dictionary<string, object> { { "score", gameData.StartingScore } }));
            // The achievements controller receives the bus only after the restored score has been
            // published, so that restore event is sent before it exists.
            _achievementsController = new Assets.Scripts.Game.Component.Controllers.AchievementsController(_messageBus);
            // Star stuff
            if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1)
            {
                ContinueGamePanel.Instance.SetBoardParameters(this, _messageBus);
            }

            // Read before the grid and tray are built; GameOver uses it to keep the "gameover"
            // event to one sending.
            gameOverTracked = GameServices.GetDB().GetBool(GAME_OVER_TRACKED, false);
            _grid = Component.Grid.Grid.NewGrid(gameData.InitialBlocks, this);
            // The tray sits below the grid at one and a half times the grid's largest margin; a
            // margin of 4 puts it at y = -6.
            _pieceTray = Component.Pieces.PieceTray.NewPieceTray(gameData.Pieces, gameData.CurrentPieces, this, new Vector3(0, -_grid.GetMaxMargin() * 3 / 2, 0));
            usedRvContinue = gameData.UsedRvContinue;
            StartGame();
        }

        /// <summary>
        /// Resumed games reload the stars already earned in that game, while new games had theirs
        /// reset by IncreaseGameIndex.
        /// </summary>
        private void StartGame()
        {
            durationManager.BeginGameDuration(isNewGame);
            // Restores the move count saved by the last UpdateBoard, so a resumed game keeps
            // counting from there.
            GameMoveCount = GameServices.GetDB().GetInt(MOVE_COUNT);
            _gameInProgress = true;
            EnableControls();
            UIBridge.PublishEvent(GameEvent.GameStarted);
            if (!isNewGame)
            {
                GameServices.GetStarService().LoadStarEarnPerGame();
            }

            var eventParams = new Dictionary<string, string> {
                { "type", isNewGame ? "newg" : "midg" },
                { "skin_id", GameServices.GetThemeService().GetCurrentTheme().ToString() }
            };

            if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1)
            {
                eventParams.Add("star_count", GameServices.GetStarService().GetStarCount().ToString());
            }
            GameServices.GetAnalytics().TrackEvent("start", eventParams);
            ShowBanner();
        }

        GDPRManager gdprManager;
        /// <summary>
        /// Does nothing while ads are disabled in settings; otherwise it drops any pending retry
        /// and shows the banner unless the user is in the EEA and has not yet answered the consent
        /// prompt. In that case the gdpr-boot-complete listener from Init shows it later.
        /// </summary>
        public void ShowBanner()
        {
            if (!GameServices.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED))
            {
                return;
            }
            Debug.Log("Banner show request isbannerShown: " + GameServices.GetAdvertising().IsBannerShown());
            CancelDelayedBannerLoad();
            gdprManager = new GDPRManager();
            if (GameServices.GetGdprClientService().GetConsentStatus() != BrataRen.Framework.Services.DataPolicy.ConsentStatus.NO_RESPONSE || !GameServices.GetGdprClientService().IsEEAUser())
            {
                GameServices.GetAdvertising().ShowBanner();
                bannerShowRequested = true;
            }
        }

        private void HideBanner()
        {
            Debug.Log("Banner hide request");
            CancelDelayedBannerLoad();
            GameServices.GetAdvertising().HideBanner();
            bannerShowRequested = false;
        }

        /// <summary>
        /// LeanTween cancels the pending call by id; the token is cleared so later calls skip it.
        /// </summary>
        private void CancelDelayedBannerLoad()
        {
            if (bannerLoadToken != null)
            {
                LeanTween.cancel(bannerLoadToken.id);
                bannerLoadToken = null;
            }
        }

        /// <summary>
        /// A successful show ends the retry cycle by cancelling any pending retry.
        /// </summary>
        private void HandleBannerShown(AdEvent e, AdEventData data)
        {
            isBannerVisible = true;
            bannerFirstTimeLoaded = true;
            CancelDelayedBannerLoad();
        }

        /// <summary>
        /// Before any banner has loaded, a failure destroys the banner and schedules ShowBanner
        /// again after 15 seconds; the cancel first keeps only one retry pending.
        /// </summary>
        private void HandleBannerFailed(AdEvent e, AdEventData data)
        {
            if (!bannerFirstTimeLoaded)
            {
                ((MoPubAdapter)GameServices.GetAdvertising()).DestroyBanner();
                CancelDelayedBannerLoad();
                bannerLoadToken = LeanTween.delayedCall(15, ShowBanner);
            }
        }

        /// <summary>
        /// Only DestroyLine is acted on; the other topics subscribed in InitComponents fall through
        /// with no effect.
        /// </summary>
        public void OnEvent(Event e)
        {
            switch (e.Topic)
            {
                case Topic.DestroyLine:
                    // The "strings" entry holds one list of blocks per cleared line, so clearing
                    // two lines at once adds 2 to the persisted count.
                    IncreaseDestroyLineCount(((List<List<GridBlock>>)e.Data["strings"]).Count);
                    break;
            }
        }

        /// <summary>
        /// The fill ratio uses floats to avoid integer division: on an 8x8 grid 32 filled cells
        /// give exactly 0.5 and pass, while 31 fail; a grid with no cells gives 0/0 = NaN, which
        /// fails the comparison.
        /// </summary>
        private bool IsContinueAllowed()
        {
            GridBlock[][] blocks = _grid.GetGridBlocks();
            float cellCount = 0;
            float filledCount = 0;
            long duration = durationManager.GetTotalGameDuration();

            for (int i = 0; i < blocks.Length; i++)
            {
                for (int j = 0; j < blocks[i].Length; j++)
                {
                    cellCount++;
                    GridBlock block = blocks[i][j];
                    if (block.GetBlockType() != Component.Blocks.Type.Empty)
                    {
                        ++filledCount;
                    }
                }
            }
            // Only two config values enable the continue; any other string, including an empty
            // one, denies it.
            var activateRewardedPlayButton = GameServices.GetGameConfig().GetString("RewardedContinue_key");

            // The continue is part of the star system: only there does the panel get this board and
            // the rewarded video's reward reach it (InitComponents, UIManager.Init).
            return GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1 &&
                   filledCount / cellCount >= 0.5 && _scoreController.GetScore() >= 300 &&
                   GameServices.GetAdvertising().CanShowRewardedVideo("REWARDED_VID") &&
                   !usedRvContinue && (activateRewardedPlayButton == "rewardedCheckmark" || activateRewardedPlayButton == "rewardedPlaybutton");
        }

        /// <summary>
        /// Duration is paused before anything else so time spent on the panel or on ads is not
        /// counted. Back, restart, or a game over whose continue is not allowed go straight to
        /// GameOver; only a plain game over with continue allowed may show an interstitial and,
        /// half a second later, the continue panel.
        /// </summary>
        public void TryContinueRv(bool back = false, bool gameOver = false, bool didRestart = false)
        {
            durationManager.PauseGameDuration();
            bool isContinueAllowed = IsContinueAllowed();
            if (!gameOver || didRestart || !isContinueAllowed)
            {
                GameOver(back, gameOver, didRestart);
            }
            else
            {
                if (GameServices.GetAdvertising().CanShowInterstitial("INTERSTITIAL"))
                {
                    GameServices.GetAdvertising().ShowInterstitial("INTERSTITIAL");
                }
                LeanTween.delayedCall(0.5f, () =>
                {
                    ContinueGamePanel.Instance.Show();
                    var eventParams = new Dictionary<string, string>();
                    eventParams.Add("step", "visible");
                    SendGameEvent("rewarded_funnel", durationManager.GetTotalGameDuration(), eventParams);
                });
            }
        }

        /// <summary>
        /// Handles three exits: back to the menu (back), restart (didRestart) and a real game over
        /// (gameOver), in any combination the callers pass.
        /// </summary>
        public void GameOver(bool back = false, bool gameOver = false, bool didRestart = false)
        {
            _messageBus.Publish(new Event(Topic.GameOver, this));
            // Only a finished or restarted game completes its duration; going back to the menu
            // just reads the total, so the game can be resumed and keep timing.
            var totalDuration = didRestart || gameOver
                                    ? durationManager.CompleteGameDuration()
                                    : durationManager.GetTotalGameDuration();
            ClearDistances();

            Debug.Log($"[GameOver]: BACK: {(back ? "YES" : "NO")} GAMEOVER: {(gameOver ? "YES" : "NO")} RESTART: {(didRestart ? "YES" : "NO")}");

            // Stars earned this session are reported once and then zeroed, so the next GameOver
            // reports only new earnings.
            if (GameServices.GetStarService().GetStarEarnPerSession() != 0)
            {
                UIManager.Instance.SendEconomyAnalytics("economy_earn", "en", GameServices.GetStarService().GetStarEarnPerSession());
                GameServices.GetStarService().ResetStarEarnPerSession();
            }

            if (back && !gameOver)
            {
                SendGameEvent("backtomenu", totalDuration);
                GameServices.GetStarService().ResetStarCountPerGame();
            }

            if (!back && !didRestart && gameOver)
            {
                SendGameEvent(usedRvContinue ? "rewarded_endgame" : "endgame", totalDuration);
            }

            if (didRestart && !gameOver)
            {
                SendGameEvent("restart", totalDuration);
            }

            // Sent only for a natural end that is not a back navigation, and only while the
            // persisted flag is still false; the flag is stored before the event is sent.
            if (!back && gameOver && !gameOverTracked)
            {
                gameOverTracked = true;
                GameServices.GetDB().SetBool(GAME_OVER_TRACKED, true, true);
                SendGameEvent("gameover", totalDuration);
            }

            // The counters are reset only after the analytics events above, so those events still
            // carry this game's move and line counts.
            if (gameOver || didRestart)
            {
                ResetMoveCount();
                ResetDestroyLineCount();
                GameServices.GetStarService().ResetStarCountPerGame();
            }

            // The high score is recorded before the pending-event check, so a new best from this
            // game is tracked within this same call.
            UpdateScoreDB();
            ProcessHighScoreTrackEvent();
            Game.GetInstance().SaveScreenshotData(GetGameData());
            HideBanner();

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("score", _scoreController.GetScore());
            parameters.Add("isDaily", GameServices.GetChallenge().IsInChallenge());
            // "back" is true only for a real return to the menu; "backRaw" keeps the flag as
            // passed, even when a game over came with it.
            parameters.Add("back", back && !gameOver);
            parameters.Add("backRaw", back);
            parameters.Add("restart", didRestart);
            parameters.Add("gameOver", gameOver);

            // Three cases get an interstitial chance: back without game over, restart without game
            // over, and a plain game over. Any other combination, such as back together with
            // gameOver, publishes GameLost at once.
            if ((back && !gameOver) || (!gameOver && didRestart) || (gameOver && !didRestart && !back))
            {
                new Promise((resolve, reject) =>
                {
                    // When no interstitial is ready the promise resolves at once and GameLost
                    // follows without delay.
                    if (!GameServices.GetAdvertising().CanShowInterstitial("INTERSTITIAL"))
                    {
                        Debug.Log("[Promise] Can't show Interstitial. So Skipping Promise chain.");
                        resolve(parameters);
                    }
                    else
                    {
                        Debug.Log("[Promise] Showing Interstitial.");
                        // After the configured delay, the ad gets 0.5 seconds to report
                        // INTERSTITIAL_SHOWN; if it has not, the listener is removed, the
                        // adapter's interstitial is reset and the flow continues without it. If
                        // the ad does show, the flow continues when it is dismissed.
                        LeanTween.delayedCall(NetConfigManager.INTERSTITIAL_DELAY, (() =>
                        {
                            bool interstitialShowedSuccessfully = false;
                            Action<AdEvent, AdEventData> interstitialShowFailsafe = null;
                            interstitialShowFailsafe = (e, data) =>
                            {

                                interstitialShowedSuccessfully = true;
                            };
                            GameServices.GetAdvertising().AddListener(AdEvent.INTERSTITIAL_SHOWN, interstitialShowFailsafe);

                            LeanTween.delayedCall(0.5f, () =>
                            {
                                if (!interstitialShowedSuccessfully)
                                {
                                    GameServices.GetAdvertising().RemoveListener(AdEvent.INTERSTITIAL_SHOWN, interstitialShowFailsafe);
                                    if (GameServices.GetAdvertising().GetType() == typeof(MoPubAdapter))
                                    {
                                        ((MoPubAdapter)GameServices.GetAdvertising()).ResetInterstitial("INTERSTITIAL");
                                    }
                                    resolve(parameters);
                                }
                            });
                            GameServices.GetAdvertising().AddListener(AdEvent.INTERSTITIAL_DISMISSED, ((e, data) =>
                            {
                                resolve(parameters);
                            }));

                            GameServices.GetAdvertising().ShowInterstitial("INTERSTITIAL", true);
                        }));
                    }
                }).Then(data =>
                {
                    UIBridge.PublishEvent(GameEvent.GameLost, data as Dictionary<string, object>);
                    if (back)
                    {
                        UIBridge.PublishEvent(GameEvent.GoHomeFromGameOverPanel);
                    }
                    else if (!gameOver)
                    {
                        UIBridge.PublishEvent(GameEvent.HideGameOverPanel);
                    }
                });
            }
            else
            {
                Debug.Log("[GameLost");
                UIBridge.PublishEvent(GameEvent.GameLost, parameters);
            }

            // Cleared right away, even when GameLost is still waiting on an interstitial.
            _gameInProgress = false;

            if (gameOver)
            {
                // The saved game is dropped only on a real game over, so back and restart paths
                // keep whatever the last UpdateBoard saved.
                GameServices.GetGameSettings().ClearSave();
                GameServices.GetStarService().ResetStarCountPerGame();
            }
        }

        private void UpdateScoreDBWhenBackClicked(string iEventType, Dictionary<string, object> iEventPayload)
        {
            UpdateScoreDB();
        }

        /// <summary>
        /// Challenge games never touch the high score. Outside them, only a strictly higher score
        /// is recorded, and the pending-event flag is written only if it is not already set.
        /// </summary>
        public void UpdateScoreDB()
        {
            int score = _scoreController.GetScore();
            long highScore = GameServices.GetHighScore().GetHighScore();

            if (!GameServices.GetChallenge().IsInChallenge() && score > highScore)
            {
                GameServices.GetHighScore().NewScore(score);
                if (!HasHighScoreEventFlag())
                {
                    SetHighScoreEventFlag();
                }
            }
        }


        /// <summary>
        /// Tears down in the reverse order of Init: removes the GDPR, ad and UI listeners,
        /// unsubscribes from the bus, destroys the grid and tray, then removes the game object and
        /// frees unused assets.
        /// </summary>
        public void Destroy()
        {
            EventDispatcher.RemoveEventListener("gdpr-boot-complete", continueInitAfterGDPRServiceBootComplete);
            GameServices.GetAdvertising().RemoveListener(AdEvent.BANNER_SHOWN, HandleBannerShown);
            GameServices.GetAdvertising().RemoveListener(AdEvent.BANNER_FAILED, HandleBannerFailed);
            GameServices.GetAdvertising().RemoveListener(AdEvent.BANNER_CLICKED, HandleBannerFailed);
            // A board left for the menu must stop timing the next game's pauses.
            UIBridge.RemoveListener(UIEvent.BackClicked, UpdateScoreDBWhenBackClicked);
            UIBridge.RemoveListener(UIEvent.PauseClicked, OnPauseClicked);
            UIBridge.RemoveListener(UIEvent.PauseMenuDismissed, OnPauseMenuDismissed);

            GetMessageBus().Unsubscribe(Topic.BlocksPlace, this);
            GetMessageBus().Unsubscribe(Topic.DestroyLine, this);
            GetMessageBus().Unsubscribe(Topic.ScoreUpdate, this);
            GetMessageBus().Unsubscribe(Topic.PieceTrayNew, this);
            GetMessageBus().Unsubscribe(Topic.PieceTrayRemove, this);

            if (_grid != null)
            {
                _grid.Destroy();
            }

            if (_pieceTray != null)
            {
                _pieceTray.Destroy();
            }

            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Unity calls this when the app goes to or returns from the background, so time spent away
        /// is left out of the game duration.
        /// </summary>
        public void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                durationManager.PauseGameDuration();
            }
            else
            {
                durationManager.ContinueGameDuration();
            }
        }

        public bool InProgress()
        {
            return _gameInProgress;
        }

        /// <summary>
        /// Builds a new snapshot on each call; it is what UpdateBoard saves and what GameOver
        /// passes on for the screenshot, and it carries the continue flag so a resumed game keeps
        /// it.
        /// </summary>
        public GameData GetGameData()
        {
            return new GameData
            {
                InitialBlocks = _grid.GetCurrentBlocks(),
                Pieces = _pieceTray.GetPieces(),
                CurrentPieces = _pieceTray.GetCurrentPieces(),
                StartingScore = _scoreController.GetScore(),
                UsedRvContinue = usedRvContinue
            };
        }

        /// <summary>
        /// Duration arrives in milliseconds and is reported in seconds to one decimal: 83456
        /// becomes 83.5. Keys in extraData must not repeat a base key, since Dictionary.Add throws
        /// on duplicates.
        /// </summary>
        public void SendGameEvent(string type, long totalGameDuration, Dictionary<string, string> extraData = null)
        {
            var parameters = new Dictionary<string, string> {
                { "score", _scoreController.GetScore().ToString() },
                { "duration", Math.Round(totalGameDuration / 1000.0, 1).ToString() },
                { "moves_count", GameMoveCount.ToString() },
                { "skin_id", GameServices.GetThemeService().GetCurrentTheme().ToString() },
                { "lines_cleared", GetDestroyLineCount().ToString() }
            };

            if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1)
            {
                parameters.Add("star_earn", GameServices.GetStarService().GetStarCountPerGame().ToString());
                parameters.Add("star_count", GameServices.GetStarService().GetStarCount().ToString());
            }
            if (extraData != null)
            {
                foreach (KeyValuePair<string, string> entry in extraData)
                {
                    parameters.Add(entry.Key, entry.Value);
                }
            }
            GameServices.GetAnalytics().TrackEvent(type, parameters);
        }

        private void OnPauseClicked(string iEventType, Dictionary<string, object> iEventPayload)
        {
            durationManager.PauseGameDuration();
        }

        private void OnPauseMenuDismissed(string iEventType, Dictionary<string, object> iEventPayload)
        {
            durationManager.ContinueGameDuration();
        }

        /// <summary>
        /// Marking the continue as used makes IsContinueAllowed refuse any second one in this game.
        /// </summary>
        public void ContinueAfterRv()
        {
            usedRvContinue = true;
            FlipAnimation();
        }

        /// <summary>
        /// Called by the delayed call that FlipAnimation schedules; the GameContinue event goes out
        /// before the grid and tray change.
        /// </summary>
        public void FlipAnimationEnd()
        {
            isFlipAnimationPlaying = false;

            // raise game continue event for acheivements 'not to die'
            _messageBus.Publish(new Event(Topic.GameContinue, this));
            // The lines the flip filled are cleared before new pieces are dealt to fit the board;
            // the board is updated after them: checked with the old ones, the game would end again.
            _grid.HitComplete();
            // Passing the grid lets the tray pick its new pieces against the board as it stands
            // after the flip.
            _pieceTray.Reset(true, _grid); // reset all pieces and disable drag until everything stopped
            UpdateBoard();
        }

        /// <summary>
        /// Flips every block in a diagonal wave, delayed by (i + j) / 10 seconds. On an 8x8 grid
        /// the last block starts at 1.4 s, and the end call waits 1.4 + 0.3 + 1 = 2.7 s.
        /// </summary>
        public void FlipAnimation()
        {
            isFlipAnimationPlaying = true;
            GridBlock[][] blocks = _grid.GetGridBlocks();
            float delay;
            float duration = 0.3f;
            float maxDelay = 0;

            for (int i = 0; i < blocks.Length; i++)
            {
                // The inner bound reuses the row count, so each row is read with as many columns
                // as there are rows.
                for (int j = 0; j < blocks.Length; ++j)
                {
                    GridBlock block = blocks[i][j];
                    delay = (i + j) / 10f;
                    block.FlipAnimation(delay, duration);

                    if (delay > maxDelay)
                        maxDelay = delay;
                }
            }
            maxDelay += duration;
            ++maxDelay;

            LeanTween.delayedCall(maxDelay, FlipAnimationEnd);
        }

        /// <summary>
        /// Stays true from the start of FlipAnimation until FlipAnimationEnd runs.
        /// </summary>
        public bool IsFlipAnimationPlaying()
        {
            return isFlipAnimationPlaying;
        }
    }
}
