/*
 * Dialog that asks for a confirmation code tied to an email address. GDPRDialogController injects
 * itself and shows the dialog through RequestShow, which needs a non-empty CONFIRMATION_EMAIL
 * option. Without it, the dialog reopens ShowMyData with an error flag and reports failure. The
 * buttons hand the stored email back to the controller: with the typed code on submit, or alone
 * when a new code is requested. Update polls the input field every frame so that an error message
 * disappears as soon as the user edits the code.
 */
using System.Collections.Generic;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ConfirmationDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField] private TextMeshProUGUI confirmationTitle;
    [SerializeField] private TextMeshProUGUI confirmationBody;

    [SerializeField] private TextMeshProUGUI codeTitle;
    [SerializeField] private InputField codeInputField;

    [SerializeField] private Button requestNewCodeButton;
    [SerializeField] private Button submitButton;
    [SerializeField] private Button closeButton;

    [SerializeField] private Text errorMessage;

    /// <summary>
    /// The controller must be set before RequestShow or any button click, because every handler
    /// calls through it.
    /// </summary>
    private GDPRDialogController dialogController;

    /// <summary>
    /// Holds the address from the last successful RequestShow, and each result is returned with it.
    /// </summary>
    private string email;

    /// <summary>
    /// Holds the input text seen on the previous frame, which Update compares against to detect
    /// edits.
    /// </summary>
    private string currentText = string.Empty;

    private void Awake()
    {
        // The texts are filled once here; after a language switch, Retranslate must be called
        // again to update them.
        Retranslate();

        requestNewCodeButton.onClick.AddListener(OnRequestNewCode);
        submitButton.onClick.AddListener(OnSubmit);
        closeButton.onClick.AddListener(OnClose);
    }

    void Update()
    {
        // Any change to the input hides the error from an empty submit, so the error disappears as
        // soon as the user starts typing.
        if (currentText != codeInputField.text)
        {
            currentText = codeInputField.text;
            if (errorMessage.gameObject.activeSelf)
            {
                errorMessage.gameObject.SetActive(false);
            }
        }
    }

    public void Retranslate()
    {
        if (Translator.Instance.NeedsCustomFont)
        {
            TMP_FontAsset customFontAsset = Translator.Instance.GetCustomFontAsset();
            confirmationTitle.font = customFontAsset;
            confirmationBody.font = customFontAsset;
            codeTitle.font = customFontAsset;
        }

        confirmationTitle.text = Translator.Instance.GetPhrase("Confirmation_Title");
        confirmationBody.text = Translator.Instance.GetPhrase("Confirmation_Body");

        codeTitle.text = Translator.Instance.GetPhrase("Confirmation_Code");
        // The button labels are legacy UI Text components, found among each button's children.
        requestNewCodeButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Confirmation_RequestNewCode");
        submitButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("Confirmation_Submit");
        errorMessage.text = Translator.Instance.GetPhrase("Confirmation_CodeMessage");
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
        // The option value must be a string, because the cast throws for any other type. A
        // missing, null or empty email sends the user back to ShowMyData with
        // SHOW_ENTER_EMAIL_ERROR set.
        if (options == null || !options.ContainsKey(DialogOptions.CONFIRMATION_EMAIL) || string.IsNullOrEmpty((string)options[DialogOptions.CONFIRMATION_EMAIL]))
        {
            dialogController.ShowDialog(GDPRDialogController.DialogType.ShowMyData, new Dictionary<DialogOptions, object> {
                { DialogOptions.SHOW_ENTER_EMAIL_ERROR, true }
            });
            return false;
        }

        // The input and the error are reset on every show, so nothing from an earlier attempt
        // carries over.
        codeInputField.text = string.Empty;

        email = (string)options[DialogOptions.CONFIRMATION_EMAIL];
        errorMessage.gameObject.SetActive(false);
        gameObject.SetActive(true);
        return true;
    }

    public GDPRDialogController.DialogType GetDialogType()
    {
        return GDPRDialogController.DialogType.Confirmation;
    }

    public bool RequestHide()
    {
        gameObject.SetActive(false);
        return true;
    }
    
    private void OnRequestNewCode()
    {
        dialogController.HideDialogWithNewCodeRequest(email);
    }

    private void OnSubmit()
    {
        string code = codeInputField.text;
        // Do not allow empty entries
        if (string.IsNullOrEmpty(code))
        {
            // The error stays visible until the next edit to the input, which Update detects.
            errorMessage.gameObject.SetActive(true);
            return;
        }
        dialogController.HideDialogWithConfirmationResult(email, code);
    }

    private void OnClose()
    {
        dialogController.HideDialog(true);
    }
}
