/*
 * Event carrying a notification count for one page of the bottom section bar; both values are set
 * at construction and read-only afterwards.
 */
namespace Tordalor.Events
{
    public class BottomBarNotificationEvent
    {
        public BottomBarNotificationEvent(SectionButtonPanelLayout.Page parPage, int parNotificationCount)
        {
            Page = parPage;
            NotificationCount = parNotificationCount;
        }

        public SectionButtonPanelLayout.Page Page { get; }
        public int NotificationCount { get; }
    }
}
