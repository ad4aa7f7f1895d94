/*
 * Sets up the shared I18NPortable translator when an App is created, reading its locales from this
 * assembly.
 */
using System.Reflection;
using I18NPortable;

namespace LocalizationService
{
    public class App
    {
        public App()
        {
            var assembly = GetType().GetTypeInfo().Assembly;

            // The settings are chained before Init, log output is dropped, missing keys show ⛔,
            // and "en" is the fallback locale.
            I18N.Current
                .SetLogger(text => { })
                .SetNotFoundSymbol("⛔")
                .SetFallbackLocale("en")
                .Init(assembly);
        }
    }
}
