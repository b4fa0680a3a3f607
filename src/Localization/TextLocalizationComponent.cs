/*
 * Localizes the legacy UI Text and TextMeshPro text on its own GameObject at Start, and registers
 * itself so a language change can rewrite them. The keyword comes from the inspector or, when left
 * empty, from the first text found.
 */
using Tordalor.Services;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Tordalor.Localization
{
    public class TextLocalizationComponent : LocalizationComponent
    {
        [SerializeField]
        private string keyword;
        
        private void Start()
        {
            LocalizationService vLocalizationService = LocatorService.Get<LocalizationService>();

            foreach (Text vText in GetComponents<Text>())
            {
                // The first text found supplies the keyword, which then applies to every text on
                // the object.
                if (keyword.Length == 0)
                {
                    keyword = vText.text;
                }
                vLocalizationService.RegisterOnLanguageChangeAction(this, UpdateTextLanguage, keyword);
                vText.text = vLocalizationService.GetLocalizedValue(keyword);
            }

            foreach (TMP_Text vText in GetComponents<TMP_Text>())
            {
                if (keyword.Length == 0)
                {
                    keyword = vText.text;
                }
                vLocalizationService.RegisterOnLanguageChangeAction(this, UpdateTextLanguage, keyword);
                vText.SetText(vLocalizationService.GetLocalizedValue(keyword));
            }
        }

        /// <summary>
        /// Updates each text type present on the given component's object, TextMeshPro and legacy
        /// Text alike.
        /// </summary>
        private void UpdateTextLanguage(LocalizationComponent parLocalizationComponent, string parLocalizedValue)
        {
            TMP_Text vTMP_Text = parLocalizationComponent.GetComponent<TMP_Text>();

            if (vTMP_Text != null)
            {
                vTMP_Text.SetText(parLocalizedValue);
            }

            Text vText = parLocalizationComponent.GetComponent<Text>();

            if (vText != null)
            {
                vText.text = parLocalizedValue;
            }
        }
    }
}
