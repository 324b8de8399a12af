/*
 * Dialog that lets the user enter an email address to request their data, or go on to enter a
 * code. Awake translates the texts and wires up the three buttons. Update hides the error label as
 * soon as the input text changes. RequestShow clears the field and shows or hides the error
 * according to the options. The button handlers validate the email and pass control to the
 * GDPRDialogController, which must be set through SetGDPRDialogController before any button is
 * clicked.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.DataPolicy.UI;
 


public class ShowMyDataDialog : MonoBehaviour, IGDPRControllerAware {

    // inspector data
    [SerializeField]
    TextMeshProUGUI showMyDataTitle;
    [SerializeField]
    TextMeshProUGUI showMyDataBody;
    [SerializeField]
    TextMeshProUGUI emailTitle;
    [SerializeField]
    InputField emailInputField;
    [SerializeField]
    Button enterCodeButton;
    [SerializeField]
    Button submitButton;
    [SerializeField]
    Button closeButton;
    [SerializeField]
    Text errorMessage;

    GDPRDialogController dialogController;

    /// <summary>
    /// The input text as of the last frame. Update compares against it to detect edits.
    /// </summary>
    string currentText = string.Empty;

    // init
    void Awake() {
        Retranslate();

        enterCodeButton.onClick.AddListener(OnEnterCode);
        submitButton.onClick.AddListener(OnSubmit);
        closeButton.onClick.AddListener(OnClose);
    }

    // drops error message at input change
    void Update ()
    {
       // This runs every frame, but it only acts when the text differs from what was seen last
       // time.
       if(currentText != emailInputField.text)
       {
         currentText = emailInputField.text;
         
        if (errorMessage.gameObject.activeSelf){
          errorMessage.gameObject.SetActive(false);
        }
       }
    }

    // interface implements...
    public void Retranslate() { 
        // The custom font must be assigned before the phrases are set, for languages that need it.
        if (Translator.Instance.NeedsCustomFont) {
            TMP_FontAsset customFontAsset = Translator.Instance.GetCustomFontAsset();
            showMyDataTitle.font = customFontAsset;
            showMyDataBody.font = customFontAsset;
            emailTitle.font = customFontAsset;
        }

        showMyDataTitle.text = Translator.Instance.GetPhrase("ShowMyData_Title");
        showMyDataBody.text = Translator.Instance.GetPhrase("ShowMyData_Body");
        emailTitle.text = Translator.Instance.GetPhrase("ShowMyData_EmailTitle");
        // Each button needs a Text component on itself or a child to take its label.
        enterCodeButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("ShowMyData_EnterCode");
        submitButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("ShowMyData_Submit");
        errorMessage.text = Translator.Instance.GetPhrase("ShowMyData_EmailMessage");
    }

    public void SetGDPRDialogController(GDPRDialogController i_dialogController) {
        this.dialogController = i_dialogController;
    }

    public GDPRDialogController GetGDPRDialogController() {
        return this.dialogController;
    }

    public bool RequestShow(Dictionary<DialogOptions, object> options = null) {
        emailInputField.text = string.Empty;
        currentText = string.Empty; // else the next Update takes the cleared field for an edit and drops the error below
        // The option's value is cast to bool, so it must be a boxed bool. If the key is missing or
        // the options are null, the error stays hidden.
        if (options != null && options.ContainsKey(DialogOptions.SHOW_ENTER_EMAIL_ERROR) && (bool)options[DialogOptions.SHOW_ENTER_EMAIL_ERROR]) { 
            errorMessage.gameObject.SetActive(true);
        }
        else { 
            errorMessage.gameObject.SetActive(false);
        }

        gameObject.SetActive(true);
        return true;
    }

    public bool RequestHide() {
        gameObject.SetActive(false);
        return true;
    }

    public GDPRDialogController.DialogType GetDialogType() {
        return GDPRDialogController.DialogType.ShowMyData;
    }

    /// <summary>
    /// Null or empty input is invalid. Any other input must match the pattern.
    /// </summary>
    private bool isValidEmail(string email){
      // Is not set ? false
      if (string.IsNullOrEmpty(email)){
        return false;
      }

       // The whole string must match, because the pattern is anchored at both ends.
       System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^([\w-\.]+@([\w-]+\.)+[\w-]{2,4})?$");
       if (!regex.IsMatch(email)){
        return false;
       }

       return true;
    }
    
     // on enter code callback
    private void OnEnterCode() { 
      // An invalid address does not stop this path; it is passed on as null.
      string email = emailInputField.text;
      //if wrong emails -> null
      if (!isValidEmail(email)){
        email = null;
      }
      dialogController.HideDialogWithEnterCodeRequest(email);
    }
    // on submit (show my data) callback
    private void OnSubmit() { 

      // Unlike entering a code, submitting needs a valid address. If the address is invalid, the
      // error is shown and the dialog stays open.
      string email = emailInputField.text;

      // if wrong email -> show error
      if (!isValidEmail(email)){
        errorMessage.gameObject.SetActive(true);
        return;
      }

      // valid email ? go on
      dialogController.HideDialogWithShowMyDataResult(email);
    }

    private void OnClose() { 
        // Closing passes true to HideDialog, while SuccessDialog's OK passes false.
        dialogController.HideDialog(true);
    }
}
