/*
 * Holds two service name strings as constants.
 */
namespace App.Kvm
{
    internal class ServiceNames
    {
        public const string SSH_AGENT = "ssh-agent";
        public const string SHARE_MOUSE_SERVICE = "ShareMousesService";
    }
}
