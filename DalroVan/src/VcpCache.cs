using System.Collections.Concurrent;
using System.Text;
using DdmCommon;
using DdmCommon.VCP;
using DorreTia;

namespace DalroVan
{
    /// <summary>
    /// A VCP access that keeps the values it reads and writes: Fetch reads the PIP/PBP and input
    /// codes once, later reads come from the cache, and after a disconnect the cache alone answers.
    /// </summary>
    public class VcpCache : DdmCommon.VCP.VCP
    {
        /// <summary>
        /// The codes that Fetch reads: input select, PIP/PBP input, mode and swap, multi-monitor sync.
        /// </summary>
        private static readonly byte[] FetchedCodes = { 0x60, 0xE8, 0xE9, 0xE5, 0xEF };

        private readonly IVCP _inner;
        private readonly ConcurrentDictionary<byte, int> _cache = new ConcurrentDictionary<byte, int>();
        private volatile bool _readCacheOnly;

        public VcpCache(IVCP inner) : base(inner?.Capability)
        {
            _inner = inner;
        }

        public void SetReadCacheOnly(bool on) => _readCacheOnly = on;

        /// <summary>
        /// Reads every fetched code the monitor supports; false when one of them fails.
        /// </summary>
        public bool Fetch()
        {
            bool ok = true;
            foreach (var code in FetchedCodes)
            {
                if (!Capability.IsSupportedCode(code))
                    continue;
                var (success, value) = _inner.GetValue(code);
                if (success)
                    _cache[code] = value;
                else
                    ok = false;
            }
            return ok;
        }

        public bool GetCacheValue(byte code, out int value) => _cache.TryGetValue(code, out value);

        public void UpdateCache(byte code, int value) => _cache[code] = value;

        /// <summary>
        /// How a PIP/PBP mode is written: older monitors take the low byte only.
        /// </summary>
        protected virtual int EncodePipPbpMode(int mode) => mode & 0xFF;

        protected override (bool, int) GetValueImpl(byte code)
        {
            if (_cache.TryGetValue(code, out var cached))
                return (true, cached);
            if (_readCacheOnly)
                return (false, 0);
            var (success, value) = _inner.GetValue(code);
            if (success)
                _cache[code] = value;
            return (success, value);
        }

        protected override bool SetValueImpl(byte code, int value)
        {
            if (_readCacheOnly)
                return false;
            if (code == (byte)Enums.VcpCode.PIPPBPMode)
                value = EncodePipPbpMode(value);
            var success = _inner.SetValue(code, value);
            if (success)
                _cache[code] = value;
            else
                _cache.TryRemove(code, out _);
            return success;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append($"[SKVM]{GetType().Name}: ReadCacheOnly={_readCacheOnly}");
            foreach (var kv in _cache.OrderBy(k => k.Key))
                sb.Append($" 0x{kv.Key:X2}=0x{kv.Value:X}");
            return sb.AppendLine().ToString();
        }
    }

    /// <summary>
    /// The cache for models with the newer PBP modes, whose mode values need more than a byte.
    /// </summary>
    public class VcpCache_CY26_Pbp : VcpCache
    {
        public VcpCache_CY26_Pbp(IVCP inner) : base(inner)
        {
        }

        protected override int EncodePipPbpMode(int mode) => mode;
    }
}
