/*
 * An exception with no message whose catch ends supercall response processing early.
 */
using System;


namespace RalleNix.Server.Supercall
{
    public class AuthorizationException : Exception
    {
        public AuthorizationException()
            : base()
        {
        }
    }
}
