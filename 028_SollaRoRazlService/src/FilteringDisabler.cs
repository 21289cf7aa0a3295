/*
 * Sets the current site's DisableFiltering to true for as long as the object lives, and puts back
 * the earlier value when it is disposed.
 */
using System;
using Sitecore;

namespace SollaRo.Razl.Service
{
    internal class FilteringDisabler : IDisposable
    {
        public FilteringDisabler()
        {
            if (Context.Site == null)
                throw new InvalidOperationException("Can not find site context.");

            _disableFilteringFlag = Context.Site.DisableFiltering;
            Context.Site.DisableFiltering = true;
        }

        public void Dispose()
        {
            // Reads Context.Site again here, so a site context must still exist when the object is
            // disposed.
            Context.Site.DisableFiltering = _disableFilteringFlag;
        }

        private bool _disableFilteringFlag;
    }
}
