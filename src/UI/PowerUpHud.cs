/*
 * Listens for PowerUpEffectEvent through EventService from Awake until OnDestroy and shows one
 * lasting power-up at a time. A STARTED event takes over the panel, setting the localized name and
 * the bar; PROGRESS and STOPPED events act only when their type matches the displayed one.
 * displayedPowerUpType is the state these share, and NONE means the panel is hidden. Initialize
 * hides the panel.
 */
using Tordalor.Events;
using Tordalor.Localization;
using Tordalor.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tordalor.UI
{
    /// <summary>
    /// Shows the lasting power-up while it is active: its name and the share of its pipes left.
    /// </summary>
    public class PowerUpHud : MonoBehaviour
    {
        [SerializeField] private RectTransform powerUpPanel;
        [SerializeField] private TMP_Text powerUpNameText;
        [SerializeField] private Image remainingPipesSlider;

        /// <summary>
        /// A later STARTED replaces this type, after which the earlier power-up's events are
        /// ignored.
        /// </summary>
        private PowerUpType displayedPowerUpType = PowerUpType.NONE;

        public void Initialize()
        {
            Hide();
        }

        private void Awake()
        {
            // Subscribing in Awake rather than Initialize lets events reach the handler before
            // Initialize; OnDestroy removes the same handler.
            LocatorService.Get<EventService>().AddListener<PowerUpEffectEvent>(OnPowerUpEffectEvent);
        }

        private void OnDestroy()
        {
            LocatorService.Get<EventService>().RemoveListener<PowerUpEffectEvent>(OnPowerUpEffectEvent);
        }

        private void OnPowerUpEffectEvent(PowerUpEffectEvent parPowerUpEffectEvent)
        {
            PowerUpType vPowerUpType = parPowerUpEffectEvent.PowerUpType;
            // Instantaneous power-ups have nothing lasting to show.
            if (vPowerUpType == PowerUpType.NONE || vPowerUpType.IsInstantaneous())
            {
                return;
            }

            switch (parPowerUpEffectEvent.Type)
            {
                case PowerUpEffectEvent.EventType.STARTED:
                    displayedPowerUpType = vPowerUpType;
                    // The key is "POWER_UP_" plus the enum name, for example POWER_UP_SHIELD for
                    // SHIELD.
                    powerUpNameText.SetText(LocatorService.Get<LocalizationService>().GetLocalizedValue("POWER_UP_" + vPowerUpType));
                    // The fill is set before the panel is shown, so it never appears with a stale
                    // value.
                    SetRemainingPipes(parPowerUpEffectEvent.PowerUpState);
                    powerUpPanel.gameObject.SetActive(true);
                    break;
                case PowerUpEffectEvent.EventType.PROGRESS:
                    // Progress of a power-up that is not the one shown leaves the bar alone.
                    if (vPowerUpType == displayedPowerUpType)
                    {
                        SetRemainingPipes(parPowerUpEffectEvent.PowerUpState);
                    }
                    break;
                case PowerUpEffectEvent.EventType.STOPPED:
                    // A STOPPED event for a power-up already replaced does not hide the newer one.
                    if (vPowerUpType == displayedPowerUpType)
                    {
                        Hide();
                    }
                    break;
            }
        }

        private void SetRemainingPipes(PowerUpState parPowerUpState)
        {
            int vAffectedPipesCount = parPowerUpState.AffectedPipesCount;
            // With 10 affected pipes and a progression of 3 the fill is 1 - 0.3 = 0.7; a
            // progression past 10 clamps to 0, and a count of 0 gives 0 instead of dividing by
            // zero.
            remainingPipesSlider.fillAmount = vAffectedPipesCount > 0
                ? Mathf.Clamp01(1f - (float) parPowerUpState.PipesProgression / vAffectedPipesCount)
                : 0f;
        }

        private void Hide()
        {
            // Resetting the type makes later PROGRESS or STOPPED events of the old power-up do
            // nothing.
            displayedPowerUpType = PowerUpType.NONE;
            powerUpPanel.gameObject.SetActive(false);
        }
    }
}
