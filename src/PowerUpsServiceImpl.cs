/*
 * Picks, starts, advances and stops the game's power-ups, raising a PowerUpEffectEvent for each
 * start, each per-pipe progress and each stop. Initialize must run first, because the active
 * states live in the GameState's ActivePowerUps dictionary, which this class reads and changes
 * through CurrentPowerUpStates. GetRandomPowerUpType returns a type allowed for the level and
 * speed, GetAffectedPipesCount a length, StartPowerUp records a state, and UpdatePowerUps, given
 * the current pipe index, sends progress or stops states whose range has passed. Pipe-shifted
 * types add one to both the count and the checked index, and the serialized fields hold the tuning
 * values the getters return.
 */
using Tordalor;
using Tordalor.Events;
using Tordalor.Services;
using UnityEngine;
using System.Collections.Generic;
using Tordalor.Levels;
using System;
using System.Linq;

/// <summary>Manages the power-ups, the player has access to when playing the game: power-ups gameplay settings (values, durations), which power-up the player is allowed to get depending on the player's speed, whether the previous power-up was like the next one or not, ... the power-ups states... By the end, sends the power-ups effects events to display their visual on the player and on the gameboard.</summary>
public class PowerUpsServiceImpl: MonoBehaviour, PowerUpsService 
{ 
    private GameState gameState;
    private LevelDescriptor levelDescriptor;
    /// <summary>
    /// The type drawn last; GetRandomPowerUpType leaves it out of the candidates, and Initialize
    /// resets it to NONE.
    /// </summary>
    private PowerUpType lastPowerUpType;

    [SerializeField]
    float smallBallScaleFactor = 0.6f;

    [SerializeField]
    float lowSpeedFactor = 0.3f;

    [SerializeField]
    float lowSpeedDecreaseDuration = 1;

    [SerializeField]
    float minVelocityForLowSpeedPowerUp = 7;

    [SerializeField]
    float invincibilityPowerUpSpeedBoost = 0.1f;

    [SerializeField]
    float invincibilitySpeedBoostIncreaseDuration = 2;

    [SerializeField]
    float secondsBeforeEffectAnimEnd = 4;

    [SerializeField]
    float secondsToMoveCoinMagnetToPlayer = 0.2f;

    /// <summary>
    /// Bounds of the random share of the level's coins that a GAIN_COINS power-up grants at once.
    /// </summary>
    [SerializeField]
    float minGainCoinsPowerUpLevelPercentage = 0.03f;

    [SerializeField]
    float maxGainCoinsPowerUpLevelPercentage = 0.07f;

    [Header("Affected pipes counts")] 
    [SerializeField]
    int smallBallAffectedPipesCount = 10;

    [SerializeField]
    int slowSpeedAffectedPipesCount = 5;

    [SerializeField]
    int invincibilityAffectedPipesCount = 10;

    [SerializeField]
    int shieldAffectedPipesCount = 10;

    [SerializeField]
    int coinMagnetAffectedPipesCount = 5;

    [SerializeField]
    int obstaclesFreezeAffectedPipesCount = 10;

    public void Initialize(GameState parGameState, LevelDescriptor parLevelDescriptor)
    {
        gameState = parGameState;
        levelDescriptor = parLevelDescriptor;
        lastPowerUpType = PowerUpType.NONE;
    }

