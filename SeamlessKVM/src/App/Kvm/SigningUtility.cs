/*
 * Enums with explicit numeric values, patterned on Windows WinVerifyTrust options, for UI choice,
 * union choice, chain mode, revocation flags and catalog-cache state, plus a choice of marshal
 * allocation.
 */
namespace App.Kvm
{
    internal enum WinTrustAction
    {
        Execute = 0,
        Install = 1,
    }

    internal enum WinTrustUiChoice
    {
        All = 1,
        NoUI = 2,
        NoBad = 3,
        NoGood = 4,
    }

    internal enum WinTrustChainMode
    {
        None = 0,
        WholeChain = 1,
    }

    internal enum WinTrustUnionChoice
    {
        File = 1,
        Catalog = 2,
        Blob = 3,
        Signer = 4,
        Cert = 5,
    }

    /// <summary>
    /// Values are powers of two meant to be ORed together, e.g. RevocationCheckChain | Safer gives
    /// 0x140.
    /// </summary>
    internal enum WinTrustProviderFlags
    {
        UseIE4Trust = 1,
        NoIE4Chain = 2,
        NoPolicyUsage = 4,
        RevocationCheckNone = 0x10,
        RevocationCheckEndCert = 0x20,
        RevocationCheckChain = 0x40,
        RecovationCheckChainExcludeRoot = 0x80,
        Safer = 0x100,
        HashOnly = 0x200,
        UseDefaultOSVerCheck = 0x400,
        LifetimeSigning = 0x800,
        CacheOnlyUrlRetrieval = 0x1000,
    }

    internal enum CatalogCacheMode
    {
        Ignore = 0,
        Verify = 1,
        Close = 2,
        AutoCache = 3,
        AutoCacheFlush = 4,
    }

    internal enum MarshalAllocMethod
    {
        HGlobal = 0,
        CoTaskMem = 1,
    }
}
