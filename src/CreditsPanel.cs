/*
 * Runs a scrolling credits screen. show places the localized credits text just below the bottom
 * edge and fades the backdrop to opaque black. Update then raises the text each frame, and onClose
 * fades the backdrop out before deactivating the panel.
 */
using BrataRen.Framework.Services;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
#pragma warning disable IDE0051 // Remove unused private members

public class CreditsPanel : MonoBehaviour {
    public Image Background;
    public Button CloseButton;
    public Text label;
    private Vector3 labelPos;

    // Use this for initialization
    private void Start() {
        CloseButton.onClick.AddListener(onClose);

        label.text = GameServices.GetLocalization().GetString(Dict.CREDITS_TEXT);
    }

    // Update is called once per frame
    private void Update() {
        // The text rises a tenth of the screen height per second, so on a 1000-pixel screen it
        // moves 100 pixels a second at any frame rate.
        labelPos.y += Screen.height * Time.deltaTime * 0.1f;
        label.transform.localPosition = labelPos;
    }

    public void onClose() {
        LeanTween.color(Background.GetComponent<RectTransform>(), new Color(0, 0, 0, 0), 0.35f).setOnComplete(() => {
            gameObject.SetActive(false);
        });
    }

    internal void show() {
        labelPos = new Vector3(0, -(Screen.height / 2 + Screen.height * 0.07f), 0);
        label.transform.localPosition = labelPos;

        Background.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        LeanTween.color(Background.GetComponent<RectTransform>(), new Color(0, 0, 0, 1), 0.35f);
        gameObject.SetActive(true);
    }
}