    /// <summary>
    /// Expired types are gathered in toRemove and removed after the loop, since removing from a
    /// Dictionary while enumerating its keys throws InvalidOperationException. Example: a SHIELD
    /// started at 20 with count 11 has pipe 29 adjusted to 30, still below 31, so it progresses; at
    /// pipe 30 the index becomes 31 and it stops.
    /// </summary>
    public void UpdatePowerUps(int parCurrentPipeIndex)
    {
        List<PowerUpType> toRemove = new List<PowerUpType>();
        foreach (PowerUpType powerUpType in CurrentPowerUpStates.Keys)
        {
            PowerUpState powerUpState = CurrentPowerUpStates[powerUpType];
            // Pipe-shifted power-ups start one pipe later, so the current index is bumped by one
            // before the active check, for that type alone.
            int currentPipeIndex = AdjustAffectedPipesCountOrPipeIndex(powerUpType, parCurrentPipeIndex);
            if (!powerUpState.IsStillActive(currentPipeIndex))
            {
                StopPowerUp(powerUpType);
                toRemove.Add(powerUpType);
            }
            else
            {
                // Progress rises once per call while active and is not reset when the same type is
                // started again.
                ++powerUpState.PipesProgression;
                SendPowerUpEventMessage(PowerUpEffectEvent.EventType.PROGRESS, powerUpType, powerUpState);
            }
        }

        foreach (PowerUpType powerUpType in toRemove)
        {
            CurrentPowerUpStates.Remove(powerUpType);
        }
    }

    /// <summary>
    /// Filters the level's types by rule and draws one uniformly, so a type listed twice by the
    /// level is twice as likely. When nothing passes, it logs an error, returns NONE and keeps
    /// lastPowerUpType, as when the level lists only the type drawn last.
    /// </summary>
    public PowerUpType GetRandomPowerUpType(float parPlayerVelocity)
    {
        bool isLevelInfiniteRace = levelDescriptor.IsInfiniteRace();

        List<PowerUpType> availablePowerUpTypes = new List<PowerUpType>(levelDescriptor.PowerUpTypes.Count);
        foreach (PowerUpType powerUpType in levelDescriptor.PowerUpTypes)
        {
            if (powerUpType != lastPowerUpType)
            {
                bool acceptPowerUpType;
                // SMALL_BALL is allowed only in infinite races, INVINCIBILITY, COIN_MAGNET and
                // GAIN_COINS only outside them, and LOW_SPEED only at a velocity of 7 or more with
                // the default minimum.
                switch (powerUpType)
                {
                    case PowerUpType.SMALL_BALL:
                        acceptPowerUpType = isLevelInfiniteRace;
                        break;
                    case PowerUpType.LOW_SPEED:
                        acceptPowerUpType = parPlayerVelocity >= minVelocityForLowSpeedPowerUp;
                        break;
                    case PowerUpType.INVINCIBILITY:
                    case PowerUpType.COIN_MAGNET:
                    case PowerUpType.GAIN_COINS:
                        acceptPowerUpType = !isLevelInfiniteRace;
                        break;
                    case PowerUpType.SHIELD:
                    case PowerUpType.OBSTACLES_FREEZE:
                        acceptPowerUpType = true;
                        break;
                    default:
                        acceptPowerUpType = false;
                        break;
                }
                if (acceptPowerUpType)
                {
                    availablePowerUpTypes.Add(powerUpType);
                }
            }
        }

        if (availablePowerUpTypes.Count == 0)
        {
            Debug.LogError ("Got a power-up, but there was none available!");
            return PowerUpType.NONE;
        }
        // The int overload of Random.Range excludes its maximum, so the index stays within 0 to
        // Count - 1.
        PowerUpType typeToReturn = availablePowerUpTypes[UnityEngine.Random.Range(0, availablePowerUpTypes.Count)];
        lastPowerUpType = typeToReturn;

        return typeToReturn;
    }

