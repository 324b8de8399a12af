using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using BrataRen.Framework.Services.DataPolicy.UI;

/// <summary>
/// Makes links in a TextMeshPro text clickable by finding the enclosing dialog and forwarding each
/// known link ID to that dialog's GDPRDialogController, together with the dialog's type.
/// </summary>
public class TextClickHandler : MonoBehaviour, IPointerClickHandler {

    // inspection result
    private GameObject dialogRoot;

    // handles clicks on text links
    public void OnPointerClick(PointerEventData eventData) {

       // dialogRoot: if text handler isn't set need to find on what screen work
       // then get GDPRController for Screen
       if(dialogRoot == null) {

          //inspection variables
          GameObject current = gameObject;
          int maxInspections = 5;
          int inspectionCounter = 0;
          bool inspectionSuccess = false;

          // This checks the object itself and at most four ancestors. For example, "Label" under
          // "Body" under "SuccessDialog" is found on the third check.
          while( !inspectionSuccess && (++inspectionCounter) <= maxInspections) 
          {
            if ( string.IsNullOrEmpty(current.name) || !current.name.EndsWith("Dialog")) 
            {
                Transform parent = current.transform.parent;
                if (parent == null) 
                { 
                    break;
                }
                current = parent.gameObject;

            } else 
            { 
                inspectionSuccess = true;
            }
          }

          // On failure dialogRoot stays null, so the search runs again on the next click.
          if(inspectionSuccess)
          {
              dialogRoot = current;
          }
       }

       // The dialog root must carry an IGDPRControllerAware component; otherwise the click is only
       // logged as an error.
       IGDPRControllerAware handler = dialogRoot == null ? null : dialogRoot.GetComponent<IGDPRControllerAware>();

       if (handler == null) {
          Debug.LogError("TextClickHandler should be used with IGDPRControllerAware.");
          return;
       }

       GDPRDialogController controller = handler.GetGDPRDialogController();

      TextMeshProUGUI pTextMeshPro = GetComponent<TextMeshProUGUI>();
      if (pTextMeshPro == null) {
        Debug.LogError("TextClickHandler should be used with TextMeshProUGUI.");
        return;
      }

       // Hit-tests the current mouse position against the text's links, with no camera passed. The
       // result is -1 when no link is under the pointer.
       int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, Input.mousePosition, null);
 
       if (linkIndex != -1) { // was a link clicked?
            TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
 
           // dispatch by the link id, which is the metadata we added in the text field
            if (isLinkIdEquals(linkInfo, "tosLink")) {
                controller.HandleTermsOfServiceOpenRequest(handler.GetDialogType());
            } 
            else if (isLinkIdEquals(linkInfo, "privacyPolicyLink")) { 
                controller.HandlePrivacyPolicyOpenRequest(handler.GetDialogType()); 
            }
            else if (isLinkIdEquals(linkInfo, "gramPrivacyPolicyLink")) { 
                controller.HandleGramPrivacyPolicyOpenRequest(handler.GetDialogType()); 
            }
            else if (isLinkIdEquals(linkInfo, "legalAds")) { 
                controller.HandleLegalAdsOpenRequest(handler.GetDialogType()); 
            }
        }
    }

    /// <summary>
    /// Compares the link ID with the given value using exact, case-sensitive string equality.
    /// </summary>
    private bool isLinkIdEquals(TMP_LinkInfo linkInfo, string value) {
        return linkInfo.GetLinkID() == value;
    }
}
