/*
 * A plain exception carrying a message and an optional inner exception. LogitonixConsoleApp.Main
 * catches it and shuts down instead of rethrowing.
 */
using System;

namespace PRIRORA.GarvaNia
{
    public class MultipleInstancesForbiddenException : Exception
    {
        public MultipleInstancesForbiddenException()
        {
        }

        public MultipleInstancesForbiddenException(string message)
            : base(message)
        {
        }

        public MultipleInstancesForbiddenException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
