/*
 * Service interface that resolves keywords to localized, parameterised strings and registers
 * per-component update actions for language changes.
 */
using System;
using Tordalor.Services;

namespace Tordalor.Localization
{
    public interface LocalizationService : Service
    {
        void RegisterOnLanguageChangeAction(LocalizationComponent parLocalizationComponent, Action<LocalizationComponent, string> parUpdateLanguage, string parKeyword);
        string GetLocalizedValue(string parKeyword, params object[] parParams);
    }
}
