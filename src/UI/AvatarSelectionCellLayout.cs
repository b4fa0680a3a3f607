/*
 * Draws one avatar skin cell in a selection list. Initialize hides every indicator, then shows the
 * locked or owned state, the localized name and the skin image. Button clicks reach the callback
 * from SetOnClickedAction, which receives the skin passed to Initialize. Because Initialize hides
 * the picked and newly-unlocked indicators, callers must set them again after each Initialize.
 */
using System;
using Tordalor;
using Tordalor.Tordalor.Avatars;
using Tordalor.Localization;
using Tordalor.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Tordalor.UI
{
    public class AvatarSelectionCellLayout : MonoBehaviour
    {
        [SerializeField]
        private RectTransform lockedPanel;
        [SerializeField]
        private RectTransform unlockedPanel;
        [SerializeField]
        private RectTransform availableIcon;
        [SerializeField]
        private RectTransform pickedIcon;
        [SerializeField]
        private RectTransform newlyUnlockedPanel;
        [SerializeField]
        private Image avatarImage;
        [SerializeField]
        private TextMeshProUGUI nameText;
        [SerializeField]
        private Button button;
        [SerializeField]
        private Image backgroundImage;
        [SerializeField]
        private Color unlockedTextColor;
        [SerializeField]
        private Color lockedTextColor;

        /// <summary>
        /// Skin from the latest Initialize; it is passed to the click callback and is null until
        /// Initialize runs.
        /// </summary>
        private AvatarSkin avatarSkin;

        private Action<AvatarSkin> onClickedAction;

        private void Awake()
        {
            // Hidden at start so the badge appears only after SetIsNewlyUnlocked(true).
            newlyUnlockedPanel.gameObject.SetActive(value: false);
        }

        /// <summary>
        /// A cell initialized again keeps one click listener.
        /// </summary>
        public void Initialize(AvatarSkin parAvatarSkin, AvatarSkinStatus parStatus)
        {
            avatarSkin = parAvatarSkin;

            // The localization key prefixes the skin name, so a skin named X uses the key
            // SHIP_NAME_X.
            var locNameValue = LocatorService.Get<LocalizationService>().GetLocalizedValue("SHIP_NAME_" + avatarSkin.Name);

            nameText.SetText(locNameValue);

            // Only this class's own handler is removed; other listeners on the button stay.
            button.onClick.RemoveListener(OnButtonClicked);
            button.onClick.AddListener(OnButtonClicked);

            pickedIcon.gameObject.SetActive(value: false);
            lockedPanel.gameObject.SetActive(value: false);
            unlockedPanel.gameObject.SetActive(value: false);
            availableIcon.gameObject.SetActive(value: false);
            newlyUnlockedPanel.gameObject.SetActive(value: false);
            avatarImage.gameObject.SetActive(value: false);

            // Default background colour; only LOCKED overrides it below.
            backgroundImage.color = unlockedTextColor;

            switch (parStatus)
            {
                case AvatarSkinStatus.LOCKED:
                    backgroundImage.color = lockedTextColor;
                    lockedPanel.gameObject.SetActive(value: true);
                    break;

                case AvatarSkinStatus.OWNED:
                    availableIcon.gameObject.SetActive(value: true);
                    break;

                // Any other status shows neither the lock panel nor the owned icon.
                default:
                    break;

            }

            // The unlocked panel and avatar image show for every status, so a locked cell also
            // shows the lock panel with them.
            unlockedPanel.gameObject.SetActive(value: true);
            avatarImage.gameObject.SetActive(value: true);
            avatarImage.sprite = parAvatarSkin.UiImage;
        }

        public void SetOnClickedAction(Action<AvatarSkin> parOnClickedAction)
        {
            onClickedAction = parOnClickedAction;
        }

        public void SetIsPicked(bool parIsPicked)
        {
            pickedIcon.gameObject.SetActive(parIsPicked);
        }

        public void SetIsNewlyUnlocked(bool parIsNewlyUnlocked)
        {
            newlyUnlockedPanel.gameObject.SetActive(parIsNewlyUnlocked);
        }

        /// <summary>
        /// Clicks that arrive before SetOnClickedAction is called are ignored.
        /// </summary>
        private void OnButtonClicked()
        {
            if (onClickedAction != null)
            {
                onClickedAction(avatarSkin);
            }
        }
    }
}
