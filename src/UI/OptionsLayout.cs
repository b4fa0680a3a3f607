/*
 * Runs the options panel: OnEnable copies the stored Options into the toggle and sliders and
 * subscribes to the controls, OnDisable unsubscribes, and the owner reads the chosen values
 * through the getters and registers callbacks for apply, cancel, live volume changes and Google
 * Play sign-in. Initialize must run before the first enable, since OnEnable reads options and
 * isGooglePlayEnabled. Cancel, by button or Escape, deactivates the panel before notifying; apply
 * only invokes its callbacks.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GooglePlayGames;
using Tordalor.Localization;
using Tordalor.Services;

namespace Tordalor.UI
{
	public class OptionsLayout : MonoBehaviour
	{
		#region Variables
		[SerializeField] private Button applyButton;
		[SerializeField] private Button cancelButton;
		[SerializeField] private Toggle inverseControlsToggle;
		[SerializeField] private Slider musicSlider;
		[SerializeField] private Slider soundsSlider;
		[SerializeField] private Slider sensibilitySlider;

		[SerializeField] private RectTransform googlePlayPanel;
		[SerializeField] private Button googlePlayButton;
		[SerializeField] private TextMeshProUGUI googlePlayButtonText;
		#endregion

		#region Variables
		private Options options = null;
		private bool isGooglePlayEnabled = false;
		private event Action onApplyAction = null;
		private event Action onCancelAction = null;
		private event Action<bool, string> googlePlayAuthenticationCallback;

		private event Action<float> onMusicVolumeValueChangedAction;
		private event Action<float> onSoundsVolumeValueChangedAction;
		#endregion

		#region Methods

		#region Private methods
		public void Initialize(Options parOptions, bool parDoesEnableCloudSave)
		{
			options = parOptions;
			// Google Play is never offered in the editor, even when cloud save is requested.
			isGooglePlayEnabled = !Application.isEditor && parDoesEnableCloudSave;
        }

		/// <summary>
		/// Escape, which Unity also reports for the Android back button, cancels like the cancel
		/// button.
		/// </summary>
		private void Update()
		{
			if (Input.GetKeyUp(KeyCode.Escape))
			{
				OnCancelButton();
			}
		}

		private void OnEnable()
		{
			googlePlayPanel.gameObject.SetActive(isGooglePlayEnabled);
			// Controls are set before the listeners below are added, so this sync does not fire
			// the volume callbacks.
			sensibilitySlider.value = options.Sensibility;
			// A negative ControlsDirection is shown as inverted controls.
			inverseControlsToggle.isOn = options.ControlsDirection < 0;
			musicSlider.value = options.MusicVolume;
            soundsSlider.value = options.SoundsVolume;

			applyButton.onClick.AddListener(OnApplyButton);
			cancelButton.onClick.AddListener(OnCancelButton);
			musicSlider.onValueChanged.AddListener(OnMusicVolumeValueChanged);
			soundsSlider.onValueChanged.AddListener(OnSoundsVolumeValueChanged);

			// Google Play listeners exist only while the panel is enabled and the feature is on.
			if (isGooglePlayEnabled)
			{
                googlePlayButton.onClick.AddListener(OnGooglePlayButton);
                AddGooglePlayAuthenticationCallback(OnGooglePlayAuthentication);
				UpdateGooglePlayItems();
            }
        }

		private void OnDisable()
		{
			applyButton.onClick.RemoveListener(OnApplyButton);
			cancelButton.onClick.RemoveListener(OnCancelButton);
			googlePlayButton.onClick.RemoveListener(OnGooglePlayButton);
			musicSlider.onValueChanged.RemoveListener(OnMusicVolumeValueChanged);
            soundsSlider.onValueChanged.RemoveListener(OnSoundsVolumeValueChanged);

            // Removing a handler that was never added, as when Google Play is off, leaves the
            // callbacks unchanged.
            RemoveGooglePlayAuthenticationCallback(OnGooglePlayAuthentication);
		}

		private void OnGooglePlayAuthentication(bool parIsSuccessful, string parMessage)
		{
			UpdateGooglePlayItems();
		}

		private void OnGooglePlayButton()
		{
			// When signed out, authentication gets the whole callback chain, which includes
			// OnGooglePlayAuthentication while enabled, so the label updates when it finishes;
			// signing out has no callback, so the label is refreshed at once.
			if (!Social.localUser.authenticated)
			{
				Social.localUser.Authenticate(googlePlayAuthenticationCallback);
			}
			else
			{
				((PlayGamesPlatform)Social.Active).SignOut();
				UpdateGooglePlayItems();
			}
		}

		private void UpdateGooglePlayItems()
		{
			Debug.Log("Update Google Play items.");
			UpdateGooglePlayButtonText();
		}

		private void UpdateGooglePlayButtonText()
		{
			// The label names the action available next: log out when signed in, log in otherwise.
			if (Social.localUser.authenticated)
			{
				googlePlayButtonText.SetText(LocatorService.Get<LocalizationService>().GetLocalizedValue("LOGOUT"));
            }
            else
            {
				googlePlayButtonText.SetText(LocatorService.Get<LocalizationService>().GetLocalizedValue("LOGIN"));
			}
		}

		private void OnApplyButton()
		{
			if (onApplyAction != null)
			{
				onApplyAction.Invoke();
			}
		}

		private void OnCancelButton()
		{
			// Deactivating first runs OnDisable, so this panel's listeners are removed before the
			// cancel callbacks run.
			gameObject.SetActive(false);
			if (onCancelAction != null)
			{
				onCancelAction.Invoke();
			}
		}
		#endregion

		#region Utils
		/// <summary>
		/// Callbacks accumulate on events; adding the same delegate twice makes it run twice, so
		/// pair each Add with its Remove.
		/// </summary>
		public void AddOnApplyButtonAction(Action parAction)
		{
			onApplyAction += parAction;
		}

		public void AddOnCancelButtonAction(Action parAction)
		{
			onCancelAction += parAction;
		}

		public void AddGooglePlayAuthenticationCallback(Action<bool, string> parAction)
		{
			googlePlayAuthenticationCallback += parAction;
		}

		public void RemoveOnApplyButtonAction(Action parAction)
		{
			onApplyAction -= parAction;
		}

		public void RemoveOnCancelButtonAction(Action parAction)
		{
			onCancelAction -= parAction;
		}

		public void RemoveGooglePlayAuthenticationCallback(Action<bool, string> parAction)
		{
			googlePlayAuthenticationCallback -= parAction;
		}

		public void AddOnMusicVolumeChangedAction(Action<float> parAction)
		{
			onMusicVolumeValueChangedAction += parAction;
		}

		public void RemoveOnMusicVolumeChangedAction(Action<float> parAction)
		{
			onMusicVolumeValueChangedAction -= parAction;
		}

		public void AddOnSoundsVolumeChangedAction(Action<float> parAction)
		{
			onSoundsVolumeValueChangedAction += parAction;
		}

		public void RemoveOnSoundsVolumeChangedAction(Action<float> parAction)
		{
			onSoundsVolumeValueChangedAction -= parAction;
		}

		/// <summary>
		/// Each slider move is forwarded right away, independent of apply.
		/// </summary>
		private void OnSoundsVolumeValueChanged(float parValue)
		{
			if (onSoundsVolumeValueChangedAction != null)
			{
				onSoundsVolumeValueChangedAction.Invoke(parValue);
			}
		}

		private void OnMusicVolumeValueChanged(float parValue)
		{
			if (onMusicVolumeValueChangedAction != null)
			{
				onMusicVolumeValueChangedAction.Invoke(parValue);
			}
		}

		/// <summary>
		/// Getters read the controls' current state, not the stored Options, so they include
		/// unapplied edits.
		/// </summary>
		public bool DoesInverseControls()
		{
			return inverseControlsToggle.isOn;
		}

		public float GetSensibility()
		{
			return sensibilitySlider.value;
		}

		public float GetMusicVolume()
		{
			return musicSlider.value;
		}

		public float GetSoundsVolume()
		{
			return soundsSlider.value;
		}
        #endregion

        #endregion
    }
}
