// Stands in for the Sitecore API: Sitecore.Globalization.Language.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Sitecore.Globalization
{
    public class Language
    {
        private Language(string name, CultureInfo culture)
        {
            Name = name;
            CultureInfo = culture;
        }

        public string Name { get; private set; }

        public CultureInfo CultureInfo { get; private set; }

        /// <summary>Returns null for a name that is no culture name.</summary>
        public static Language Parse(string name)
        {
            Language language;
            TryParse(name, out language);
            return language;
        }

        public static bool TryParse(string name, out Language language)
        {
            language = null;
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                if (culture.Name.Length > 0 && string.Equals(culture.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    language = new Language(culture.Name, culture);
                    return true;
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            Language other = obj as Language;
            return other != null && string.Equals(other.Name, Name, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class LanguageCollection : List<Language>
    {
        public LanguageCollection()
        {
        }

        public LanguageCollection(IEnumerable<Language> languages) : base(languages)
        {
        }
    }
}
