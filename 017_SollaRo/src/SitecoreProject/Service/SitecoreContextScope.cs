using System;
using System.Reflection;

namespace SollaRo.SitecoreProject.Service
{
    /// <summary>
    /// Loads a Sitecore context switcher.
    /// </summary>
    internal class SitecoreContextScope : IDisposable
    {
        /// <summary>
        /// Gets the context switcher.
        /// </summary>
        internal IDisposable WrappedScope;

        /// <summary>
        /// Initializes a new instance of the <see cref="SitecoreContextScope"/> class.
        /// </summary>
        public SitecoreContextScope()
        {
            var contextAs = typeof (Sitecore.Context).Assembly;
            var contextType = contextAs.GetType("Sitecore.Context+ContextSwitcher");
            if (contextType != null)
                WrappedScope = Activator.CreateInstance(contextType) as IDisposable;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (WrappedScope != null)
            {
                WrappedScope.Dispose();
                WrappedScope = null;
            }
        }
    }
}
