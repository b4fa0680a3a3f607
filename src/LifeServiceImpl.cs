/*
 * Tracks two life pools, normal and infinite, chosen by parIsInfinite, that refill over time. For
 * each pool the profile stores a count and the time the current recharge began. RefreshLifes turns
 * elapsed whole minutes into regained lives, ConsumeLife spends one and RefillLifes tops the pool
 * up, each saving through the save manager. Initialize must run before the public methods, which
 * read the profile without null checks; currency events that arrive earlier are ignored.
 */
using System;
using Tordalor.Events;
using Tordalor.Save;
using Tordalor.Services;
using UnityEngine;

namespace Tordalor
{
    public class LifeServiceImpl : MonoBehaviour, LifeService, Service
    {
        [SerializeField]
        private int maxLivesCount;
        [SerializeField]
        private int maxLivesCountInfinite;
        [SerializeField]
        private int lifeChargeDurationInMinutes;
        [SerializeField]
        private int lifeChargeDurationInMinutesInfinite;

        private Profile profile;
        private SaveManager saveManager;

        public void Initialize(Profile parProfile, SaveManager parSaveManager)
        {
            this.profile = parProfile;
            this.saveManager = parSaveManager;
        }

        private void Awake()
        {
            var vEventService = LocatorService.Get<EventService>();
            // Any change to either life currency triggers a recharge recompute for that pool.
            vEventService.AddListener<CurrencyChangedEvent>(OnCurrencyChangedEvent);
        }

        private void OnDestroy()
        {
            var vEventService = LocatorService.Get<EventService>();
            vEventService.RemoveListener<CurrencyChangedEvent>(OnCurrencyChangedEvent);
        }

        private void OnCurrencyChangedEvent(CurrencyChangedEvent parCurrencyChangedEvent)
        {
            // The profile raises currency events while it is built, before Initialize hands it here.
            if (profile == null)
            {
                return;
            }

            if (parCurrencyChangedEvent.CurrencyType == CurrencyType.LIFE)
            {
                RefreshLifes(false);
            }
            else if (parCurrencyChangedEvent.CurrencyType == CurrencyType.INFINITE_LIFE)
            {
                RefreshLifes(true);
            }
        }

        /// <summary>
        /// Refreshes first so lives regained while idle count. Returns false and changes nothing
        /// when the pool is still empty.
        /// </summary>
        public bool ConsumeLife(bool parIsInfinite)
        {
            RefreshLifes(parIsInfinite);

            int vCurrentLifesCount = profile.GetCurrentLifesCount(parIsInfinite);
            var vMaxLifesCount = parIsInfinite ? maxLivesCountInfinite : maxLivesCount;
            
            if (vCurrentLifesCount == 0)
            {
                return false;
            }
            
            // Spending from a full pool starts the recharge clock now; when the pool is not full,
            // the clock is already running and keeps its start time.
            if (vCurrentLifesCount == vMaxLifesCount)
            {
                profile.SetLastLifeChargeStartTime(parIsInfinite, DateTime.UtcNow);
            }

            // Decrement currentLifesCount in profile
            profile.DecrementCurrentLifesCount(parIsInfinite);

            // Save new lifesCount in profile
            saveManager.SaveProfile(profile);

            return true;
        }

        public int GetMaxLifes(bool parIsInfinite)
        {
            return parIsInfinite ? maxLivesCountInfinite : maxLivesCount;
        }

        /// <summary>
        /// Returns the number of lives added, so 2 lives with a maximum of 5 gives 3. The start
        /// time is reset to tick 0, which marks no recharge in progress.
        /// </summary>
        public int RefillLifes(bool parIsInfinite)
        {
            int vMaxLifesCount = GetMaxLifes(parIsInfinite);
            int vCurrentLifesCount = profile.GetCurrentLifesCount(parIsInfinite);

            // Set currentLifesCount in profile to maxLifesCount
            profile.SetCurrentLifesCount(parIsInfinite, vMaxLifesCount);

            // Set lastLifeChargeStartTime in profile to zero
            profile.SetLastLifeChargeStartTime(parIsInfinite, new DateTime(0));

            saveManager.SaveProfile(profile);

            return vMaxLifesCount - vCurrentLifesCount;
        }

