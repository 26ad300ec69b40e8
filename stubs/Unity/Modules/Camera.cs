// Part of the Unity engine stand-in: Camera (Camera.main and one simple projection shared by all its conversions).
namespace UnityEngine
{
    // Every camera projects orthographically whatever `orthographic` says: the screen (Screen.width x Screen.height
    // pixels, origin bottom left) spans 2 * orthographicSize world units vertically around the camera's position,
    // along its right and up axes; a screen point's z is the distance along the camera's forward axis.
    public class Camera : Behaviour
    {
        float m_OrthographicSize = 5f;
        float m_FieldOfView = 60f;
        bool m_Orthographic;

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        // the first enabled camera on an active object tagged "MainCamera", else the first enabled camera, else null
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (!c.enabled) continue;
                    if (c.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        float WorldPerPixel => 2f * m_OrthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float k = WorldPerPixel;
            var local = new Vector3((position.x - Screen.width / 2f) * k, (position.y - Screen.height / 2f) * k, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float k = WorldPerPixel;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / k + Screen.width / 2f, local.y / k + Screen.height / 2f, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
            => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.forward);

        public Vector3 ViewportToWorldPoint(Vector3 position)
            => ScreenToWorldPoint(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
    }
}
