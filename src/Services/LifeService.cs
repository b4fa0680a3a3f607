/*
 * Lives service; every method takes parIsInfinite, as does EconomyService's refill price.
 */
namespace Tordalor.Services
{
    public interface LifeService : Service
    {
        bool ConsumeLife(bool parIsInfinite);
        int GetMaxLifes(bool parIsInfinite);
        int RefillLifes(bool parIsInfinite);
        void RefreshLifes(bool parIsInfinite);
        int GetRemainingSecondsUntilNextLife(bool parIsInfinite);
    }
}
