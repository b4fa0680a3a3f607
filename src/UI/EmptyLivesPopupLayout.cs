/*
 * Popup that counts down to the next life every frame and offers watching an ad, spending gems or
 * closing. It hides itself once the countdown reaches zero. Initialize must run before the popup
 * becomes active, because Update reads the life and localization services that Initialize fetches.
 * The isInfinite flag selects which life timer and gem price apply. The three button callbacks are
 * supplied through the setters, and a button does nothing while its callback is unset.
 */
using System;
using Tordalor.Localization;
using Tordalor.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tordalor.UI
{
    public class EmptyLivesPopupLayout : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text nextLifeCountdownText;
        [SerializeField]
        private Button watchAdButton;
        [SerializeField]
        private Button spendGemsButton;
        [SerializeField]
        private TMP_Text spendGemsText;
        [SerializeField]
        private Button closeButton;

        private Action onWatchAdAction;
        private Action onCloseAction;
        private Action onSpendGemsAction;
        
        private bool isInfinite;
        private LifeService lifeService;
        private LocalizationService localizationService;

        private void Awake()
        {
            watchAdButton.onClick.AddListener(OnWatchAdButton);
            closeButton.onClick.AddListener(OnCloseButton);
            spendGemsButton.onClick.AddListener(OnSpendGemsButton);
        }

        public void Initialize(bool parIsInfinite)
        {
            isInfinite = parIsInfinite;
            lifeService = LocatorService.Get<LifeService>();
            localizationService = LocatorService.Get<LocalizationService>();
            // The gem price is read once per Initialize, so the label does not follow later price
            // changes until Initialize runs again.
            var locGems = LocatorService.Get<EconomyService>().GetGemsCountToRefillLives(isInfinite);
            
            spendGemsText.SetText(localizationService.GetLocalizedValue("SPEND_GEMS", locGems));
        }
        
        private void Update()
        {
            var locRemainingSeconds = lifeService.GetRemainingSecondsUntilNextLife(isInfinite);
            if (locRemainingSeconds > 0)
            {
                // Example: 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as 1:02:05;
                // 125 seconds shows as 2:05.
                var locHours = locRemainingSeconds / 3600;
                var locMinutes = (locRemainingSeconds % 3600) / 60;
                var locSeconds = locRemainingSeconds % 60;

                // Minutes are zero-padded only when an hours part precedes them.
                var locStringFormat = "D";
                var locDisplayedText = string.Empty;
                if (locHours > 0)
                {
                    locDisplayedText = $"{locHours.ToString()}:";
                    locStringFormat += "2";
                }
                locDisplayedText += $"{locMinutes.ToString(locStringFormat)}:{locSeconds.ToString("D2")}";

                var locNextLifeLocalizationKey = isInfinite ? "NEXT_SURVIVAL_LIFE_IN" : "NEXT_LIFE_IN";
                nextLifeCountdownText.SetText(localizationService.GetLocalizedValue(locNextLifeLocalizationKey, locDisplayedText));
            }
            else
            {
                // Once no seconds remain, the popup closes itself without invoking onCloseAction.
                gameObject.SetActive(false);
            }
        }

        private void OnSpendGemsButton()
        {
            onSpendGemsAction?.Invoke();
        }

        public void OnWatchAdButton()
        {
            onWatchAdAction?.Invoke();
        }

        public void OnCloseButton()
        {
            // Unlike the timeout path, the close button also runs the close callback after hiding.
            gameObject.SetActive(false);
            onCloseAction?.Invoke();
        }

        public void SetOnWatchAdButton(Action parAction)
        {
            onWatchAdAction = parAction;
        }

        public void SetOnCloseButton(Action parAction)
        {
            onCloseAction = parAction;
        }
        
        public void SetOnSpendGemsButton(Action parAction)
        {
            onSpendGemsAction = parAction;
        }
    }
}
