/*
 * Keeps the player's profile: selected skin, current world and level, owned skins, and four
 * currencies held in one dictionary keyed by CurrencyType. Each currency setter writes the
 * dictionary and raises a CurrencyChangedEvent via LocatorService.Get, so both constructors,
 * deserialization included, raise one event per currency as they run. Life counts and their charge
 * start times come in two separate sets, chosen by a parIsInfinite flag. GetJsonBytes writes the
 * values in the shape the JSON constructor reads back.
 */
using Tordalor.Events;
using Tordalor.Levels;
using Tordalor.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Tordalor
{
    /// <summary> Player's profile </summary>
    public class Profile
    {
        //used for non-infinite lifes only
        private DateTime lastLifeChargeStartTime;
        /// <summary>
        /// Charge start time for the infinite-life count, read and written through the
        /// parIsInfinite flag.
        /// </summary>
        private DateTime lastLifeChargeStartTimeForInfinite;

        /// <summary>
        /// Filled only through the currency setters, while each getter indexes it directly, so
        /// reading a currency never set would throw KeyNotFoundException; both constructors set all
        /// four.
        /// </summary>
        private Dictionary<CurrencyType, int> currencies = new Dictionary<CurrencyType, int>();

        /// <summary>
        /// Gems and both life counts start at zero.
        /// </summary>
        public Profile(string parSelectedAvatarSkinId, int parCurrentWorldId, int parCurrentWorldLevelId, int parCoinsCount)
        {
            // Both charge times stay at default(DateTime) here, and OwnedSkinIds starts as an
            // empty list.
            SelectedAvatarSkinId = parSelectedAvatarSkinId;
            CurrentWorldId = parCurrentWorldId;
            CurrentWorldLevelId = parCurrentWorldLevelId;
            CoinsCount = parCoinsCount;
            GemsCount = 0;
            LifeCount = 0;
            InfiniteLifeCount = 0;
            OwnedSkinIds = new List<string>();
        }

        /// <summary>
        /// Unlike the short constructor, this one restores both life counts and both charge times,
        /// and it keeps the given skin list as is rather than copying it.
        /// </summary>
        [JsonConstructor]
        public Profile(string parSelectedAvatarSkinId, int parCurrentWorldId, int parCurrentWorldLevelId, int parCoinsCount, 
                       int parGemsCount, int parLivesCount, int parLivesCountForInfinite, DateTime parLastLifeChargeStartTime, DateTime parLastLifeChargeStartTimeForInfinite, List<string> parOwnedSkinIds)
        {
            SelectedAvatarSkinId = parSelectedAvatarSkinId;
            CurrentWorldId = parCurrentWorldId;
            CurrentWorldLevelId = parCurrentWorldLevelId;
            CoinsCount = parCoinsCount;
            GemsCount = parGemsCount;
            LifeCount = parLivesCount;
            InfiniteLifeCount = parLivesCountForInfinite;
            lastLifeChargeStartTime = parLastLifeChargeStartTime;
            lastLifeChargeStartTimeForInfinite = parLastLifeChargeStartTimeForInfinite;
            OwnedSkinIds = parOwnedSkinIds;
        }

        // It is simpler to expose / set the properties directly, without having specific methods for each
        public string SelectedAvatarSkinId { get; set; }
        public int CurrentWorldId { get; set; }
        public int CurrentWorldLevelId { get; set; }
        public List<string> OwnedSkinIds { get; set; }

        public int GetCurrentLifesCount(bool parIsInfinite)
        {
            return parIsInfinite ? currencies[CurrencyType.INFINITE_LIFE] : currencies[CurrencyType.LIFE];
        }

        /// <summary>
        /// Never goes below zero: at zero nothing changes and no event is raised.
        /// </summary>
        public void DecrementCurrentLifesCount(bool parIsInfinite)
        {
            if (parIsInfinite && InfiniteLifeCount > 0)
            {
                InfiniteLifeCount--;
            } else if (!parIsInfinite && LifeCount > 0)
            {
                LifeCount--;
            }
        }

        public DateTime GetLastLifeChargeStartTime(bool parIsInfinite)
        {
            return parIsInfinite ? lastLifeChargeStartTimeForInfinite : lastLifeChargeStartTime;
        }
        public void SetLastLifeChargeStartTime(bool parIsInfinite, DateTime parNextLastChargeTime)
        {
            if (parIsInfinite)
            {
                lastLifeChargeStartTimeForInfinite = parNextLastChargeTime;
            }
            else
            {
                lastLifeChargeStartTime = parNextLastChargeTime;
            }
        }

        /// <summary>
        /// Stores the count as given, with no clamping, and raises a CurrencyChangedEvent for that
        /// life type.
        /// </summary>
        public void SetCurrentLifesCount(bool parIsInfinite, int parNewTotalLivesCount)
        {
            if (parIsInfinite)
            {
                InfiniteLifeCount = parNewTotalLivesCount;
            } else
            {
                LifeCount = parNewTotalLivesCount;
            }
        }

        /// <summary>
        /// Always builds a NORMAL level from the current world and level ids.
        /// </summary>
        public LevelId GetCurrentLevelId()
        {
            return new LevelId(CurrentWorldId, CurrentWorldLevelId, LevelType.NORMAL);
        }

        /// <summary>
        /// Raises a GEM CurrencyChangedEvent carrying the new total.
        /// </summary>
        public void AddGems(int parQuantity)
        {
            GemsCount += parQuantity;
        }

        // Return true if the player could spend the Gems, false else
        public bool SpendGems(int parQuantity)
        {
            // Example: with 50 gems, spending 60 returns false and changes nothing, while spending
            // 30 leaves 20 and raises one event.
            if (GemsCount < parQuantity)
            {
                return false;
            }
            GemsCount -= parQuantity;
            return true;
        }

        public int CoinsCount
        {
            get { return currencies[CurrencyType.COIN]; }
            set { currencies[CurrencyType.COIN] = value; SendCurrencyChangedEvent(CurrencyType.COIN, value); }
        }

        public int GemsCount
        {
            get { return currencies[CurrencyType.GEM]; }
            set { currencies[CurrencyType.GEM] = value; SendCurrencyChangedEvent(CurrencyType.GEM, value); }
        }


        /// <summary>
        /// Private, so life counts change only through the flag-based methods above.
        /// </summary>
        private int LifeCount
        {
            get {return currencies[CurrencyType.LIFE]; }
            set { currencies[CurrencyType.LIFE] = value; SendCurrencyChangedEvent(CurrencyType.LIFE, value); }
        }

        private int InfiniteLifeCount
        {
            get { return currencies[CurrencyType.INFINITE_LIFE]; }
            set { currencies[CurrencyType.INFINITE_LIFE] = value; SendCurrencyChangedEvent(CurrencyType.INFINITE_LIFE, value); }
        }

        /// <summary>
        /// UTF-8 JSON keyed by the parameter names of the full constructor, which JsonConvert
        /// calls to read it back.
        /// </summary>
        public byte[] GetJsonBytes()
        {
            // The anonymous type's property names become the JSON keys, so a name here must change
            // together with the constructor parameter it fills.
            var vJson = new
            {
                parSelectedAvatarSkinId = SelectedAvatarSkinId,
                parCurrentWorldId = CurrentWorldId,
                parCurrentWorldLevelId = CurrentWorldLevelId,
                parCoinsCount = CoinsCount,
                parGemsCount = GemsCount,
                parLivesCount = LifeCount,
                parLivesCountForInfinite = InfiniteLifeCount,
                parLastLifeChargeStartTime = lastLifeChargeStartTime,
                parLastLifeChargeStartTimeForInfinite = lastLifeChargeStartTimeForInfinite,
                parOwnedSkinIds = OwnedSkinIds
            };
            return System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(vJson));
        }

        /// <summary>
        /// Looks the EventService up on every change rather than holding on to it.
        /// </summary>
        private void SendCurrencyChangedEvent(CurrencyType parCurrencyType, int parNewValue)
        {
            LocatorService.Get<EventService>().Raise(new CurrencyChangedEvent(parCurrencyType, parNewValue));
        }
    }
}
