using Microsoft.DevTunnels.Ssh;
using Microsoft.DevTunnels.Ssh.Events;

namespace SeamlessKVM.Net.Ssh
{
    /// <summary>
    /// The listener's end of one link. The connecting client opens the link as a shell with a
    /// terminal (SshNetStream), and the package's stream grants no channel request by itself, so
    /// those two requests are granted on the channel the client opens.
    /// </summary>
    class ShellSecureStream : SecureStream
    {
        public ShellSecureStream(Stream transportStream, SshServerCredentials serverCredentials, System.Diagnostics.TraceSource traceSource)
            : base(transportStream, serverCredentials, null, traceSource)
        {
            // The session exists once the client signs in, before it opens its channel.
            Authenticating += (_, _) =>
            {
                Session.ChannelOpening -= OnChannelOpening;
                Session.ChannelOpening += OnChannelOpening;
            };
        }

        private void OnChannelOpening(object sender, SshChannelOpeningEventArgs e)
        {
            e.Channel.Request += (_, request) =>
            {
                if (request.RequestType == "pty-req" || request.RequestType == "shell") request.IsAuthorized = true;
            };
        }
    }
}
