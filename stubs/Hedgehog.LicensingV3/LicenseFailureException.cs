// Stand-in for the online licensing client's refusal exception (Hedgehog.LicensingV3).
using System;
using System.Collections.Generic;

namespace Hedgehog.LicensingV3.Client
{
    public class LicenseFailureException : Exception
    {
        public LicenseFailureException(string message, List<string> failureLog) : base(message)
        {
            FailureLog = failureLog;
        }

        public List<string> FailureLog { get; private set; }
    }
}
