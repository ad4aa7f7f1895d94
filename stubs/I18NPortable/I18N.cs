// Working replacement of the I18NPortable package (not served here): I18N.Current with its fluent setup and
// "Key".Translate(args), reading the "key = value" locale files embedded in EasySet's LocalizationService assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace I18NPortable
{
    public class I18N
    {
        private Action<string> _logger = text => { };
        /// <summary>
        /// The "?" default here differs from the I18NPortable package, whose not-found symbol
        /// defaults to "$", so a missing key shows as ?key? unless SetNotFoundSymbol is called.
        /// </summary>
        private string _notFoundSymbol = "?";
        private string _fallbackLocale;
        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static I18N Current { get; } = new I18N();

        public I18N SetLogger(Action<string> logger)
        {
            _logger = logger;
            return this;
        }

        public I18N SetNotFoundSymbol(string symbol)
        {
            _notFoundSymbol = symbol;
            return this;
        }

        public I18N SetFallbackLocale(string locale)
        {
            _fallbackLocale = locale;
            return this;
        }

        // Loads the embedded resources named "*.Locales.<locale>.txt" and keeps the current culture's locale,
        // or the fallback locale when the culture has no file.
        public I18N Init(Assembly assembly)
        {
            const string marker = ".Locales.";
            var resources = assembly.GetManifestResourceNames()
                .Where(n => n.Contains(marker) && n.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
                .ToDictionary(n => n.Substring(n.LastIndexOf(marker) + marker.Length).Replace(".txt", ""), StringComparer.OrdinalIgnoreCase);

            var locale = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            if (!resources.TryGetValue(locale, out var resource) && !resources.TryGetValue(_fallbackLocale ?? "", out resource))
            {
                _logger("I18N: no locale file for " + locale + " in " + assembly.GetName().Name);
                return this;
            }

            var texts = new Dictionary<string, string>();
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var trimmed = line.Trim();
                    var separator = trimmed.IndexOf('=');
                    if (trimmed.Length == 0 || trimmed.StartsWith("#") || separator < 1)
                    {
                        continue;
                    }
                    texts[trimmed.Substring(0, separator).Trim()] = trimmed.Substring(separator + 1).Trim().Replace("\\n", "\n");
                }
            }
            _texts = texts;
            return this;
        }

        internal string Translate(string key, object[] args)
        {
            if (key == null || !_texts.TryGetValue(key, out var text))
            {
                _logger("I18N: key not found: " + key);
                return _notFoundSymbol + key + _notFoundSymbol;
            }
            return args != null && args.Length > 0 ? string.Format(text, args) : text;
        }
    }

    public static class Extensions
    {
        public static string Translate(this string key, params object[] args)
        {
            return I18N.Current.Translate(key, args);
        }
    }
}
