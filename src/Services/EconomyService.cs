/*
 * Gem amounts: a challenge level victory reward and the price of refilling lives.
 */
namespace Tordalor.Services
{
    public interface EconomyService : Service
    {
        int GetChallengeLevelVictoryGemQuantity();
        int GetGemsCountToRefillLives(bool parIsInfinite);
    }
}
