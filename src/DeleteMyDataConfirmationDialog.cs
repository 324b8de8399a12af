/*
 * Asks the user to confirm deleting their data. It reports Yes as true and Cancel as false through
 * HideDialogWithDeleteMyDataResult. The close button instead calls HideDialog(true) and reports no
 * result. GDPRDialogController injects itself through SetGDPRDialogController, which must happen
 * before any button is clicked. Showing and hiding only toggle the GameObject.
 */
using System.Collections.Generic;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DeleteMyDataConfirmationDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField] private TextMeshProUGUI deleteMyDataConfirmationTitle;
    [SerializeField] private TextMeshProUGUI deleteMyDataConfirmationBody;
    [SerializeField] private TextMeshProUGUI deleteMyDataConfirmationConfirmationBody;

    [SerializeField] private Button yesButton;
    [SerializeField] private Button cancelButton;
    [SerializeField] private Button closeButton;

    private GDPRDialogController dialogController;

    private void Awake()
    {
        // Texts are translated once when the object wakes; a later language change needs an
        // explicit Retranslate call.
        Retranslate();

        yesButton.onClick.AddListener(OnYes);
        cancelButton.onClick.AddListener(OnCancel);
        closeButton.onClick.AddListener(OnClose);
    }

    public void Retranslate()
    {
        // The font is swapped only for languages that need a custom font; otherwise the prefab's
        // fonts stay in place.
        if (Translator.Instance.NeedsCustomFont)
        {
            TMP_FontAsset customFontAsset = Translator.Instance.GetCustomFontAsset();
            deleteMyDataConfirmationTitle.font = customFontAsset;
            deleteMyDataConfirmationBody.font = customFontAsset;
            deleteMyDataConfirmationConfirmationBody.font = customFontAsset;
        }

        deleteMyDataConfirmationTitle.text = Translator.Instance.GetPhrase("DeleteMyDataConfirmation_Title");
        deleteMyDataConfirmationBody.text = Translator.Instance.GetPhrase("DeleteMyDataConfirmation_Body");
        deleteMyDataConfirmationConfirmationBody.text = Translator.Instance.GetPhrase("DeleteMyDataConfirmation_ConfirmationBody");

        // The button labels are legacy UI Text components, found among each button's children.
        yesButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("DeleteMyDataConfirmation_Yes");
        cancelButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("DeleteMyDataConfirmation_Cancel");
    }

    public void SetGDPRDialogController(GDPRDialogController i_dialogController)
    {
        dialogController = i_dialogController;
    }

    public GDPRDialogController GetGDPRDialogController()
    {
        return dialogController;
    }

    /// <summary>
    /// The options are ignored; this dialog always shows and reports success.
    /// </summary>
    public bool RequestShow(Dictionary<DialogOptions, object> options = null)
    {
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
        return GDPRDialogController.DialogType.DeleteMyDataConfirmation;
    }

    private void OnYes()
    {
        dialogController.HideDialogWithDeleteMyDataResult(true);
    }

    private void OnCancel()
    {
        // Cancel still sends an explicit false result, unlike the close button, which hides the
        // dialog without one.
        dialogController.HideDialogWithDeleteMyDataResult(false);
    }

    private void OnClose()
    {
        dialogController.HideDialog(true);
    }
}
