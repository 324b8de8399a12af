// Stand-in for UnityEngine.Camera: an orthographic camera mapping screen pixels to world units
// (orthographicSize is half the view's height), with no rendering: Render() draws nothing into its
// target texture, which keeps what its stand-in holds; the onPostRender callback sees the scene as
// it was drawn.
using System.Linq;
using StandIns;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1 }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;

        public static Camera main
        {
            get { return Engine.Cameras().FirstOrDefault(c => c.gameObject.CompareTag("MainCamera")); }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width); } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height); } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
        /// <summary>
        /// Setting the aspect is ignored here, while Unity keeps the value as an override until
        /// ResetAspect is called.
        /// </summary>
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } set { } }

        /// <summary>
        /// The mapping is always orthographic, even when orthographic is false; Unity projects with
        /// fieldOfView for a perspective camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Rect px = pixelRect;
            float h = orthographicSize, w = h * aspect;
            var local = new Vector3(((p.x - px.x) / px.width - 0.5f) * 2f * w, ((p.y - px.y) / px.height - 0.5f) * 2f * h, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Rect px = pixelRect;
            float h = orthographicSize, w = h * aspect;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(px.x + (local.x / (2f * w) + 0.5f) * px.width, px.y + (local.y / (2f * h) + 0.5f) * px.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
        }

        public delegate void CameraCallback(Camera cam);
        public static CameraCallback onPostRender;

        public void Render() { onPostRender?.Invoke(this); }

        public void CopyFrom(Camera other)
        {
            orthographic = other.orthographic; orthographicSize = other.orthographicSize; fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth;
            backgroundColor = other.backgroundColor; clearFlags = other.clearFlags; cullingMask = other.cullingMask;
            rect = other.rect; targetTexture = other.targetTexture;
            transform.position = other.transform.position; transform.rotation = other.transform.rotation;
        }
    }
}
