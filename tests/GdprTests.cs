using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.DataPolicy;
using StandIns;
using StandIns.Server;
using UnityEngine.UI;
using Xunit;

// J17 (GDPR at start) and J18 (privacy settings): the game started as the host starts it, its data-policy
// dialogs answered by taps, against the GDPR backend stand-in.
[Collection("Engine")]
public class GdprTests : IDisposable
{
    /// <summary>
    /// Pages the notice and settings links are expected to open; the tests look for them among the
    /// data of the intents the device recorded.
    /// </summary>
    const string TermsUrl = "http://m.publisher.example/legal/terms-of-service";
    const string PolicyUrl = "http://m.publisher.example/privacy/policy";

    /// <summary>
    /// A new folder for each test instance, since xUnit builds one instance per test; the server's
    /// files go in a sibling folder with "-server" appended.
    /// </summary>
    readonly string data = GameRunner.NewDataFolder();
    /// <summary>
    /// The server address set before this test, restored in Dispose so the next test in the
    /// collection starts from it.
    /// </summary>
    readonly string savedServer = Environment.GetEnvironmentVariable(StandInServer.Setting);
    readonly StandInServer server;
    /// <summary>
    /// Event types in arrival order; payloads keeps only the last payload for each type, because a
    /// repeated type overwrites its entry.
    /// </summary>
    readonly List<string> events = new List<string>();
    readonly Dictionary<string, Dictionary<string, object>> payloads = new Dictionary<string, Dictionary<string, object>>();

