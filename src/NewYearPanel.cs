/*
 * Stretches the background over the screen, places two sphere containers low on the screen and
 * sets each sphere rocking back and forth without end.
 */
using UnityEngine;

public class NewYearPanel : MonoBehaviour
{
	public UISprite Background;
	public GameObject Sphere1, Sphere2, Sphere1Container, Sphere2Container;

	void Start ()
	{
		int screenWidth = UIManager.screenWidth;
		int screenHeight = UIManager.screenHeight;
		Background.width = screenWidth;
		Background.height = screenHeight;
		// Integer division comes before the conversion to float; a height of 1280 gives -320, and
		// the second container sits 55 units higher.
		float off = 0 - screenHeight / 4;
		Sphere1Container.transform.localPosition = new Vector2 (Sphere1Container.transform.localPosition.x, off);
		Sphere2Container.transform.localPosition = new Vector2 (Sphere2Container.transform.localPosition.x, off + 55f);
		LeanTween.rotateZ (Sphere1, -3f, 2f)
			.setEase (LeanTweenType.easeInOutQuad)
			.setLoopPingPong ();

		LeanTween.rotateZ (Sphere2, 4f, 2f)
			.setEase (LeanTweenType.easeInOutQuad)
			.setLoopPingPong ();
	}
}
