/*
 * Shows notifications through one GotItLayout. The key-based methods localize the text through
 * LocalizationService from LocatorService, then pass it to NotifyRaw, which hands the text and an
 * optional callback to the layout; HideNotifications deactivates the layout's object.
 */
using System;
using Tordalor.Localization;
using Tordalor.Services;
using Tordalor.UI;
using UnityEngine;

namespace Tordalor
{
    public class NotificationServiceImpl : MonoBehaviour, NotificationService
    {
        [SerializeField] private GotItLayout gotItLayout = null;

        public void Notify(string parTranslationKey, params object[] parParams)
        {
            string notificationMessage =
                LocatorService.Get<LocalizationService>().GetLocalizedValue(parTranslationKey, parParams);

            NotifyRaw(notificationMessage);
        }

        /// <summary>
        /// Unlike Notify, this passes no format parameters to localization; the callback goes to
        /// the layout's got-it action.
        /// </summary>
        public void NotifyAndCallback(string parTranslationKey, Action parOnGotItClickAction)
        {
            string notificationMessage =
                LocatorService.Get<LocalizationService>().GetLocalizedValue(parTranslationKey);

            NotifyRaw(notificationMessage, parOnGotItClickAction);
        }

        public void HideNotifications()
        {
            gotItLayout.gameObject.SetActive(false);
        }

        /// <summary>
        /// The callback defaults to null, so Notify displays the text with no action attached.
        /// </summary>
        public void NotifyRaw(string parRawMessage, Action parOnGotItAction = null)
        {
            gotItLayout.Display(parRawMessage, parOnGotItAction);
        }
    }
}
