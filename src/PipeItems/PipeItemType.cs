/*
 * Kinds of item a pipe can hold, used as keys of PipeItemGenerator's quantities.
 */
namespace Tordalor.PipeItems
{
    public enum PipeItemType
    {
        COIN, POWER_UP
    }
}
