using System;
using Sitecore;
using Sitecore.SecurityModel;

namespace SollaRo.Razl.Service
{
    /// <summary>
    /// Lifts security, filtering, proxies and language fallback for one operation; always dispose
    /// it, ideally via using, to restore them.
    /// </summary>
    public class RazlOperationWrapper : IDisposable
    {
        public RazlOperationWrapper()
        {
            // Flags that the current request is a RAZL request.
            Context.Items.Add("IsRazlRequest", true);
            
            try
            {
                // Disable item proxies where supported.
                _proxyDisabler = new ProxyDisablerFallback();

                // Allow all actions to be performed.
                _securityDisabler = new SecurityDisabler();

                // Allow reading of sorting values from unpublished items.
                _filteringDisabler = new FilteringDisabler(); 

                // Disable language fallback where supported.
                _languageFallbackDisabler = new LanguageFallbackDisabler();
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        
        /// <summary>
        /// Filtering and security are undone in reverse of setup order; proxies and fallback follow
        /// in another order.
        /// </summary>
        public void Dispose()
        {
            // Re-enable SecurityModel, ProxyFilter, language fallback, etc.
            if (_filteringDisabler != null) _filteringDisabler.Dispose();            
            if (_securityDisabler != null) _securityDisabler.Dispose();
            if (_proxyDisabler != null) _proxyDisabler.Dispose();
            if (_languageFallbackDisabler != null) _languageFallbackDisabler.Dispose();                        
        }
        
        //
        // State
        //    

        private ProxyDisablerFallback _proxyDisabler;                
        private SecurityDisabler _securityDisabler;        
        private FilteringDisabler _filteringDisabler;
        private LanguageFallbackDisabler _languageFallbackDisabler;
    }
}
