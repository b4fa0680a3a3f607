/*
 * A button that also recolours a serialized image between the normal and selected colours; the
 * selection is applied, not stored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tordalor.UI
{
    public class BottomBarButtonLayout : Button
    {
        [SerializeField]
        private Image image;
        [SerializeField]
        private Color normalColor;
        [SerializeField]
        private Color selectedColor;

        public void SetIsSelected(bool parIsSelected)
        {
            image.color = parIsSelected ? selectedColor : normalColor;
        }
    }
}
