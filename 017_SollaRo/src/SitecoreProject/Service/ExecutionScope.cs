/*
 * Grants the current user administrator status for the length of a using block and puts the
 * earlier flag back on Dispose.
 */
using System;
using Sitecore;
using Sitecore.Security.Accounts;

namespace SollaRo.SitecoreProject.Service {
    internal class ExecutionScope : IDisposable {
        internal bool PreviousValue;

        public ExecutionScope() {
            // With no user there is nothing to raise, and PreviousValue stays false.
            if (Context.User == null) return;
            PreviousValue = Context.User.IsAdministrator;
            Context.User.IsAdministrator = true;
        }

        public void Dispose() {
            if (Context.User != null) {
                Context.User.IsAdministrator = PreviousValue;
            }
        }

    }
}
