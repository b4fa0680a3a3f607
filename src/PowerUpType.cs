/*
 * Power-up kinds; NONE stands for no power-up, as PowerUpHud uses it.
 */
namespace Tordalor
{
    public enum PowerUpType
    {
        NONE,
        SHIELD,
        INVINCIBILITY,
        COIN_MAGNET,
        OBSTACLES_FREEZE,
        SMALL_BALL,
        LOW_SPEED,
        GAIN_COINS
    }
}
