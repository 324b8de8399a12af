/*
 * Supplies integer and string settings by key, answering from A/B test variant values when it has
 * them and from built-in defaults otherwise. On start it records whether this is the first launch,
 * loads persisted values that differ from the defaults, then processes the registered test. A
 * registered test with non-empty variant data replaces the override table and is written to the
 * "gameConfig" file; with no registered test the defaults are written there instead. After
 * processing it marks itself ready and calls its ready listeners, and the A/B test callbacks reach
 * the same path through OnABTestReady, so processing can run more than once.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Util;
using BrataRen.Framework.GGAnalytics.SDK;
using UnityEngine;

namespace BrataRen.Framework.Services.GameConfig
{
    public class GameConfigProvider : IGameConfig
    {
        private const string KEY_IS_FIRST_LAUNCH = "GameConfigProvider_isFirstLaunch?";
        /// <summary>
        /// Static so IsFirstLaunch can be read without an instance; it is set each time Start runs.
        /// </summary>
        private static bool _isFirstLaunch;

        /// <summary>
        /// Override table consulted before _defaults in GetConfig; stays null until persisted
        /// values that differ from the defaults, or variant data, arrive.
        /// </summary>
        private Dictionary<string, object> _abTest;
        private bool _isReady;

        /// <summary>
        /// Keeps the last known values between sessions; each Set call below passes false, and one
        /// Write follows each loop.
        /// </summary>
        private readonly DictionaryFile _persist = new DictionaryFile("gameConfig", string.Empty, string.Empty);
        private readonly List<Action> _readyListeners = new List<Action>();
        
        /// <summary>
        /// Every key here must also be in _defaultsTypes, because GetPersistedABTestValues indexes
        /// that table with each default key.
        /// </summary>
        private static readonly Dictionary<string, object> _defaults = new Dictionary<string, object>()
    {
        {"TrashCan", 0},
        {"StarSystemEnabled", 0},
        {"Social", 0},
        {"VideoCPM", 15},
        {"IntersCPM", 3},
        {"ThemePriceVariant", 1},
        {"Themes", 1},

        {"StarRewardPerAdVideo", 15},
        {"IngameScorePerStar", 100},
        {"StarTier1Cost", 250},
        {"StarTier2Cost", 500},
        {"StarTier3Cost", 1000},
        {"StarTier4Cost", 2000},
        {"StarTier5Cost", 3000},
        {"Inter_key", ""},
        {"RewardedContinue_key", ""}
    };

    /// <summary>
    /// Chooses per key whether the persisted file is read as an integer or as a string.
    /// </summary>
    private static readonly Dictionary<string, Type> _defaultsTypes = new Dictionary<string, Type>()
    {
        { "TrashCan", typeof(int) },
        { "Themes", typeof(int) },
        { "Social", typeof(int) },
        { "VideoCPM", typeof(int) },
        { "IntersCPM", typeof(int) },
        { "ThemePriceVariant", typeof(int) },
        { "StarSystemEnabled", typeof(int) },
        {"StarRewardPerAdVideo", typeof(int) },
        {"IngameScorePerStar", typeof(int) },
        {"StarTier1Cost", typeof(int) },
        {"StarTier2Cost", typeof(int) },
        {"StarTier3Cost", typeof(int) },
        {"StarTier4Cost", typeof(int) },
        {"StarTier5Cost", typeof(int) },
        { "Inter_key", typeof(string) },
        { "RewardedContinue_key", typeof(string) },
    };

        public void Awake()
        {
        }

        public void Start()
        {
            // The key marks every launch after the first, which this one is if it is not there yet.
            _isFirstLaunch = !PlayerPrefs.HasKey(KEY_IS_FIRST_LAUNCH);
            PlayerPrefs.SetInt(KEY_IS_FIRST_LAUNCH, 1);
            PlayerPrefs.Save();
            // Persisted values are loaded before processing, so they stay in effect whenever the
            // registered test brings no data to replace them.
            GetPersistedABTestValues();
            OnReady();
        }

        public void GetPersistedABTestValues()
        {
           
            // Only values that differ from the default are kept: a persisted VideoCPM of 15 equals
            // the default and is dropped, while 20 becomes an override.
            var persistedValues = new Dictionary<string, object>();
            foreach(var de in _defaults)
            {
                if (_defaultsTypes[de.Key] == typeof(int))
                {
                    // The default is the fallback, so a key missing from the file reads back as
                    // the default and is not collected.
                    var readValue = _persist.GetInt(de.Key, (int)de.Value);
                    if(readValue != (int)de.Value)
                    {
                       persistedValues[de.Key] = readValue;
                    }
                     
                }
                else if (_defaultsTypes[de.Key] == typeof(string))
                {
                        var readValue = _persist.GetString(de.Key, de.Value.ToString());
                        if (readValue != (string)de.Value)
                        {
                            persistedValues[de.Key] = readValue;
                        }
                } 
            }

            // When nothing differs, _abTest is left as it was rather than replaced.
            if(persistedValues.Count > 0)
            {
                _abTest = new Dictionary<string, object>();
                foreach(var kvp in persistedValues)
                {
                    _abTest[kvp.Key] = kvp.Value;
                }
            }


        }
        /// <summary>
        /// Reruns the whole processing and the listener notification every time it is called.
        /// </summary>
        public void OnABTestReady()
        {
            OnReady();
        }

        private void OnReady()
        {
            ProcessABTest();
        }

        private void ProcessABTest()
        {
            IABTestService abTest = GameServices.GetABTest();

            if (abTest.GetRegisteredTest() != null)
            {
                // Null or empty variant data leaves the current overrides in place, and the
                // provider still becomes ready below.
                var data = abTest.GetRegisteredTest().VariandDataAsDict;
                if (data != null)
                {
                    if (data.Count > 0)
                    {
                        ProcessJsonData(data);
                    }
                }
                
            }
            else
            {
                // With no registered test the defaults are written out, so the next session's
                // GetPersistedABTestValues finds no differing values in the file.
                foreach (var de in _defaults)
                {
                    if (de.Value is int)
                        _persist.SetInt(de.Key, (int)de.Value, false);
                    else if (de.Value is string)
                        _persist.SetString(de.Key, (string)de.Value, false);

                }
                _persist.Write();
                Debug.Log("[GameConfig] No active AB test found, proceeding regardless...");
            }
           
            // Readiness is set and listeners are notified on every branch, including when the
            // variant data is empty.
            _isReady = true;
            NotifyListeners();
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// Override table first, then defaults; a key found in neither throws.
        /// </summary>
        public object GetConfig(string key)
        {
            if (_abTest != null && _abTest.ContainsKey(key))
                return _abTest[key];
            else if (_defaults.ContainsKey(key))
                return _defaults[key];

            throw new Exception("Config Key " + key + " not set");
        }
        
        public int GetInt(string key)
        {
            // Goes through text, so an override stored as a string or another numeric type still
            // parses; a value that is not an integer string makes int.Parse throw.
            return int.Parse(GetConfig(key).ToString());
        }

        public string GetString(string key)
        {
            return GetConfig(key).ToString();
        }

        public bool IsReady()
        {
            return _isReady;
        }

        public void AddReadyListener(Action callback)
        {
            // Duplicate callbacks are ignored, so each runs at most once per notification.
            if(!_readyListeners.Contains(callback))
                _readyListeners.Add(callback);
        }

        public void RemoveReadyListener(Action callback)
        {
            if (_readyListeners.Contains(callback))
                _readyListeners.Remove(callback);
        }

        private void NotifyListeners()
        {
            // The snapshot lets a listener add or remove listeners while it is being called
            // without disturbing the loop.
            var listeners = _readyListeners.ToArray();
            
            foreach (var listener in listeners)
            {
                listener();
            }
        }

        public static bool IsFirstLaunch()
        {
            return _isFirstLaunch;
        }

        private void ProcessJsonData(Dictionary<string, object> parsedObject)
        {
            foreach (var k in parsedObject.Keys)
                Debug.Log("[GameConfigProvider] New config: [" + k + "] : '" + parsedObject[k] + "'");

            // The variant dictionary itself becomes the override table; keys missing from it fall
            // back to the defaults.
            _abTest = parsedObject;

            foreach (var kvp in _abTest)
            {
                // Only int and string values are persisted; values of any other type are used for
                // this session only.
                if (kvp.Value is int)
                    _persist.SetInt(kvp.Key, (int)kvp.Value, false);
                else if (kvp.Value is string)
                    _persist.SetString(kvp.Key, (string)kvp.Value, false);
            }

            _persist.Write();
        }
    }
}
