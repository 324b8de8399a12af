/*
 * Consent screen that shows the translated terms with one of two footers: Accept/Deny buttons, or
 * a status switch with an OK button, chosen by SHOW_WITH_ALLOW_DENY. RequestShow takes the current
 * CONSENT_STATUS (NO_RESPONSE if absent), sets the switch and its label, and clears any pending
 * toggle. Toggling records a work-in-progress status and updates the label only. OK tells the
 * controller whether that status differs from the one the dialog opened with. Accept and Deny
 * report a plain boolean to the controller.
 */
using System.Collections.Generic;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConsentDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField] private TextMeshProUGUI consentTitle;
    [SerializeField] private TextMeshProUGUI consentBody;

    [SerializeField] private GameObject footerAllowDeny;
    [SerializeField] private Button acceptButton;
    [SerializeField] private Button denyButton;

    [SerializeField] private GameObject footerOk;
    [SerializeField] private Button okButton;

    [SerializeField] private Button consentChangeStatusButton;
    [SerializeField] private Text consentStatusTitle;

    private GDPRDialogController dialogController;

    /// <summary>
    /// This is the status passed in at show time, and OK compares against it.
    /// </summary>
    private ConsentStatus consentStatus;

    /// <summary>
    /// Stays null until the user toggles the switch after the current show, and RequestShow resets
    /// it.
    /// </summary>
    private ConsentStatus? wipConsentStatus;

    private void Awake()
    {
        Retranslate();

        acceptButton.onClick.AddListener(OnAccept);
        denyButton.onClick.AddListener(OnDeny);
        consentChangeStatusButton.GetComponent<SwitchButton>().onToggle += OnConsentStatusChange;
        okButton.onClick.AddListener(OnOk);

        // A fitter is added only when the body lacks one, so repeated setups never stack two.
        if (!consentBody.GetComponent<ContentSizeFitter>())
        {

            // Added logic to allow the agreementTerms to grow.
            ContentSizeFitter fitter = consentBody.gameObject.AddComponent<ContentSizeFitter>();
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            RectTransform rt = fitter.GetComponent<RectTransform>();
            // Anchoring and pivoting at the top make the body grow downward from its top edge as
            // the translated text gets longer.
            rt.anchorMin = new Vector2(rt.anchorMin.x, 1);
            rt.anchorMax = new Vector2(rt.anchorMax.x, 1);
            rt.pivot = new Vector2(rt.pivot.x, 1);
        }
    }

    public void Retranslate()
    {
        if (Translator.Instance.NeedsCustomFont)
        {
            TMP_FontAsset customFontAsset = Translator.Instance.GetCustomFontAsset();
            consentTitle.font = customFontAsset;
            consentBody.font = customFontAsset;
        }

        consentTitle.text = Translator.Instance.GetPhrase("Consent_Title");
        //@GMK-68 Support for multiple companies
        consentBody.text = Translator.Instance.GetPhrase("Consent_Body", "Wellezo").Replace("<link=\"gramPrivacyPolicyLink\">", "<link=\"legalAds\">").Replace("<link=\"privacyPolicyLink\">", "<link=\"gramPrivacyPolicyLink\">");

        acceptButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Consent_Accept");
        denyButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Consent_Deny");

        okButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Consent_Ok");
    }

    public void SetGDPRDialogController(GDPRDialogController i_dialogController)
    {
        dialogController = i_dialogController;
    }

    public GDPRDialogController GetGDPRDialogController()
    {
        return dialogController;
    }

    public bool RequestShow(Dictionary<DialogOptions, object> options = null)
    {
        // This is true only when the key is present and its value is true. The casts here and
        // below require bool and ConsentStatus values.
        bool showWithAllowDeny = options != null && options.ContainsKey(DialogOptions.SHOW_WITH_ALLOW_DENY) && (bool)options[DialogOptions.SHOW_WITH_ALLOW_DENY];

        consentStatus = options != null && options.ContainsKey(DialogOptions.CONSENT_STATUS) ? (ConsentStatus)options[DialogOptions.CONSENT_STATUS] : ConsentStatus.NO_RESPONSE;
        setConsentStatusText(consentStatus);
        // The switch is on only for ACCEPT, so NO_RESPONSE and DENY both show as off.
        consentChangeStatusButton.GetComponent<SwitchButton>().IsChecked = consentStatus == ConsentStatus.ACCEPT;

        // Clearing this keeps a toggle from an earlier show from being reported on this one.
        wipConsentStatus = null;

        footerAllowDeny.SetActive(showWithAllowDeny);
        footerOk.SetActive(!showWithAllowDeny);
        
        gameObject.SetActive(true);

        return true;
    }

    public bool RequestHide()
    {
        gameObject.SetActive(false);
        return true;
    }
    
    public GDPRDialogController.DialogType GetDialogType()
    {
        return GDPRDialogController.DialogType.Consent;
    }

    private void OnAccept()
    {
        dialogController.HideDialogWithConsentResult(true);
    }

    private void OnDeny()
    {
        dialogController.HideDialogWithConsentResult(false);
    }

    private void OnOk()
    {
        // Example: the dialog opens with DENY and the user switches on, so (true, ACCEPT) is sent.
        // Switching on and then off again gives DENY, equal to the opening status, so (false,
        // DENY) is sent. Opening with NO_RESPONSE and switching off sends (true, DENY).
        if (wipConsentStatus != null && wipConsentStatus != consentStatus)
        {
            dialogController.HideDialogWithConsentResultWithImmediateSync(true, (ConsentStatus)wipConsentStatus);
            wipConsentStatus = null;
        }
        else
        {
            dialogController.HideDialogWithConsentResultWithImmediateSync(false, consentStatus);
        }
    }

    private void setConsentStatusText(ConsentStatus consentStatus)
    {
        // Only ACCEPT shows the "on" text; NO_RESPONSE and DENY both show the "off" text.
        consentStatusTitle.GetComponentInChildren<Text>().text = consentStatus == ConsentStatus.ACCEPT ?
            Translator.Instance.GetPhrase("Consent_On") : Translator.Instance.GetPhrase("Consent_Off");
    }

    private void OnConsentStatusChange(bool isChecked)
    {
        // The label follows the switch at once, while consentStatus stays unchanged until OK
        // reports the choice.
        wipConsentStatus = isChecked ? ConsentStatus.ACCEPT : ConsentStatus.DENY;

        setConsentStatusText((ConsentStatus)wipConsentStatus);
    }
}
