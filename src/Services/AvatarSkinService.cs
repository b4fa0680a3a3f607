/*
 * Lookup of avatar skins: the whole list, one skin by id, and the default.
 */
using System.Collections.Generic;

namespace Tordalor.Services
{
    public interface AvatarSkinService : Service
    {
        List<AvatarSkin> GetAvatarSkins();
        AvatarSkin GetAvatarSkin(string parSkinId);
        AvatarSkin GetDefaultSkin();
    }
}
