using System.Runtime.InteropServices;
using System.Security;
using Newtonsoft.Json;

namespace Torritix.TechHub.Transmission
{
    /// <summary>
    /// Writes a secure string (a proxy password) as its text, and reads it back into a read-only secure string.
    /// </summary>
    internal class SecureStringJsonConverter : JsonConverter<SecureString>
    {
        public override void WriteJson(JsonWriter writer, SecureString value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            IntPtr textPointer = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                writer.WriteValue(Marshal.PtrToStringUni(textPointer));
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(textPointer);
            }
        }

        public override SecureString ReadJson(JsonReader reader, Type objectType, SecureString existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var secure = new SecureString();
            foreach (char c in (string)reader.Value ?? string.Empty)
            {
                secure.AppendChar(c);
            }

            secure.MakeReadOnly();
            return secure;
        }
    }
}
