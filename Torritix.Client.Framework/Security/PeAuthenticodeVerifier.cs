using System.Formats.Asn1;
using System.Reflection.PortableExecutable;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using Torritix.Client.Framework.Security.Interfaces;

namespace Torritix.Client.Framework.Security;

/// <summary>
/// Checks the Authenticode signature embedded in a PE file (exe or dll): the PKCS#7 signature is
/// intact and the file digest that it signs matches the file. Verify returns 0 when it does.
/// </summary>
public class PeAuthenticodeVerifier
{
    public const int Valid = 0;
    public const int NotSigned = 1;
    public const int Malformed = 2;
    public const int BadSignature = 3;
    public const int DigestMismatch = 4;
    public const int UntrustedChain = 5;

    private const ushort WinCertTypePkcsSignedData = 0x0002;

    /// <summary>
    /// The certificate that signed the file of the last successful Verify.
    /// </summary>
    public X509Certificate2 SignerCertificate { get; private set; }

    /// <param name="fileLock">The locked file, so that it can't change between check and use.</param>
    /// <param name="verifyChain">Also require the signer's certificate chain to be trusted on this machine.</param>
    public int Verify(IFileLock fileLock, bool verifyChain)
    {
        ArgumentNullException.ThrowIfNull(fileLock);
        SignerCertificate = null;
        byte[] image;
        using (var copy = new MemoryStream())
        {
            fileLock.Stream.CopyTo(copy);
            image = copy.ToArray();
        }

        int certTableEntry, checksumOffset, certOffset, certSize;
        try
        {
            var headers = new PEHeaders(new MemoryStream(image));
            checksumOffset = headers.PEHeaderStartOffset + 64;
            certTableEntry = headers.PEHeaderStartOffset + (headers.PEHeader.Magic == PEMagic.PE32Plus ? 144 : 128);
            certOffset = headers.PEHeader.CertificateTableDirectory.RelativeVirtualAddress;
            certSize = headers.PEHeader.CertificateTableDirectory.Size;
        }
        catch (BadImageFormatException)
        {
            return Malformed;
        }

        if (certSize < 8 || certOffset <= 0)
        {
            return NotSigned;
        }

        if ((long)certOffset + certSize > image.Length)
        {
            return Malformed;
        }

        // WIN_CERTIFICATE: length, revision, type, then the PKCS#7 SignedData.
        int length = BitConverter.ToInt32(image, certOffset);
        ushort type = BitConverter.ToUInt16(image, certOffset + 6);
        if (type != WinCertTypePkcsSignedData || length < 8 || length > certSize)
        {
            return Malformed;
        }

        var signedCms = new SignedCms();
        try
        {
            signedCms.Decode(image.AsSpan(certOffset + 8, length - 8));
            signedCms.CheckSignature(verifySignatureOnly: !verifyChain);
        }
        catch (CryptographicException)
        {
            return verifyChain ? UntrustedChain : BadSignature;
        }

        if (!TryReadDigest(signedCms.ContentInfo.Content, out HashAlgorithmName algorithm, out byte[] signedDigest))
        {
            return Malformed;
        }

        using (var hash = IncrementalHash.CreateHash(algorithm))
        {
            // The digest covers the file except its checksum, the certificate table entry and the table itself.
            hash.AppendData(image, 0, checksumOffset);
            hash.AppendData(image, checksumOffset + 4, certTableEntry - checksumOffset - 4);
            hash.AppendData(image, certTableEntry + 8, certOffset - certTableEntry - 8);
            hash.AppendData(image, certOffset + certSize, image.Length - certOffset - certSize);
            if (!CryptographicOperations.FixedTimeEquals(hash.GetHashAndReset(), signedDigest))
            {
                return DigestMismatch;
            }
        }

        SignerCertificate = signedCms.SignerInfos[0].Certificate;
        return Valid;
    }

    /// <summary>
    /// SpcIndirectDataContent ::= SEQUENCE { data SpcAttributeTypeAndOptionalValue, messageDigest DigestInfo }.
    /// </summary>
    private static bool TryReadDigest(byte[] content, out HashAlgorithmName algorithm, out byte[] digest)
    {
        algorithm = default;
        digest = null;
        try
        {
            var reader = new AsnReader(content, AsnEncodingRules.BER);
            AsnReader indirect = reader.ReadSequence();
            indirect.ReadEncodedValue();
            AsnReader digestInfo = indirect.ReadSequence();
            AsnReader algorithmId = digestInfo.ReadSequence();
            string oid = algorithmId.ReadObjectIdentifier();
            digest = digestInfo.ReadOctetString();
            algorithm = oid switch
            {
                "1.3.14.3.2.26" => HashAlgorithmName.SHA1,
                "2.16.840.1.101.3.4.2.1" => HashAlgorithmName.SHA256,
                "2.16.840.1.101.3.4.2.2" => HashAlgorithmName.SHA384,
                "2.16.840.1.101.3.4.2.3" => HashAlgorithmName.SHA512,
                _ => default,
            };
            return algorithm != default;
        }
        catch (AsnContentException)
        {
            return false;
        }
    }
}
