/*
 * Runs the end-of-level screen for normal and infinite levels. The caller sets the level type,
 * then calls DisplayLevelResult or DisplayInfiniteResult; both hide all outcome panels before
 * showing the result. Earned currency, the proceed button and remaining lives are then added.
 * UpdateLevelProceedButton chooses between retry and next level and wires the proceed button.
 * Pressing it first plays a short step that decrements the shown life count, then runs the
 * matching callback. The life counter also follows currency change events for the level type's
 * life currency while this component exists.
 */
using System;
using System.Collections;
using Tordalor.Events;
using Tordalor.Levels;
using Tordalor.Localization;
using Tordalor.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;

namespace Tordalor.UI
{
    public class GameOverLayout : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text levelNameText;
        [SerializeField]
        private RectTransform gameOverPanel;
        [SerializeField]
        private RectTransform victoryPanel;
        [SerializeField]
        private StarsDisplayComponent starsDisplayComponent;
        [SerializeField]
        private RectTransform perfectPanel;
        [SerializeField]
        private RectTransform blockAllInteractionsPanel;

        [Header("Watch ad")]
        [SerializeField]
        private RectTransform watchAdPanel;
        [SerializeField]
        private Button watchAdButton;

        [Header("Action buttons")]
        [SerializeField]
        private Button mainMenuButton;
        [SerializeField]
        private Button proceedButton;

        [Header("Proceed button content")]
        [SerializeField]
        private Image proceedButtonImage;
        [SerializeField]
        private TMP_Text proceedButtonText;
        [SerializeField]
        private Sprite retrySprite;
        [SerializeField]
        private Sprite nextSprite;

        [Header("Remaining lifes")]
        [SerializeField]
        private RectTransform remainingLifesPanel;
        [SerializeField]
        private TMP_Text remainingLifesText;
        [SerializeField]
        private Image remainingLifesImage;
        [SerializeField]
        private Sprite normalLifeSprite;
        [SerializeField]
        private Sprite infiniteLifeSprite;

        [Header("Earned gems")]
        [SerializeField]
        private RectTransform earnedCurrencyPanel;
        [SerializeField]
        private TMP_Text earnedCurrencyText;
        [SerializeField]
        private Image earnedGemsImage;
        [SerializeField]
        private Image earnedCoinsImage;

        [Header("Infinite race")]
        [SerializeField]
        private TMP_Text scoreText;
        [SerializeField]
        private TMP_Text previousBestScoreText;
        [SerializeField]
        private RectTransform newRecordPanel;

        private Action onRetryAction;
        private Action onNextLevelAction;
        private Action onMainMenuAction;
        private Action onWatchAdAction;

        /// <summary>
        /// Must be set through SetCurrentLevelType before UpdateLevelProceedButton, because it
        /// drives the button choice, the life sprite and which currency events update the counter.
        /// </summary>
        private LevelType currentLevelType;
        /// <summary>
        /// Life count last shown on screen; the proceed step decrements it locally rather than
        /// reading it back from a service.
        /// </summary>
        private int currentLifesCount;
        /// <summary>
        /// Remembered so SetNextLevelButtonInteractable affects the button only while it means next
        /// level.
        /// </summary>
        private GameStartButtonState currentGameStartButtonState;

        /// <summary>
        /// Seconds of real time the decremented life count stays visible, with input blocked,
        /// before the proceed callback runs.
        /// </summary>
        [SerializeField]
        private float lifeConsumeWaitDuration = 0.3f;

