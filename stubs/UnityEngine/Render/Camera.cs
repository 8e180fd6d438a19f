// Stand-in for the Unity engine (UnityEngine.Camera, CameraClearFlags): holds its settings and converts points
// between screen and world space with plain projection math; nothing is rendered.
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public bool useOcclusionCulling { get; set; } = true;

        // The enabled cameras on active objects.
        public static Camera[] allCameras => EngineHost._behaviours.OfType<Camera>().Where(c => Alive(c) && c.isActiveAndEnabled).ToArray();

        // The first enabled camera tagged MainCamera.
        public static Camera main => System.Array.Find(allCameras, c => c.gameObject.tag == "MainCamera");

        // The size in pixels of what the camera draws into: its target texture, else the screen.
        private float pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private float pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        public float aspect => pixelWidth / pixelHeight;

        // Half the height of the view at the given distance in front of the camera.
        private float HalfHeight(float distance) => orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // position.z is the distance in front of the camera, in world units.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeight(position.z);
            Vector3 local = new Vector3((position.x / pixelWidth * 2f - 1f) * halfHeight * aspect, (position.y / pixelHeight * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeight(local.z);
            return new Vector3((local.x / (halfHeight * aspect) + 1f) * 0.5f * pixelWidth, (local.y / halfHeight + 1f) * 0.5f * pixelHeight, local.z);
        }

        // A ray from the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.rotation * Vector3.forward : origin - transform.position);
        }
    }
}