    /// <summary>
    /// Types the switch leaves out, GAIN_COINS and NONE, give 0. Example: INVINCIBILITY with the
    /// default 10 returns 11, while SMALL_BALL returns its 10 unchanged.
    /// </summary>
    public int GetAffectedPipesCount(PowerUpType parPowerUpType)
    {
        int affectedPipesCount = 0;
        switch (parPowerUpType)
        {
            case PowerUpType.SMALL_BALL:
                affectedPipesCount = smallBallAffectedPipesCount;
                break;
            case PowerUpType.LOW_SPEED:
                affectedPipesCount = slowSpeedAffectedPipesCount;
                break;
            case PowerUpType.INVINCIBILITY:
                affectedPipesCount = invincibilityAffectedPipesCount;
                break;
            case PowerUpType.COIN_MAGNET:
                affectedPipesCount = coinMagnetAffectedPipesCount;
                break;
            case PowerUpType.SHIELD:
                affectedPipesCount = shieldAffectedPipesCount;
                break;
            case PowerUpType.OBSTACLES_FREEZE:
                affectedPipesCount = obstaclesFreezeAffectedPipesCount;
                break;

        }

        // If the power-up is pipe shifted, the first animation seen will be for the 2nd pipe, hence we bump the pipes count by one
        return AdjustAffectedPipesCountOrPipeIndex(parPowerUpType, affectedPipesCount);
    }

    // Not very clean since we need this method to work for a pipe count and for a pipe index
    // Also works for a pipe count, since it uses a plus (hacky but works)
    private int AdjustAffectedPipesCountOrPipeIndex(PowerUpType parPowerUpType, int parCurrentAffectedPipesCount)
    {
        int toReturn = parCurrentAffectedPipesCount;
        // The same adjustment serves a count and an index: adding one either lengthens the count
        // or moves the index one pipe further on.
        if (parPowerUpType.IsPipeShifted())
        {
            ++toReturn;
        }

        return toReturn;
    }

    /// <summary>
    /// Returns null when the type is not active, which is always so for GAIN_COINS since it is
    /// never stored.
    /// </summary>
    public PowerUpState GetPowerUpState(PowerUpType parPowerUpType)
    {
        return IsPowerUpActive(parPowerUpType) ? CurrentPowerUpStates[parPowerUpType] : null;
    }

    public bool IsPowerUpActive(PowerUpType parPowerUpType)
    {
        return CurrentPowerUpStates.ContainsKey(parPowerUpType);
    }

    /// <summary>
    /// Logs a warning but carries on when any power-up is already active. An already active type
    /// keeps its state object with its ChangedValue and PipesProgression; its coroutine is stopped
    /// and only the start and count are replaced. A new state is stored unless the type is
    /// instantaneous, and STARTED is sent either way, even for GAIN_COINS, whose state is then kept
    /// nowhere.
    /// </summary>
    public void StartPowerUp(PowerUpType parPowerUpType, int parStartPipeIndex, int parAffectedPipesCount)
    {
        if (CurrentPowerUpStates.Count > 0)
        {
            Debug.LogWarning("Received power-up " + parPowerUpType + ", but already had " + CurrentPowerUpStates.Count + " power-ups active! (we should normally never get more than one)");
        }
        PowerUpState powerUpState;
        if (CurrentPowerUpStates.ContainsKey(parPowerUpType))
        {
            // Already have this power-up active, update the pipes index and count
            powerUpState = CurrentPowerUpStates[parPowerUpType];
            if (powerUpState.Coroutine != null)
            {
                StopCoroutine(powerUpState.Coroutine);
            }
            powerUpState.StartPipeIndex = parStartPipeIndex;
            powerUpState.AffectedPipesCount = parAffectedPipesCount;
        }
        else
        {
            powerUpState = new PowerUpState(parStartPipeIndex, parAffectedPipesCount);
            switch (parPowerUpType)
            {
                case PowerUpType.GAIN_COINS:
                    // Random.Range for floats includes both bounds. Example: 200 level coins at
                    // 0.05 gives 10, while 10 coins at 0.03 gives 0.3, which Math.Max raises to 1
                    // before the cast.
                    float coinsPercentage = UnityEngine.Random.Range(minGainCoinsPowerUpLevelPercentage, maxGainCoinsPowerUpLevelPercentage);
                    int gainedCoinsCount = (int) Math.Max(levelDescriptor.CoinsCount * coinsPercentage, 1);
                    powerUpState.ChangedValue = gainedCoinsCount;
                    // The coins are granted at once through the same event type as a collected
                    // coin, with null as its second argument.
                    LocatorService.Get <EventService>().Raise(new CoinCollectedEvent(gainedCoinsCount, null));
                        break;
                case PowerUpType.SMALL_BALL:
                case PowerUpType.LOW_SPEED:
                case PowerUpType.INVINCIBILITY:
                case PowerUpType.COIN_MAGNET:
                case PowerUpType.SHIELD:
                case PowerUpType.OBSTACLES_FREEZE:
                case PowerUpType.NONE:
                    // OK
                    break;
                // An unknown type returns here, before anything is stored or sent.
                default:
                    Debug.LogError ("Power-up type " + parPowerUpType + " is not handled!");
                    return;
            }
            if (!parPowerUpType.IsInstantaneous())
            {
                CurrentPowerUpStates.Add(parPowerUpType, powerUpState);
            }
        }

        SendPowerUpEventMessage(PowerUpEffectEvent.EventType.STARTED, parPowerUpType, powerUpState);
    }

