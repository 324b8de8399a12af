/*
 * Confirmation dialog with a title, a body and an OK button. Awake translates the texts and wires
 * the button, and OK hands control back to the GDPRDialogController, which must be set first.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.UI;

public class SuccessDialog : MonoBehaviour, IGDPRControllerAware {

    // inspector data
    [SerializeField]
    TextMeshProUGUI successTitle;
    [SerializeField]
    TextMeshProUGUI successBody;
    [SerializeField]
    Button okButton;

    GDPRDialogController dialogController;

    // init
    void Awake() {
        Retranslate();

        okButton.onClick.AddListener(OnOk);
    }

    // interface implements...
    public void Retranslate() { 
        // Fonts are switched before the texts are assigned, so languages that need a custom font
        // render with it.
        if (Translator.Instance.NeedsCustomFont) {
            TMP_FontAsset customFontAsset = Translator.Instance.GetCustomFontAsset();
            successTitle.font = customFontAsset;
            successBody.font = customFontAsset;
        }

        successTitle.text = Translator.Instance.GetPhrase("Success_Title");
        successBody.text = Translator.Instance.GetPhrase("Success_Body");
        okButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Success_Ok");
    }

    public void SetGDPRDialogController(GDPRDialogController i_dialogController) {
        this.dialogController = i_dialogController;
    }

    public GDPRDialogController GetGDPRDialogController() {
        return this.dialogController;
    }

    /// <summary>
    /// The options are ignored; this dialog always just becomes visible.
    /// </summary>
    public bool RequestShow(Dictionary<DialogOptions, object> options = null) {
        gameObject.SetActive(true);
        return true;
    }

    public bool RequestHide() {
        gameObject.SetActive(false);
        return true;
    }

    public GDPRDialogController.DialogType GetDialogType() {
        return GDPRDialogController.DialogType.Success;
    }

    // on ok callback
    private void OnOk() { 
        // Hides the dialog through the controller, passing false, as opposed to the true that
        // ShowMyDataDialog's close passes.
        dialogController.HideDialog(false);
    }
}
