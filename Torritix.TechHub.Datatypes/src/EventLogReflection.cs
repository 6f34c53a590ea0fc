#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Torritix.TechHub.Datatypes {

  /// <summary>Holder for reflection information generated from EventLog.proto</summary>
  public static partial class EventLogReflection {

    #region Descriptor
    /// <summary>File descriptor for EventLog.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The first access to any static member runs the static constructor before this getter body,
      // so callers get the fully built descriptor rather than null. If that constructor threw,
      // this access throws TypeInitializationException instead of returning.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned once, as the last step of the static constructor, and never changed afterwards. It
    /// stays null only when construction fails, and in that case the runtime refuses all further
    /// use of the class for the life of the application domain, so no caller can observe the null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once and thread-safely, before the first use of the class. The steps
    /// must run in this order: the text is decoded into bytes before FromGeneratedCode parses them.
    /// The dependency descriptors are read as arguments to that call, which initialises those
    /// library classes first if needed. Any exception here, such as a malformed string or a
    /// descriptor that fails validation, becomes a TypeInitializationException on this and every
    /// later access to the class.
    /// </summary>
    static EventLogReflection() {
      // The concatenated Base64 text is one serialized file descriptor; splitting it into pieces
      // only keeps source lines short and has no effect on the decoded bytes. Its message list,
      // field order and recorded imports must agree with the dependency array and type-info tree
      // passed below. Editing either side alone makes initialization fail or binds properties to
      // the wrong fields. FromBase64String throws FormatException on an invalid character or bad
      // padding.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg5FdmVudExvZy5wcm90bxIWRGVsbC5UZWNoSHViLkRhdGF0eXBlcxoeZ29v",
            "Z2xlL3Byb3RvYnVmL3dyYXBwZXJzLnByb3RvGh9nb29nbGUvcHJvdG9idWYv",
            "dGltZXN0YW1wLnByb3RvIq4NChVBcHBsaWNhdGlvbkNyYXNoRXZlbnQSLQoJ",
            "RXZlbnRUaW1lGAEgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBI8",
            "CghTZXZlcml0eRgCIAEoDjIqLkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMuRXZl",
            "bnRTZXZlcml0eUxldmVsEjUKEE9yaWdpbmFsUmVjb3JkSWQYAyABKAsyGy5n",
            "b29nbGUucHJvdG9idWYuSW50NjRWYWx1ZRIqCgROYW1lGAQgASgLMhwuZ29v",
            "Z2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjAKCkFwcFZlcnNpb24YBSABKAsy",
            "HC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSMAoMQXBwVGltZVN0YW1w",
            "GAYgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIwCgpNb2R1bGVO",
            "YW1lGAcgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjMKDU1v",
            "ZHVsZVZlcnNpb24YCCABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFs",
            "dWUSMwoPTW9kdWxlVGltZVN0YW1wGAkgASgLMhouZ29vZ2xlLnByb3RvYnVm",
            "LlRpbWVzdGFtcBIzCg1FeGNlcHRpb25Db2RlGAogASgLMhwuZ29vZ2xlLnBy",
            "b3RvYnVmLlVJbnQzMlZhbHVlEjUKD0V4Y2VwdGlvblN0cmluZxgLIAEoCzIc",
            "Lmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIxCgtGYXVsdE9mZnNldBgM",
            "IAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIvCglQcm9jZXNz",
            "SWQYDSABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSOQoTRmF1",
            "bHRpbmdQcm9jZXNzTmFtZRgOIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJp",
            "bmdWYWx1ZRI8ChZGYXVsdGluZ1Byb2Nlc3NWZXJzaW9uGA8gASgLMhwuZ29v",
            "Z2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEkAKGkZhdWx0aW5nUHJvY2Vzc0Rl",
            "c2NyaXB0aW9uGBAgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVl",
            "EkAKGkZhdWx0aW5nUHJvY2Vzc1Byb2R1Y3ROYW1lGBEgASgLMhwuZ29vZ2xl",
            "LnByb3RvYnVmLlN0cmluZ1ZhbHVlEkMKHUZhdWx0aW5nUHJvY2Vzc1Byb2R1",
            "Y3RWZXJzaW9uGBIgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVl",
            "EjgKEkZhdWx0aW5nTW9kdWxlTmFtZRgTIAEoCzIcLmdvb2dsZS5wcm90b2J1",
            "Zi5TdHJpbmdWYWx1ZRI7ChVGYXVsdGluZ01vZHVsZVZlcnNpb24YFCABKAsy",
            "HC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSPwoZRmF1bHRpbmdNb2R1",
            "bGVEZXNjcmlwdGlvbhgVIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdW",
            "YWx1ZRI/ChlGYXVsdGluZ01vZHVsZVByb2R1Y3ROYW1lGBYgASgLMhwuZ29v",
            "Z2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEkIKHEZhdWx0aW5nTW9kdWxlUHJv",
            "ZHVjdFZlcnNpb24YFyABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFs",
            "dWUSPQoTT0JTT0xFVEVfQmFzZTY0SWNvbhgYIAEoCzIcLmdvb2dsZS5wcm90",
            "b2J1Zi5TdHJpbmdWYWx1ZUICGAESLgoIUmVwb3J0SWQYGSABKAsyHC5nb29n",
            "bGUucHJvdG9idWYuU3RyaW5nVmFsdWUSMQoLUGFja2FnZU5hbWUYGiABKAsy",
            "HC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSMgoMUGFja2FnZUFwcElk",
            "GBsgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjcKEkV2ZW50",
            "VGltZUJpYXNJbk1pbhgcIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5JbnQzMlZh",
            "bHVlEjUKEUFwcFN0YXJ0VGltZVN0YW1wGB0gASgLMhouZ29vZ2xlLnByb3Rv",
            "YnVmLlRpbWVzdGFtcBIwCgpPY2N1cnJlbmNlGB4gASgLMhwuZ29vZ2xlLnBy",
            "b3RvYnVmLlVJbnQzMlZhbHVlIssHChRBcHBsaWNhdGlvbkhhbmdFdmVudBIt",
            "CglFdmVudFRpbWUYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1w",
            "EjwKCFNldmVyaXR5GAIgASgOMiouRGVsbC5UZWNoSHViLkRhdGF0eXBlcy5F",
            "dmVudFNldmVyaXR5TGV2ZWwSNQoQT3JpZ2luYWxSZWNvcmRJZBgDIAEoCzIb",
            "Lmdvb2dsZS5wcm90b2J1Zi5JbnQ2NFZhbHVlEioKBE5hbWUYBCABKAsyHC5n",
            "b29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSMAoKQXBwVmVyc2lvbhgFIAEo",
            "CzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIvCglQcm9jZXNzSWQY",
            "BiABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSLQoJU3RhcnRU",
            "aW1lGAcgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBI1Cg9UZXJt",
            "aW5hdGlvblRpbWUYCCABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFs",
            "dWUSNQoPQXBwbGljYXRpb25QYXRoGAkgASgLMhwuZ29vZ2xlLnByb3RvYnVm",
            "LlN0cmluZ1ZhbHVlEi4KCFJlcG9ydElkGAogASgLMhwuZ29vZ2xlLnByb3Rv",
            "YnVmLlN0cmluZ1ZhbHVlEjkKE0ZhdWx0aW5nUGFja2FnZU5hbWUYCyABKAsy",
            "HC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSPwoZRmF1bHRpbmdQYWNr",
            "YWdlUmVsYXRpdmVJZBgMIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdW",
            "YWx1ZRI8ChZGYXVsdGluZ1Byb2Nlc3NWZXJzaW9uGA0gASgLMhwuZ29vZ2xl",
            "LnByb3RvYnVmLlN0cmluZ1ZhbHVlEkAKGkZhdWx0aW5nUHJvY2Vzc0Rlc2Ny",
            "aXB0aW9uGA4gASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEkAK",
            "GkZhdWx0aW5nUHJvY2Vzc1Byb2R1Y3ROYW1lGA8gASgLMhwuZ29vZ2xlLnBy",
            "b3RvYnVmLlN0cmluZ1ZhbHVlEkMKHUZhdWx0aW5nUHJvY2Vzc1Byb2R1Y3RW",
            "ZXJzaW9uGBAgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjAK",
            "Ck9jY3VycmVuY2UYESABKAsyHC5nb29nbGUucHJvdG9idWYuVUludDMyVmFs",
            "dWUi3AUKGkRpYWdub3N0aWNQZXJmb3JtYW5jZUV2ZW50Ei0KCUV2ZW50VGlt",
            "ZRgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASPAoIU2V2ZXJp",
            "dHkYAiABKA4yKi5EZWxsLlRlY2hIdWIuRGF0YXR5cGVzLkV2ZW50U2V2ZXJp",
            "dHlMZXZlbBI1ChBPcmlnaW5hbFJlY29yZElkGAMgASgLMhsuZ29vZ2xlLnBy",
            "b3RvYnVmLkludDY0VmFsdWUSLAoHRXZlbnRJRBgEIAEoCzIbLmdvb2dsZS5w",
            "cm90b2J1Zi5JbnQzMlZhbHVlEjYKEEV2ZW50RGVzY3JpcHRpb24YBSABKAsy",
            "HC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSLQoJU3RhcnRUaW1lGAYg",
            "ASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBI1Cg9EaWFnbm9zdGlj",
            "c05hbWUYByABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSPQoX",
            "RGlhZ25vc3RpY3NGcmllbmRseU5hbWUYCCABKAsyHC5nb29nbGUucHJvdG9i",
            "dWYuU3RyaW5nVmFsdWUSOAoSRGlhZ25vc3RpY3NWZXJzaW9uGAkgASgLMhwu",
            "Z29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjMKDVRvdGFsVGltZUluTXMY",
            "CiABKAsyHC5nb29nbGUucHJvdG9idWYuVUludDY0VmFsdWUSMgoMRHVyYXRp",
            "b25Jbk1zGAsgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlVJbnQ2NFZhbHVlEjEK",
            "DUlzRGVncmFkYXRpb24YDCABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZh",
            "bHVlEjkKE0RlZ3JhZGF0aW9uVGltZUluTXMYDSABKAsyHC5nb29nbGUucHJv",
            "dG9idWYuVUludDY0VmFsdWUinQsKF1VuZXhwZWN0ZWRTaHV0ZG93bkV2ZW50",
            "Ei0KCUV2ZW50VGltZRgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3Rh",
            "bXASPAoIU2V2ZXJpdHkYAiABKA4yKi5EZWxsLlRlY2hIdWIuRGF0YXR5cGVz",
            "LkV2ZW50U2V2ZXJpdHlMZXZlbBI1ChBPcmlnaW5hbFJlY29yZElkGAMgASgL",
            "MhsuZ29vZ2xlLnByb3RvYnVmLkludDY0VmFsdWUSMgoMQnVnY2hlY2tDb2Rl",
            "GAQgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlVJbnQzMlZhbHVlEjgKEkJ1Z2No",
            "ZWNrQ29kZVN0cmluZxgFIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdW",
            "YWx1ZRI4ChJCdWdjaGVja1BhcmFtZXRlcjEYBiABKAsyHC5nb29nbGUucHJv",
            "dG9idWYuU3RyaW5nVmFsdWUSOAoSQnVnY2hlY2tQYXJhbWV0ZXIyGAcgASgL",
            "MhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjgKEkJ1Z2NoZWNrUGFy",
            "YW1ldGVyMxgIIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRI4",
            "ChJCdWdjaGVja1BhcmFtZXRlcjQYCSABKAsyHC5nb29nbGUucHJvdG9idWYu",
            "U3RyaW5nVmFsdWUSNQoPU2xlZXBJblByb2dyZXNzGAogASgLMhwuZ29vZ2xl",
            "LnByb3RvYnVmLlVJbnQzMlZhbHVlEjgKFFBvd2VyQnV0dG9uVGltZXN0YW1w",
            "GAsgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIzCg1Cb290QXBw",
            "U3RhdHVzGAwgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlVJbnQzMlZhbHVlEjAK",
            "CkNoZWNrcG9pbnQYDSABKAsyHC5nb29nbGUucHJvdG9idWYuVUludDMyVmFs",
            "dWUSPgoaQ29ubmVjdGVkU3RhbmRieUluUHJvZ3Jlc3MYDiABKAsyGi5nb29n",
            "bGUucHJvdG9idWYuQm9vbFZhbHVlEkAKGlN5c3RlbVNsZWVwVHJhbnNpdGlv",
            "bnNUb09uGA8gASgLMhwuZ29vZ2xlLnByb3RvYnVmLlVJbnQzMlZhbHVlEj8K",
            "GUNzRW50cnlTY2VuYXJpb0luc3RhbmNlSWQYECABKAsyHC5nb29nbGUucHJv",
            "dG9idWYuVUludDMyVmFsdWUSNwoTQnVnQ2hlY2tJbmZvRnJvbUVmaRgRIAEo",
            "CzIaLmdvb2dsZS5wcm90b2J1Zi5Cb29sVmFsdWUSNgoQQ2hlY2twb2ludFN0",
            "YXR1cxgSIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50MzJWYWx1ZRI3ChJF",
            "dmVudFRpbWVCaWFzSW5NaW4YEyABKAsyGy5nb29nbGUucHJvdG9idWYuSW50",
            "MzJWYWx1ZRI5ChNCb290QXBwU3RhdHVzU3RyaW5nGBQgASgLMhwuZ29vZ2xl",
            "LnByb3RvYnVmLlN0cmluZ1ZhbHVlElwKFlVuZXhwZWN0ZWRTaHV0ZG93blR5",
            "cGUYFSABKA4yPC5EZWxsLlRlY2hIdWIuRGF0YXR5cGVzLlVuZXhwZWN0ZWRT",
            "aHV0ZG93bkV2ZW50LlNodXRkb3duVHlwZRIqCgROYW1lGBYgASgLMhwuZ29v",
            "Z2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjEKC0Rlc2NyaXB0aW9uGBcgASgL",
            "MhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlIksKDFNodXRkb3duVHlw",
            "ZRILCgdVbmtub3duEAASDAoIQnVnY2hlY2sQARINCglIYXJkUmVzZXQQAhIR",
            "Cg1SYW5kb21SZXN0YXJ0EAMimwIKEFdpRmlDb25uZWN0RXZlbnQSLQoJRXZl",
            "bnRUaW1lGAEgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBI8CghT",
            "ZXZlcml0eRgCIAEoDjIqLkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMuRXZlbnRT",
            "ZXZlcml0eUxldmVsEjUKEE9yaWdpbmFsUmVjb3JkSWQYAyABKAsyGy5nb29n",
            "bGUucHJvdG9idWYuSW50NjRWYWx1ZRIqCgRTc2lkGAQgASgLMhwuZ29vZ2xl",
            "LnByb3RvYnVmLlN0cmluZ1ZhbHVlEjcKEkV2ZW50VGltZUJpYXNJbk1pbhgF",
            "IAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5JbnQzMlZhbHVlIs0CChVXaXJlbGVz",
            "c1NlY3VyaXR5RXZlbnQSLQoJRXZlbnRUaW1lGAEgASgLMhouZ29vZ2xlLnBy",
            "b3RvYnVmLlRpbWVzdGFtcBI8CghTZXZlcml0eRgCIAEoDjIqLkRlbGwuVGVj",
            "aEh1Yi5EYXRhdHlwZXMuRXZlbnRTZXZlcml0eUxldmVsEjUKEE9yaWdpbmFs",
            "UmVjb3JkSWQYAyABKAsyGy5nb29nbGUucHJvdG9idWYuSW50NjRWYWx1ZRIq",
            "CgRTc2lkGAQgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEisK",
            "BUJzc2lkGAUgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjcK",
            "EkV2ZW50VGltZUJpYXNJbk1pbhgGIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5J",
            "bnQzMlZhbHVlIq8JCglCc29kRXZlbnQSMAoMQnVnQ2hlY2tUaW1lGAEgASgL",
            "MhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBI8CghTZXZlcml0eRgCIAEo",
            "DjIqLkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMuRXZlbnRTZXZlcml0eUxldmVs",
            "EjUKEE9yaWdpbmFsUmVjb3JkSWQYAyABKAsyGy5nb29nbGUucHJvdG9idWYu",
            "SW50NjRWYWx1ZRIyCgxCdWdDaGVja0NvZGUYBCABKAsyHC5nb29nbGUucHJv",
            "dG9idWYuVUludDMyVmFsdWUSOQoTQnVnQ2hlY2tEZXNjcmlwdGlvbhgFIAEo",
            "CzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRI0Cg5CdWdDaGVja1Bh",
            "cmFtMRgGIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50NjRWYWx1ZRI0Cg5C",
            "dWdDaGVja1BhcmFtMhgHIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50NjRW",
            "YWx1ZRI0Cg5CdWdDaGVja1BhcmFtMxgIIAEoCzIcLmdvb2dsZS5wcm90b2J1",
            "Zi5VSW50NjRWYWx1ZRI0Cg5CdWdDaGVja1BhcmFtNBgJIAEoCzIcLmdvb2ds",
            "ZS5wcm90b2J1Zi5VSW50NjRWYWx1ZRIVCg1CdWdDaGVja1N0YWNrGAogAygJ",
            "EkIKHEJ1Z0NoZWNrVG9wRHJpdmVyU2VydmljZU5hbWUYCyABKAsyHC5nb29n",
            "bGUucHJvdG9idWYuU3RyaW5nVmFsdWUSQwodQnVnQ2hlY2tUb3BEcml2ZXJG",
            "cmllbmRseU5hbWUYDCABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFs",
            "dWUSPgoYQnVnQ2hlY2tUb3BEcml2ZXJWZXJzaW9uGA0gASgLMhwuZ29vZ2xl",
            "LnByb3RvYnVmLlN0cmluZ1ZhbHVlEkAKGkJ1Z0NoZWNrVG9wRHJpdmVySW1h",
            "Z2VQYXRoGA4gASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjYK",
            "EEJ1Z0NoZWNrUmVwb3J0SUQYDyABKAsyHC5nb29nbGUucHJvdG9idWYuU3Ry",
            "aW5nVmFsdWUSMgoMRHVtcEZpbGVQYXRoGBAgASgLMhwuZ29vZ2xlLnByb3Rv",
            "YnVmLlN0cmluZ1ZhbHVlEj8KGUJ1Z0NoZWNrVG9wRHJpdmVyQ2hlY2tzdW0Y",
            "ESABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSNAoOQnVnQ2hl",
            "Y2tTdHJpbmcYEiABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUS",
            "NQoLRmF1bHRCdWNrZXQYEyABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5n",
            "VmFsdWVCAhgBEjYKDEhhc2hlZEJ1Y2tldBgUIAEoCzIcLmdvb2dsZS5wcm90",
            "b2J1Zi5TdHJpbmdWYWx1ZUICGAESQAoaS2VybmVsTW9kZUNyYXNoRHVtcFNl",
            "dHRpbmcYFSABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUi4goK",
            "DFdFUkJzb2RFdmVudBItCglFdmVudFRpbWUYASABKAsyGi5nb29nbGUucHJv",
            "dG9idWYuVGltZXN0YW1wEjwKCFNldmVyaXR5GAIgASgOMiouRGVsbC5UZWNo",
            "SHViLkRhdGF0eXBlcy5FdmVudFNldmVyaXR5TGV2ZWwSNQoQT3JpZ2luYWxS",
            "ZWNvcmRJZBgDIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5JbnQ2NFZhbHVlEjEK",
            "C0ZhdWx0QnVja2V0GAQgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1Zh",
            "bHVlEjAKCkJ1Y2tldFR5cGUYBSABKAsyHC5nb29nbGUucHJvdG9idWYuU3Ry",
            "aW5nVmFsdWUSLwoJRXZlbnROYW1lGAYgASgLMhwuZ29vZ2xlLnByb3RvYnVm",
            "LlN0cmluZ1ZhbHVlEi4KCFJlc3BvbnNlGAcgASgLMhwuZ29vZ2xlLnByb3Rv",
            "YnVmLlN0cmluZ1ZhbHVlEisKBUNhYklkGAggASgLMhwuZ29vZ2xlLnByb3Rv",
            "YnVmLlN0cmluZ1ZhbHVlEjIKDEJ1Z0NoZWNrQ29kZRgJIAEoCzIcLmdvb2ds",
            "ZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRI0Cg5CdWdDaGVja1BhcmFtMRgKIAEo",
            "CzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRI0Cg5CdWdDaGVja1Bh",
            "cmFtMhgLIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRI0Cg5C",
            "dWdDaGVja1BhcmFtMxgMIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdW",
            "YWx1ZRI0Cg5CdWdDaGVja1BhcmFtNBgNIAEoCzIcLmdvb2dsZS5wcm90b2J1",
            "Zi5TdHJpbmdWYWx1ZRIvCglPU1ZlcnNpb24YDiABKAsyHC5nb29nbGUucHJv",
            "dG9idWYuU3RyaW5nVmFsdWUSMQoLU2VydmljZVBhY2sYDyABKAsyHC5nb29n",
            "bGUucHJvdG9idWYuU3RyaW5nVmFsdWUSLQoHUHJvZHVjdBgQIAEoCzIcLmdv",
            "b2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIoCgJQORgRIAEoCzIcLmdvb2ds",
            "ZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIpCgNQMTAYEiABKAsyHC5nb29nbGUu",
            "cHJvdG9idWYuU3RyaW5nVmFsdWUSFQoNQXR0YWNoZWRGaWxlcxgTIAMoCRI7",
            "ChVBdHRhY2hlZEZpbGVzTG9jYXRpb24YFCABKAsyHC5nb29nbGUucHJvdG9i",
            "dWYuU3RyaW5nVmFsdWUSNAoOQW5hbHlzaXNTeW1ib2wYFSABKAsyHC5nb29n",
            "bGUucHJvdG9idWYuU3RyaW5nVmFsdWUSOwoVUmVjaGVja2luZ0ZvclNvbHV0",
            "aW9uGBYgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEi4KCFJl",
            "cG9ydElkGBcgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjIK",
            "DFJlcG9ydFN0YXR1cxgYIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdW",
            "YWx1ZRIyCgxIYXNoZWRCdWNrZXQYGSABKAsyHC5nb29nbGUucHJvdG9idWYu",
            "U3RyaW5nVmFsdWUSLQoHQ2FiR3VpZBgaIAEoCzIcLmdvb2dsZS5wcm90b2J1",
            "Zi5TdHJpbmdWYWx1ZRI5ChNCdWdDaGVja0Rlc2NyaXB0aW9uGBsgASgLMhwu",
            "Z29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlIp4BCgpPc0Jvb3RJbmZvEjEK",
            "DUxhc3RTdGFydFRpbWUYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0",
            "YW1wEioKBE5hbWUYAiABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFs",
            "dWUSMQoLRGVzY3JpcHRpb24YAyABKAsyHC5nb29nbGUucHJvdG9idWYuU3Ry",
            "aW5nVmFsdWUi4QEKFU9zUmVzdGFydFNodXRkb3duSW5mbxIzCg9MYXN0UmVz",
            "dGFydFRpbWUYASABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEjQK",
            "EExhc3RTaHV0ZG93blRpbWUYAiABKAsyGi5nb29nbGUucHJvdG9idWYuVGlt",
            "ZXN0YW1wEioKBE5hbWUYAyABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5n",
            "VmFsdWUSMQoLRGVzY3JpcHRpb24YBCABKAsyHC5nb29nbGUucHJvdG9idWYu",
            "U3RyaW5nVmFsdWUinAUKDUJzb2RFdmVudExpc3QSLQoJRXZlbnRUaW1lGAEg",
            "ASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBI8CghTZXZlcml0eRgC",
            "IAEoDjIqLkRlbGwuVGVjaEh1Yi5EYXRhdHlwZXMuRXZlbnRTZXZlcml0eUxl",
            "dmVsEjUKEE9yaWdpbmFsUmVjb3JkSWQYAyABKAsyGy5nb29nbGUucHJvdG9i",
            "dWYuSW50NjRWYWx1ZRIyCgxCdWdDaGVja0NvZGUYBCABKAsyHC5nb29nbGUu",
            "cHJvdG9idWYuVUludDMyVmFsdWUSOQoTQnVnQ2hlY2tEZXNjcmlwdGlvbhgF",
            "IAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRI0Cg5CdWdDaGVj",
            "a1BhcmFtMRgGIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50NjRWYWx1ZRI0",
            "Cg5CdWdDaGVja1BhcmFtMhgHIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5VSW50",
            "NjRWYWx1ZRI0Cg5CdWdDaGVja1BhcmFtMxgIIAEoCzIcLmdvb2dsZS5wcm90",
            "b2J1Zi5VSW50NjRWYWx1ZRI0Cg5CdWdDaGVja1BhcmFtNBgJIAEoCzIcLmdv",
            "b2dsZS5wcm90b2J1Zi5VSW50NjRWYWx1ZRI2ChBCdWdDaGVja1JlcG9ydElE",
            "GA8gASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjIKDER1bXBG",
            "aWxlUGF0aBgQIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRI0",
            "Cg5CdWdDaGVja1N0cmluZxgSIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJp",
            "bmdWYWx1ZSppChJFdmVudFNldmVyaXR5TGV2ZWwSDQoJTG9nQWx3YXlzEAAS",
            "DAoIQ3JpdGljYWwQARIJCgVFcnJvchACEgsKB1dhcm5pbmcQAxIRCg1JbmZv",
            "cm1hdGlvbmFsEAQSCwoHVmVyYm9zZRAFYgZwcm90bzM="));
      // FromGeneratedCode parses the bytes and resolves imports against the two dependency
      // descriptors, which must match the imports recorded in the data in number and order. The
      // type-info tree is paired by position: the one top-level enum entry, then the eleven
      // message entries in the file's message order, and within each message, property name i with
      // field i. For example, OsBootInfo lists three names, so LastStartTime binds to its first
      // field and Description to its third. The nulls mean no oneofs, nested enums, extensions or
      // nested messages. Only UnexpectedShutdownEvent supplies a nested enum, ShutdownType.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Torritix.TechHub.Datatypes.EventSeverityLevel), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.ApplicationCrashEvent), global::Torritix.TechHub.Datatypes.ApplicationCrashEvent.Parser, new[]{ "EventTime", "Severity", "OriginalRecordId", "Name", "AppVersion", "AppTimeStamp", "ModuleName", "ModuleVersion", "ModuleTimeStamp", "ExceptionCode", "ExceptionString", "FaultOffset", "ProcessId", "FaultingProcessName", "FaultingProcessVersion", "FaultingProcessDescription", "FaultingProcessProductName", "FaultingProcessProductVersion", "FaultingModuleName", "FaultingModuleVersion", "FaultingModuleDescription", "FaultingModuleProductName", "FaultingModuleProductVersion", "OBSOLETEBase64Icon", "ReportId", "PackageName", "PackageAppId", "EventTimeBiasInMin", "AppStartTimeStamp", "Occurrence" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.ApplicationHangEvent), global::Torritix.TechHub.Datatypes.ApplicationHangEvent.Parser, new[]{ "EventTime", "Severity", "OriginalRecordId", "Name", "AppVersion", "ProcessId", "StartTime", "TerminationTime", "ApplicationPath", "ReportId", "FaultingPackageName", "FaultingPackageRelativeId", "FaultingProcessVersion", "FaultingProcessDescription", "FaultingProcessProductName", "FaultingProcessProductVersion", "Occurrence" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.DiagnosticPerformanceEvent), global::Torritix.TechHub.Datatypes.DiagnosticPerformanceEvent.Parser, new[]{ "EventTime", "Severity", "OriginalRecordId", "EventID", "EventDescription", "StartTime", "DiagnosticsName", "DiagnosticsFriendlyName", "DiagnosticsVersion", "TotalTimeInMs", "DurationInMs", "IsDegradation", "DegradationTimeInMs" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.UnexpectedShutdownEvent), global::Torritix.TechHub.Datatypes.UnexpectedShutdownEvent.Parser, new[]{ "EventTime", "Severity", "OriginalRecordId", "BugcheckCode", "BugcheckCodeString", "BugcheckParameter1", "BugcheckParameter2", "BugcheckParameter3", "BugcheckParameter4", "SleepInProgress", "PowerButtonTimestamp", "BootAppStatus", "Checkpoint", "ConnectedStandbyInProgress", "SystemSleepTransitionsToOn", "CsEntryScenarioInstanceId", "BugCheckInfoFromEfi", "CheckpointStatus", "EventTimeBiasInMin", "BootAppStatusString", "UnexpectedShutdownType", "Name", "Description" }, null, new[]{ typeof(global::Torritix.TechHub.Datatypes.UnexpectedShutdownEvent.Types.ShutdownType) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.WiFiConnectEvent), global::Torritix.TechHub.Datatypes.WiFiConnectEvent.Parser, new[]{ "EventTime", "Severity", "OriginalRecordId", "Ssid", "EventTimeBiasInMin" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.WirelessSecurityEvent), global::Torritix.TechHub.Datatypes.WirelessSecurityEvent.Parser, new[]{ "EventTime", "Severity", "OriginalRecordId", "Ssid", "Bssid", "EventTimeBiasInMin" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.BsodEvent), global::Torritix.TechHub.Datatypes.BsodEvent.Parser, new[]{ "BugCheckTime", "Severity", "OriginalRecordId", "BugCheckCode", "BugCheckDescription", "BugCheckParam1", "BugCheckParam2", "BugCheckParam3", "BugCheckParam4", "BugCheckStack", "BugCheckTopDriverServiceName", "BugCheckTopDriverFriendlyName", "BugCheckTopDriverVersion", "BugCheckTopDriverImagePath", "BugCheckReportID", "DumpFilePath", "BugCheckTopDriverChecksum", "BugCheckString", "FaultBucket", "HashedBucket", "KernelModeCrashDumpSetting" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.WERBsodEvent), global::Torritix.TechHub.Datatypes.WERBsodEvent.Parser, new[]{ "EventTime", "Severity", "OriginalRecordId", "FaultBucket", "BucketType", "EventName", "Response", "CabId", "BugCheckCode", "BugCheckParam1", "BugCheckParam2", "BugCheckParam3", "BugCheckParam4", "OSVersion", "ServicePack", "Product", "P9", "P10", "AttachedFiles", "AttachedFilesLocation", "AnalysisSymbol", "RecheckingForSolution", "ReportId", "ReportStatus", "HashedBucket", "CabGuid", "BugCheckDescription" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.OsBootInfo), global::Torritix.TechHub.Datatypes.OsBootInfo.Parser, new[]{ "LastStartTime", "Name", "Description" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.OsRestartShutdownInfo), global::Torritix.TechHub.Datatypes.OsRestartShutdownInfo.Parser, new[]{ "LastRestartTime", "LastShutdownTime", "Name", "Description" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Torritix.TechHub.Datatypes.BsodEventList), global::Torritix.TechHub.Datatypes.BsodEventList.Parser, new[]{ "EventTime", "Severity", "OriginalRecordId", "BugCheckCode", "BugCheckDescription", "BugCheckParam1", "BugCheckParam2", "BugCheckParam3", "BugCheckParam4", "BugCheckReportID", "DumpFilePath", "BugCheckString" }, null, null, null, null)
          }));
    }
    #endregion
  }

}

#endregion Designer generated code