        /// <summary>
        /// Turns the time elapsed since the recharge start into lives. With 30-minute charges and
        /// 75 minutes elapsed, 2 lives are gained and 15 minutes carry over: the start becomes now
        /// minus 15 minutes, so partial progress is kept.
        /// </summary>
        public void RefreshLifes(bool parIsInfinite)
        {
            // Get lastLifeChargeStartTime from profile
            var vLastLifeChargeStartTime = profile.GetLastLifeChargeStartTime(parIsInfinite);

            // Calculate elapsed time since lastLifeChargeStartTime in minutes and get parts
            TimeSpan vElapsedTime = DateTime.UtcNow - vLastLifeChargeStartTime;

            var vLifeChargeDurationInMinutes = parIsInfinite ? lifeChargeDurationInMinutesInfinite : lifeChargeDurationInMinutes;
            var vMaxLifesCount = parIsInfinite ? maxLivesCountInfinite : maxLivesCount;
            // Clamped at 0 when the start time is in the future and at the maximum after long
            // absences; a tick-0 start gives a huge elapsed time, which this cap absorbs.
            var vLifesChargesCount = Math.Min(Math.Max((int)vElapsedTime.TotalMinutes / vLifeChargeDurationInMinutes, 0), vMaxLifesCount);
            var vOffsetMinutes = (int)vElapsedTime.TotalMinutes % vLifeChargeDurationInMinutes;
            
            var vCurrentLifesCount = profile.GetCurrentLifesCount(parIsInfinite);
            
            var vNewLifesCount = Math.Min(vCurrentLifesCount + vLifesChargesCount, vMaxLifesCount);

            var vNeedSaveProfile = false;

            // Update lastLifeChargeStartTime in profile if lifesCount is maxLifesCount and save
            if (vNewLifesCount == vMaxLifesCount)
            {
                // A full pool has no recharge running, so the start time is cleared.
                profile.SetLastLifeChargeStartTime(parIsInfinite, new DateTime(0));
                vNeedSaveProfile = true;
            }
            else if (vLifesChargesCount > 0)
            {
                profile.SetLastLifeChargeStartTime(parIsInfinite, DateTime.UtcNow.AddMinutes(-vOffsetMinutes));
                vNeedSaveProfile = true;
            }
            
            // Update currentLifesCount in profile an save
            if (vCurrentLifesCount != vNewLifesCount)
            {
                profile.SetCurrentLifesCount(parIsInfinite, vNewLifesCount);
                vNeedSaveProfile = true;
            }

            // Save profile
            if (vNeedSaveProfile)
            {
                saveManager.SaveProfile(profile);
            }
        }

        /// <summary>
        /// Returns -1 when the pool is full; otherwise returns the seconds left on the current
        /// charge, floored at 0. With 30-minute charges and 1000 s elapsed it returns 800.
        /// </summary>
        public int GetRemainingSecondsUntilNextLife(bool parIsInfinite)
        {
            // Assume player has at least maxLifesCount lifes
            int vRemainingTime = -1;

            var vMaxLifesCount = parIsInfinite ? maxLivesCountInfinite : maxLivesCount;
            
            if (profile.GetCurrentLifesCount(parIsInfinite) < vMaxLifesCount)
            {
                // Get lastLifeChargeStartTime from profile
                var vLastLifeChargeStartTime = profile.GetLastLifeChargeStartTime(parIsInfinite);

                // Calculate remaining time until next life and return
                var vElapsedTime = (DateTime.UtcNow - vLastLifeChargeStartTime).TotalSeconds;
                var vLifeChargeDurationInMinutes = parIsInfinite ? lifeChargeDurationInMinutesInfinite : this.lifeChargeDurationInMinutes;
                vRemainingTime = (int) Math.Max(vLifeChargeDurationInMinutes * 60 - vElapsedTime, 0);
            }

            return vRemainingTime;
        }
    }
}
