using UnityEngine;

namespace Tordalor.Utils
{
    public static class GuiUtils
    {
        /// <summary>
        /// Movement of the touch since the last frame, in screen pixels.
        /// </summary>
        public static Vector2 GetTouchDelta(Touch parTouch)
        {
            return parTouch.deltaPosition;
        }
    }
}
