// Stand-in for Unity Analytics (an event reporting service): every event is written to standard
// error, one line with its name and data, and answers Ok.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    /// <summary>
    /// Send returns Ok for every event, and Ok is the only value defined here; Unity's
    /// AnalyticsResult also has failure values such as NotInitialized and AnalyticsDisabled, which
    /// these methods never report.
    /// </summary>
    public enum AnalyticsResult
    {
        Ok
    }

    /// <summary>
    /// Only UnityAds is defined here, while Unity's AdvertisingNetwork also lists many other ad
    /// networks.
    /// </summary>
    public enum AdvertisingNetwork
    {
        UnityAds
    }

    public enum AcquisitionType
    {
        Soft,
        Premium
    }

    public static class AnalyticsEvent
    {
        public static AnalyticsResult Custom(string parEventName, IDictionary<string, object> parEventData)
        {
            return Send("Custom", parEventData, parEventName);
        }

        public static AnalyticsResult LevelStart(int parLevelIndex, IDictionary<string, object> parEventData)
        {
            return Send("LevelStart", parEventData, parLevelIndex);
        }

        public static AnalyticsResult LevelComplete(int parLevelIndex, IDictionary<string, object> parEventData)
        {
            return Send("LevelComplete", parEventData, parLevelIndex);
        }

        public static AnalyticsResult LevelFail(int parLevelIndex, IDictionary<string, object> parEventData)
        {
            return Send("LevelFail", parEventData, parLevelIndex);
        }

        public static AnalyticsResult AdOffer(bool parRewarded, AdvertisingNetwork parNetwork, string parPlacementId,
            IDictionary<string, object> parEventData)
        {
            return Send("AdOffer", parEventData, "rewarded=" + parRewarded, parNetwork, parPlacementId);
        }

        public static AnalyticsResult AdStart(bool parRewarded, AdvertisingNetwork parNetwork, string parPlacementId,
            IDictionary<string, object> parEventData)
        {
            return Send("AdStart", parEventData, "rewarded=" + parRewarded, parNetwork, parPlacementId);
        }

        public static AnalyticsResult ItemAcquired(AcquisitionType parCurrencyType, string parTransactionContext,
            float parAmount, string parItemId, float parBalance, string parItemType, string parLevel,
            string parTransactionId, IDictionary<string, object> parEventData)
        {
            return Send("ItemAcquired", parEventData, parCurrencyType, parTransactionContext, parAmount, parItemId,
                "balance=" + parBalance.ToString(CultureInfo.InvariantCulture), parItemType, parLevel, parTransactionId);
        }

        // The short form: no balance.
        public static AnalyticsResult ItemAcquired(AcquisitionType parCurrencyType, string parTransactionContext,
            float parAmount, string parItemId, string parItemType)
        {
            return Send("ItemAcquired", null, parCurrencyType, parTransactionContext, parAmount, parItemId, parItemType);
        }

        public static AnalyticsResult ItemSpent(AcquisitionType parCurrencyType, string parTransactionContext,
            float parAmount, string parItemId, float parBalance, string parItemType, string parLevel,
            string parTransactionId, IDictionary<string, object> parEventData)
        {
            return Send("ItemSpent", parEventData, parCurrencyType, parTransactionContext, parAmount, parItemId,
                "balance=" + parBalance.ToString(CultureInfo.InvariantCulture), parItemType, parLevel, parTransactionId);
        }

        public static AnalyticsResult ScreenVisit(string parScreenName, IDictionary<string, object> parEventData)
        {
            return Send("ScreenVisit", parEventData, parScreenName);
        }

        // One line: the event name, its non-null arguments, then the data as {key: value, ...}.
        private static AnalyticsResult Send(string parName, IDictionary<string, object> parEventData, params object[] parArguments)
        {
            IEnumerable<string> locArguments = parArguments.Where(parArgument => parArgument != null).Select(ToText);
            IEnumerable<string> locData = (parEventData ?? new Dictionary<string, object>())
                .Select(parPair => parPair.Key + ": " + ToText(parPair.Value));
            Console.Error.WriteLine("[analytics] " + parName + " " + string.Join(" ", locArguments)
                + " {" + string.Join(", ", locData) + "}");
            return AnalyticsResult.Ok;
        }

        private static string ToText(object parValue)
        {
            return Convert.ToString(parValue, CultureInfo.InvariantCulture);
        }
    }
}
