using System;

namespace SollaRo.Razl.Service
{
    public class DisableWrappers : IDisposable
    {
        private Sitecore.Data.Proxies.ProxyDisabler _proxyDisabler;
        private Sitecore.SecurityModel.SecurityDisabler _securityDisabler;
        private FilteringDisabler _filteringDisabler;

        public DisableWrappers(bool proxy=true, bool security=true, bool filter=true)
        {
            try
            {
                if (proxy)
                    _proxyDisabler = new Sitecore.Data.Proxies.ProxyDisabler();
                if (security)
                    _securityDisabler = new Sitecore.SecurityModel.SecurityDisabler();
                if (filter)
                    _filteringDisabler = new FilteringDisabler();
            }
            catch
            {
                Dispose();
                throw;
            }
        }
        public void Dispose()
        {
            if (_filteringDisabler != null)
                _filteringDisabler.Dispose();
            if (_securityDisabler != null)
                _securityDisabler.Dispose();
            if (_proxyDisabler != null)
                _proxyDisabler.Dispose();
        }
    }
}
