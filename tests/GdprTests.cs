using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.UI;
using BrataRen.Framework.Services.User;
using StandIns;
using StandIns.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J17 (GDPR at start) and J18 (privacy settings), run through GDPRClientService booted as GGApp
// boots it, against the GDPR backend stand-in.
[Collection("Engine")]
public class GdprTests : IDisposable
{
    const string Secret = "tests-shared-secret";

    readonly string folder = Path.Combine(Path.GetTempPath(), "gdpr-tests-" + Guid.NewGuid().ToString("N"));
    readonly StandInServer server;
    readonly List<string> events = new List<string>();
    readonly Dictionary<string, Dictionary<string, object>> payloads = new Dictionary<string, Dictionary<string, object>>();
    int deleteCallbacks;
    GDPRClientService service;

    public GdprTests()
    {
        Engine.Reset(Path.Combine(folder, "device"));
        server = StandInServer.Start(Path.Combine(folder, "server"));
        Environment.SetEnvironmentVariable(StandInServer.Setting, server.BaseUrl);
        GdprBackend.SharedSecret = Secret;
        Context.GetInstance().PutData(CoreConsts.Context.NAME, CoreConsts.Context.KEY__GG_API_SHARED_SECRET, Secret, false);
        EventDispatcher.AddEventListener("gdpr-consent-change", OnEvent);
        EventDispatcher.AddEventListener("gdpr-boot-complete", OnEvent);
    }

    public void Dispose()
    {
        EventDispatcher.RemoveEventListener("gdpr-consent-change", OnEvent);
        EventDispatcher.RemoveEventListener("gdpr-boot-complete", OnEvent);
        server.Dispose();
        Environment.SetEnvironmentVariable(StandInServer.Setting, null);
    }

    void OnEvent(string type, Dictionary<string, object> payload)
    {
        events.Add(type);
        payloads[type] = payload;
    }

