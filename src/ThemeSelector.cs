/*
 * Holds inspector-set references for one theme entry: the theme plus its buttons, labels, star
 * icon and limited-time widgets.
 */
using BrataRen.Framework.Services.Theme;
using UnityEngine;
using UnityEngine.UI;


public class ThemeSelector : MonoBehaviour {
    public Theme Theme;

    public Button Button;
    public Button ContainerButton;
    public Text UseLabel;
    public Text BuyLabel;
    public Text PriceLabel;

    public Image StarIcon;

    public Text DaysLeftText;
    public GameObject LimitedContainer;
}
