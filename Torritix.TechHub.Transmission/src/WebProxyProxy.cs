using System;
using System.Net;

namespace Torritix.TechHub.Transmission
{
    /// <inheritdoc />
    internal class WebProxyProxy : IWebProxy
    {
        /// <summary>
        /// This is not readonly, so SetWebProxy can swap the inner proxy while consumers keep
        /// holding this same wrapper object.
        /// </summary>
        private IWebProxy _webProxy;

        /// <summary>
        /// Constructor to set an initial Webproxy
        /// </summary>
        public WebProxyProxy(IWebProxy webProxy)
        {
            _webProxy = webProxy;
        }

        /// <inheritdoc />
        public ICredentials? Credentials { get => _webProxy.Credentials; set => _webProxy.Credentials = value; }

        /// <inheritdoc />
        public Uri? GetProxy(Uri destination)
        {
            return _webProxy.GetProxy(destination);
        }

        /// <inheritdoc />
        public bool IsBypassed(Uri host)
        {
            return _webProxy.IsBypassed(host);
        }

        /// <summary>
        /// Swap in a new constant internal WebProxy to be returned from the proxy object
        /// </summary>
        public void SetWebProxy(IWebProxy webProxy)
        {
            // Every member forwards to the current inner proxy, so callers pick up the new proxy
            // on their next call and need not be rebuilt.
            _webProxy = webProxy;
        }
    }
}
