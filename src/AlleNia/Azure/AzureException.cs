/*
 * Exception that carries a Code string next to the message, so callers can branch on the code.
 */
using System;

namespace AlleNia.Azure
{
    public class AzureException : Exception
    {
        public readonly string Code;

        public AzureException(string code, string message)
            : base(message)
        {
            Code = code;
        }
    }
}
