/*
 * Shows a translated title and body with a single OK button. The OK button calls
 * HideDialogWithDeletedDataResult on the injected GDPRDialogController. Showing and hiding only
 * toggle the GameObject, and any options passed in are ignored.
 */
using System.Collections.Generic;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.DataPolicy.Localization;
using BrataRen.Framework.Services.DataPolicy.UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DeletedDataDialog : MonoBehaviour, IGDPRControllerAware
{
    [SerializeField] private TextMeshProUGUI deletedDataTitle;

    [SerializeField] private TextMeshProUGUI deletedDataBody;

    [SerializeField] private Button okButton;

    private GDPRDialogController dialogController;

    private void Awake()
    {
        // Texts are set once when the object wakes; after a language switch, Retranslate must be
        // called again to update them.
        Retranslate();

        okButton.onClick.AddListener(OnOk);
    }

    public void Retranslate()
    {
        if (Translator.Instance.NeedsCustomFont)
        {
            TMP_FontAsset customFontAsset = Translator.Instance.GetCustomFontAsset();
            deletedDataTitle.font = customFontAsset;
            deletedDataBody.font = customFontAsset;
        }

        deletedDataTitle.text = Translator.Instance.GetPhrase("DeletedData_Title");
        deletedDataBody.text = Translator.Instance.GetPhrase("DeletedData_Body");

        // The OK label is a legacy UI Text component, found among the button's children.
        okButton.GetComponentInChildren<Text>().text = Translator.Instance.GetPhrase("DeletedData_Ok");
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
        gameObject.SetActive(true);
        return true;
    }
    
    public GDPRDialogController.DialogType GetDialogType()
    {
        return GDPRDialogController.DialogType.DeletedData;
    }

    public bool RequestHide()
    {
        gameObject.SetActive(false);
        return true;
    }

    private void OnOk()
    {
        dialogController.HideDialogWithDeletedDataResult();
    }
}
