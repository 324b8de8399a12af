/*
 * Toggle switch built on a Button. Each click flips IsChecked, which moves the handle, swaps the
 * on and off backgrounds, and raises onToggle.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SwitchButton : MonoBehaviour {
    [SerializeField]
    GameObject backgroundOff;
    [SerializeField]
    GameObject backgroundOn;
    [SerializeField]
    GameObject handle;
    [SerializeField]
    bool InitiallyChecked;

    bool checkedStatus;

    public event Action<bool> onToggle;

    public bool IsChecked {
        get { return this.checkedStatus; }
        set {
            // Assigning the current value does nothing, so visuals and onToggle only react to real
            // changes.
            if (value != this.checkedStatus) {
                this.checkedStatus = value;
                ChangedCheckedStatus();
            }
        }
    }

   // init function
   void Awake() {
        // When the switch starts unchecked, the stored value is already false, so nothing is
        // redrawn and no event fires.
        if (InitiallyChecked) {
            IsChecked = true;
        }
        base.gameObject.GetComponent<Button>().onClick.AddListener(OnClick);
    }

    // after IsChecked value changed.
    void ChangedCheckedStatus() {
        RectTransform handleRT = handle.GetComponent<RectTransform>();
        Vector2 handlePosition = handleRT.anchoredPosition;
        // The handle's x position is 46 when on and -2 when off. Its y position stays as it was.
        handleRT.anchoredPosition = new Vector2(this.checkedStatus ? 46.0f : -2.0f, handlePosition.y);
        backgroundOff.SetActive(!this.checkedStatus);
        backgroundOn.SetActive(this.checkedStatus);

        if (onToggle != null) {
            onToggle(this.checkedStatus);
        }
    }

    // on button clicked
    void OnClick() {
        IsChecked = !IsChecked;
    }
}
