// Stand-in for UnityEngine's GeometryUtility: the planes of a camera's view, from the Camera stand-in's projection.
namespace UnityEngine
{
    public static class GeometryUtility
    {
        /// <summary>The far clip distance of every camera here.</summary>
        private const float FarClip = 1000f;

        /// <summary>
        /// Six planes facing into the camera's view: left, right, bottom, top, near, far. Perspective
        /// sides pass through the camera; orthographic ones lie at the edges of the view.
        /// </summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            float halfHeight = camera.HalfHeightAt(1f);
            float halfWidth = halfHeight * camera.Aspect;
            Vector3[] normals;
            Vector3[] points;
            if (camera.orthographic)
            {
                normals = new[] { new Vector3(1f, 0f, 0f), new Vector3(-1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(0f, -1f, 0f) };
                points = new[] { new Vector3(-halfWidth, 0f, 0f), new Vector3(halfWidth, 0f, 0f), new Vector3(0f, -halfHeight, 0f), new Vector3(0f, halfHeight, 0f) };
            }
            else
            {
                // A side through the camera holding the edge direction (±w, y, 1) faces (∓1, 0, w) inward.
                normals = new[] { new Vector3(1f, 0f, halfWidth), new Vector3(-1f, 0f, halfWidth), new Vector3(0f, 1f, halfHeight), new Vector3(0f, -1f, halfHeight) };
                points = new[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
            }
            Transform view = camera.transform;
            Plane[] planes = new Plane[6];
            for (int i = 0; i < 4; i++)
            {
                planes[i] = new Plane(view.rotation * normals[i], view.position + view.rotation * points[i]);
            }
            planes[4] = new Plane(view.forward, view.position + view.forward * Camera.NearClip);
            planes[5] = new Plane(-view.forward, view.position + view.forward * FarClip);
            return planes;
        }
    }
}
