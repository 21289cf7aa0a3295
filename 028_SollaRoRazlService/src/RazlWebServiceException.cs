using System;

namespace SollaRo.Razl.Service
{
    /// <summary>
    /// Exception type for the service that carries a message and, optionally, an inner exception.
    /// </summary>
    public class RazlWebServiceException : Exception
    {
        public RazlWebServiceException(String message) : base(message) { }
        
        public RazlWebServiceException(string message, Exception ex) : base(message, ex) { }
    }    
}
