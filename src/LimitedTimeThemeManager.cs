/*
 * Rotates two queues of time-limited themes, cheap and expensive, and reports which one of each is
 * currently offered. Init must run first: it restores the queues, the cycle length and the next
 * unlock date from the key-value DB, then merges a bundled JSON resource into them.
 * GetLimitedThemes is the main entry: once today reaches the unlock date, it moves the date
 * forward by whole cycles and rotates each queue. It then returns the last entry of each queue,
 * skipping disabled ones. Each change to the queues or dates is written back to the DB, so the
 * rotation carries across sessions.
 */
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Theme;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class LimitedTimeThemeManager : MonoBehaviour {

    private const string LOG_PREFIX = "[LimitedTimeThemeManager] ";

    /// <summary>
    /// DB keys under which the manager's state persists; renaming any of these strings stops the
    /// value stored under the old key from being read.
    /// </summary>
    private const string DB_KEY__LAST_DATA = "limitedTimeTheme_lastData";
    private const string DB_KEY__NEXT_UNLOCK_DATE = "limitedTimeTheme_nextUnlockDate";
    private const string DB_KEY__CHEAP_LIST = "limitedTimeTheme_cheapList";
    private const string DB_KEY__EXP_LIST = "limitedTimeTheme_expList";
    private const string DB_KEY__START_DAY = "limitedTimeTheme_startDay";
    private const string DB_KEY__DAY = "limitedTimeTheme_day";

    private const string RES_KEY__LIMITED_THEMES = "Data/LimitedThemes";

    /// <summary>
    /// Theme ID written over queue entries that must no longer be offered; GetLimitedThemes skips
    /// entries holding it.
    /// </summary>
    private const int DISABLED_THEME_ID = (int)Theme.EMPTY;

    /// <summary>
    /// Last JSON text merged by ProcessData, kept so that identical JSON is not merged twice.
    /// </summary>
    private string data = null;
    /// <summary>
    /// In each queue the last element is the theme on offer and index 0 is the next to come up,
    /// because rotation moves the front to the back.
    /// </summary>
    private List<LimitedThemeData> cheapLimitedThemes = new List<LimitedThemeData>();
    private List<LimitedThemeData> expensiveLimitedThemes = new List<LimitedThemeData>();
    private DateTime startDate;
    /// <summary>
    /// Cycle length in days; -1 means none is stored yet, so ProcessData takes it from the JSON.
    /// </summary>
    private int days;
    private DateTime nextUnlockDate;

    /// <summary>
    /// Set in Awake, so callers must not use it before this component has awoken; a later instance
    /// replaces an earlier one.
    /// </summary>
    public static LimitedTimeThemeManager Instance = null;

    void Awake()
    {
        Instance = this;
    }

    public void Init()
    {
        // Must come before ProcessData, which compares against the stored JSON and relies on the
        // startDate and days sentinels loaded here.
        LoadDatasFromDB();

        string limitedThemesJson = Resources.Load<TextAsset>(RES_KEY__LIMITED_THEMES).text;
        ProcessData(limitedThemesJson);
    }

    private void ProcessData(string newData)
    {
        // Merges only when the JSON is non-empty and differs from the last merged text, so
        // repeated calls with the same resource do nothing.
        if (!string.IsNullOrEmpty(newData) && !data.Equals(newData))
        {
            data = newData;
            GameServices.GetDB().SetString(DB_KEY__LAST_DATA, data); // Guardamos el dato final.

            LimitedThemesData json = JsonConvert.DeserializeObject<LimitedThemesData>(data);

            // Start date and cycle length are taken from the JSON only the first time; after that
            // the stored values win even if the JSON changes.
            if (startDate == DateTime.MinValue)
            {
                startDate = DateTime.Parse(json.startDate, CultureInfo.InvariantCulture);
                GameServices.GetDB().SetString(DB_KEY__START_DAY, startDate.ToString("d", CultureInfo.InvariantCulture));
            }

            if (days == -1)
            {
                days = json.days;
                GameServices.GetDB().SetInt(DB_KEY__DAY, days);
            }
            
            // New entries are inserted at index 0, which makes them next in line without
            // displacing the theme on offer. IDs already queued, or whose theme the theme service
            // reports as available, are skipped.
            foreach(var cheap in json.cheapThemes)
            {
                if (!cheapLimitedThemes.Any(item => item.themeID == cheap.themeID))
                {
                    if (!GameServices.GetThemeService().IsThemeAvailable((Theme)cheap.themeID))
                    {
                        cheapLimitedThemes.Insert(0, cheap);
                        Debug.Log(LOG_PREFIX + "Adding new theme to list: " + (Theme)cheap.themeID);
                    }
                }
            }
            foreach (var exp in json.expensiveThemes)
            {
                if (!expensiveLimitedThemes.Any(item => item.themeID == exp.themeID))
                {
                    if (!GameServices.GetThemeService().IsThemeAvailable((Theme)exp.themeID))
                    {
                        expensiveLimitedThemes.Insert(0, exp);
                        Debug.Log(LOG_PREFIX + "Adding new theme to list: " + (Theme)exp.themeID);
                    }
                }
            }
            
            SaveLimitedTimeDatas();
        }
    }

    /// <summary>
    /// Returns every queued ID, cheap first and then expensive, including entries already replaced
    /// by the disabled ID.
    /// </summary>
    public List<Theme> GetAllLimitedThemes()
    {
        List<Theme> output = new List<Theme>();
        foreach (var item in cheapLimitedThemes)
        {
            output.Add((Theme)item.themeID);
        }
        foreach (var item in expensiveLimitedThemes)
        {
            output.Add((Theme)item.themeID);
        }
        return output;
    }

    public List<Theme> GetLimitedThemes()
    {
        bool needsToSendAnalytics = false;
        // GetCurrentTime returns DateTime.Today, so the comparison works at day granularity and a
        // cycle flips on the first call on or after the unlock day.
        if (DateTime.Compare(GetCurrentTime(), nextUnlockDate) >= 0) // now() >= unlock_date
        {
            // Volvemos a bloquear el tema antiguo.
            foreach (var item in cheapLimitedThemes)
            {
                // Entries whose theme is now available are disabled in place instead of removed,
                // so queue length and the rotation arithmetic stay the same; the change is saved
                // below and is permanent.
                if (GameServices.GetThemeService().IsThemeAvailable((Theme)item.themeID))
                {
                    item.themeID = DISABLED_THEME_ID;
                }
            }
            foreach (var item in expensiveLimitedThemes)
            {
                if (GameServices.GetThemeService().IsThemeAvailable((Theme)item.themeID))
                {
                    item.themeID = DISABLED_THEME_ID;
                }
            }

            // Ciclamos el/los tema/os.
            float deltaDays = (float)(GetCurrentTime() - nextUnlockDate).TotalDays + 1;
            // times is the number of whole cycles needed to move the unlock date past today. With
            // days = 7 on the unlock day, deltaDays is 1 and times is ceil(1/7) = 1, which adds 7
            // days. Ten days late, deltaDays is 11 and times is ceil(11/7) = 2, which adds 14 days
            // and lands four days after today.
            int times = (int)Mathf.Ceil(Mathf.Clamp(deltaDays / days, 0, float.PositiveInfinity));
            SetUnlockDate(nextUnlockDate.AddDays(times * days));

            // Rotating times modulo Count gives the same order as rotating times steps; for
            // example, 5 cycles on a 3-entry queue move the front to the back twice. An empty
            // queue is not rotated.
            int cheapRotations = cheapLimitedThemes.Count > 0 ? times % cheapLimitedThemes.Count : 0;
            for (int k = 0; k < cheapRotations; k++)
            {
                LimitedThemeData aux = cheapLimitedThemes[0];
                cheapLimitedThemes.RemoveAt(0);
                cheapLimitedThemes.Add(aux);
            }

            int expRotations = expensiveLimitedThemes.Count > 0 ? times % expensiveLimitedThemes.Count : 0;
            for (int k = 0; k < expRotations; k++)
            {
                LimitedThemeData aux = expensiveLimitedThemes[0];
                expensiveLimitedThemes.RemoveAt(0);
                expensiveLimitedThemes.Add(aux);
            }

            needsToSendAnalytics = true;
        }

        // Devolvemos los 2 temas disponibles.
        var output = new List<Theme>();

        LimitedThemeData expLimitedTheme = null;

        // Output holds the expensive theme first and the cheap one second, each only if its queue
        // is non-empty.
        if (expensiveLimitedThemes.Count > 0)
        {
            expLimitedTheme = expensiveLimitedThemes[expensiveLimitedThemes.Count - 1];
            int expCurrentRotation = expensiveLimitedThemes.Count;
            // Skips disabled entries by moving the front to the back, which makes that entry the
            // new last one. The loop is bounded by Count, so if every entry is disabled the
            // disabled ID is returned. These rotations also change the queue that is saved.
            while (expLimitedTheme.themeID == DISABLED_THEME_ID && expCurrentRotation > 0)
            {
                LimitedThemeData aux = expensiveLimitedThemes[0];
                expensiveLimitedThemes.RemoveAt(0);
                expensiveLimitedThemes.Add(aux);
                expLimitedTheme = aux;
                expCurrentRotation--;
            }
            
            output.Add((Theme)expLimitedTheme.themeID);
            
        }
        if (cheapLimitedThemes.Count > 0)
        {
            LimitedThemeData cheapLimitedTheme = cheapLimitedThemes[cheapLimitedThemes.Count - 1];
            int cheapCurrentRotation = cheapLimitedThemes.Count;
            while (cheapLimitedTheme.themeID == DISABLED_THEME_ID && cheapCurrentRotation > 0)
            {
                LimitedThemeData aux = cheapLimitedThemes[0];
                cheapLimitedThemes.RemoveAt(0);
                cheapLimitedThemes.Add(aux);
                cheapLimitedTheme = aux;
                cheapCurrentRotation--;
            }

            output.Add((Theme)cheapLimitedTheme.themeID);
        }

        // Saved even when no cycle occurred, because the skip loops above may have rotated the
        // queues.
        SaveLimitedTimeDatas();
        Debug.Log(LOG_PREFIX + "New Themes: " + (output.Count > 0 ? output[0].ToString() : "") + " " + (output.Count > 1 ? output[1].ToString() : ""));

        // Analytics are sent only on a call that advanced the cycle, not on every query.
        if (needsToSendAnalytics && output.Count > 0)
        {
            SendSkinCycleAnalytics(output);
        }

        return output;
    }

    public void SendSkinCycleAnalytics(List<Theme> themes)
    {
        var analyticsParam = new Dictionary<string, string>();

        var skinID = "";
        // Keys are id_1, id_2 and so on in list order; with GetLimitedThemes output and both
        // queues non-empty, id_1 is the expensive theme.
        for (int i = 0; i < themes.Count; ++i)
        {
            skinID = string.Format("id_{0}", i + 1);
            analyticsParam.Add(skinID, themes[i].ToString());
        }

        GameServices.GetAnalytics().TrackEvent("skin_cycle", analyticsParam);
    }

    /// <summary>
    /// Inclusive at both ends: a t equal to start or to end counts as in range.
    /// </summary>
    private bool IsTimeInRange(DateTime t, DateTime start, DateTime end)
    {
        return (DateTime.Compare(t, start) >= 0 && DateTime.Compare(t, end) <= 0);
    }

    private DateTime GetCurrentTime()
    {
        return DateTime.Today;
    }

    /// <summary>
    /// Both dates sit at midnight, so the difference is whole days. It is 0 on the unlock day and
    /// negative once that day has passed without GetLimitedThemes being called.
    /// </summary>
    public int GetRemainingDays()
    {
        return (int)(nextUnlockDate - GetCurrentTime()).TotalDays;
    }

    private void SetUnlockDate(DateTime newTime)
    {
        nextUnlockDate = newTime;
        // Stored with the invariant short-date pattern so that LoadDatasFromDB can parse it back
        // with the same culture.
        GameServices.GetDB().SetString(DB_KEY__NEXT_UNLOCK_DATE, nextUnlockDate.ToString("d", CultureInfo.InvariantCulture));
        Debug.Log(LOG_PREFIX + "Unlock date set. New date: " + nextUnlockDate);
    }

    private void SaveLimitedTimeDatas()
    {
        // Each entry's themeID is written, so disabled markers and queue order persist as they
        // are.
        string cheaps = JsonConvert.SerializeObject(cheapLimitedThemes);
        string exps = JsonConvert.SerializeObject(expensiveLimitedThemes);
        GameServices.GetDB().SetString(DB_KEY__CHEAP_LIST, cheaps);
        GameServices.GetDB().SetString(DB_KEY__EXP_LIST, exps);
    }

    private void LoadDatasFromDB()
    {
        data = GameServices.GetDB().GetString(DB_KEY__LAST_DATA, "");
        // When no date is stored, a fixed past default is used, so the first GetLimitedThemes call
        // triggers a cycle.
        nextUnlockDate = DateTime.Parse(GameServices.GetDB().GetString(DB_KEY__NEXT_UNLOCK_DATE, "05/17/2017"), CultureInfo.InvariantCulture);

        string cAux = GameServices.GetDB().GetString(DB_KEY__CHEAP_LIST, "");
        string eAux = GameServices.GetDB().GetString(DB_KEY__EXP_LIST, "");

        if (!string.IsNullOrEmpty(cAux))
        {
            cheapLimitedThemes = JsonConvert.DeserializeObject<List<LimitedThemeData>>(cAux);
        }
        if (!string.IsNullOrEmpty(eAux))
        {
            expensiveLimitedThemes = JsonConvert.DeserializeObject<List<LimitedThemeData>>(eAux);
        }

        // A missing start date becomes DateTime.MinValue and a missing cycle length becomes -1;
        // these sentinels tell ProcessData to take both from the JSON.
        string startDateAux = GameServices.GetDB().GetString(DB_KEY__START_DAY, null);
        startDate = (startDateAux != null ? DateTime.Parse(startDateAux, CultureInfo.InvariantCulture) : DateTime.MinValue);
        days = GameServices.GetDB().GetInt(DB_KEY__DAY, -1);
    }
}
