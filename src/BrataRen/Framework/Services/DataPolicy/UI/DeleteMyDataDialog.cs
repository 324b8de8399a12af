/*
 * Shows the prompt asking the player whether to request deletion of their data, and reports the
 * answer back through the shared GDPRDialogController. The controller injects itself through
 * SetGDPRDialogController during its own Awake, and it shows or hides this panel through
 * RequestShow and RequestHide. The yes and cancel buttons pass true or false to
 * HideDialogWithDeleteMyDataRequestResult, which raises the controller's delete-request event and
 * then hides the dialog. The close button only hides it, flagged as a close action, and raises no
 * delete-request result.
 */
namespace BrataRen.Framework.Services.DataPolicy.UI
{
    using System.Collections.Generic;
    using BrataRen.Framework.Services.DataPolicy.Localization;
    using UnityEngine;
    using UnityEngine.UI;

    public class DeleteMyDataDialog : MonoBehaviour, IGDPRControllerAware
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI deleteMyDataTitle = null;

        [SerializeField]
        private TMPro.TextMeshProUGUI deleteMyDataBody = null;

        [SerializeField]
        private TMPro.TextMeshProUGUI deleteMyDataConfirmationBody = null;

        [SerializeField]
        private Button yesButton = null;

        [SerializeField]
        private Button cancelButton = null;

        [SerializeField]
        private Button closeButton = null;

        private GDPRDialogController dialogController;

        private void Awake()
        {
            // Texts are filled once on wake-up and RequestShow does not refresh them, so a later
            // language change needs an explicit Retranslate call.
            this.Retranslate();

            this.yesButton.onClick.AddListener(this.OnYes);
            this.cancelButton.onClick.AddListener(this.OnCancel);
            this.closeButton.onClick.AddListener(this.OnClose);
        }

        public void Retranslate()
        {
            // The custom font asset is swapped in only when the translator asks for one; otherwise
            // the fonts set on the text components stay. The button labels are legacy UI Text, not
            // TextMeshPro, so their font is never changed here.
            if (Translator.Instance.NeedsCustomFont)
            {
                var f = Translator.Instance.GetCustomFontAsset();
                this.deleteMyDataTitle.font = f;
                this.deleteMyDataBody.font = f;
                this.deleteMyDataConfirmationBody.font = f;
            }

            this.deleteMyDataTitle.text = Translator.Instance.GetPhrase("DeleteMyData_Title");
            this.deleteMyDataBody.text = Translator.Instance.GetPhrase("DeleteMyData_Body");
            this.deleteMyDataConfirmationBody.text = Translator.Instance.GetPhrase("DeleteMyData_ConfirmationBody");

            // Each label is the first Text component found under its button; the close button gets
            // no translated label.
            this.yesButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("DeleteMyData_Yes");
            this.cancelButton.GetComponentInChildren<UnityEngine.UI.Text>().text = Translator.Instance.GetPhrase("DeleteMyData_Cancel");
        }

        public void SetGDPRDialogController(GDPRDialogController i_dialogController)
        {
            this.dialogController = i_dialogController;
        }

        public GDPRDialogController GetGDPRDialogController()
        {
            return this.dialogController;
        }

        /// <summary>
        /// Options are ignored; the panel is simply activated and success is always reported, so
        /// the controller goes on to run onLoad and raise OnShow.
        /// </summary>
        public bool RequestShow(Dictionary<DialogOptions, object> options = null)
        {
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
            return GDPRDialogController.DialogType.DeleteMyData;
        }

        private void OnYes()
        {
            this.dialogController.HideDialogWithDeleteMyDataRequestResult(true);
        }

        private void OnCancel()
        {
            this.dialogController.HideDialogWithDeleteMyDataRequestResult(false);
        }

        private void OnClose()
        {
            // Passes closeAction true so OnHide listeners can tell closing apart from answering;
            // OnDeleteDataRequest is not raised.
            this.dialogController.HideDialog(true);
        }
    }
}