        private void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy, so updates still arrive while the
            // screen is hidden.
            LocatorService.Get<EventService>().AddListener<CurrencyChangedEvent>(OnCurrencyChanged);
            mainMenuButton.onClick.AddListener(OnMainMenuButton);
            watchAdButton.onClick.AddListener(OnWatchAdButton);
        }

        private void OnDestroy()
        {
            LocatorService.Get<EventService>().RemoveListener<CurrencyChangedEvent>(OnCurrencyChanged);
        }

        private void OnCurrencyChanged(CurrencyChangedEvent parCurrencyChangedEvent)
        {
            var locLifeCurrencyType = currentLevelType.GetLifeCurrencyType();
            // HasValue skips level types with no life currency; otherwise only a change to that
            // exact currency updates the counter.
            if (locLifeCurrencyType.HasValue && locLifeCurrencyType == parCurrencyChangedEvent.CurrencyType)
            {
                SetRemainingLifesText(parCurrencyChangedEvent.NewAmount);
            }
        }

        private void OnRetryButton()
        {
            // Retry and next level share the same consume-then-act flow, each run as a coroutine
            // on this component.
            StartCoroutine(ConsumeEnergyWaitAndAct(onRetryAction));
        }

        private void OnNextLevelButton()
        {
            StartCoroutine(ConsumeEnergyWaitAndAct(onNextLevelAction));
        }

        /// <summary>
        /// Plays the life cost before proceeding. The cost plays only when the life panel is
        /// visible, has text and shows at least one life: input is blocked, one fewer life is
        /// shown, and after lifeConsumeWaitDuration seconds input is unblocked. The action runs
        /// afterwards whether or not the cost played; a null action is skipped.
        /// </summary>
        private IEnumerator ConsumeEnergyWaitAndAct(Action parAction)
        {
            if (remainingLifesPanel.gameObject.activeInHierarchy
                && !string.IsNullOrEmpty(remainingLifesText.text)
                && currentLifesCount > 0)
            {
                blockAllInteractionsPanel.gameObject.SetActive(true);

                // Pre-decrement: with 3 lives shown, the text becomes 2 and currentLifesCount is
                // stored as 2 through SetRemainingLifesText.
                SetRemainingLifesText(--currentLifesCount);

                var locWaitStartTime = Time.realtimeSinceStartup;
                // realtimeSinceStartup makes the wait independent of Time.timeScale, so it still
                // ends when the time scale is 0.
                while (Time.realtimeSinceStartup < locWaitStartTime + lifeConsumeWaitDuration)
                {
                    yield return null;
                }

                blockAllInteractionsPanel.gameObject.SetActive(false);
            }

            parAction?.Invoke();
        }

        private void OnMainMenuButton()
        {
            onMainMenuAction?.Invoke();
        }

        private void OnWatchAdButton()
        {
            onWatchAdAction?.Invoke();
        }

        /// <summary>
        /// Passes zero as the gained count, so only the total is set up.
        /// </summary>
        public void InitializeStars(int parTotalStarsCount)
        {
            starsDisplayComponent.SetStars(parTotalStarsCount, 0);
        }

        public void DisplayLevelResult(string parLevelName, bool parHasWon, int parTotalStarsCount, int parGainedStarsCount, bool parIsPerfect)
        {
            // All outcome panels are hidden first, so only the ones chosen here stay visible.
            ResetFields();

            if (parHasWon)
            {
                victoryPanel.gameObject.SetActive(true);
            }
            else
            {
                gameOverPanel.gameObject.SetActive(true);
            }
      
            levelNameText.SetText(parLevelName);

            // Stars show only for a non-perfect win; a perfect win shows the perfect panel
            // instead, and a loss shows neither.
            if (parHasWon && !parIsPerfect)
            {
                starsDisplayComponent.SetStars(parTotalStarsCount, parGainedStarsCount);
                starsDisplayComponent.gameObject.SetActive(true);
            }

            perfectPanel.gameObject.SetActive(parIsPerfect && parHasWon);

            gameObject.SetActive(true);
        }

        public void DisplayInfiniteResult(string parLevelName, int parScore, int parPreviousBestScore)
        {
            var locLocalizationService = LocatorService.Get<LocalizationService>();
            ResetFields();
            levelNameText.SetText(parLevelName);
            scoreText.SetText(locLocalizationService.GetLocalizedValue("SCORE_VALUE", parScore));
            scoreText.gameObject.SetActive(true);

            // A new record needs a previous best above zero, so a first score never shows the
            // record panel: 120 after 100 shows it, 120 after 0 does not.
            if (parScore > parPreviousBestScore && parPreviousBestScore > 0)
            {
                previousBestScoreText.SetText(locLocalizationService.GetLocalizedValue("PREVIOUS_BEST_SCORE", parPreviousBestScore));
                newRecordPanel.gameObject.SetActive(true);
            }
            else
            {
                newRecordPanel.gameObject.SetActive(false);
            }

            gameObject.SetActive(true);
        }

        public void DisplayEarnedCurrency(int parCount, CurrencyType parCurrencyType)
        {
            // A count of zero or less leaves the earned panel hidden, as ResetFields left it.
            if (parCount > 0)
            {
                earnedCoinsImage.gameObject.SetActive(false);
                earnedGemsImage.gameObject.SetActive(false);

                switch (parCurrencyType)
                {
                    case CurrencyType.COIN:
                        earnedCoinsImage.gameObject.SetActive(true);
                        break;
                    case CurrencyType.GEM:
                        earnedGemsImage.gameObject.SetActive(true);
                        break;
                    // An unsupported type is logged, but the text and panel still show, with no
                    // icon.
                    default:
                        Debug.LogError("Currency type " + parCurrencyType + " not supported as earned currency!");
                        break;
                }

                earnedCurrencyText.SetText(LocatorService.Get<LocalizationService>().GetLocalizedValue("EARNED_QUANTITY", parCount));
                earnedCurrencyPanel.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Replays, non-normal level types and losses all get retry; only a win on a normal level
        /// that is not a replay gets next. Example: winning a normal level gives NEXT, and the same
        /// win replayed gives RETRY. The chosen state is stored and returned.
        /// </summary>
        public GameStartButtonState UpdateLevelProceedButton(bool parHasWon, bool parIsReplayed, int parCurrentLifesCount)
        {
            GameStartButtonState locGameStartButtonState;
            if (parIsReplayed)
            {
                locGameStartButtonState = GameStartButtonState.RETRY;
            }
            else if (currentLevelType != LevelType.NORMAL)
            {
                locGameStartButtonState = GameStartButtonState.RETRY;
            }
            else if (parHasWon)
            {
                locGameStartButtonState = GameStartButtonState.NEXT;
            }
            else
            {
                locGameStartButtonState = GameStartButtonState.RETRY;
            }

            // Life count and icon are refreshed only for level types that consume lives;
            // DisplayRemainingLifesPanel shows the panel itself.
            if (currentLevelType.IsConsumingLifes())
            {
                SetRemainingLifesText(parCurrentLifesCount);

                remainingLifesImage.sprite = GetLifeSprite();
            }

            var locLocalizationService = LocatorService.Get<LocalizationService>();
            switch (locGameStartButtonState)
            {
                case GameStartButtonState.RETRY:
                    proceedButtonImage.sprite = retrySprite;
                    proceedButtonText.SetText(locLocalizationService.GetLocalizedValue("RETRY"));
                    // RemoveAllListeners keeps a single handler on the proceed button even though
                    // this runs after every result.
                    proceedButton.onClick.RemoveAllListeners();
                    proceedButton.onClick.AddListener(OnRetryButton);
                    break;
                case GameStartButtonState.NEXT:
                    proceedButtonImage.sprite = nextSprite;
                    proceedButtonText.SetText(locLocalizationService.GetLocalizedValue("NEXT_LEVEL"));
                    proceedButton.onClick.RemoveAllListeners();
                    proceedButton.onClick.AddListener(OnNextLevelButton);
                    break;
                default:
                    break;
            }

            currentGameStartButtonState = locGameStartButtonState;
            return locGameStartButtonState;
        }

        /// <summary>
        /// The watch-ad panel, the proceed button and the previous-best text are not touched here.
        /// </summary>
        private void ResetFields()
        {
            starsDisplayComponent.gameObject.SetActive(false);
            victoryPanel.gameObject.SetActive(false);
            gameOverPanel.gameObject.SetActive(false);
            newRecordPanel.gameObject.SetActive(false);
            perfectPanel.gameObject.SetActive(false);
            scoreText.gameObject.SetActive(false);
            earnedCurrencyPanel.gameObject.SetActive(false);
            remainingLifesPanel.gameObject.SetActive(false);
        }

        private void SetRemainingLifesText(int parRemainingLifes)
        {
            // Keeps the stored count in step with the text; the consume step decrements from this
            // value.
            currentLifesCount = parRemainingLifes;
            remainingLifesText.SetText(parRemainingLifes.ToString());
        }

        public void DisplayRemainingLifesPanel()
        {
            remainingLifesPanel.gameObject.SetActive(true);
        }

        public void SetNextLevelButtonInteractable(bool parIsInteractable)
        {
            // Has no effect while the button means retry, so a retry button stays clickable.
            if (currentGameStartButtonState == GameStartButtonState.NEXT)
            {
                proceedButton.interactable = parIsInteractable;
            }
        }

        public void SetOnRetryButtonAction(Action parAction)
        {
            onRetryAction = parAction;
        }

        public void SetOnNextLevelButtonAction(Action parAction)
        {
            onNextLevelAction = parAction;
        }

        public void SetOnMainMenuButtonAction(Action parAction)
        {
            onMainMenuAction = parAction;
        }

        public void SetOnWatchAdButtonAction(Action parAction)
        {
            onWatchAdAction = parAction;
        }

        public void DisplayWatchAdButton(int parRemainingLifes)
        {
            watchAdPanel.gameObject.SetActive(true);
        }

        public void HideWatchAdButton()
        {
            watchAdPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Any level type other than normal or infinite logs an error and falls back to the normal
        /// sprite.
        /// </summary>
        private Sprite GetLifeSprite()
        {
            Sprite locSprite;
            switch (currentLevelType)
            {
                case LevelType.NORMAL:
                    locSprite = normalLifeSprite;
                    break;
                case LevelType.INFINITE:
                    locSprite = infiniteLifeSprite;
                    break;
                default:
                    Debug.LogError("Could not process level type " + currentLevelType + " for life sprite!");
                    locSprite = normalLifeSprite;
                    break;
            }

            return locSprite;
        }
        
        /// <summary>
        /// Sets all three buttons at once, overriding any state set earlier by
        /// SetNextLevelButtonInteractable.
        /// </summary>
        public void SetAreButtonsInteractable(bool parIsInteractable)
        {
            proceedButton.interactable = parIsInteractable;
            mainMenuButton.interactable = parIsInteractable;
            watchAdButton.interactable = parIsInteractable;
        }

        public void SetCurrentLevelType(LevelType parLevelType)
        {
            currentLevelType = parLevelType;
        }
    }
}
