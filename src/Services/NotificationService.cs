/*
 * Messages for the player, by translation key or raw text; two forms take an Action to call back.
 */
using System;

namespace Tordalor.Services
{
    public interface NotificationService : Service
    {
        void Notify(string parTranslationKey, params object[] parParams);
        void NotifyAndCallback(string parTranslationKey, Action parOnGotItClickAction);
        void HideNotifications();
        void NotifyRaw(string parRawMessage, Action parOnGotItAction = null);
    }
}
