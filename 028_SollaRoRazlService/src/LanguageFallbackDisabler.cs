/*
 * Turns off language fallback for the object's lifetime when the running Sitecore has
 * LanguageFallbackItemSwitcher. The type is looked up by name once, an instance is created with
 * the argument false, and Dispose is passed on to that instance.
 */
using System;
using Sitecore;

namespace SollaRo.Razl.Service
{
    public class LanguageFallbackDisabler : IDisposable
    {
        static LanguageFallbackDisabler()
        {
            // Type.GetType returns null when the type cannot be loaded, and then every instance
            // does nothing.
            _languageFallbackItemSwitcherType = Type.GetType("Sitecore.Data.LanguageFallback.LanguageFallbackItemSwitcher, Sitecore.Kernel");
        }

        public LanguageFallbackDisabler()
        {
            // A site context is required even when the switcher type is unavailable.
            if (Context.Site == null)
                throw new InvalidOperationException("Can not find site context.");

            if (_languageFallbackItemSwitcherType != null)
            {
                _languageFallbackItemSwitcher = Activator.CreateInstance(_languageFallbackItemSwitcherType, new object[] { false }) as IDisposable;  
            }
        }

        public void Dispose()
        {
            if (_languageFallbackItemSwitcher != null) _languageFallbackItemSwitcher.Dispose();            
        }

        private static Type _languageFallbackItemSwitcherType;
        private IDisposable _languageFallbackItemSwitcher;
    }
}
