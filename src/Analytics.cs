using System;
using System.Collections.Generic;
using UnityEngine.Analytics;


namespace Tordalor
{
    /// <summary>
    /// Wrapper for Unity Analytics, allows us to use the methods we want (if the Unity ever deletes this class, we would be ok)
    /// </summary>
    /// <remarks>designed as a fully static class to prevent leaving open objects in game sessions</remarks>
    public static class Analytics
    {
        /// <summary>
        /// Custom event, use for specific game events not covered by any of the other helper events.
        /// This timestamps and uploads the event to your Analytics dashboard only if the initialization
        /// phase is successful; otherwise, it discards the call.
        /// </summary>
        /// <returns>Analytics result code.</returns>
        /// <param name="parEventName">Max: 50 chars. The name can only contain dot,
        /// hyphen, underscore, lowercase alphabet (a-z) or digits (0-9).
        /// Must not start with a number or underscore. (cannot start with 'unity').
        /// Please do not use reserved and existing predefined event names.</param>
        /// <param name="parEventData">Max: 10 pairs. Values can be str, double, or float type</param>
        public static AnalyticsResult Custom(string parEventName, IDictionary<string, object> parEventData = null)
        {
            // The lambda defers the AnalyticsEvent call so every event goes through the single
            // SendAnalyticsEvent entry point.
            return SendAnalyticsEvent(delegate
            {
                return AnalyticsEvent.Custom(parEventName, parEventData);
            });
        }

        /// <summary>
        /// LevelStart, this is a commonly used event for many different games to indicate that the user has started
        /// a level. 
        /// This timestamps and uploads the event to your Analytics dashboard only if the initialization
        /// phase is successful; otherwise, it discards the call.
        /// </summary>
        /// <returns> Analytics result code</returns>
        /// <param name="parIndex">Level index</param>
        /// <param name="parEventData">Max: 10 pairs. Values can be str, double, or float type.</param>
        public static AnalyticsResult LevelStart(int parIndex, IDictionary<string, object> parEventData = null)
        {
            // Same as Custom: the call is wrapped in a delegate and run at once by
            // SendAnalyticsEvent, with its result code passed back unchanged.
            return SendAnalyticsEvent(delegate { return AnalyticsEvent.LevelStart(parIndex, parEventData); });
        }

        /// <summary>
        /// LevelComplete, this is a commonly used event for many different games to indicate that the user has
        /// succeeded a level. 
        /// This timestamps and uploads the event to your Analytics dashboard only if the initialization
        /// phase is successful; otherwise, it discards the call.
        /// </summary>
        /// <returns> Analytics result code.</returns>
        /// <param name="parIndex">Level index.</param>
        /// <param name="parEventData">Max: 10 pairs. Values can be str, double, or float type.</param>
        public static AnalyticsResult LevelComplete(int parIndex, IDictionary<string, object> parEventData = null)
        {
            // The level index goes to AnalyticsEvent as given; no range check is done in this
            // wrapper.
            return SendAnalyticsEvent(delegate { return AnalyticsEvent.LevelComplete(parIndex, parEventData); });
        }


        /// <summary>
        /// LevelFail, this is a commonly used event for many different games to indicate that the user has
        /// failed a level.
        /// This timestamps and uploads the event to your Analytics dashboard only if the initialization
        /// phase is successful; otherwise, it discards the call.
        /// </summary>
        /// <returns>Analytics result code</returns>
        /// <param name="parIndex">Level index.</param>
        /// <param name="parEventData">Max: 10 pairs. Values can be str, double, or float type.</param>
        public static AnalyticsResult LevelFail(int parIndex, IDictionary<string, object> parEventData = null)
        {
            // A null parEventData is passed through, letting AnalyticsEvent send the event without
            // extra pairs.
            return SendAnalyticsEvent(delegate { return AnalyticsEvent.LevelFail(parIndex, parEventData); });
        }

        /// <summary>
        /// An offer is normally presented to a player when they visit a store and the event is sent immediately
        /// after the player has loaded a catalog from the game server. It is also used when a player is offered 
        /// the opportunity to view ad content within a game.
        /// This timestamps and uploads the event to your Analytics dashboard only if the initialization
        /// phase is successful; otherwise, it discards the call.
        /// </summary>
        /// <param name="parRewarded">Ad view will result in a reward if true</param>
        /// <param name="parNetwork">Ad network.</param>
        /// <param name="parPlacementId">placementId Ad placement identifier. Max: 50 chars.</param>
        /// <param name="parEventData">Max: 10 pairs. Values can be str, double, or float type.</param>
        /// <returns>Analytics result code</returns>
        public static AnalyticsResult AdOffer(bool parRewarded, AdvertisingNetwork parNetwork, string parPlacementId = null,
            IDictionary<string, object> parEventData = null)
        {
            // A null placement id is forwarded as is, so the event goes out with no placement.
            return SendAnalyticsEvent(delegate { return AnalyticsEvent.AdOffer(parRewarded, parNetwork, parPlacementId, parEventData); });
        }

        /// <summary>
        /// AdStart, this event provides information for an ad that has begun playing within the game.
        /// This timestamps and uploads the event to your Analytics dashboard only if the initialization
        /// phase is successful; otherwise, it discards the call.
        /// </summary>
        /// <param name="parRewarded">Ad view will result in a reward if true</param>
        /// <param name="parNetwork">Ad network.</param>
        /// <param name="parPlacementId">placementId Ad placement identifier. Max: 50 chars.</param>
        /// <param name="parEventData">Max: 10 pairs. Values can be str, double, or float type.</param>
        /// <returns>Analytics result code.</returns>
        public static AnalyticsResult AdStart(bool parRewarded, AdvertisingNetwork parNetwork, string parPlacementId = null,
            IDictionary<string, object> parEventData = null)
        {
            // Uses the same rewarded, network and placement values as AdOffer, so an offer and its
            // start can be matched on the dashboard.
            return SendAnalyticsEvent(delegate { return AnalyticsEvent.AdStart(parRewarded, parNetwork, parPlacementId, parEventData); });
        }

