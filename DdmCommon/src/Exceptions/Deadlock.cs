/*
 * Exception type with no added members; only its type carries meaning.
 */
using System;

namespace DdmCommon.Exceptions
{
    public class Deadlock : Exception
    {
    }
}
