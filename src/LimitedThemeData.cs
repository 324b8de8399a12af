/*
 * Shapes for the limited-theme JSON: a start date, a cycle length in days, and cheap and expensive
 * lists of theme IDs.
 */
using System.Collections.Generic;
using BrataRen.Framework.Services.Theme;

public class LimitedThemeData
{
    public int themeID;

    public LimitedThemeData(int t)
    {
        themeID = t;
    }
}

public class LimitedThemesData
{
    public string startDate;
    public int days;
    public List<LimitedThemeData> cheapThemes;
    public List<LimitedThemeData> expensiveThemes;
}
