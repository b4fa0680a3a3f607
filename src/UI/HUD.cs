/*
 * Drives the in-level overlay. Setters push score, speed, coin count, coin progress and the
 * perfect flag into text, image and panel objects, and a smoothed unscaled frame time feeds an
 * optional FPS readout. Awake hides the pause menu and wires its buttons, with pause and resume
 * sharing one toggle. Restart and abandon ask a confirmation layout first; confirming closes the
 * pause menu, raises a GameOverEvent with the matching cause through the located EventService,
 * then runs the callback the owner registered. The options button swaps this object for the
 * options layout until apply or cancel swaps back.
 */
using System;
using Tordalor.Events;
using Tordalor.Localization;
using Tordalor.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tordalor.UI
{
  public class HUD : MonoBehaviour
  {
    [SerializeField] private TMP_Text levelNameText;
    [SerializeField] private TMP_Text fpsText;
    [SerializeField] private TMP_Text scoreText;
    [SerializeField] private TMP_Text velocityText;
    [SerializeField] private TMP_Text coinsCountText;
    [SerializeField] private PowerUpHud powerUpHud;
    [SerializeField] private ConfirmationLayout confirmationLayout;
    [SerializeField] private bool doesDisplayFps;

    [Header("Pause")]
    [SerializeField] private Button pauseButton;
    [SerializeField] private Button resumeButton;
    [SerializeField] private Button restartButton;
    [SerializeField] private Button optionButton;
    [SerializeField] private Button abandonButton;
    [SerializeField] private RectTransform pauseButtonPanel;
    [SerializeField] private RectTransform pauseMenuPanel;
    [SerializeField] private OptionsLayout optionsLayout;
    [SerializeField] private RectTransform pauseMiddlePanel;
    
    [Header("Stars")]
    [SerializeField] private RectTransform starsPanel;
    [SerializeField] private Image coinsProgressionSlider;
    [SerializeField] private Transform perfectPanel;
    [SerializeField] private Transform nonPerfectPanel;

    private int maxCoinsCount;

    private Action onPauseButtonAction;
    private Action onAbandonButtonAction;
    private Action onRetryAction;

    /// <summary>
    /// Smoothed seconds per frame. It starts at 0, so the first frames overstate the FPS until the
    /// average settles.
    /// </summary>
    private float deltaTime;

    public void Initialize()
    {
      powerUpHud.Initialize();
    }

    private void Awake()
    {
      pauseMenuPanel.gameObject.SetActive(false);

      pauseButton.onClick.AddListener(OnPauseButtonClicked);
      resumeButton.onClick.AddListener(OnPauseButtonClicked);
      restartButton.onClick.AddListener(OnRetryButtonClicked);
      optionButton.onClick.AddListener(OnOptionsButtonClicked);
      abandonButton.onClick.AddListener(OnAbandonButtonClicked);
    }

    private void OnEnable()
    {
      fpsText.gameObject.SetActive(doesDisplayFps);
    }

    private void Update()
    {
      // Each frame moves the average 10% toward the latest unscaled frame time, so the readout
      // keeps updating while time scale is zero; e.g. average 0.02 and frame 0.03 gives 0.021,
      // shown as about 48.
      deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
      if (doesDisplayFps)
      {
        fpsText.SetText(string.Format("{0:0}", 1.0f / deltaTime));
      }
    }

    public int Score
    {
      set
      {
        // A negative score hides the score text instead of showing a value, letting callers turn
        // the display off.
        if (value >= 0)
        {
          scoreText.SetText(GetLocalizedValue("SCORE_VALUE", value.ToString()));
          scoreText.gameObject.SetActive(true);
        }
        else
        {
          scoreText.gameObject.SetActive(false);
        }
      }
    }

    public int Velocity
    {
      set => velocityText.SetText(GetLocalizedValue("SPEED_VALUE", value.ToString()));
    }

    public TMP_Text LevelNameText => levelNameText;

    /// <summary>
    /// Set this before CoinsCount, because CoinsCount formats with the stored maximum; a value of
    /// zero or less hides both the coin count and the stars panel.
    /// </summary>
    public int MaxCoinsCount 
    {
      set 
      {
        maxCoinsCount = value;
        bool doesDisplayCoin = maxCoinsCount > 0;
        
        coinsCountText.gameObject.SetActive(doesDisplayCoin);
        starsPanel.gameObject.SetActive(doesDisplayCoin);
      }
    }

    public int CoinsCount
    {
      // Builds the "collected/max" string, e.g. 3 and 10 give "3/10", which fills the COINS_COUNT
      // localized text.
      set => coinsCountText.SetText(GetLocalizedValue("COINS_COUNT", value + "/" + maxCoinsCount));
    }

    public float CoinsProgression
    {
      set => coinsProgressionSlider.fillAmount = value;
    }

    public bool IsPerfect
    {
      set
      {
        perfectPanel.gameObject.SetActive(value);
        nonPerfectPanel.gameObject.SetActive(!value);
      }
    }

    /// <summary>
    /// Bound to both the pause and resume buttons, so each click flips the menu's visibility before
    /// the owner's callback runs.
    /// </summary>
    private void OnPauseButtonClicked()
    {
      TogglePauseMenu();

      onPauseButtonAction?.Invoke();
    }

    public void TogglePauseMenu()
    {
      pauseMenuPanel.gameObject.SetActive(!pauseMenuPanel.gameObject.activeSelf);
    }

    private void OnAbandonButtonClicked()
    {
      // Hides the middle buttons while the confirmation is shown; OnConfirmationCanceled or
      // CancelGame turns them back on.
      pauseMiddlePanel.gameObject.SetActive(false);
      
      string question = LocatorService.Get<LocalizationService>().GetLocalizedValue("ABANDON_LEVEL_CONFIRMATION");
      confirmationLayout.Display(question, OnAbandonConfirmed, OnConfirmationCanceled);
    }

    private void OnAbandonConfirmed()
    {
      CancelGame(GameState.StopGameCause.ABANDON);
      
      onAbandonButtonAction?.Invoke();
    }

    private void OnRetryButtonClicked()
    {
      pauseMiddlePanel.gameObject.SetActive(false);
      
      string question = LocatorService.Get<LocalizationService>().GetLocalizedValue("RESTART_LEVEL_CONFIRMATION");
      confirmationLayout.Display(question, OnRetryConfirmed, OnConfirmationCanceled);
    }

    private void OnRetryConfirmed()
    {
      CancelGame(GameState.StopGameCause.RETRY);

      onRetryAction?.Invoke();
    }

    private void OnConfirmationCanceled()
    {
      pauseMiddlePanel.gameObject.SetActive(true);
    }

    private void OnOptionsButtonClicked()
    {
      // The same handler is registered for apply and cancel, and OnOptionsPanelClosed removes
      // both, so reopening the options does not stack listeners.
      optionsLayout.AddOnApplyButtonAction(OnOptionsPanelClosed);
      optionsLayout.AddOnCancelButtonAction(OnOptionsPanelClosed);
      
      optionsLayout.gameObject.SetActive(true);
      // Reactivating this object later reruns OnEnable, which reapplies the FPS text visibility.
      gameObject.SetActive(false);
    }

    private void OnOptionsPanelClosed()
    {
      optionsLayout.RemoveOnApplyButtonAction(OnOptionsPanelClosed);
      optionsLayout.RemoveOnCancelButtonAction(OnOptionsPanelClosed);
      
      optionsLayout.gameObject.SetActive(false);
      gameObject.SetActive(true);
    }

    /// <summary>
    /// Restores the pause panels to their default state before announcing the game over, so the HUD
    /// starts clean if it is reused.
    /// </summary>
    private void CancelGame(GameState.StopGameCause parStopGameCause)
    {
      pauseMenuPanel.gameObject.SetActive(false);
      pauseMiddlePanel.gameObject.SetActive(true);
      
      LocatorService.Get<EventService>().Raise(new GameOverEvent(parStopGameCause));
    }

    private string GetLocalizedValue(string parKeyword, string parValue)
    {
      LocalizationService localizationService = LocatorService.Get<LocalizationService>();

      return localizationService.GetLocalizedValue(parKeyword, parValue);
    }

    public void SetIsPauseButtonActive(bool parIsActive)
    {
      pauseButtonPanel.gameObject.SetActive(parIsActive);
    }

    /// <summary>
    /// Only one callback is kept per action; a later call replaces the earlier one, and null
    /// disables it.
    /// </summary>
    public void SetOnPauseButtonAction(Action parOnPauseButtonAction)
    {
      onPauseButtonAction = parOnPauseButtonAction;
    }

    public void SetOnAbandonButtonAction(Action parOnAbandonButtonAction)
    {
      onAbandonButtonAction = parOnAbandonButtonAction;
    }

    public void SetOnRetryButtonAction(Action parAction)
    {
      onRetryAction = parAction;
    }
  }
}
