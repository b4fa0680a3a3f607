/*
 * The two states a ball skin can be in: locked or owned.
 */
namespace Tordalor
{
    public enum AvatarSkinStatus
    {
        LOCKED, OWNED
    }
}
