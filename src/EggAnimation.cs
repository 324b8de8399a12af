/*
 * Makes the object wobble endlessly. After a 1.5 second pause it tilts to 10 degrees, swings to
 * -10, and then settles at 0.
 */
using UnityEngine;

public class EggAnimation : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {
        Animation();
    }

    void Animation() {
        LeanTween.delayedCall(1.5f, () => {
            LeanTween.rotateZ(gameObject, 10, 0.05f).setOnComplete(() => {
                LeanTween.rotateZ(gameObject, -10, 0.1f).setOnComplete(() => {
                    LeanTween.rotateZ(gameObject, 0, 0.05f).setOnComplete(() => {
                        // Restarting from the last callback means each cycle begins only after the
                        // previous one finishes.
                        Animation();
                    });
                });
            });
        });
    }
}
