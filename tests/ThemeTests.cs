using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Theme;
using Newtonsoft.Json.Linq;
using StandIns;
using StandIns.Server;
using UnityEngine;
using Xunit;

// J9 (themes): the theme browser, switching, buying with the store or with stars, the limited-time
// offers, the special day and the day/night test, from the start as the host runs the game; the game
// config comes from the A/B-test backend stand-in, as the game takes it (persisted for the next start).
[Collection("Engine")]
public class ThemeTests : IDisposable
{
    readonly string folder = GameRunner.NewDataFolder();
    readonly StandInServer server;

    public ThemeTests()
    {
        server = StandInServer.Start(Path.Combine(folder, "server"));
        Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl);
    }

    public void Dispose()
    {
        server.Dispose();
        Environment.SetEnvironmentVariable(StandInServer.Setting, null);
    }

    // A player of a test whose one variant sets these config values; the game applies them from the
    // start after the one that registered it.
    string StartWithConfig(string device, string values)
    {
        File.WriteAllText(server.DataFile(ABTestBackend.TestFile), "{ \"testKey\": \"themes\", \"variants\": { \"on\": " + values + " } }");
        var data = Path.Combine(folder, device);
        var config = JObject.Parse(values).Properties();
        Start(data);
        Assert.True(Engine.Until(() => config.All(v => GameServices.GetGameConfig().GetInt(v.Name) == (int)v.Value), 10));
        Restart(data);
        return data;
    }

    // A first start shows the terms notice (in the EEA the consent dialog too) over the menu: the
    // player accepts.
    static void Start(string data)
    {
        GameRunner.Start(data);
        foreach (var button in new[] { "NoticeAcceptButton", "ConsentAcceptButton" }) Engine.Tap(button);
    }

    static void Restart(string data)
    {
        Engine.Quit();
        Start(data);
    }

    static IThemeService Themes { get { return GameServices.GetThemeService(); } }

    static ThemeSelector Card(Theme theme) { return ThemeBrowser.Instance.ThemeSelectors.First(s => s.Theme == theme); }

    static bool Shown(Component c) { return c.gameObject.activeInHierarchy; }

    static void OpenBrowser()
    {
        Assert.True(Engine.Until(() => Engine.Tap("ThemeButton"), 5));
        Engine.Seconds(1);
        Assert.True(ThemeBrowser.Instance.isShown, string.Join("\n", Engine.Errors));
    }

    static void CloseBrowser()
    {
        Assert.True(Engine.Tap("CloseButton"));
        Engine.Seconds(1);
    }

    static Rect At(Component c) { return ((RectTransform)c.transform).ScreenRect(); }

    static bool OnScreen(Component c) { var r = At(c); return r.xMin >= 0 && r.yMin >= 0 && r.xMax <= Screen.width && r.yMax <= Screen.height; }

    // The cards as the player reads them: the first rows on the screen, the free themes first.
    static List<Theme> ReadCards()
    {
        var cards = ThemeBrowser.Instance.ThemeSelectors.Where(Shown).OrderByDescending(s => At(s).y).ThenBy(s => At(s).x).ToList();
        Assert.All(cards.Take(6), c => Assert.True(OnScreen(c), c.name + " " + At(c)));
        Assert.Equal(new[] { Theme.DAY, Theme.NIGHT, Theme.SOFT }, cards.Take(3).Select(c => c.Theme));
        return cards.Select(c => c.Theme).ToList();
    }

    // A finger drags the list up until the card's buy/use button shows, and taps it.
    static void TapCard(Theme theme)
    {
        for (int i = 0; i < 10 && !OnScreen(Card(theme).Button); i++) Engine.Drag(new Vector2(540, 400), new Vector2(540, 1400));
        Assert.True(OnScreen(Card(theme).Button), theme + " " + At(Card(theme).Button));
        var at = At(Card(theme).Button).center;
        Engine.Tap(at.x, at.y);
        Engine.Seconds(1);
    }

    static string Sprite(string objectName)
    {
        var line = Engine.Dump().Split('\n').FirstOrDefault(l => l.StartsWith("image  " + objectName + " "));
        return line == null ? null : line.Split(' ')[3];
    }

    // The limited-time offers on show, with their days-left texts.
    static Dictionary<Theme, string> Offers()
    {
        return ThemeBrowser.Instance.ThemeSelectors.Where(s => Shown(s) && Shown(s.LimitedContainer.transform))
                                  .ToDictionary(s => s.Theme, s => s.DaysLeftText.text);
    }

    [Fact]
    public void J9_ThemesAreListedUsedKeptAndBoughtWithTheStoreOrWithStars()
    {
        var data = Path.Combine(folder, "player");
        Start(data);

        // Every theme with its state: the free ones to use, the others at their store price.
        OpenBrowser();
        Assert.Equal(9, ReadCards().Count);
        foreach (var free in new[] { Theme.DAY, Theme.NIGHT, Theme.SOFT })
            Assert.True(Shown(Card(free).UseLabel) && !Shown(Card(free).PriceLabel));
        var prices = new Dictionary<Theme, string>
        {
            { Theme.AUTUMN, "€3.99" }, { Theme.BLACK, "€1.99" }, { Theme.GARRAGE, "€3.99" },
            { Theme.ICE, "€3.99" }, { Theme.PURPLE, "€1.99" }, { Theme.SUMMER, "€3.99" }
        };
        foreach (var paid in prices)
        {
            Assert.False(Shown(Card(paid.Key).UseLabel));
            Assert.Equal(paid.Value, Card(paid.Key).PriceLabel.text);
            Assert.True(Card(paid.Key).Button.IsInteractable());
        }

        // Without the star system buying goes to the store, which is not paid: nothing unlocks.
        TapCard(Theme.ICE);
        Assert.False(Themes.IsThemeAvailable(Theme.ICE));
        Assert.Equal(Theme.DAY, Themes.GetCurrentTheme());
        Assert.Equal("€3.99", Card(Theme.ICE).PriceLabel.text);

        // Using an owned theme closes the browser and dresses the background, the logo and the blocks.
        TapCard(Theme.NIGHT);
        Assert.False(ThemeBrowser.Instance.isShown);
        Assert.Equal(Theme.NIGHT, Themes.GetCurrentTheme());
        Assert.Equal("Night_BackgroundImageSprite", Sprite("Background"));
        Assert.Equal("Night_Logo", Sprite("Logo"));
        Assert.True(Engine.Tap("PlayButton"));
        Engine.Seconds(2);
        var sprites = Engine.Dump().Split('\n').Where(l => l.StartsWith("sprite ")).Select(l => l.Split(' ')[2]).ToList();
        Assert.Contains("Night_GRID_BASE", sprites);
        Assert.Contains(sprites, s => s.StartsWith("Night_BLOCK_"));
        Assert.DoesNotContain(sprites, s => s.StartsWith("Day_"));

        // The theme is kept at the next start (which brings the game back).
        Restart(data);
        Assert.Equal(Theme.NIGHT, Themes.GetCurrentTheme());
        Assert.Equal("Night_BackgroundImageSprite", Sprite("Background"));
        Assert.Contains("sprite GridBlock Night_GRID_BASE", Engine.Dump());

        // Star system (from the pause menu): too few stars show the notice; enough stars unlock the
        // theme and apply it. The last row lies below the screen until the list is dragged up.
        StartWithConfig("player", "{ \"StarSystemEnabled\": 1 }");
        GameServices.GetStarService().AddStar(100);
        Assert.True(Engine.Until(() => Engine.Tap("PauseButton"), 5));
        Engine.Seconds(1);
        OpenBrowser();
        ReadCards();
        Assert.Equal("500", Card(Theme.SUMMER).BuyLabel.text);
        Assert.True(Shown(Card(Theme.SUMMER).StarIcon));
        Assert.False(OnScreen(Card(Theme.SUMMER).Button));
        TapCard(Theme.SUMMER);
        Assert.Equal("Not enough stars!", Engine.Texts()["Text"]);
        Assert.False(Themes.IsThemeAvailable(Theme.SUMMER));
        Assert.Equal(100, GameServices.GetStarService().GetStarCount());
        Assert.True(Engine.Tap("NotEnoughStars"));
        Engine.Seconds(1);
        Assert.False(ThemeBrowser.Instance.NotEnoughStarsContainer.gameObject.activeSelf);

        GameServices.GetStarService().AddStar(450);
        TapCard(Theme.SUMMER);
        Assert.True(Themes.IsThemeAvailable(Theme.SUMMER));
        Assert.Equal(Theme.SUMMER, Themes.GetCurrentTheme());
        Assert.Equal(50, GameServices.GetStarService().GetStarCount());
        Assert.Equal("50", Engine.Texts()["StarLabel"]);
        Assert.Equal("Summer_BackgroundImageSprite", Sprite("Background"));

        // The free themes, then two limited-time offers (a cheap and a dear one, with the days they
        // have left), then the purchased theme.
        OpenBrowser();
        Assert.True(Shown(Card(Theme.SUMMER).UseLabel));
        var offers = Offers();
        var cards = ReadCards();
        Assert.Equal(offers.Keys.OrderBy(t => t), cards.Skip(3).Take(2).OrderBy(t => t));
        Assert.Equal(Theme.SUMMER, cards[5]);
        int left = LimitedTimeThemeManager.Instance.GetRemainingDays();
        Assert.InRange(left, 1, 7);
        Assert.All(offers.Values, text => Assert.Equal(left + " days left", text));

        Restart(data);
        Assert.Equal(Theme.SUMMER, Themes.GetCurrentTheme());
        Assert.Equal("50", Engine.Texts()["StarLabel"]);

        // Config Themes = 0: the theme button toggles day and night instead of opening the browser.
        StartWithConfig("tester", "{ \"Themes\": 0 }");
        Assert.Equal(Theme.DAY, Themes.GetCurrentTheme());
        Assert.Same(MainMenuPanel.Instance.NightIcon, MainMenuPanel.Instance.ThemeIcon.sprite);
        Assert.True(Engine.Tap("ThemeButton"));
        Engine.Seconds(1);
        Assert.False(ThemeBrowser.Instance.isShown);
        Assert.Equal(Theme.NIGHT, Themes.GetCurrentTheme());
        Assert.Equal("Night_BackgroundImageSprite", Sprite("Background"));
        Assert.Same(MainMenuPanel.Instance.DayIcon, MainMenuPanel.Instance.ThemeIcon.sprite);
        Assert.True(Engine.Tap("ThemeButton"));
        Engine.Seconds(1);
        Assert.Equal(Theme.DAY, Themes.GetCurrentTheme());
        Assert.Same(MainMenuPanel.Instance.NightIcon, MainMenuPanel.Instance.ThemeIcon.sprite);

        Assert.Empty(Engine.Errors);
    }

    // ---- the rules ----

    [Fact]
    public void StarPricesFollowTheTiersOfTheConfig()
    {
        StartWithConfig("player", "{ \"StarSystemEnabled\": 1, \"StarTier1Cost\": 11, \"StarTier2Cost\": 22, \"StarTier3Cost\": 33, \"StarTier4Cost\": 44, \"StarTier5Cost\": 55 }");

        var tiers = new Dictionary<int, Theme[]>
        {
            { 11, new[] { Theme.ICE, Theme.SOFT, Theme.BABY } },
            { 22, new[] { Theme.SUMMER, Theme.WINTER, Theme.FOOTBALL, Theme.WESTERN } },
            { 33, new[] { Theme.AUTUMN, Theme.GARRAGE, Theme.CHRISTMAS, Theme.HALLOWEEN, Theme.WOOD } },
            { 44, new[] { Theme.BLACK, Theme.PURPLE } },
            { 55, new[] { Theme.DRAGONS, Theme.NEON } },
            { 0, new[] { Theme.DAY, Theme.NIGHT, Theme.KITCHEN } },
        };
        foreach (var tier in tiers)
            foreach (var theme in tier.Value)
                Assert.Equal(tier.Key, ThemeBrowser.GetStarPrice(theme));

        OpenBrowser();
        foreach (var theme in new[] { Theme.ICE, Theme.SUMMER, Theme.AUTUMN, Theme.PURPLE })
            Assert.Equal(ThemeBrowser.GetStarPrice(theme).ToString(), Card(theme).BuyLabel.text);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LimitedOffersRotateAfterTheirPeriodAndSkipOwnedThemes()
    {
        var data = StartWithConfig("player", "{ \"StarSystemEnabled\": 1 }");
        var file = JObject.Parse(Resources.Load<TextAsset>("Data/LimitedThemes").text);
        Func<string, List<Theme>> list = name => file[name].Select(t => (Theme)(int)t["themeID"]).ToList();
        List<Theme> cheap = list("cheapThemes"), dear = list("expensiveThemes");
        int days = (int)file["days"];

        OpenBrowser();
        var offers = Offers().Keys.ToList();
        Theme cheapOffer = offers.Single(cheap.Contains), dearOffer = offers.Single(dear.Contains);

        // Within the period the offers stay, also over a restart.
        CloseBrowser();
        Restart(data);
        OpenBrowser();
        Assert.Equal(new[] { cheapOffer, dearOffer }.OrderBy(t => t), Offers().Keys.OrderBy(t => t));

        // The cheap offer is bought; then the period ends (the unlock date kept by the game is today).
        GameServices.GetStarService().AddStar(ThemeBrowser.GetStarPrice(cheapOffer));
        TapCard(cheapOffer);
        Assert.True(Themes.IsThemeAvailable(cheapOffer));
        GameServices.GetDB().SetString("limitedTimeTheme_nextUnlockDate", DateTime.Today.ToString("d", System.Globalization.CultureInfo.InvariantCulture));
        Restart(data);

        // Each list moves on by one theme (towards its start); the owned theme is no offer but owned.
        OpenBrowser();
        Func<List<Theme>, Theme, Theme> before = (l, t) => l[(l.IndexOf(t) + l.Count - 1) % l.Count];
        Assert.Equal(new[] { before(cheap, cheapOffer), before(dear, dearOffer) }.OrderBy(t => t), Offers().Keys.OrderBy(t => t));
        Assert.All(Offers().Values, text => Assert.Equal(days + " days left", text));
        Assert.True(Shown(Card(cheapOffer)) && Shown(Card(cheapOffer).UseLabel) && !Shown(Card(cheapOffer).LimitedContainer.transform));
        Assert.Empty(Engine.Errors);
    }

    // The remote config's file (GameServices names https://cdn.example/1010-cfg.json), with the
    // special-day theme's number, or -1 when there is none.
    void ServeSpecialDay(int theme)
    {
        var file = server.DataFile(Path.Combine("cdn.example", "1010-cfg.json"));
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, "{ \"specialDayTheme\": \"" + theme + "\" }");
    }

    // Starts again and runs until the new config has been fetched and applied.
    static void RestartWithTheConfig(string data)
    {
        Restart(data);
        Assert.True(Engine.Until(() => GameServices.GetNetConfig().LastSync != null, 10));
        Engine.Seconds(1);
    }

    [Fact]
    public void ASpecialDayInTheRemoteConfigSwitchesInAndBackAndCanComeAgain()
    {
        var data = StartWithConfig("player", "{ \"StarSystemEnabled\": 1 }");
        Themes.SwitchTheme(Theme.NIGHT);

        ServeSpecialDay((int)Theme.CHRISTMAS);
        RestartWithTheConfig(data);
        Assert.Equal(Theme.CHRISTMAS, Themes.GetCurrentTheme());
        Assert.Equal("Christmas_BackgroundImageSprite", Sprite("Background"));
        OpenBrowser();
        Assert.True(Shown(Card(Theme.CHRISTMAS)));
        Assert.False(Themes.IsThemeAvailable(Theme.CHRISTMAS));
        CloseBrowser();

        // Still configured at the next start: it stays.
        RestartWithTheConfig(data);
        Assert.Equal(Theme.CHRISTMAS, Themes.GetCurrentTheme());

        // Taken out of the config: the theme from before comes back.
        ServeSpecialDay(-1);
        RestartWithTheConfig(data);
        Assert.Equal(Theme.NIGHT, Themes.GetCurrentTheme());
        Assert.Equal("Night_BackgroundImageSprite", Sprite("Background"));

        // The same day next year switches in again.
        ServeSpecialDay((int)Theme.CHRISTMAS);
        RestartWithTheConfig(data);
        Assert.Equal(Theme.CHRISTMAS, Themes.GetCurrentTheme());
        Assert.Empty(Engine.Errors);
    }
}
