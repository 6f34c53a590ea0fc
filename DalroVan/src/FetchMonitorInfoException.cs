/*
 * Parameterless exception type carrying no message or extra data of its own.
 */
using System;

namespace DalroVan
{
    public class FetchMonitorInfoException : Exception
    {
        public FetchMonitorInfoException() { }
    }
}
