using Tordalor.PipeItems;

namespace Tordalor.Events
{
    public class CoinCollectedEvent
    {
        /// <summary>
        /// parCoin is null when the coins come from the coin-gain power-up.
        /// </summary>
        public CoinCollectedEvent(int parCount, Coin parCoin)
        {
            Count = parCount;
            Coin = parCoin;
        }

        public int Count { get; }
        public Coin Coin { get; }
    }
}
