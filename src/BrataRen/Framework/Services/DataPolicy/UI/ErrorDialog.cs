/*
 * Shows either a generic error message or a connection-specific one, chosen by the show options,
 * and lets the player dismiss it through the shared GDPRDialogController. RequestShow reads the
 * option, re-runs Retranslate so the texts match the chosen variant, then activates the panel. The
 * OK button simply hides the current dialog, which lets the controller move on to its queue.
 */
namespace BrataRen.Framework.Services.DataPolicy.UI
{
    using System.Collections.Generic;
    using BrataRen.Framework.Services.DataPolicy.Localization;
    using UnityEngine;
    using UnityEngine.UI;

    public class ErrorDialog : MonoBehaviour, IGDPRControllerAware
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI errorTitle = null;

        [SerializeField]
        private TMPro.TextMeshProUGUI errorBody = null;

        [SerializeField]
        private Button okButton = null;

        private GDPRDialogController dialogController;

        /// <summary>
        /// Chooses between the connection-error and the generic phrase keys; it is set on each
        /// RequestShow and read by Retranslate.
        /// </summary>
        private bool connectionError = false;

        private void Awake()
        {
            this.Retranslate();

            this.okButton.onClick.AddListener(this.OnOk);
        }

        public void Retranslate()
        {
            if (Translator.Instance.NeedsCustomFont)
            {
                var f = Translator.Instance.GetCustomFontAsset();
                this.errorTitle.font = f;
                this.errorBody.font = f;
            }

            this.errorTitle.text = Translator.Instance.GetPhrase(this.connectionError ? "Connection_Error_Title" : "Error_Title");
            this.errorBody.text = Translator.Instance.GetPhrase(this.connectionError ? "Connection_Error_Body" : "Error_Body");
            this.okButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase(this.connectionError ? "Connection_Error_Ok" : "Error_Ok");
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
            // Missing options or a missing key mean a generic error; when present, the value must
            // be a boxed bool or the cast throws. Example: options holding CONNECTION_ERROR = true
            // select Connection_Error_Title, Connection_Error_Body and Connection_Error_Ok.
            this.connectionError = options != null && options.ContainsKey(DialogOptions.CONNECTION_ERROR) && (bool)options[DialogOptions.CONNECTION_ERROR];
            this.Retranslate();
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
            return GDPRDialogController.DialogType.Error;
        }

        private void OnOk()
        {
            // Hides with closeAction false; the controller then shows the next queued dialog, if
            // any.
            this.dialogController.HideDialog();
        }
    }
}
