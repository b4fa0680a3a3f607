/*
 * Shows a single avatar skin as a preview under avatarSkinDock. It clears any earlier preview
 * first and scales the model by the skin's ShowcaseScale; a null skin only logs an error and
 * leaves the dock emptied.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Tordalor
{
    public class AvatarShowcase : MonoBehaviour
    {
        [SerializeField]
        private Transform avatarSkinDock;

        public void DisplayAvatarSkin(AvatarSkin parAvatarSkin)
        {
            HideAvatarSkin();
            if (parAvatarSkin != null)
            {
                Avatar locAvatar = Instantiate(parAvatarSkin.Avatar, avatarSkinDock);
                locAvatar.SetMaterial(parAvatarSkin.Material);
                // A ShowcaseScale of 1.5 gives a uniform scale of (1.5, 1.5, 1.5).
                locAvatar.transform.localScale = Vector3.one * parAvatarSkin.ShowcaseScale;
            }
            else
            {
                Debug.LogError("Avatar skin was null when trying to display it in avatar showcase.");
            }
        }

        public void HideAvatarSkin()
        {
            // The destruction is deferred, so the old preview stays visible until the end of the
            // frame.
            for (int locChildIndex = 0; locChildIndex < avatarSkinDock.childCount; locChildIndex++)
            {
                Destroy(avatarSkinDock.GetChild(locChildIndex).gameObject);
            }
        }
    }
}
