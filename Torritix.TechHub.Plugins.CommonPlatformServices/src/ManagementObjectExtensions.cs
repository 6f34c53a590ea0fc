/*
 * Adds a property lookup on ManagementObject that returns the value or null and never throws. A
 * null object, an empty name or any exception from the lookup, such as an absent property, gives
 * null.
 */
using System;
using System.Management;

namespace Torritix.TechHub.Plugins.CommonPlatformServices
{
    public static class ManagementObjectExtensions
    {
        public static object? GetPropertyOrNull(this ManagementObject obj, string propertyName)
        {
            if(obj == null || string.IsNullOrEmpty(propertyName))
            {
                return null;
            }

            try
            {
                return obj.Properties[propertyName]?.Value;
            }
            catch (Exception)
            {
            }

            return null;
        }
    }
}
