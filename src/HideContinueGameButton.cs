/*
 * Forwards press and release on this UI element to UIManager, which gets one call on press and one
 * on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HideContinueGameButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public void OnPointerDown(PointerEventData eventData) {
        UIManager.Instance.OnHideContinueGameDown();
    }

    public void OnPointerUp(PointerEventData eventData) {
        UIManager.Instance.OnHideContinueGameUp();
    }
}
