/*
 * Shows a notice panel with a new-player or existing-player wording and reports acceptance to the
 * shared GDPRDialogController. RequestShow reads the existing-player option, rebuilds the texts
 * through Retranslate and activates the panel. The only button calls
 * HideDialogWithTermsOfServiceResult(true), so this dialog offers no way to decline.
 */
namespace BrataRen.Framework.Services.DataPolicy.UI
{
    using System.Collections.Generic;
    using BrataRen.Framework.Services.DataPolicy.Localization;
    using UnityEngine;
    using UnityEngine.UI;

    public class NoticeDialog : MonoBehaviour, IGDPRControllerAware
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI noticeTitle = null;

        [SerializeField]
        private TMPro.TextMeshProUGUI noticeBody = null;

        [SerializeField]
        private Button acceptButton = null;

        [SerializeField]
        private Image logo = null;

        private GDPRDialogController dialogController;
        private bool showForExistingPlayers = false;

        private void Awake()
        {
            // A sprite found under Resources at GDPRAssets/logo replaces the logo when present;
            // otherwise the image set in the scene is kept.
            Sprite logoSprite = Resources.Load<Sprite>("GDPRAssets/logo");
            if (logoSprite != null && this.logo != null) {
                this.logo.sprite = logoSprite;
            }

            this.Retranslate();

            this.acceptButton.onClick.AddListener(this.OnAccept);
        }

        public void Retranslate()
        {
            if (Translator.Instance.NeedsCustomFont)
            {
                var f = Translator.Instance.GetCustomFontAsset();
                this.noticeTitle.font = f;
                this.noticeBody.font = f;
            }

            // Only the existing-player wording uses the product name, passed as the first format
            // argument ahead of the name shared by both variants.
            var productName = Application.productName;

            this.noticeTitle.text = Translator.Instance.GetPhrase("Notice_Title");
            if (!this.showForExistingPlayers)
            {
                this.noticeBody.text = Translator.Instance.GetPhrase("Notice_BodyForNewPlayers", "Wellezo");
            }
            else
            {
                this.noticeBody.text = Translator.Instance.GetPhrase("Notice_BodyForExistingPlayers", productName, "Wellezo");
            }

            this.acceptButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("Notice_Accept");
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
            // Absent options or an absent key select the new-player text; when present, the value
            // must be a boxed bool or the cast throws.
            this.showForExistingPlayers = options != null && options.ContainsKey(DialogOptions.EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO) && (bool)options[DialogOptions.EXISTING_PLAYER_FIRST_TIME_AFTER_WELLEZO];
            this.Retranslate();
            this.gameObject.SetActive(true);
            return true;
        }

        public GDPRDialogController.DialogType GetDialogType()
        {
            return GDPRDialogController.DialogType.Notice;
        }

        public bool RequestHide()
        {
            this.gameObject.SetActive(false);
            return true;
        }

        private void OnAccept()
        {
            // Always reports acceptance; the hide that follows lets the controller advance its
            // queue.
            this.dialogController.HideDialogWithTermsOfServiceResult(true);
        }
    }
}
