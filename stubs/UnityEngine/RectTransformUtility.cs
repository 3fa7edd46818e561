// Stand-in for UnityEngine's RectTransformUtility: screen points into a RectTransform's local space, by the Camera stand-in's projection.
namespace UnityEngine
{
    /// <summary>
    /// With no camera, the screen in pixels is the canvas's world space.
    /// </summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// Where the screen point falls in the rectangle's local space: the point at the rectangle's
        /// depth in front of the camera, taken into the rectangle's space. Always true.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world;
            if (cam == null)
            {
                world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            }
            else
            {
                Transform view = cam.transform;
                float depth = Vector3.Dot(rect.position - view.position, view.forward);
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
