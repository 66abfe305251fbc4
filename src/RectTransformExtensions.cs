using UnityEngine;

namespace RectTransformExtensions
{
    /// <summary>
    /// Size and place a RectTransform in its parent's local units.
    /// </summary>
    public static class RectTransformExtension
    {
        public static void SetWidth(this RectTransform rt, float width)
        {
            rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
        }

        public static void SetHeight(this RectTransform rt, float height)
        {
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
        }

        /// <summary>
        /// Places the top left corner of the rect at the given point.
        /// </summary>
        public static void SetLeftTopPosition(this RectTransform rt, Vector2 pos)
        {
            rt.localPosition = new Vector3(pos.x + rt.pivot.x * rt.rect.width, pos.y - (1f - rt.pivot.y) * rt.rect.height, rt.localPosition.z);
        }
    }
}