    // The services GGApp registers before the GDPR service, then the GDPR service itself.
    void Boot(string locale)
    {
        Device.Locale = locale;
        ResetServiceLocator();
        service = new GDPRClientService(() => deleteCallbacks++);
        ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService>
        {
            { typeof(IPersistencyService), new PersistencyService(new IDataStoreAdapter[] { new PlayerPrefsAdapter() }) },
            { typeof(IUserService), new UserService() },
            { typeof(IAnalyticsService), new AnalyticsService() },
            { typeof(IGDPRClientService), service },
        });
        Engine.Frames(2);
    }

    static void ResetServiceLocator()
    {
        typeof(ServiceLocator).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    static List<string> OpenedUrls { get { return Device.Intents.Select(e => e.Data).ToList(); } }

    static IPersistencyService DB { get { return ServiceLocator.Instance.GetService<IPersistencyService>(); } }

    static bool Shown(string dialog) { return Engine.Find(dialog) != null; }

    static void Click(string button) { Engine.Find(button).GetComponent<Button>().onClick.Invoke(); Engine.Frames(2); }

    static void Type(string input, string text) { Engine.Find(input).GetComponent<InputField>().text = text; Engine.Frame(); }

    static string Label(string name) { return Engine.Find(name).GetComponentInChildren<Text>().text; }

    static string Tmp(string name) { return Engine.Find(name).GetComponent<TMPro.TextMeshProUGUI>().text; }

    bool ServerLogged(string text) { return Engine.Until(() => { lock (server.Log) return server.Log.Any(l => l.Contains(text)); }); }

    string MailedCode()
    {
        Assert.True(ServerLogged("mailed to"));
        lock (server.Log) return server.Log.Last(l => l.Contains("mailed to")).Split(' ')[3];
    }

    [Fact]
    public void J17_FirstStartShowsTermsThenConsentAndSyncsTheAnswer()
    {
        Boot("de_DE");

        Assert.True(Shown("NoticeDialog"));
        Assert.Equal("Terms of Service", Tmp("NoticeTitle"));
        Assert.False(Shown("ConsentDialog"));
        Click("NoticeAcceptButton");
        Assert.True(DB.GetBool("data_policy_terms_of_services_status", false));

        Assert.True(Shown("ConsentDialog"));
        Click("ConsentAcceptButton");
        Assert.False(Shown("ConsentDialog"));
        Assert.Equal(ConsentStatus.ACCEPT, service.GetConsentStatus());

        Assert.True(ServerLogged("tos accepted"));
        Assert.True(ServerLogged("consent accept (de_DE)"));
        Assert.True(Engine.Until(() => events.Contains("gdpr-boot-complete")));
        Assert.Equal(new[] { "gdpr-consent-change", "gdpr-boot-complete" }, events);
        Assert.Equal((int)ConsentStatus.ACCEPT, payloads["gdpr-boot-complete"]["gdpr-boot-complete-payload-concent-status"]);
        Assert.True(DB.GetBool("terms_of_services_status_synced", false));
        Assert.True(Engine.Until(() => DB.GetBool("consent_status_synced", false)));

        // The next start asks nothing again.
        events.Clear();
        Boot("de_DE");
        Assert.False(Shown("NoticeDialog"));
        Assert.False(Shown("ConsentDialog"));
        Assert.True(Engine.Until(() => events.Contains("gdpr-boot-complete")));
        Assert.Equal(ConsentStatus.ACCEPT, service.GetConsentStatus());
    }

    [Fact]
    public void J18_PrivacySettingsLinksConsentShowAndDeleteMyData()
    {
        Boot("fr_FR");
        Click("NoticeAcceptButton");
        Click("ConsentDenyButton");
        Assert.True(ServerLogged("consent deny (fr_FR)"));

        // Links open their pages.
        Assert.True(service.ShowPrivacyPolicySettings());
        Assert.True(Shown("PrivacySettingsDialog"));
        Click("TermsOfServiceButton");
        Assert.Contains("http://m.publisher.example/legal/terms-of-service", OpenedUrls);
        service.ShowPrivacyPolicySettings();
        Click("PrivacyPolicyButton");
        Assert.Contains("http://m.publisher.example/privacy/policy", OpenedUrls);

        // Consent can be changed, and the change is synced at once.
        events.Clear();
        service.ShowPrivacyPolicySettings();
        Click("ChangeConsentStatusButton");
        Assert.True(Shown("ConsentDialog"));
        Assert.Equal("Personalised ads: off", Label("ConsentStatusTitle"));
        Click("ConsentChangeStatusButton");
        Click("ConsentOkButton");
        Assert.Equal(ConsentStatus.ACCEPT, service.GetConsentStatus());
        Assert.Equal(new[] { "gdpr-consent-change" }, events);
        Assert.True(ServerLogged("consent accept (fr_FR)"));

        // Show my data: e-mail, code, confirmation, success; a wrong code shows the error.
        service.ShowPrivacyPolicySettings();
        Click("ShowMyDataButton");
        Assert.True(Engine.Until(() => Shown("ShowMyDataDialog")));
        Type("EmailInputField", "player@mail.example");
        Click("ShowMyDataSubmitButton");
        string code = MailedCode();
        Assert.True(Engine.Until(() => Shown("ConfirmationDialog")));
        Type("CodeInputField", "000000" == code ? "111111" : "000000");
        Click("ConfirmationSubmitButton");
        Assert.True(Engine.Until(() => Shown("ErrorDialog")));
        Click("ErrorOkButton");

        service.ShowPrivacyPolicySettings();
        Click("ShowMyDataButton");
        Assert.True(Engine.Until(() => Shown("ShowMyDataDialog")));
        Click("EnterCodeButton");   // no address typed: the backend's address is used
        Assert.True(Engine.Until(() => Shown("ConfirmationDialog")));
        Type("CodeInputField", code);
        Click("ConfirmationSubmitButton");
        Assert.True(Engine.Until(() => Shown("SuccessDialog")));
        Assert.True(ServerLogged("email player@mail.example verified"));
        Click("SuccessOkButton");

        // Delete my data: two confirmations, the backend forgets the player, the device is wiped, the app quits.
        service.ShowPrivacyPolicySettings();
        Click("DeleteMyDataButton");
        Click("DeleteMyDataYesButton");
        Assert.True(Engine.Until(() => Shown("DeleteMyDataConfirmationDialog")));
        Click("DeleteMyDataConfirmationYesButton");
        Assert.True(Engine.Until(() => Shown("DeletedDataDialog")));
        Assert.True(ServerLogged("player forgotten"));
        Assert.Equal(1, deleteCallbacks);
        Assert.False(DB.GetBool("data_policy_terms_of_services_status", true));
        Assert.Equal(ConsentStatus.NO_RESPONSE, service.GetConsentStatus());
        Click("DeletedDataOkButton");
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void ShowMyDataRejectsAWrongAddressAndAnUnknownOne()
    {
        Boot("en_US");
        Click("NoticeAcceptButton");
        service.ShowPrivacyPolicySettings();
        Click("ShowMyDataButton");
        Assert.True(Engine.Until(() => Shown("ShowMyDataDialog")));

        Type("EmailInputField", "not-an-address");
        Click("ShowMyDataSubmitButton");
        Assert.True(Shown("ShowMyDataDialog"));
        Assert.True(Shown("ShowMyDataErrorMessage"));

        // "I have a code" while the backend knows no address: back to the e-mail with the error.
        Click("EnterCodeButton");
        Assert.True(Engine.Until(() => Shown("ShowMyDataDialog") && Shown("ShowMyDataErrorMessage")));
        Assert.True(ServerLogged("user data asked"));
    }

    [Theory]
    [InlineData("de_DE", true)]
    [InlineData("en_gb", true)]
    [InlineData("nb_NO", true)]
    [InlineData("en_US", false)]
    [InlineData("tr_TR", false)]
    [InlineData("en", false)]
    public void EEAIsTheCountryOfTheLocale(string locale, bool eea)
    {
        Assert.Equal(eea, Util.IsEEAUser(locale));
    }

    [Fact]
    public void OutsideTheEEAOnlyTheTermsAreAskedAndAChangedAdNetworkListAsksAgain()
    {
        Boot("en_US");
        Click("NoticeAcceptButton");
        Assert.False(Shown("ConsentDialog"));
        Assert.True(Engine.Until(() => events.Contains("gdpr-boot-complete")));
        Assert.Equal(ConsentStatus.NO_RESPONSE, service.GetConsentStatus());

        // In the EEA the consent is asked once; a new ad network list in a new version asks again.
        Boot("it_IT");
        Assert.True(Shown("ConsentDialog"));
        Click("ConsentAcceptButton");
        Boot("it_IT");
        Assert.False(Shown("ConsentDialog"));

        DB.SetString("consent_last_read_ad_network_list", "{\"networks\":[\"another\"]}", true);
        DB.SetString("consent_last_controlled_app_version_network_list", "0.0.1", true);
        Boot("it_IT");
        Assert.True(Shown("ConsentDialog"));
    }

    [Fact]
    public void OfflinePrivacySettingsShowTheConnectionErrorAndLinksWaitBehindIt()
    {
        Boot("en_US");
        Click("NoticeAcceptButton");

        Device.Online = false;
        Assert.False(service.ShowPrivacyPolicySettings());
        Assert.True(Shown("ErrorDialog"));
        Assert.Equal("No connection", Tmp("ErrorTitle"));
        Click("ErrorOkButton");
        Assert.False(Shown("ErrorDialog"));

        // A link tapped offline in the notice: the error comes first, the notice is shown again after it.
        var controller = Engine.Find("GDPRCanvas").GetComponent<GDPRDialogController>();
        controller.ShowDialog(GDPRDialogController.DialogType.Notice);
        controller.HandleTermsOfServiceOpenRequest(GDPRDialogController.DialogType.Notice);
        Engine.Frames(2);
        Assert.True(Shown("ErrorDialog"));
        Assert.DoesNotContain("http://m.publisher.example/legal/terms-of-service", OpenedUrls);
        Click("ErrorOkButton");
        Assert.True(Shown("NoticeDialog"));
    }

    [Fact]
    public void WithoutTheCanvasTheBootStillCompletes()
    {
        // Covered by the mend in completeProcess: no prefab, no controller, still "gdpr-boot-complete".
        Resources.Hide("GDPRCanvas");
        Boot("de_DE");
        Assert.True(Engine.Until(() => events.Contains("gdpr-boot-complete")));
        Assert.Empty(Engine.Errors);
    }
}
