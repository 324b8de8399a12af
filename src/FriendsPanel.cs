/*
 * Friends list panel reachable through the static Instance set in Awake. SetFriendsList returns
 * the scroll view to its left end, and ClearPrevious destroys every child of FriendsGrid.
 */
using BrataRen.Framework.Services;
using UnityEngine;
using UnityEngine.UI;
#pragma warning disable IDE0051 // Remove unused private members

public class FriendsPanel : MonoBehaviour {
    public static FriendsPanel Instance;

    public Image Background;
    public GameObject FriendItem;
    public GameObject FriendsGrid;
    public GameObject ScrollContainer;

    private void Awake() {
        Instance = this;
    }

    private void Start() {
    }

    private void ResetScroll() {
        ScrollContainer.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0;
    }

    private void SetFriendsList() {
        ResetScroll();
    }

    private void ClearPrevious() {
        foreach (Transform tObj in FriendsGrid.transform) {
            // Destroy is deferred to the end of the frame, so removing children while iterating
            // the transform skips none.
            Destroy(tObj.gameObject);
        }
    }
}
