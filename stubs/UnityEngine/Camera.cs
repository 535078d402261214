// Part of the stand-in for the Unity engine: the camera. It looks along its transform's +z,
// perspective (vertical fieldOfView) or orthographic (orthographicSize = half the view height),
// and maps between screen pixels (0,0 bottom-left) and the world. Render is the renderer
// stand-in: it fills the target texture with the background colour; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float _fieldOfView = 60f;
        [SerializeField] private bool _orthographic;
        [SerializeField] private float _orthographicSize = 5f;
        [SerializeField] private float _nearClipPlane = 0.3f;
        [SerializeField] private float _depth;
        [SerializeField] private Color _backgroundColor = new Color(0.192f, 0.302f, 0.471f, 0f);
        [SerializeField] private RenderTexture _targetTexture;

        public float fieldOfView { get { return _fieldOfView; } set { _fieldOfView = value; } }
        public bool orthographic { get { return _orthographic; } set { _orthographic = value; } }
        public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
        public float depth { get { return _depth; } set { _depth = value; } }
        public Color backgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }
        public RenderTexture targetTexture { get { return _targetTexture; } set { _targetTexture = value; } }

        public int pixelWidth { get { return _targetTexture != null ? _targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return _targetTexture != null ? _targetTexture.height : Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        private bool IsLive { get { return enabled && gameObject.activeInHierarchy; } }

        // The first enabled camera tagged MainCamera on an active object.
        public static Camera main
        {
            get { return Host.Live<Camera>().FirstOrDefault(c => c.IsLive && c.gameObject.tag == "MainCamera"); }
        }

        public static Camera[] allCameras
        {
            get { return Host.Live<Camera>().Where(c => c.IsLive).OrderBy(c => c.depth).ToArray(); }
        }

        // Half the view's width and height at distance 1 (perspective) or in world units (orthographic).
        private Vector2 HalfView()
        {
            float h = _orthographic ? _orthographicSize : System.MathF.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        // z is the distance along the view from the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfView();
            float nx = 2f * position.x / pixelWidth - 1f, ny = 2f * position.y / pixelHeight - 1f;
            float scale = _orthographic ? 1f : position.z;
            Vector3 local = new Vector3(nx * half.x * scale, ny * half.y * scale, position.z);
            return transform.position + transform.rotation * local;
        }

        // z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView();
            float scale = _orthographic ? 1f : local.z;
            return new Vector3((local.x / (half.x * scale) + 1f) * 0.5f * pixelWidth,
                (local.y / (half.y * scale) + 1f) * 0.5f * pixelHeight, local.z);
        }

        // Starts on the near plane; goes away from the camera (perspective) or straight ahead.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, _nearClipPlane));
            Vector3 direction = _orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction.normalized);
        }

        public void Render()
        {
            if (_targetTexture == null)
                return;
            for (int i = 0; i < _targetTexture.pixels.Length; i++)
                _targetTexture.pixels[i] = _backgroundColor;
        }
    }
}
