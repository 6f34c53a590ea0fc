/*
 * Keeps a strong-name public key as one internal constant string with a "PublicKey=" prefix, for
 * use within this assembly.
 */
namespace Torritix.Client.Framework.Plugin.DeviceManager.Common.Properties
{
    internal static class AssemblyKey
    {
        internal const string Key = "PublicKey=0024000004800000940000000602000000240000525341310004000001000100e1319681814f038bfac7f10eed0d310a7dfc96310342048cbbe96168aed8a28289b0a6e92b48653d438c6e82b388a1784d2a556a18869ea8fd62c90348d7a2794242371c0d9cf9f12d83d3045e36d615b190429231e522ae24f9d77d356267e509ab3ba30c48a96b05b71b8468ebf2f95545befff4a2a1104652188c7b1556aa";
    }
}
