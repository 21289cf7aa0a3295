/*
 * Turns Sitecore language fallback off for a using block. It creates a
 * LanguageFallbackFieldSwitcher with false through reflection and disposes it when the block ends.
 * The type is looked up once by name. When that lookup yields null, the constructor does nothing
 * beyond the user check, and Dispose does nothing at all.
 */
using System;
using Sitecore;
using Sitecore.Security.Accounts;

namespace SollaRo.SitecoreProject.Service {
    /// <summary>
    /// Disables the Language Fallback within a scope
    /// </summary>
    public class LanguageFallbackDisabler : IDisposable {
        ///<summary>
        /// The type for switching context
        /// </summary>
        internal static Type FallbackType = null;

        internal IDisposable Scope;

        /// <summary>
        /// The switcher type is resolved from a type-name string rather than referenced directly,
        /// and FallbackType stays null if the lookup returns nothing.
        /// </summary>
        static LanguageFallbackDisabler() {
            FallbackType = Sitecore.Reflection.ReflectionUtil.GetTypeInfo("Sitecore.Data.Fields.LanguageFallbackFieldSwitcher, Sitecore.Kernel");
        }

        /// <summary>
        /// Constructor for the language fallback disabler. Must have a valid Sitecore context
        /// </summary>
        public LanguageFallbackDisabler() {
            if (Context.User == null) throw new InvalidOperationException("Could not determine the current Sitecore user");

            if (FallbackType != null) {
                // The as-cast leaves Scope null if the created object is not IDisposable, and
                // Dispose then skips it.
                Scope = Sitecore.Reflection.ReflectionUtil.CreateObject(FallbackType, new object[] { false }) as IDisposable;
            }
        }

        /// <summary>
        /// Disables the Lanaguage Fallback only within the scope of the function
        /// </summary>
        public void Dispose() {
            if (Scope != null)
                Scope.Dispose();
        }

    }
}
