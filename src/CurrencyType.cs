/*
 * The four currency kinds that currency amounts and events refer to.
 */
namespace Tordalor
{
    public enum CurrencyType
    {
        COIN, GEM, LIFE, INFINITE_LIFE
    }
}
