using UnityEngine;

namespace Tordalor
{
    /// <summary>
    /// A ball skin, loaded from the resources folder AvatarSkins. It is owned once the profile's
    /// stars reach unlockStarsCount (0: owned from the start).
    /// </summary>
    public class AvatarSkin : ScriptableObject
    {
        [SerializeField] private string id;
        // Not "name", which is the asset's own name.
        [SerializeField] private string skinName;
        [SerializeField] private Avatar avatar;
        [SerializeField] private Material material;
        [SerializeField] private Sprite uiImage;
        [SerializeField] private float showcaseScale = 1f;
        [SerializeField] private bool doesRoll = true;
        [SerializeField] private int unlockStarsCount;

        public string Id => id;
        public string Name => skinName;
        public Avatar Avatar => avatar;
        public Material Material => material;
        public Sprite UiImage => uiImage;
        public float ShowcaseScale => showcaseScale;
        public bool DoesRoll => doesRoll;
        public int UnlockStarsCount => unlockStarsCount;
    }
}
