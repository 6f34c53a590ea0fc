/*
 * Declares an internal helper class that holds no fields or methods.
 */
using System.Management;
using Newtonsoft.Json;
namespace DorreTia.Utility
{
    class NotificationHelper
    {
    }
}
