using System.Collections.Generic;
using System.Linq;
using Tordalor.Services;
using UnityEngine;

namespace Tordalor.Tordalor.Services
{
    /// <summary>
    /// The skins of the resources folder AvatarSkins, in the order their stars unlock them. The
    /// default skin is the one named by defaultSkinId, else the first.
    /// </summary>
    public class AvatarSkinServiceImpl : MonoBehaviour, AvatarSkinService
    {
        private const string SKINS_RESOURCES_PATH = "AvatarSkins";

        [SerializeField] private string defaultSkinId;

        private List<AvatarSkin> skins;

        public List<AvatarSkin> GetAvatarSkins()
        {
            // Loaded on first use, since the save manager asks for the default skin at launch.
            if (skins == null)
            {
                skins = Resources.LoadAll<AvatarSkin>(SKINS_RESOURCES_PATH).OrderBy(parSkin => parSkin.UnlockStarsCount).ToList();
            }
            return skins;
        }

        /// <summary>
        /// An unknown id (a skin no longer shipped) gives the default skin.
        /// </summary>
        public AvatarSkin GetAvatarSkin(string parSkinId)
        {
            AvatarSkin vSkin = GetAvatarSkins().Find(parSkin => parSkin.Id == parSkinId);
            return vSkin != null ? vSkin : GetDefaultSkin();
        }

        public AvatarSkin GetDefaultSkin()
        {
            AvatarSkin vSkin = GetAvatarSkins().Find(parSkin => parSkin.Id == defaultSkinId);
            if (vSkin == null && GetAvatarSkins().Count > 0)
            {
                vSkin = GetAvatarSkins()[0];
            }
            return vSkin;
        }
    }
}
