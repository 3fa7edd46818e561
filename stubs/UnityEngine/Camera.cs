// Stand-in for UnityEngine's Camera: holds its settings and maps between world and screen; it renders nothing.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Maps with a plain pinhole (or orthographic) projection over the whole Screen, looking down
    /// its transform's forward axis; screen points are pixels from the bottom left.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>The distance of the near clip plane, where rays from the screen start.</summary>
        internal const float NearClip = 0.3f;

        [SerializeField]
        private float m_FieldOfView = 60f;

        [SerializeField]
        private bool m_Orthographic;

        [SerializeField]
        private float m_OrthographicSize = 5f;

        [SerializeField]
        private int m_CullingMask = -1;

        [SerializeField]
        private RenderTexture m_TargetTexture;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object; else the first enabled camera; else null.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Object found in Lifecycle.FindActiveObjects(typeof(Camera)))
                {
                    Camera camera = (Camera)found;
                    if (!camera.enabled)
                    {
                        continue;
                    }
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                    if (first == null)
                    {
                        first = camera;
                    }
                }
                return first;
            }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        /// <summary>Half the height of the view in world units (orthographic cameras).</summary>
        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public int cullingMask
        {
            get { return m_CullingMask; }
            set { m_CullingMask = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_TargetTexture; }
            set { m_TargetTexture = value; }
        }

        /// <summary>Pixels from the bottom left of the screen; z is the depth in world units in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = HalfHeightAt(local.z);
            float halfWidth = halfHeight * Aspect;
            float x = Screen.width * 0.5f * (1f + local.x / halfWidth);
            float y = Screen.height * 0.5f * (1f + local.y / halfHeight);
            return new Vector3(x, y, local.z);
        }

        /// <summary>The world point at that screen position, position.z world units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = HalfHeightAt(position.z);
            float halfWidth = halfHeight * Aspect;
            float x = (position.x / (Screen.width * 0.5f) - 1f) * halfWidth;
            float y = (position.y / (Screen.height * 0.5f) - 1f) * halfHeight;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        /// <summary>A ray from the near clip plane through that screen position (z is ignored).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(pos.x, pos.y, NearClip));
            Vector3 far = ScreenToWorldPoint(new Vector3(pos.x, pos.y, NearClip + 1f));
            return new Ray(near, far - near);
        }

        internal float Aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        /// <summary>Half the height of the view at that depth: the orthographic size, or what the field of view opens to there.</summary>
        internal float HalfHeightAt(float depth)
        {
            if (m_Orthographic)
            {
                return m_OrthographicSize == 0f ? 1e-6f : m_OrthographicSize;
            }
            float half = (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
            // At the camera itself the view has no size; keep a sliver so nothing divides by zero.
            return Math.Abs(half) < 1e-6f ? 1e-6f : half;
        }
    }
}