    public GdprTests()
    {
        server = StandInServer.Start(data + "-server");
        Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl);
    }

    /// <summary>
    /// The tests share one engine and device through the Engine collection, so a test left offline
    /// or in another locale would change how the next one starts.
    /// </summary>
    public void Dispose()
    {
        server.Dispose();
        Environment.SetEnvironmentVariable(StandInServer.Setting, savedServer);
        Device.Locale = null;
        Device.Online = true;
    }

    // The app opened on a device set to this locale; then the test listens to what the service broadcasts.
    void Start(string locale, bool restart = false)
    {
        Device.Locale = locale;
        // Restart reuses the same data folder, which is how the tests check that answers survive a
        // new start.
        if (restart) GameRunner.Restart(data); else GameRunner.Start(data);
        // Events from the previous run are dropped so the assertions see only this run.
        events.Clear();
        EventDispatcher.AddEventListener("gdpr-consent-change", OnEvent);
        EventDispatcher.AddEventListener("gdpr-boot-complete", OnEvent);
    }

    void OnEvent(string type, Dictionary<string, object> payload)
    {
        events.Add(type);
        payloads[type] = payload;
    }

    /// <summary>
    /// Looked up on every use, so after a restart it returns the service of the running game.
    /// </summary>
    static IGDPRClientService Service { get { return GameServices.GetGdprClientService(); } }

    static bool Shown(string name) { return Engine.Find(name) != null; }

    /// <summary>
    /// Fails the test with the button's name when the tap does not land; TapLink below checks only
    /// that the link exists.
    /// </summary>
    static void Tap(string button) { Assert.True(Engine.Tap(button), button + " could not be tapped"); }

    static void TapLink(string text, string linkId)
    {
        // Finds the screen point of the link with this id inside the named text and taps there;
        // the result of that tap is not checked.
        var point = Engine.LinkPoint(Engine.Find(text), linkId);
        Assert.True(point.HasValue, linkId + " is not in " + text);
        Engine.Tap(point.Value.x, point.Value.y);
    }

    static void Type(string field, string text) { Assert.True(Engine.Type(field, text), field + " could not be typed into"); }

    /// <summary>
    /// Kept in the order Device.Intents holds them; the tests use Last() for the one a tap just
    /// opened.
    /// </summary>
    static List<string> OpenedUrls { get { return Device.Intents.Select(e => e.Data).ToList(); } }

    /// <summary>
    /// Polls through Engine.Until until a backend log line contains the text, so it also waits for
    /// requests sent in the background; the log is scanned while holding its lock.
    /// </summary>
    bool ServerLogged(string text) { return Engine.Until(() => { lock (server.Log) return server.Log.Any(l => l.Contains(text)); }); }

    // The backend's log line "gdpr <user>: code <code> mailed to <address>".
    string MailedCode()
    {
        Assert.True(ServerLogged("mailed to"));
        lock (server.Log) return server.Log.Last(l => l.Contains("mailed to")).Split(' ')[3];
    }

    void OpenPrivacySettings()
    {
        // Opened through the service rather than the menu; true with the dialog shown is the
        // online result, while the offline test expects false and only the error.
        Assert.True(Service.ShowPrivacyPolicySettings());
        Assert.True(Shown("PrivacySettingsDialog"));
    }

    [Fact]
    public void J17_FirstStartAsksTermsThenConsentAndSyncsAndBroadcastsTheAnswer()
    {
        // de-DE counts as EEA, so the consent dialog follows the terms.
        Start("de-DE");

        Assert.Empty(Engine.Errors);
        Assert.Equal("Terms of Service", Engine.Texts()["NoticeTitle"]);
        // Consent is asked only after the terms are accepted.
        Assert.False(Shown("ConsentDialog"));
        TapLink("NoticeBody", "tosLink");
        Assert.Contains(TermsUrl, OpenedUrls);
        Tap("NoticeAcceptButton");

        Assert.Equal("Your data, your choice", Engine.Texts()["ConsentTitle"]);
        // Its policy link opens the privacy policy, not the ads page.
        TapLink("ConsentBody", "gramPrivacyPolicyLink");
        Assert.Equal(PolicyUrl, OpenedUrls.Last());
        Tap("ConsentAcceptButton");
        Assert.False(Shown("ConsentDialog"));

        // Boot completes only once both dialogs are answered; the consent change is broadcast
        // before it, and both payloads carry the accepted status as an int.
        Assert.True(Engine.Until(() => events.Contains("gdpr-boot-complete")));
        Assert.Equal(new[] { "gdpr-consent-change", "gdpr-boot-complete" }, events);
        Assert.Equal((int)ConsentStatus.ACCEPT, payloads["gdpr-consent-change"]["gdpr-consent-change-payload-concent-status"]);
        Assert.Equal((int)ConsentStatus.ACCEPT, payloads["gdpr-boot-complete"]["gdpr-boot-complete-payload-concent-status"]);
        Assert.True(ServerLogged("tos accepted"));
        // The backend receives the locale with an underscore, de_DE, not the device's de-DE.
        Assert.True(ServerLogged("consent accept (de_DE)"));
        // The test waits for the consent sync; by then the terms sync flag is expected to be set
        // as well.
        Assert.True(Engine.Until(() => GameServices.GetDB().GetBool("consent_status_synced", false)));
        Assert.True(GameServices.GetDB().GetBool("terms_of_services_status_synced", false));
        Assert.Empty(Engine.Errors);

        // The next start asks nothing again and keeps the answer.
        Start("de-DE", restart: true);
        // Same data folder: the stored answers suppress both dialogs.
        Assert.False(Shown("NoticeDialog"));
        Assert.False(Shown("ConsentDialog"));
        Assert.Equal(ConsentStatus.ACCEPT, Service.GetConsentStatus());
        Assert.True(Service.IsEEAUser());
    }

    [Fact]
    public void J18_PrivacySettingsOpenTheLinksChangeConsentShowAndDeleteMyData()
    {
        // Denying in fr-FR keeps the ad SDK from collecting personal data until the consent
        // changes.
        Start("fr-FR");
        Tap("NoticeAcceptButton");
        Tap("ConsentDenyButton");
        Assert.True(ServerLogged("consent deny (fr_FR)"));
        Assert.False(MoPubAndroid.CanCollectPersonalInfo);

        // From the settings menu; the terms and the policy open their pages.
        Tap("SettingsButton");
        // Gives the settings menu a second to appear before its privacy button is tapped.
        Engine.Seconds(1);
        Tap("PrivacySettingsButton");
        Assert.True(Shown("PrivacySettingsDialog"));
        Tap("TermsOfServiceButton");
        // Opening the terms closes the settings dialog, so it is reopened through the service
        // before the policy button.
        Assert.False(Shown("PrivacySettingsDialog"));
        Assert.Contains(TermsUrl, OpenedUrls);
        OpenPrivacySettings();
        Tap("PrivacyPolicyButton");
        Assert.Contains(PolicyUrl, OpenedUrls);

        // Consent changed: stored, broadcast and synced at once.
        events.Clear();
        OpenPrivacySettings();
        Tap("ChangeConsentStatusButton");
        // The change screen starts at the current, denied status; one tap on the switch turns it
        // on, and OK applies it.
        Assert.Equal("Personalised ads: off", Engine.Texts()["ConsentStatusTitle"]);
        Tap("ConsentChangeStatusButton");
        Assert.Equal("Personalised ads: on", Engine.Texts()["ConsentStatusTitle"]);
        Tap("ConsentOkButton");
        Assert.Equal(ConsentStatus.ACCEPT, Service.GetConsentStatus());
        // Only the change event arrives and no boot-complete, since the game does not restart
        // here.
        Assert.Equal(new[] { "gdpr-consent-change" }, events);
        Assert.True(MoPubAndroid.CanCollectPersonalInfo);
        Assert.True(ServerLogged("consent accept (fr_FR)"));

        // Show my data: e-mail, code, confirmation; a wrong code shows the error.
        OpenPrivacySettings();
        Tap("ShowMyDataButton");
        Assert.True(Engine.Until(() => Shown("ShowMyDataDialog")));
        Type("EmailInputField", "player@mail.com");
        Tap("ShowMyDataSubmitButton");
        string code = MailedCode();
        Assert.True(Engine.Until(() => Shown("ConfirmationDialog")));
        // Picks a code that cannot match: 100001 if the mailed code is 100000, otherwise 100000.
        Type("CodeInputField", code == "100000" ? "100001" : "100000");
        Tap("ConfirmationSubmitButton");
        Assert.True(Engine.Until(() => Shown("ErrorDialog")));
        Assert.Equal("Something went wrong", Engine.Texts()["ErrorTitle"]);
        Tap("ErrorOkButton");
        Assert.False(Shown("ErrorDialog"));

        // "I have a code" with no address typed: the backend's address; the right code succeeds.
        OpenPrivacySettings();
        Tap("ShowMyDataButton");
        Assert.True(Engine.Until(() => Shown("ShowMyDataDialog")));
        // No address is typed this time; the verified log line below names the address from the
        // first round, which the backend kept.
        Tap("EnterCodeButton");
        Assert.True(Engine.Until(() => Shown("ConfirmationDialog")));
        Type("CodeInputField", code);
        Tap("ConfirmationSubmitButton");
        Assert.True(Engine.Until(() => Shown("SuccessDialog")));
        Assert.True(ServerLogged("email player@mail.com verified"));
        Tap("SuccessOkButton");

        // Delete my data: two confirmations, the backend forgets the player, the device's data is wiped, the app quits.
        OpenPrivacySettings();
        Tap("DeleteMyDataButton");
        Tap("DeleteMyDataYesButton");
        // The second confirmation may appear some time after the first Yes, hence the wait through
        // Until.
        Assert.True(Engine.Until(() => Shown("DeleteMyDataConfirmationDialog")));
        Tap("DeleteMyDataConfirmationYesButton");
        Assert.True(Engine.Until(() => Shown("DeletedDataDialog")));
        Assert.True(ServerLogged("player forgotten"));
        // The wipe resets local GDPR state: the once-shown flag is gone and consent is back to
        // NO_RESPONSE.
        Assert.False(GameServices.GetDB().HasKey("data_policy_consent_showed_once"));
        Assert.Equal(ConsentStatus.NO_RESPONSE, Service.GetConsentStatus());
        // The app asks to quit only when the deleted-data dialog is dismissed.
        Assert.False(Engine.QuitRequested);
        Tap("DeletedDataOkButton");
        Assert.True(Engine.QuitRequested);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// The country part of the locale decides: case does not matter (en_gb), and a bare language
    /// such as en has no country and counts as outside the EEA.
    /// </summary>
    [Theory]
    [InlineData("de_DE", true)]
    [InlineData("en_gb", true)]
    [InlineData("nb_NO", true)]
    [InlineData("en_US", false)]
    [InlineData("tr_TR", false)]
    [InlineData("en", false)]
    public void TheEEAIsTheCountryOfTheLocale(string locale, bool eea)
    {
        Assert.Equal(eea, Util.IsEEAUser(locale));
    }

    [Fact]
    public void ConsentIsAskedInTheEEAOnlyOnceUnlessTheAdNetworksChange()
    {
        // en-US is outside the EEA: only the terms are shown, boot completes, and consent stays
        // NO_RESPONSE.
        Start("en-US");
        Tap("NoticeAcceptButton");
        Assert.False(Shown("ConsentDialog"));
        Assert.True(Engine.Until(() => events.Contains("gdpr-boot-complete")));
        Assert.Equal(ConsentStatus.NO_RESPONSE, Service.GetConsentStatus());

        // Back from the background in an EEA locale: the consent is asked then.
        Device.Locale = "it-IT";
        // Pausing and resuming runs the app's return from the background; the two frames let it
        // see the new locale and open the dialog.
        Engine.Pause(true);
        Engine.Pause(false);
        Engine.Frames(2);
        Assert.True(Shown("ConsentDialog"));
        Tap("ConsentAcceptButton");

        // Once consent has been answered in the EEA, a restart asks nothing.
        Start("it-IT", restart: true);
        Assert.False(Shown("NoticeDialog"));
        Assert.False(Shown("ConsentDialog"));

        // A new version whose ad networks differ from the ones answered for asks again.
        GameServices.GetDB().SetString("consent_last_read_ad_network_list", "{\"networks\":[\"MoPub\"]}", true);
        // The stored network list and the version it was checked for are replaced before the
        // restart, and with them changed the dialog comes back.
        GameServices.GetDB().SetString("consent_last_controlled_app_version_network_list", "0.9", true);
        Start("it-IT", restart: true);
        Assert.True(Shown("ConsentDialog"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OfflineTheErrorComesFirstAndTheNoticeIsShownAgainAfterIt()
    {
        // The device is offline before the first start, so the notice is shown but its acceptance
        // cannot reach the backend.
        Device.Online = false;
        Start("en-US");

        // A link tapped offline: the connection error is put before the notice, which comes back after it.
        TapLink("NoticeBody", "privacyPolicyLink");
        Assert.True(Engine.Until(() => Shown("ErrorDialog")));
        // The notice is hidden while the error is up and shown again after OK, and no page is
        // opened.
        Assert.False(Shown("NoticeDialog"));
        Assert.Equal("No connection", Engine.Texts()["ErrorTitle"]);
        Assert.DoesNotContain(PolicyUrl, OpenedUrls);
        Tap("ErrorOkButton");
        Assert.True(Shown("NoticeDialog"));
        Tap("NoticeAcceptButton");
        Assert.True(Engine.Until(() => events.Contains("gdpr-boot-complete")));

        // The privacy settings offline: only the error.
        Assert.False(Service.ShowPrivacyPolicySettings());
        Assert.True(Shown("ErrorDialog"));
        Assert.False(Shown("PrivacySettingsDialog"));
        Tap("ErrorOkButton");

        // Online again, the terms are synced at the next start.
        Device.Online = true;
        Start("en-US", restart: true);
        // The acceptance stored while offline reaches the backend at the next online start.
        Assert.True(ServerLogged("tos accepted"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShowMyDataRefusesAWrongAddressAndAnUnknownPlayer()
    {
        Start("en-US");
        Tap("NoticeAcceptButton");
        OpenPrivacySettings();
        Tap("ShowMyDataButton");
        Assert.True(Engine.Until(() => Shown("ShowMyDataDialog")));

        // The address's top-level domain has two to four letters.
        foreach (var wrong in new[] { "not-an-address", "player@mail.games" })
        {
            Type("EmailInputField", wrong);
            Tap("ShowMyDataSubmitButton");
            Assert.True(Shown("ShowMyDataDialog"));
            Assert.Equal("Please enter a valid e-mail address.", Engine.Texts()["ShowMyDataErrorMessage"]);
        }

        // "I have a code" while the backend knows no address: back to the e-mail, with the error.
        Tap("EnterCodeButton");
        Assert.True(ServerLogged("user data asked"));
        Assert.True(Engine.Until(() => Shown("ShowMyDataDialog")));
        // Two frames let the error message appear once the dialog is back.
        Engine.Frames(2);
        Assert.True(Shown("ShowMyDataErrorMessage"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void WithoutTheDialogPrefabTheGameStillStarts()
    {
        // The resources as shipped, less the GDPR canvas: the boot completes with no dialog controller.
        string shipped = Path.Combine(AppContext.BaseDirectory, "Resources"), resources = data + "-resources";
        // Copies every shipped resource file except GDPRCanvas.json, keeping subfolders, into a
        // folder beside the data folder.
        foreach (var file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories).Where(f => Path.GetFileName(f) != "GDPRCanvas.json"))
        {
            string copy = Path.Combine(resources, Path.GetRelativePath(shipped, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        string savedResources = Environment.GetEnvironmentVariable("GAME_RESOURCES");
        // GAME_RESOURCES points the game at the copy; the old value is put back in finally even
        // when an assertion fails.
        Environment.SetEnvironmentVariable("GAME_RESOURCES", resources);
        try
        {
            Start("de-DE");
            Assert.Empty(Engine.Errors);
            // With no canvas no notice can show, and even in an EEA locale consent stays
            // unanswered.
            Assert.False(Shown("NoticeDialog"));
            Assert.Equal(ConsentStatus.NO_RESPONSE, Service.GetConsentStatus());
        }
        finally { Environment.SetEnvironmentVariable("GAME_RESOURCES", savedResources); }
    }
}
