/*
 * Declares a sequentially laid-out struct holding two process ids, plus small enums whose explicit
 * numbers are what count when the values are cast to integers.
 */
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Management;

namespace DorreTia.Utility
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct WINDOWINFO
    {
        public uint ownerpid;
        public uint childpid;
    }

    enum UIContext { Execute, Install }

    /// <summary>
    /// UiChoice starts at 1, so 0 has no name and default(UiChoice) is none of the choices.
    /// UnionChoice below works the same way.
    /// </summary>
    enum UiChoice
    {
        All = 1,
        NoUI,
        NoBad,
        NoGood
    }

    enum UnionChoice
    {
        File = 1,
        Catalog,
        Blob,
        Signer,
        Cert
    }

    enum RevocationCheckFlags
    {
        None = 0,
        WholeChain = 1,
    }

    enum StateAction
    {
        Ignore = 0x00000000,
        Verify = 0x00000001,
        Close = 0x00000002,
        AutoCache = 0x00000003,
        AutoCacheFlush = 0x00000004
    }

    enum AllocMethod
    {
        HGlobal,
        CoTaskMem
    };
}
