/*
 * Exception type that carries only a message for parser errors.
 */
using System;

namespace SollaRo.SitecoreCommon.Data.Parser
{
    public class ParsingException : ApplicationException
    {        
        public ParsingException(string message)
            : base(message)
        {
        }
    }
}
