/*
 * Coordinates the data-policy dialogs: it maps each DialogType to a scene panel, keeps at most one
 * panel current, switches its own game object on and off around the dialogs and the loading
 * indicator, and turns player answers into C# events. Panels implementing IGDPRControllerAware are
 * wired to this controller in Awake, then shown through ShowDialog and hidden through HideDialog
 * or one of the HideDialogWith... methods, which raise their event first and hide second. Each
 * successful hide calls Dequeue, so dialogs queued through BuildQueue, PutCurrentIntoQueue or
 * PromoteCurrentIntoQueue appear one after another. OnQueueCompleted fires once that queue runs
 * dry.
 */
namespace BrataRen.Framework.Services.DataPolicy.UI
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class GDPRDialogController : MonoBehaviour
    {
        /// <summary>
        /// None marks that no dialog is current; GetGameObject has no panel for it, and Dequeue
        /// returns it when the queue is empty.
        /// </summary>
        public enum DialogType
        {
            None,
            Notice,
            Consent,
            PrivacySettings,
            ShowMyData,
            Confirmation,
            Success,
            DeleteMyData,
            DeleteMyDataConfirmation,
            DeletedData,
            Error,
        }

        [SerializeField]
        private GameObject overlay = null;

        [SerializeField]
        private GameObject loadingIndicator = null;

        [SerializeField]
        private GameObject noticeDialog = null;

        [SerializeField]
        private GameObject consentDialog = null;

        [SerializeField]
        private GameObject privacySettingsDialog = null;

        [SerializeField]
        private GameObject showMyDataDialog = null;

        [SerializeField]
        private GameObject confirmationDialog = null;

        [SerializeField]
        private GameObject successDialog = null;

        [SerializeField]
        private GameObject deleteMyDataDialog = null;

        [SerializeField]
        private GameObject deleteMyDataConfirmationDialog = null;

        [SerializeField]
        private GameObject deletedDataDialog = null;

        [SerializeField]
        private GameObject errorDialog = null;

        /// <summary>
        /// currentDialog and currentDialogType are set together in ShowDialog and cleared together
        /// in HideDialog. The options and onLoad are kept alongside them so PutCurrentIntoQueue and
        /// PromoteCurrentIntoQueue can re-queue the same request later.
        /// </summary>
        private GameObject currentDialog;
        private DialogType currentDialogType = DialogType.None;
        /// <summary>
        /// Created lazily by BuildQueue and then kept; while it is null, Dequeue does nothing and
        /// returns None.
        /// </summary>
        private DialogQueue queue;
        private Dictionary<DialogOptions, object> currentDialogOptions;
        private Action currentDialogOnLoad;

        /// <summary>
        /// Raised by Dequeue when a queue exists but has nothing left to show.
        /// </summary>
        public event Action OnQueueCompleted;

        public event Action<bool> OnTermOfServiceResult;

        public event Action<bool> OnConsentResult;

        public event Action<bool, ConsentStatus> OnConsentResultWithImmediateSync;

        public event Action<string> OnShowMyData;

        public event Action<string, string> OnConfirmation;

        public event Action<string> OnRequestCode;

        public event Action<string> OnRequestNewCode;

        public event Action OnShowMyDataRequest;

        public event Action<bool> OnDeleteDataConfirmedRequest;

        public event Action<bool> OnDeleteDataRequest;

        public event Action OnDeletedDataResult;

        public event Action<DialogType> OnShow;

        /// <summary>
        /// Carries the hidden dialog's type and whether it was closed through a close button rather
        /// than answered.
        /// </summary>
        public event Action<DialogType, bool> OnHide;

        public event Action<DialogType> OnTermsOfServiceOpenRequest;

        public event Action<DialogType> OnPrivacyPolicyOpenRequest;

        public event Action<DialogType> OnGramPrivacyPolicyOpenRequest;

        public event Action<DialogType> OnLegalAdsOpenRequest;

        public GDPRClientService ClientService { get; internal set; }

        public DialogType CurrentDialogType
        {
            get
            {
                return this.currentDialogType;
            }
        }

        private void Awake()
        {
            // Each non-None type is looked up so its panel gets a back-reference for its button
            // handlers; panels without the interface are skipped.
            foreach (DialogType type in Enum.GetValues(typeof(DialogType)))
            {
                if (type == DialogType.None)
                {
                    continue;
                }

                var rawDialogController = this.GetGameObject(type).GetComponent<IGDPRControllerAware>();
                if (rawDialogController != null)
                {
                    rawDialogController.SetGDPRDialogController(this);
                }
            }
        }

        public void SetClientService(GDPRClientService clientService)
        {
            if (clientService == null)
            {
                throw new ArgumentNullException("clientService");
            }

            this.ClientService = clientService;
        }

        public void ShowLoading()
        {
            // This object is activated too, so the indicator can show even with no dialog open.
            // HideLoading and HideDialog each switch the object off only when the other one is not
            // in use.
            this.gameObject.SetActive(true);
            this.loadingIndicator.SetActive(true);
        }

        public void HideLoading()
        {
            this.loadingIndicator.SetActive(false);

            // Hide overlay only if the dialog is not active
            if (this.currentDialog == null)
            {
                this.gameObject.SetActive(false);
            }
        }

        public void ShowDialog(DialogType dialogType, Dictionary<DialogOptions, object> options = null, Action onLoad = null)
        {
            // Asking for the dialog that is already current does nothing: its options and onLoad
            // are not replaced and OnShow is not raised again.
            if (this.currentDialogType == dialogType)
            {
                return;
            }

            // The previous panel is deactivated directly, not through HideDialog, so no OnHide
            // event fires and the queue does not advance. This is how PrivacySettingsDialog swaps
            // itself for the DeleteMyData or Consent dialog.
            if (this.currentDialog != null)
            {
                this.currentDialog.SetActive(false);
                this.currentDialog = null;
                this.currentDialogType = DialogType.None;
            }

            // State is recorded before RequestShow so that a later PutCurrentIntoQueue re-queues
            // this exact request.
            this.currentDialog = this.GetGameObject(dialogType);
            this.currentDialogType = dialogType;
            this.currentDialogOptions = options;
            this.currentDialogOnLoad = onLoad;
            if (this.currentDialog != null)
            {
                var rawDialogController = this.currentDialog.GetComponent<IGDPRControllerAware>();
                // onLoad and OnShow run only after the panel agrees to show; the DeleteMyData,
                // Error, Notice and PrivacySettings panels always agree.
                if (rawDialogController.RequestShow(options))
                {
                    this.gameObject.SetActive(true);
                    onLoad?.Invoke();
                    this.OnShow?.Invoke(rawDialogController.GetDialogType());
                }
            }
        }

        public void HideDialog(bool closeAction = false)
        {
            // With no current dialog there is nothing to hide, and the queue is not advanced
            // either.
            if (this.currentDialogType == DialogType.None)
            {
                return;
            }

            var rawDialogController = this.currentDialog.GetComponent<IGDPRControllerAware>();
            // A panel may veto the hide; the dialog then stays current and no event is raised.
            if (!rawDialogController.RequestHide())
            {
                return;
            }

            // OnHide fires before the state is cleared, so listeners still see the old
            // CurrentDialogType.
            this.OnHide?.Invoke(rawDialogController.GetDialogType(), closeAction);

            // Hide overlay only if the loading indicator is not active
            if (this.loadingIndicator.activeSelf == false)
            {
                this.gameObject.SetActive(false);
            }

            // State is cleared before Dequeue so that ShowDialog's same-type check does not
            // swallow the next entry. Example: hiding a Notice while another Notice is queued
            // would otherwise skip the queued one.
            this.currentDialog = null;
            this.currentDialogType = DialogType.None;
            this.Dequeue();
        }

        /// <summary>
        /// This builds a Queue (if not already one) and adds the current Dialog and its settings to the queue in last place
        /// </summary>
        public void PutCurrentIntoQueue()
        {
            // The current request's options and onLoad are stored with it, so the dialog looks the
            // same when it comes back.
            this.BuildQueue().Add(this.currentDialogType, this.currentDialogOptions, this.currentDialogOnLoad);
        }

        /// <summary>
        /// This builds a Queue (if not already one) and adds the current Dialog and its settings to the queue in first place
        /// </summary>
        public void PromoteCurrentIntoQueue()
        {
            this.BuildQueue().Promote(this.currentDialogType, this.currentDialogOptions, this.currentDialogOnLoad);
        }

        public void HideDialogWithTermsOfServiceResult(bool accepted)
        {
            // Each HideDialogWith... method raises its event before hiding, so handlers run while
            // the answering dialog is still current and before the next queued dialog appears.
            this.OnTermOfServiceResult?.Invoke(accepted);
            this.HideDialog();
        }

        public void HideDialogWithConsentResult(bool allowed)
        {
            this.OnConsentResult?.Invoke(allowed);
            this.HideDialog();
        }

        public void HideDialogWithConsentResultWithImmediateSync(bool changed, ConsentStatus status)
        {
            this.OnConsentResultWithImmediateSync?.Invoke(changed, status);
            this.HideDialog();
        }

        public void HideDialogWithShowMyDataResult(string email)
        {
            this.OnShowMyData?.Invoke(email);
            this.HideDialog();
        }

        public void HideDialogWithConfirmationResult(string email, string code)
        {
            this.OnConfirmation?.Invoke(email, code);
            this.HideDialog();
        }

        public void HideDialogWithNewCodeRequest(string email)
        {
            this.OnRequestNewCode?.Invoke(email);
            this.HideDialog();
        }

        public void HideDialogWithEnterCodeRequest(string email)
        {
            this.OnRequestCode?.Invoke(email);
            this.HideDialog();
        }

        public void HideDialogWithShowMyDataRequest()
        {
            this.OnShowMyDataRequest?.Invoke();
            this.HideDialog();
        }

        public void HideDialogWithDeleteMyDataResult(bool confirmed)
        {
            // OnDeleteDataConfirmedRequest is raised here. The next method raises
            // OnDeleteDataRequest instead, and that is the one DeleteMyDataDialog's yes and cancel
            // buttons call.
            this.OnDeleteDataConfirmedRequest?.Invoke(confirmed);
            this.HideDialog();
        }

        public void HideDialogWithDeleteMyDataRequestResult(bool confirmed)
        {
            this.OnDeleteDataRequest?.Invoke(confirmed);
            this.HideDialog();
        }

        public void HideDialogWithDeletedDataResult()
        {
            this.OnDeletedDataResult?.Invoke();
            this.HideDialog();
        }

        public DialogQueue BuildQueue()
        {
            // The same instance is returned on every call, so Add and Promote calls from different
            // callers all feed one sequence.
            if (this.queue == null)
            {
                this.queue = new DialogQueue(this);
            }

            return this.queue;
        }

        public DialogType Dequeue()
        {
            if (this.queue == null)
            {
                return DialogType.None;
            }

            // Dequeueing shows the next entry at once; an empty queue yields None.
            var dialog = this.queue.DequeueAndShow();
            // Raised only here, after a hide or a direct call finds nothing left to show.
            if (dialog == DialogType.None && this.OnQueueCompleted != null)
            {
                this.OnQueueCompleted();
            }

            return dialog;
        }

        /// <summary>
        /// These four handlers only forward the requesting dialog's type. Opening the document is
        /// left to subscribers, and no dialog is hidden here.
        /// </summary>
        public void HandleTermsOfServiceOpenRequest(DialogType dialogType)
        {
            this.OnTermsOfServiceOpenRequest?.Invoke(dialogType);
        }

        public void HandlePrivacyPolicyOpenRequest(DialogType dialogType)
        {
            this.OnPrivacyPolicyOpenRequest?.Invoke(dialogType);
        }

        public void HandleGramPrivacyPolicyOpenRequest(DialogType dialogType)
        {
            this.OnGramPrivacyPolicyOpenRequest?.Invoke(dialogType);
        }

        public void HandleLegalAdsOpenRequest(DialogType dialogType)
        {
            this.OnLegalAdsOpenRequest?.Invoke(dialogType);
        }

        public GameObject GetGameObject(DialogType dialogType)
        {
            // Types without a case, which is only None, give null.
            GameObject result = null;
            switch (dialogType)
            {
                case DialogType.Notice:
                    result = this.noticeDialog;
                    break;
                case DialogType.Consent:
                    result = this.consentDialog;
                    break;
                case DialogType.PrivacySettings:
                    result = this.privacySettingsDialog;
                    break;
                case DialogType.ShowMyData:
                    result = this.showMyDataDialog;
                    break;
                case DialogType.Confirmation:
                    result = this.confirmationDialog;
                    break;
                case DialogType.Success:
                    result = this.successDialog;
                    break;
                case DialogType.DeleteMyData:
                    result = this.deleteMyDataDialog;
                    break;
                case DialogType.DeleteMyDataConfirmation:
                    result = this.deleteMyDataConfirmationDialog;
                    break;
                case DialogType.DeletedData:
                    result = this.deletedDataDialog;
                    break;
                case DialogType.Error:
                    result = this.errorDialog;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Holds one queued entry. It is either a type with options and onLoad, shown through
        /// ShowDialog, or a type with a callback that replaces showing altogether. In both cases
        /// the type is still reported by DequeueAndShow.
        /// </summary>
        private class QueueStack
        {
            private DialogType type;
            private Dictionary<DialogOptions, object> options;
            private Action<GDPRDialogController> callback;
            private Action onLoad;
            private GDPRDialogController dialogController;

            public QueueStack(DialogType i_type, Dictionary<DialogOptions, object> i_options = null, Action i_onLoad = null)
            {
                this.type = i_type;
                this.options = i_options;
                this.onLoad = i_onLoad;
            }

            public QueueStack(DialogType i_type, Action<GDPRDialogController> i_callback)
            {
                this.type = i_type;
                this.callback = i_callback;
            }

            public DialogType DialogType
            {
                get
                {
                    return this.type;
                }
            }

            public void Show(GDPRDialogController i_dialogController)
            {
                // With a callback, the controller is handed over and this entry shows no dialog
                // unless the callback shows one itself.
                if (this.callback != null)
                {
                    this.callback(i_dialogController);
                }
                else
                {
                    i_dialogController.ShowDialog(this.type, this.options, this.onLoad);
                }
            }
        }

        /// <summary>
        /// An ordered list used front-first: Add appends, Promote inserts at index 0, and
        /// DequeueAndShow takes index 0. Example: Add(Notice), Add(Consent), Promote(Error) gives
        /// Error, Notice, Consent. Add and Promote return the queue for chaining.
        /// </summary>
        public class DialogQueue
        {
            private GDPRDialogController dialogController;
            private List<QueueStack> stack = new List<QueueStack>();

            public DialogQueue(GDPRDialogController i_dialogController)
            {
                this.dialogController = i_dialogController;
            }

            /// <summary>
            /// Adds a new dialog at the last stack of the queue
            /// </summary>
            /// <param name="type"></param>
            /// <param name="options"></param>
            /// <param name="onLoad"></param>
            /// <returns></returns>
            public DialogQueue Add(DialogType type, Dictionary<DialogOptions, object> options = null, Action onLoad = null)
            {
                this.stack.Add(new QueueStack(type, options, onLoad));
                return this;
            }

            /// <summary>
            /// Adds a new dialog at the last stack of the queue, with a callback instead of a dialog show
            /// </summary>
            /// <param name="type"></param>
            /// <param name="callback"></param>
            /// <returns></returns>
            public DialogQueue Add(DialogType type, Action<GDPRDialogController> callback)
            {
                this.stack.Add(new QueueStack(type, callback));
                return this;
            }

            /// <summary>
            /// Adds a new dialog at the first stack of the queue
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
            public DialogQueue Promote(DialogType type, Dictionary<DialogOptions, object> options = null, Action onLoad = null)
            {
                this.stack.Insert(0, new QueueStack(type, options, onLoad));
                return this;
            }

            /// <summary>
            /// Adds a new dialog at the first stack of the queue, with a callback instead of a dialog show
            /// </summary>
            /// <param name="type"></param>
            /// <param name="callback"></param>
            /// <returns></returns>
            public DialogQueue Promote(DialogType type, Action<GDPRDialogController> callback)
            {
                this.stack.Insert(0, new QueueStack(type, callback));
                return this;
            }

            /// <summary>
            /// Show the next element in the queue
            /// </summary>
            /// <returns>Returns the dialog shown and removes it from the queue stack</returns>
            public DialogType DequeueAndShow()
            {
                if (stack.Count == 0)
                {
                    return DialogType.None;
                }

                var curr = this.stack[0];
                // The entry is removed before Show, so if showing leads straight to another
                // HideDialog and Dequeue, the following entry is taken, not this one again.
                this.stack.RemoveAt(0);
                curr.Show(this.dialogController);
                return curr.DialogType;
            }
        }
    }
}
