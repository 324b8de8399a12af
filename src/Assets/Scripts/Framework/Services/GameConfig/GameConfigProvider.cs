/*
 * Holds named integer settings that start from built-in defaults and can be overridden by A/B test
 * values. GetDefaults overlays values saved in a local file, and OnReady overlays A/B test values,
 * writes them to that file and notifies ready listeners. Both fold their changes in after the
 * loop, because writing to a dictionary while enumerating it throws. Reads go through GetConfig
 * and fail loudly for a key that is not in the defaults.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Util;

namespace Assets.Scripts.Framework.Services.GameConfig {
  public class GameConfigProvider : GameConfig, Provider {
    /// <summary>
    /// Values double as the current configuration: the overlay steps write into this dictionary, so
    /// after them it no longer holds only defaults.
    /// </summary>
    private readonly Dictionary<string, object> _defaults = new Dictionary<string, object> {
      { "TrashCan", 0 },
      { "Themes", 1 },
      { "Social", 0 },
      { "VideoCPM", 15 },
      { "IntersCPM", 3 },
      { "ThemePriceVariant", 1 }
    };

    /// <summary>
    /// Type for each key in the defaults; only int and string are handled, and a key with any other
    /// type is skipped by both overlay steps.
    /// </summary>
    private readonly Dictionary<string, Type> _defaultsTypes = new Dictionary<string, Type> {
      { "TrashCan", typeof (int) },
      { "Themes", typeof (int) },
      { "Social", typeof (int) },
      { "VideoCPM", typeof (int) },
      { "IntersCPM", typeof (int) },
      { "ThemePriceVariant", typeof (int) }
    };

    private readonly DictionaryFile _persist = new DictionaryFile("gameConfig", string.Empty, string.Empty);
    private readonly List<Action> _readyListeners = new List<Action>();
    /// <summary>
    /// Starts true, so IsReady reports ready before OnReady has run.
    /// </summary>
    private bool _isReady = true;

    public void Awake() {
    }

    public void Start() {
    }

    private void GetDefaults() {
      var changedValues = new Dictionary<string, object>();

      foreach (var pair in _defaults) {
        if (_defaultsTypes[pair.Key] == typeof (int)) {
          changedValues[pair.Key] = _persist.GetInt(pair.Key, (int) pair.Value);
        } else if (_defaultsTypes[pair.Key] == typeof (string)) {
          changedValues[pair.Key] = _persist.GetString(pair.Key, pair.Value.ToString());
        }
      }

      foreach (var pair in changedValues) {
        _defaults[pair.Key] = pair.Value;
      }
    }

    private void OnABTestReady() {
      OnReady();
    }

    private void OnReady() {
      _isReady = true;

      var changedValues = new Dictionary<string, object>();

      foreach (var pair in _defaults) {
        // Keys the A/B test has no value for keep their current values, and nothing is persisted
        // for them.
        if (ServiceLocator.GetABTest().ContainsValueFor(pair.Key)) {
          if (_defaultsTypes[pair.Key] == typeof (int)) {
            var val = ServiceLocator.GetABTest().GetInt(pair.Key);
            changedValues[pair.Key] = val;
            _persist.SetInt(pair.Key, val, false);
          } else if (_defaultsTypes[pair.Key] == typeof (string)) {
            var val = ServiceLocator.GetABTest().GetString(pair.Key);
            changedValues[pair.Key] = val;
            _persist.SetString(pair.Key, val, false);
          }
        }
      }

      foreach (var pair in changedValues) {
        _defaults[pair.Key] = pair.Value;
      }

      // SetInt and SetString are called with false and a single Write follows, so the whole batch
      // is saved at once.
      _persist.Write();

      NotifyListeners();
    }

    public void Destroy() {
    }

    public object GetConfig(string key) {
      if (_defaults.ContainsKey(key)) {
        return _defaults[key];
      }

      // Only keys declared in the defaults exist; any other key throws instead of returning a
      // fallback.
      throw new Exception("Config Key " + key + " not set");
    }

    public int GetInt(string key) {
      // Goes through the string form, so a stored 15 becomes "15" and parses back to 15, while a
      // non-numeric string throws.
      return int.Parse(GetConfig(key).ToString());
    }

    public string GetString(string key) {
      return GetConfig(key).ToString();
    }

    public bool IsReady() {
      return _isReady;
    }

    public void AddReadyListener(Action callback) {
      if (!_readyListeners.Contains(callback)) {
        _readyListeners.Add(callback);
      }
    }

    public void RemoveReadyListener(Action callback) {
      if (_readyListeners.Contains(callback)) {
        _readyListeners.Remove(callback);
      }
    }

    private void NotifyListeners() {
      // Snapshot so a listener can add or remove itself during dispatch; listeners are not removed
      // after firing and run again on each OnReady.
      var tempListeners = _readyListeners.ToArray();

      for (var i = 0; i < tempListeners.Length; i++) {
        tempListeners[i]();
      }
    }
  }
}
