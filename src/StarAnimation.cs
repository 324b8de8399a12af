/*
 * Plays a star that flies from a start point to a target label. StartAnimation tints the star and
 * both particle systems from the current theme dictionary, then pops the star from zero scale.
 * When the pop finishes, MoveAnimation flies the star along a curved path while it spins and
 * shrinks. On arrival, TargetObjectAnimation pulses the target sprite and text, an optional
 * particle burst plays, and the star is destroyed. The whole object is destroyed one second later.
 */
using BrataRen.Framework.Services;

public class StarAnimation : UnityEngine.MonoBehaviour
{
	public UnityEngine.ParticleSystem explosion;

	public UnityEngine.ParticleSystem sparks;

	public void StartAnimation(float delay, UnityEngine.Vector3 startPosition, UnityEngine.GameObject targetSprite, UnityEngine.GameObject targetText, float moveTime, bool useParticle = false)
	{
		// The star is the first Image found among this object's children.
		UnityEngine.GameObject starGameObject = GetComponentInChildren<UnityEngine.UI.Image>().gameObject;
		starGameObject.GetComponent<UnityEngine.UI.Image>().color = GameServices.GetThemeService().GetCurrentDictionary().StarAnimationStarColor;
		explosion.startColor = GameServices.GetThemeService().GetCurrentDictionary().StarAnimationParticleColor;
		sparks.startColor = GameServices.GetThemeService().GetCurrentDictionary().StarAnimationParticleColor;
		starGameObject.transform.position = startPosition;
		// The scale is captured before it is zeroed, so the pop returns to the star's own size.
		UnityEngine.Vector3 localScale = starGameObject.transform.localScale;
		starGameObject.transform.localScale = UnityEngine.Vector3.zero;
		starGameObject.SetActive(value: true);
		LeanTween.scale(starGameObject, localScale, 0.25f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
		{
			MoveAnimation(starGameObject, startPosition, targetSprite, targetText, moveTime, useParticle);
		}).setDelay(delay);
	}

	private void MoveAnimation(UnityEngine.GameObject starGameObject, UnityEngine.Vector3 startPosition, UnityEngine.GameObject targetSprite, UnityEngine.GameObject targetText, float moveTime, bool useParticle)
	{
		UnityEngine.ParticleSystem particleEffect = GetComponentInChildren<UnityEngine.ParticleSystem>();
		// The particle target sits 10 units left and 20 up from the text, scaled by the canvas;
		// with scaleFactor 2 it sits 20 left and 40 up. That screen point is converted to world
		// space with z forced to 0.
		UnityEngine.Vector3 target = UnityEngine.Camera.main.ScreenToWorldPoint(new UnityEngine.Vector3(targetText.transform.position.x - 10f * GetComponent<UnityEngine.Canvas>().scaleFactor, targetText.transform.position.y + 20f * GetComponent<UnityEngine.Canvas>().scaleFactor, 0f));
		target = new UnityEngine.Vector3(target.x, target.y, 0f);
		// Both middle control points are the midpoint pushed outward by a quarter of the distance
		// on the other axis. For a start of (0,0) and text at (200,100), the midpoint (100,50)
		// becomes (125,100). The end point uses the same offset as target, applied to the
		// unconverted text position.
		LeanTween.move(starGameObject, new UnityEngine.Vector3[4]
		{
			new UnityEngine.Vector3(startPosition.x, startPosition.y, 0f),
			new UnityEngine.Vector3(startPosition.x + (targetText.transform.position.x - startPosition.x) / 2f + UnityEngine.Mathf.Abs(targetText.transform.position.y - startPosition.y) / 4f, startPosition.y + (targetText.transform.position.y - startPosition.y) / 2f + UnityEngine.Mathf.Abs(targetText.transform.position.x - startPosition.x) / 4f, 0f),
			new UnityEngine.Vector3(startPosition.x + (targetText.transform.position.x - startPosition.x) / 2f + UnityEngine.Mathf.Abs(targetText.transform.position.y - startPosition.y) / 4f, startPosition.y + (targetText.transform.position.y - startPosition.y) / 2f + UnityEngine.Mathf.Abs(targetText.transform.position.x - startPosition.x) / 4f, 0f),
			new UnityEngine.Vector3(targetText.transform.position.x - 10f * GetComponent<UnityEngine.Canvas>().scaleFactor, targetText.transform.position.y + 20f * GetComponent<UnityEngine.Canvas>().scaleFactor, 0f)
		}, moveTime).setOnComplete(() =>
		{
			// The star's tweens are cancelled before it is destroyed, which stops the looping
			// rotation. The one-second delay on destroying the parent leaves time for the
			// particles to play.
			TargetObjectAnimation(targetSprite, targetText);
			if (useParticle)
			{
				particleEffect.transform.position = target;
				particleEffect.Clear();
				particleEffect.Play();
			}
			LeanTween.delayedCall(1f, () =>
			{
				UnityEngine.Object.Destroy(base.gameObject);
			});
			LeanTween.cancel(starGameObject);
			UnityEngine.Object.Destroy(starGameObject);
		});
		// Each loop turns the star 180 degrees over half the move time.
		LeanTween.rotateZ(starGameObject, -180f, moveTime / 2f).setLoopClamp();
		// The scale is read after the pop has finished, so the star shrinks to 35% of its full
		// size.
		LeanTween.scale(starGameObject, new UnityEngine.Vector3(starGameObject.transform.localScale.x * 0.35f, starGameObject.transform.localScale.y * 0.35f, starGameObject.transform.localScale.z * 0.35f), moveTime).setEase(LeanTweenType.easeInQuart);
	}

	private void TargetObjectAnimation(UnityEngine.GameObject targetSprite, UnityEngine.GameObject targetText)
	{
		// Cancelling first stops an earlier pulse before the sprite grows to 1.3 times its
		// captured scale and shrinks back, taking 0.065 s each way.
		LeanTween.cancel(targetSprite);
		UnityEngine.Vector3 startScale = targetSprite.transform.localScale;
		LeanTween.scale(targetSprite, new UnityEngine.Vector3(startScale.x * 1.3f, startScale.y * 1.3f, startScale.z * 1.3f), 0.065f).setOnComplete(() =>
		{
			LeanTween.scale(targetSprite, new UnityEngine.Vector3(startScale.x, startScale.y, startScale.z), 0.065f);
		});
		LeanTween.cancel(targetText);
		UnityEngine.Vector3 textStartScale = targetText.transform.localScale;
		LeanTween.scale(targetText, new UnityEngine.Vector3(textStartScale.x * 1.3f, textStartScale.y * 1.3f, textStartScale.z * 1.3f), 0.065f).setOnComplete(() =>
		{
			LeanTween.scale(targetText, new UnityEngine.Vector3(textStartScale.x, textStartScale.y, textStartScale.z), 0.065f);
		});
	}
}
