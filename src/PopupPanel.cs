/*
 * Shows a message popup with theme colors and, optionally, a button that opens a link. Awake
 * publishes Instance and hides the inherited container. Start wires the three buttons and moves
 * the button panel one screen height down. Show recolors and fills the popup, then reveals it.
 */
using UnityEngine;
using UnityEngine.UI;
using BrataRen.Framework.Services;

public class PopupPanel : PopupRoot
{
    public static PopupPanel Instance;

    public GameObject ButtonsContainer;
    public Button BackGround;
    public Button Button;
    public Image LabelBackGround;
    public Text MessageLabel;
    public Button CloseButton;
    /// <summary>
    /// Replaced on every Show. An empty string marks a popup with no link.
    /// </summary>
    private string buttonLink;

    void Awake()
    {
        Instance = this;
        Container.SetActive(false);
    }

    void Start()
    {
        BackGround.onClick.AddListener(delegate {
            onClick();
        });

        Button.onClick.AddListener(delegate {
            onButtonClick();
        });

        CloseButton.onClick.AddListener(delegate {
            onCancelClick();
        });

        // Moves the panel one screen height below its origin before the first Show.
        ButtonsContainer.transform.localPosition = new Vector2(0, -UIManager.screenHeight);
    }

    void onCancelClick()
    {
        Hide(ButtonsContainer.gameObject, false, 0, -1);
    }

    void onButtonClick()
    {
        // Opens a link only when Show was given a non-empty one.
        if(buttonLink != string.Empty) {
			Application.OpenURL(buttonLink);
		}
    }

    void onClick()
    {
        // A tap on the background dismisses only message-only popups. When a link is shown, the
        // close button is the way out.
        if (!Button.gameObject.activeSelf)
            Hide(ButtonsContainer.gameObject, false, 0, -1);
    }

    public void Show(string lbl, string link = "")
    {
        ThemeDictionary dict = GameServices.GetThemeService().GetCurrentDictionary();
        LabelBackGround.color = dict.GenericPopupTextBackgroundColor;
        MessageLabel.color = dict.GenericPopupTextColor;

        buttonLink = link;

        BackGround.GetComponent<Image>().color = ThemeManager.Instance.getPopupBgColor();
        MessageLabel.text = lbl;
        // The link and close buttons are shown or hidden together, depending only on whether a
        // link was given.
        if (link != string.Empty)
        {
            Button.gameObject.SetActive(true);
            CloseButton.gameObject.SetActive(true);
        }
        else
        {
            Button.gameObject.SetActive(false);
            CloseButton.gameObject.SetActive(false);
        }
        // The container is enabled before the inherited Show call.
        Container.SetActive(true);
        Show(ButtonsContainer.gameObject, false, 0);
    }
}
