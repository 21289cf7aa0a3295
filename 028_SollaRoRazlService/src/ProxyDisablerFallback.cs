/*
 * Creates Sitecore's ProxyDisabler, passing false, when that type can be loaded by name, and
 * disposes it when the object is disposed. When the type cannot be loaded, construction and
 * disposal both do nothing.
 */
using System;

namespace SollaRo.Razl.Service
{
    public class ProxyDisablerFallback : IDisposable
    {
        static ProxyDisablerFallback()
        {
            _proxyDisablerType = Type.GetType("Sitecore.Data.Proxies.ProxyDisabler, Sitecore.Kernel");
        }        

        public ProxyDisablerFallback()
        {
            if (_proxyDisablerType != null)
                _proxyDisabler = Activator.CreateInstance(_proxyDisablerType, new object[] { false }) as IDisposable;
        }

        public void Dispose()
        {
            if (_proxyDisabler != null) _proxyDisabler.Dispose();
        }

        //
        // State 
        //   
               
        private static Type _proxyDisablerType;    // ProxyDisabler object type, may not exist in the running Sitecore version.           
        private IDisposable _proxyDisabler;        // ProxyDisabler instance.
    }    
}
