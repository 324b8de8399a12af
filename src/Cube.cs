/*
 * Holds one cell of a brick with its grid row, column and colour, and animates it with LeanTween:
 * explode shrinks it to nothing after a delay and then destroys it, and locate moves it to a point
 * while restoring full scale.
 */
using UnityEngine;

public class Cube : MonoBehaviour {

	internal int column;
	internal int row;
	internal Color color;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	internal void setColor(Color color)
	{
		this.color = color;
	}
	
	internal void explode(float delay)
	{
		LeanTween.scale(gameObject, Vector3.zero, 0.25f)
			.setDelay(delay)
			.setEase(LeanTweenType.easeInBack)
			.setOnComplete(destroy);
	}
	
	internal void destroy()
	{
		// Cancels pending tweens before the object is destroyed so that no tween keeps acting on
		// it.
		LeanTween.cancel(gameObject);
		Destroy(gameObject);
	}
	
	internal void locate(Vector3 pos)
	{
		LeanTween.move(gameObject, pos, 0.2f)
			.setEase(LeanTweenType.easeOutExpo);
		LeanTween.scale(gameObject, Vector3.one, 0.3f)
			.setEase(LeanTweenType.easeOutBack);
	}
}