        /// <summary>
        /// ItemAcquired, this event provides information when a player acquired an item (paid or not).
        /// This timestamps and uploads the event to your Analytics dashboard only if the initialization
        /// phase is successful; otherwise, it discards the call.
        /// </summary>
        /// <returns>Analytics result code.</returns>
        /// <param name="parCurrencyType">Either a hard or soft purchase made in-game or outside of the game.</param>
        /// <param name="parTransactionContext">Transaction context. Must be one of the predefined values.</param>
        /// <param name="parAmount">Amount.</param>
        /// <param name="parItemId">Unique item identifier. Max: 50 chars.</param>
        /// <param name="parBalance">Current balance.</param>
        /// <param name="parItemType">The type of item purchased.</param>
        /// <param name="parLevel">Player level during the event if applicable.</param>
        /// <param name="parTransactionId">Transaction identifier.</param>
        /// <param name="parEventData">Max: 10 pairs. Values can be str, double, or float type.</param>
        public static AnalyticsResult ItemAcquired(AcquisitionType parCurrencyType, string parTransactionContext,
            float parAmount, string parItemId, float parBalance, string parItemType = null,
            string parLevel = null, string parTransactionId = null, IDictionary<string, object> parEventData = null)
        {
            // All optional fields are forwarded, including nulls, so the event carries only what
            // the caller filled in.
            return SendAnalyticsEvent(delegate
            {
                return AnalyticsEvent.ItemAcquired(parCurrencyType, parTransactionContext, parAmount, parItemId, parBalance,
                    parItemType, parLevel, parTransactionId, parEventData);
            });
        }

        /// <summary>
        /// ItemAcquired, this event provides information when a player acquired an item (paid or not).
        /// This timestamps and uploads the event to your Analytics dashboard only if the initialization
        /// phase is successful; otherwise, it discards the call.
        /// </summary>
        /// <returns>Analytics result code.</returns>
        public static AnalyticsResult ItemAcquired(AcquisitionType parCurrencyType, string parTransactionContext, float parAmount,
            string parItemId)
        {
            // This overload has no balance: null is passed as the fifth argument, which selects
            // the library's short ItemAcquired form.
            return SendAnalyticsEvent(delegate
            {
                // The optional item type, level, transaction id and event data are left to the
                // library defaults here.
                return AnalyticsEvent.ItemAcquired(parCurrencyType, parTransactionContext, parAmount, parItemId, null);
            });
        }

        /// <summary>
        /// ItemSpent, this event provides information when a player spent an item.
        /// This timestamps and uploads the event to your Analytics dashboard only if the initialization
        /// phase is successful; otherwise, it discards the call.
        /// </summary>
        /// <returns>Analytics result code.</returns>
        /// <param name="parCurrencyType">Either a hard or soft currency.</param>
        /// <param name="parTransactionContext">Transaction context. Must be one of the predefined values.</param>
        /// <param name="parAmount">Amount.</param>
        /// <param name="parItemId">Unique item identifier. Max: 50 chars.</param>
        /// <param name="parBalance">Current balance.</param>
        /// <param name="parItemType">The type of item spent.</param>
        /// <param name="parLevel">Player level during the event if applicable.</param>
        /// <param name="parTransactionId">Transaction identifier.</param>
        /// <param name="parEventData">Max: 10 pairs. Values can be str, double, or float type</param>
        public static AnalyticsResult ItemSpent(AcquisitionType parCurrencyType, string parTransactionContext, float parAmount,
            string parItemId, float parBalance, string parItemType = null,
            string parLevel = null, string parTransactionId = null, IDictionary<string, object> parEventData = null)
        {
            // Mirrors ItemAcquired; the amount is what was spent, not the balance remaining.
            return SendAnalyticsEvent(delegate
            {
                return AnalyticsEvent.ItemSpent(parCurrencyType, parTransactionContext, parAmount, parItemId, parBalance,
                    parItemType, parLevel, parTransactionId, parEventData);
            });
        }

        /// <summary>
        /// ScreenVisit, this event provides information on entering a game page or "screen".
        /// This timestamps and uploads the event to your Analytics dashboard only if the initialization
        /// phase is successful; otherwise, it discards the call.
        /// </summary>
        /// <returns> Analytics result code.</returns>
        /// <param name="parScreenName">Visited view.</param>
        /// <param name="parEventData">Max: 10 pairs. Values can be str, double, or float type.</param>
        public static AnalyticsResult ScreenVisit(string parScreenName, IDictionary<string, object> parEventData = null)
        {
            // The screen name is sent as given; no length or character check is done here.
            return SendAnalyticsEvent(delegate { return AnalyticsEvent.ScreenVisit(parScreenName, parEventData); });
        }

        /// <summary>
        /// Single point every event passes through; the delegate runs synchronously, and any
        /// exception it throws reaches the caller.
        /// </summary>
        private static AnalyticsResult SendAnalyticsEvent(Func<AnalyticsResult> parAction)
        {
            // The result code is returned to the caller rather than checked, so a discarded event
            // is only seen by code that reads it.
            return parAction();
        }
    }
}
