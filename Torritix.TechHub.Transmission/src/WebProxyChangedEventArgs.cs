using System;

namespace Torritix.TechHub.Transmission
{
    /// <summary>
    /// Event data signalling that the web proxy configuration has changed
    /// </summary>
    public class WebProxyChangedEventArgs : EventArgs
    {
    }
}
