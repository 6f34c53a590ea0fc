/*
 * Labels where a peripheral sits: unknown, internal, external or virtual.
 */
namespace Torritix.TechHub.Plugins
{
    enum DeviceConnection
    {
        UnknownDevice,
        InternalDevice,
        ExternalDevice,
        VirtualDevice
    }
}
