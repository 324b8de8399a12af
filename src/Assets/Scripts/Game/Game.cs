/*
 * Boots the game on Awake by setting the frame rate, turning off multi-touch and initializing the
 * context and services, then loads config and runs OnStart only from the services' completion
 * callback. OnStart registers the static instance, follows theme changes and waits for the game
 * config before InitStart runs. InitStart either leaves startup to old-data migration or builds
 * the UI canvas and resumes any saved game, then subscribes to UI bridge events. The current
 * Board, created in StartGame and destroyed in EndGame, is the shared state: its presence defines
 * game mode, and the quit, pause and focus callbacks save it or forward to it.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Data;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.DataPolicy;
using UnityEngine;
using Util = BrataRen.Framework.Util;
using ConsentStatus = BrataRen.Framework.Services.DataPolicy.ConsentStatus;

namespace Assets.Scripts.Game
{
    public class Game : MonoBehaviour
    {
        void Awake()
        {
            Application.targetFrameRate = 60;
            Input.multiTouchEnabled = false;
            ContextInitializer.Initialize();
            // Everything in this callback waits for services to finish, which is why the quit,
            // focus and pause callbacks return early until _isStarted is set.
            GameServices.Initialize(() =>
            {
                Config.Initialize();
                OnStart();
            });
        }

        /// <summary>
        /// The payload value is cast directly, so it must hold a ConsentStatus under that key;
        /// statuses other than ACCEPT and DENY change nothing.
        /// </summary>
        private void OnGDPRConsentChange(string i_eventtype, Dictionary<string, object> i_eventpayload)
        {
            if (!i_eventpayload.ContainsKey("gdpr-consent-change-payload-concent-status"))
                return;

            ConsentStatus consentStatus = (ConsentStatus) i_eventpayload["gdpr-consent-change-payload-concent-status"];
            Debug.Log("Consent Status Changed To : " + consentStatus);
            var gdprManager = new GDPRManager();
            if (consentStatus == ConsentStatus.ACCEPT)
            {
                gdprManager.GrantConsent();
            }
            else if (consentStatus == ConsentStatus.DENY)
            {
                gdprManager.RevokeConsent();
            }
        }

        /// <summary>
        /// Called from the listener added in OnStart on each theme change, and once directly there
        /// to apply the current theme.
        /// </summary>
        private void OnThemeChange()
        {
            Camera.main.backgroundColor = GameServices.GetThemeService().GetBackgroundColor();
        }

        /// <summary>
        /// Assigned only in OnStart, so it stays null until services have finished initializing.
        /// </summary>
        static Game _instance;
        public static Game GetInstance()
        {
            return _instance;
        }

        void OnApplicationQuit()
        {
            if (!_isStarted)
            {
                return;
            }

            // The game is saved before GameServices.Destroy because SaveInProgress writes through
            // the game settings service.
            SaveInProgress();
            GameServices.Destroy();
        }

        public void OnApplicationFocus(bool focused)
        {
            if (!_isStarted)
            {
                return;
            }

            if (!focused)
            {
                SendNecessaryAnalyticsEvents();
            }
        }

        private void OnApplicationPause(bool pauseState)
        {
            if (!_isStarted)
            {
                return;
            }

            // The board is told about the pause first; then a pause saves the running game and a
            // resume posts the stored high score to the game service.
            if (_board != null)
            {
                _board.OnApplicationPause(pauseState);
            }
            if (pauseState)
            {    
                SaveInProgress();
            }
            else 
            {
                GameServices.GetGameService().postScore(GameServices.GetHighScore().GetHighScore());
            }
        }

        void SaveInProgress()
        {
            // Only a game still in progress and not in the middle of a flip animation is written;
            // the move count is stored before the game data is saved.
            if (_board != null && _board.InProgress() && !_board.IsFlipAnimationPlaying())
            {
                _board.SaveMoveCount();
                GameServices.GetGameSettings().SaveGame(_board.GetGameData(), true);
                _board.UpdateScoreDB();
            }
        }

        void SendNecessaryAnalyticsEvents()
        {
            // Stars earned this session go out as one economy event and the counter is reset, so
            // the next loss of focus reports only new earnings; a zero count sends nothing.
            if (GameServices.GetStarService().GetStarEarnPerSession() != 0)
            {
                UIManager.Instance.SendEconomyAnalytics("economy_earn", "en", GameServices.GetStarService().GetStarEarnPerSession());
                GameServices.GetStarService().ResetStarEarnPerSession();
            }
        }

        void OnStart()
        {
            _isStarted = true;
            _instance = this;

            GameServices.GetThemeService().AddListener(OnThemeChange);
            OnThemeChange();

            // When the config is not ready yet, InitStart is deferred to the ready listener
            // instead of being called here.
            if (!GameServices.GetGameConfig().IsReady())
            {
                Debug.Log("^^^^^ check migration start OnGameConfigReady add listener");
                GameServices.GetGameConfig().AddReadyListener(OnGameConfigReady);
            }
            else 
            {
                Debug.Log("^^^^^ check migration start InitStart ");
                InitStart();
            }
        }

        private void OnGameConfigReady()
        {
            // The listener removes itself before starting, so each registration leads to one
            // InitStart.
            GameServices.GetGameConfig().RemoveReadyListener(OnGameConfigReady);
            InitStart();
            Debug.Log("^^^^^ check migration OnGameConfigReady InitStart ");
        }

        private void InitStart()
        {
            Debug.Log("^^^^^ check migration init start");
            // When CheckMigration returns true the UI is not built here; the UI bridge listeners
            // below are added in both cases.
            if (!OldDataMigration.CheckMigration())
            {
                bool hasSave = GameServices.GetGameSettings().HasSavedGame();
                InitUi(hasSave);
                Debug.Log("^^^^^ check migration InitStart init ui");
                if (hasSave)
                {
                    LoadSaved();
                }
            }
            else 
            {
                Debug.Log("^^^^^ check migration InitStart don't init ui");
            }
            UIBridge.AddListener(UIEvent.PlayClicked, OnPlayClicked);
            UIBridge.AddListener(UIEvent.UIEnableChanged, OnUiEnableChange);
            UIBridge.AddListener(UIEvent.EndGame, OnUserEndGame);
        }

        void LoadSaved()
        {
            // The save is resumed as a continued game (newGame false) and then cleared, so it
            // loads once; a later SaveInProgress writes a fresh one.
            StartGame(null,GameServices.GetGameSettings().GetSavedGameData(),false);
            GameServices.GetGameSettings().ClearSave();
            
        }

        private void OnUiEnableChange(string iEventType,  Dictionary<string, object> iEventPayload)
        {
            // The payload must carry a bool under isEnabled even outside game mode, since the cast
            // runs first; an enabled UI disables board controls and a disabled one re-enables
            // them.
            if ((bool) iEventPayload["isEnabled"] && IsCurrentlyInGameMode())
            {
                _board.DisableControls();
            }
            else if (IsCurrentlyInGameMode())
            {
                _board.EnableControls();
            }
        }

        const string RESOURCE_KEY_CANVAS = "UI/Prefabs/Canvas";
        const string RESOURCE_KEY_CANVAS_STAR_SYSTEM = "UI/Prefabs/CanvasStarSystem";

        public GameObject splash;
        public void InitUi(bool hasSave)
        {
            splash.SetActive(false);
            GameObject canvasPrefab;
            // A config value of 1 picks the star-system canvas; any other value picks the plain
            // canvas.
            if (GameServices.GetGameConfig().GetInt("StarSystemEnabled") == 1)
            {
                canvasPrefab = Resources.Load<GameObject>(RESOURCE_KEY_CANVAS_STAR_SYSTEM);
            }
            else
            {
                canvasPrefab = Resources.Load<GameObject>(RESOURCE_KEY_CANVAS);
            }

            GameObject canvasInstance = Instantiate(canvasPrefab, Vector3.zero, Quaternion.identity);
            // UIManager is found among the canvas's children and told whether a saved game exists.
            canvasInstance.GetComponentInChildren<UIManager>().Init(hasSave);
        }

        void OnDestroy()
        {
            UIBridge.RemoveListener(UIEvent.PlayClicked, OnPlayClicked);
        }

        void OnPlayClicked(string iEventType, Dictionary<string, object> parameters)
        {
            bool didRestart = false;
            bool gameOver = false;
            // Outside game mode the new game starts at once; in game mode the current board is
            // ended first and the new game starts from a one-shot GameLost listener, so the
            // parameters must then hold a bool under restart.
            if (IsCurrentlyInGameMode())
            {
                Debug.Log("[Currently in game mode.");
                didRestart = (bool)parameters["restart"];
                gameOver = parameters.ContainsKey("gameOver") && (bool)parameters["gameOver"];
                // Declared before it is assigned so the lambda can refer to itself when
                // unsubscribing.
                EventDispatcher.EventDispatchAction startGameHandler = null;
                startGameHandler = (type, data) =>
                {
                    Debug.Log("[Currently game lost handler worked.");
                    // The start goes through Util.DelayedCall with zero delay instead of running
                    // inside the event handler.
                    Util.Util.DelayedCall(0, () =>
                    {
                        StartNewGame(parameters,didRestart);
                    });
                    UIBridge.RemoveListener(GameEvent.GameLost, startGameHandler);
                };
                // Subscribed before EndGame runs so the listener is already in place for any
                // GameLost published while the board ends.
                UIBridge.AddListener(GameEvent.GameLost, startGameHandler);
                EndGame(false, gameOver, didRestart);
            }
            else
            {
                StartNewGame(parameters, didRestart);
            }
        }

        private void StartNewGame(Dictionary<string, object> parameters , bool didRestart)
        {
            Debug.Log("[Currently staring new game.");
            bool hasLastGameData = GetLastBoardGameData() != null;
            // Outside game mode didRestart stays false, so data kept from a backed-out game
            // resumes with newGame false; with no kept data the default data starts with newGame
            // true.
            bool newGame = didRestart ? true : hasLastGameData ? false : true;
            StartGame(parameters,hasLastGameData ? GetLastBoardGameData() : GameServices.GetGameSettings().GetDefaultGameData(), newGame);
        }

        void EndGame(bool back = false, bool gameOver = false, bool didRestart = false)
        {
            _board.UpdateScoreDB();
            // Kept data is cleared first and replaced below only when the game neither ended in
            // game over nor was restarted.
            ClearLastBoardGameData();
            if (_board != null)
            {
                // The screenshot copy is taken whenever a board exists, including after game over.
                SaveScreenshotData(_board.GetGameData());
            }
            
            if (_board != null && !gameOver && !didRestart)
            {
                _lastBoardGameData = _board.GetGameData();
                _board.SaveMoveCount();
            }

            // Backing out of an unfinished game also saves it in progress.
            if (back && !gameOver)
            {
                SaveInProgress();
            }

            // GameOver runs before Destroy, and nulling the field last is what ends game mode for
            // IsCurrentlyInGameMode.
            _board.GameOver(back, gameOver,didRestart);
            _board.Destroy();
            _board = null;
        }
        
        public bool IsCurrentlyInGameMode()
        {
            return _board != null;
        }

        public Board GetCurrentBoard()
        {
            return _board;
        }

        void OnUserEndGame(string iEventType, Dictionary<string, object> iEventPayload)
        {
            if (!IsCurrentlyInGameMode())
            {
                return;
            }

            // Missing back or gameOver keys default to false; restart is never passed from here,
            // so it stays false.
            bool back = iEventPayload.ContainsKey("back") ? (bool)iEventPayload["back"] : false;
            bool gameOver = iEventPayload.ContainsKey("gameOver") ? (bool)iEventPayload["gameOver"] : false;
            EndGame(back, gameOver);
        }
        
        /// <summary>
        /// A non-null board is what IsCurrentlyInGameMode reports as game mode.
        /// </summary>
        private Board _board;
        /// <summary>
        /// Data of the last board that ended without game over or restart, which StartNewGame
        /// resumes from.
        /// </summary>
        private GameData _lastBoardGameData;

        public void SaveScreenshotData(GameData data)
        {
            _lastBoardGameDataScreenshot = data;
        }

        public GameData GetLastBoardGameDataForScreenshot()
        {
            return _lastBoardGameDataScreenshot;
        }

        public GameData GetLastBoardGameData()
        {
            return _lastBoardGameData;
        }

        /// <summary>
        /// Snapshot of the last ended board, kept until the next StartGame clears it.
        /// </summary>
        private GameData _lastBoardGameDataScreenshot;

        public void ClearLastBoardGameData()
        {
            _lastBoardGameData = null;
        }

        public void StartGame(Dictionary<string, object> parameters,GameData gameData,bool newGame)
        {
            // Prepares the interstitial under the INTERSTITIAL tag that MoPubAdConfig defines.
            GameServices.GetAdvertising().PrepareInterstitial("INTERSTITIAL");
            _lastBoardGameDataScreenshot = null;
            // Both kept data fields are cleared, so a board ended earlier can no longer be resumed
            // once a new one starts.
            ClearLastBoardGameData();

            GameObject boardObject = new GameObject("Board");
            boardObject.transform.parent = gameObject.transform;
            _board = boardObject.AddComponent<Board>();
            _board.Init(gameData,newGame);
            // A non-null CurrentPieces marks a saved board, which publishes LoadFromSave and
            // refreshes the score; otherwise a clean start is published.
            if (gameData.CurrentPieces != null)
            {
                UIBridge.PublishEvent(UIEvent.LoadFromSave);
                _board.UpdateScoreDB();
            }
            else
            {
                UIBridge.PublishEvent(UIEvent.GameCleanStart);
            }

            SetOrthoSize();
            // Every game started here is marked as outside a challenge.
            GameServices.GetChallenge().SetIsInChallenge(false);
        }

        void SetOrthoSize() 
        {
            float ratio = (float)Screen.height / (float)Screen.width;
            ratio = Mathf.Max(ratio, 1.8f); // example: When Ipad is rotated to horizontal mode, my engine breaks, so i force it to be vertical

            // Example: a 1080x1920 screen gives a ratio of 1.78, raised to 1.8, so a board camera
            // size of 10 yields 10 * 1.8 * 0.5 * 1.1 = 9.9.
            Camera.main.orthographicSize = _board.GetCameraSize()* ratio * 0.5f * 1.1f;
        }

        /// <summary>
        /// Set only in OnStart and never reset.
        /// </summary>
        private bool _isStarted = false;
    }
}