    /// <summary>
    /// Requires SHIELD to be active, since StopPowerUp indexes the dictionary directly and throws
    /// KeyNotFoundException otherwise.
    /// </summary>
    public void StopShieldPowerUp()
    {
        StopPowerUp (PowerUpType.SHIELD);
        CurrentPowerUpStates.Remove (PowerUpType.SHIELD);
    }
    /// <summary>
    /// Only stops the coroutine and sends STOPPED; removing the entry is left to each caller,
    /// because UpdatePowerUps and StopAllPowerUps are still enumerating the keys when they call it.
    /// </summary>
    private void StopPowerUp(PowerUpType parPowerUpType)
    {
        PowerUpState powerUpState = CurrentPowerUpStates[parPowerUpType];
        if (powerUpState.Coroutine != null)
        {
            StopCoroutine(powerUpState.Coroutine);
        }
        SendPowerUpEventMessage(PowerUpEffectEvent.EventType.STOPPED, parPowerUpType, powerUpState);
    }

    /// <summary>
    /// The loop only reads the keys and Clear runs after it, so the enumeration is never
    /// invalidated.
    /// </summary>
    public void StopAllPowerUps()
    {
        foreach (PowerUpType powerUpType in CurrentPowerUpStates.Keys)
        {
            StopPowerUp(powerUpType);
        }
        CurrentPowerUpStates.Clear();
    }

    public float GetSmallBallScaleFactor ()
	{
        return smallBallScaleFactor;
	}

    public float GetLowSpeedFactor ()
    {
        return lowSpeedFactor;
    }

    public float GetLowSpeedDecreaseDuration ()
    {
        return lowSpeedDecreaseDuration;
    }

    public float GetInvincibilityPowerUpSpeedBoost()
    {
        return invincibilityPowerUpSpeedBoost;
    }

    public float GetInvincibilitySpeedBoostIncreaseDuration()
    {
        return invincibilitySpeedBoostIncreaseDuration;
    }

    public float GetSecondsToMoveCoinMagnetToPlayer()
    {
        return secondsToMoveCoinMagnetToPlayer;
    }

    public float GetSecondsBeforeEffectAnimEnd()
    {
        return secondsBeforeEffectAnimEnd;
    }

    private void SendPowerUpEventMessage(PowerUpEffectEvent.EventType parEventType, PowerUpType parPowerUpType, PowerUpState parPowerUpState)
    {
        LocatorService.Get<EventService>().Raise(new PowerUpEffectEvent(parEventType, parPowerUpType, parPowerUpState));
    }

    /// <summary>
    /// Every read and write of active states goes through GameState, so they are shared with it;
    /// before Initialize, gameState is null and any access throws NullReferenceException.
    /// </summary>
    private Dictionary<PowerUpType, PowerUpState> CurrentPowerUpStates
    {
        get { return gameState.ActivePowerUps; }
    }
}
