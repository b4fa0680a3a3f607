/*
 * Drives a bottom bar that switches between three pages of a horizontal scroll snap. A button
 * click only asks the snap to change page. The snap's page-changed event then updates currentPage,
 * reports the visit to analytics, marks the matching button selected and shows the avatar showcase
 * only on the profile page. Notification events for the profile page show a count badge, which is
 * hidden once that page is reached.
 */
using Tordalor.Events;
using Tordalor.Services;
using Tordalor.UI;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Tordalor
{
    public class SectionButtonPanelLayout : MonoBehaviour
    {
        /// <summary>
        /// Values are cast directly to scroll snap page indexes (SHOP 0, PLAY 1, PROFILE 2), so
        /// their order must match the order of the snap's pages.
        /// </summary>
        public enum Page
        {
            SHOP, PLAY, PROFILE
        }

        [Serializable]
        protected class PageToButton
        {
            public Page page;
            public BottomBarButtonLayout button;
        }

        /// <summary>
        /// Needs one entry per Page: GetButton returns null for a missing page, and its callers use
        /// the result without a check.
        /// </summary>
        [SerializeField] private List<PageToButton> buttons;
        [SerializeField] private HorizontalScrollSnap scrollSnap;
        [SerializeField] private RawImage avatarShowcaseRender;
        [SerializeField] private AvatarShowcase avatarShowcase;
        [SerializeField] private RectTransform profileNotification;
        [SerializeField] private TMP_Text profileNotificationText;

        private Page currentPage;

        private void Awake()
        {
            // Assumes the scroll snap starts on PLAY; the first analytics visit is sent for that
            // page here.
            currentPage = Page.PLAY;
            UpdateSelectedButton();

            InitializePageButton(Page.SHOP);
            InitializePageButton(Page.PLAY);
            InitializePageButton(Page.PROFILE);

            Analytics.ScreenVisit(currentPage.ToString());

            scrollSnap.OnSelectionPageChangedEvent.AddListener(OnSelectionPageChanged);

            LocatorService.Get<EventService>().AddListener<BottomBarNotificationEvent>(OnBottomBarNotificationEvent);
        }

        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.LeftArrow))
            {
                scrollSnap.PreviousScreen();
            }
            else if (Input.GetKeyUp(KeyCode.RightArrow))
            {
                scrollSnap.NextScreen();
            }
        }

        private void OnEnable()
        {
            UpdateAvatarShowcaseVisibility();
        }

        /// <summary>
        /// The showcase objects stay hidden while the panel is disabled; OnEnable shows them again
        /// if the current page is PROFILE.
        /// </summary>
        private void OnDisable()
        {
            avatarShowcase.gameObject.SetActive(false);
            avatarShowcaseRender.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            LocatorService.Get<EventService>().RemoveListener<BottomBarNotificationEvent>(OnBottomBarNotificationEvent);
        }

        private void InitializePageButton(Page parPage)
        {
            // The lambda captures parPage, so each button requests its own page.
            GetButton(parPage).onClick.AddListener(() => { MoveCameraToPage(parPage); });
        }

        private void OnBottomBarNotificationEvent(BottomBarNotificationEvent parBottomBarNotificationEvent)
        {
            if (parBottomBarNotificationEvent.Page == Page.PROFILE)
            {
                profileNotification.gameObject.SetActive(true);
                profileNotificationText.SetText(parBottomBarNotificationEvent.NotificationCount.ToString());
            }
        }

        private void MoveCameraToPage(Page parPage)
        {
            // Clicking the current page's button does nothing.
            if (currentPage != parPage)
            {
                scrollSnap.ChangePage((int)parPage);
            }
        }

        private void OnSelectionPageChanged(int parPage)
        {
            currentPage = (Page)parPage;

            Analytics.ScreenVisit(currentPage.ToString());

            if (currentPage == Page.PROFILE)
            {
                profileNotification.gameObject.SetActive(false);
            }

            UpdateSelectedButton();
            UpdateAvatarShowcaseVisibility();
        }

        private void UpdateAvatarShowcaseVisibility()
        {
            avatarShowcase.gameObject.SetActive(currentPage == Page.PROFILE);
            avatarShowcaseRender.gameObject.SetActive(currentPage == Page.PROFILE);
        }

        private void UpdateSelectedButton()
        {
            foreach (Page page in Enum.GetValues(typeof(Page)))
            {
                GetButton(page).SetIsSelected(page == currentPage);
            }
        }
        private BottomBarButtonLayout GetButton(Page parPage)
        {
            foreach (PageToButton pageToButton in buttons)
            {
                if (pageToButton.page == parPage)
                {
                    return pageToButton.button;
                }
            }

            return null;
        }
    }
}
