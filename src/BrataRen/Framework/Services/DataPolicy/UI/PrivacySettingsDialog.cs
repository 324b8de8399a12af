/*
 * Shows a menu from which the player can open the terms or privacy documents, change consent,
 * request data deletion, ask to see their data, or close. Its buttons drive the shared
 * GDPRDialogController in different ways. The two document buttons raise an open request and then
 * hide the menu. Delete my data and Change consent replace it with another dialog without a hide
 * event, and Show my data hides it through HideDialogWithShowMyDataRequest. RequestShow adapts the
 * layout to the skip-consent option and remembers the consent status it is given, to hand on to
 * the Consent dialog.
 */
namespace BrataRen.Framework.Services.DataPolicy.UI
{
    using System.Collections.Generic;
    using BrataRen.Framework.Services.DataPolicy.Localization;
    using UnityEngine;
    using UnityEngine.UI;

    public class PrivacySettingsDialog : MonoBehaviour, IGDPRControllerAware
    {
        [SerializeField]
        private Button termsOfServiceButton = null;

        [SerializeField]
        private Button privacySettingsButton = null;

        [SerializeField]
        private Button changeConsentStatusButton = null;

        [SerializeField]
        private Button deleteMyDataButton = null;

        [SerializeField]
        private Button showMyDataButton = null;

        [SerializeField]
        private Button closeButton = null;

        [SerializeField]
        private Image logo = null;

        private GDPRDialogController dialogController;
        /// <summary>
        /// Consent status received in RequestShow and forwarded unchanged to the Consent dialog;
        /// NO_RESPONSE when none was given.
        /// </summary>
        private ConsentStatus consentStatus;

        private void Awake()
        {
            Sprite logoSprite = Resources.Load<Sprite>("GDPRAssets/logo");
            if (logoSprite != null && this.logo != null) {
                this.logo.sprite = logoSprite;
            }

            // Only the five action buttons get translated labels; the close button keeps its scene
            // text, and no fonts are swapped here.
            this.Retranslate();

            this.termsOfServiceButton.onClick.AddListener(this.OnTermsOfService);
            this.privacySettingsButton.onClick.AddListener(this.OnPrivacySettings);
            this.changeConsentStatusButton.onClick.AddListener(this.OnChangeConsentStatus);
            this.deleteMyDataButton.onClick.AddListener(this.OnDeleteMyData);
            this.showMyDataButton.onClick.AddListener(this.OnShowMyData);

            this.closeButton.onClick.AddListener(this.OnClose);
        }

        public void Retranslate()
        {
            this.termsOfServiceButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("PrivacySettings_TermsOfService");
            this.privacySettingsButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("PrivacySettings_PrivacySettings");
            this.changeConsentStatusButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("PrivacySettings_ChangeConsentStatus");
            this.deleteMyDataButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("PrivacySettings_DeleteMyData");
            this.showMyDataButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("PrivacySettings_ShowMyData");
        }

        public void SetGDPRDialogController(GDPRDialogController i_dialogController)
        {
            this.dialogController = i_dialogController;
        }

        public GDPRDialogController GetGDPRDialogController()
        {
            return this.dialogController;
        }

        public bool RequestShow(Dictionary<DialogOptions, object> options = null)
        {
            RectTransform rt = this.gameObject.GetComponent<RectTransform>();
            // Hiding the consent button shrinks the panel height from 647 to 547, 100 units less,
            // and keeps the width. Any other value, or no option at all, restores the button and
            // the 647 height.
            if (options != null && options.ContainsKey(DialogOptions.SKIP_CONSENT) && (bool)options[DialogOptions.SKIP_CONSENT])
            {
                this.changeConsentStatusButton.gameObject.SetActive(false);
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, 547.0f);
            }
            else
            {
                this.changeConsentStatusButton.gameObject.SetActive(true);
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, 647.0f);
            }

            // When the key is present its value must be a boxed ConsentStatus, or the cast throws.
            this.consentStatus = options != null && options.ContainsKey(DialogOptions.CONSENT_STATUS)
                ? (ConsentStatus)options[DialogOptions.CONSENT_STATUS]
                : ConsentStatus.NO_RESPONSE;

            this.gameObject.SetActive(true);
            return true;
        }

        public bool RequestHide()
        {
            this.gameObject.SetActive(false);
            return true;
        }

        public GDPRDialogController.DialogType GetDialogType()
        {
            return GDPRDialogController.DialogType.PrivacySettings;
        }

        private void OnTermsOfService()
        {
            // The request carries PrivacySettings so subscribers know which dialog asked; the menu
            // is then hidden as a normal answer with closeAction false.
            this.dialogController.HandleTermsOfServiceOpenRequest(GDPRDialogController.DialogType.PrivacySettings);
            this.dialogController.HideDialog();
        }

        private void OnPrivacySettings()
        {
            this.dialogController.HandlePrivacyPolicyOpenRequest(GDPRDialogController.DialogType.PrivacySettings);
            this.dialogController.HideDialog();
        }

        private void OnDeleteMyData()
        {
            // ShowDialog swaps panels directly, so this menu disappears without OnHide and the
            // queue is not advanced; the menu is not re-queued either.
            this.dialogController.ShowDialog(GDPRDialogController.DialogType.DeleteMyData);
        }

        private void OnShowMyData()
        {
            this.dialogController.HideDialogWithShowMyDataRequest();
        }

        private void OnChangeConsentStatus()
        {
            // Passes only the stored consent status; SKIP_CONSENT and any other options given to
            // this menu are not carried over.
            this.dialogController.ShowDialog(GDPRDialogController.DialogType.Consent, new Dictionary<DialogOptions, object>
            {
                {
                    DialogOptions.CONSENT_STATUS,
                    this.consentStatus
                }
            });
        }

        private void OnClose()
        {
            // Hides with closeAction true, unlike the document buttons, so OnHide listeners can
            // tell closing apart from answering.
            this.dialogController.HideDialog(true);
        }
    }
}
