/*
 * Spins its object around the Z axis at 200 degrees per second, scaled by frame time so the speed
 * does not depend on frame rate.
 */
namespace BrataRen.Framework.Services.DataPolicy.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class LoadingIndicator : MonoBehaviour
    {
        private float speed = 200.0f;

        private void Update()
        {
            this.transform.Rotate(0.0f, 0.0f, this.speed * UnityEngine.Time.deltaTime);
        }
    }
}
