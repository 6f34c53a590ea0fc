/*
 * Turns a pairing status enum value into text by cutting off as many leading characters as its
 * enum type's name has.
 */
using PelneVio.Common.Enums;

namespace Torritix.TechHub.Common.Peripheral;
public class PairingStatusWrapper<T>
{
    public PairingStatusWrapper(T status) => _status = status;

    public override string ToString() =>
        _status!.ToString()!.Substring(typeof(T) == typeof(DonglePairingStatus)
            ? nameof(DonglePairingStatus).Length
            : nameof(AudioDonglePairingStatus).Length);

    private T _status;
}
