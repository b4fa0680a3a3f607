/*
 * Event reporting one currency type's amount after a change; it carries the resulting total, not
 * the difference.
 */
namespace Tordalor.Events
{
    public class CurrencyChangedEvent
    {
        public CurrencyChangedEvent(CurrencyType parCurrencyType, int parNewAmount)
        {
            CurrencyType = parCurrencyType;
            NewAmount = parNewAmount;
        }

        public CurrencyType CurrencyType { get; }
        public int NewAmount { get; }
    }
}
