/*
 * Parses the first "ssh-<type> <base64> {client}" line of ssh-keygen-style text into a key type, a
 * Base64 key and an optional client id, and writes them back in that same form.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SeamlessKVM.Security
{
    // Use ssh-keygen result as the key file
    public class PublicKeyFile
    {
        public string KeyType
        {
            get; private set;
        } = string.Empty;
        public string Base64Key
        {
            get; private set;
        } = string.Empty;
        public string Comment
        {
            get; private set;
        } = string.Empty;

        public string ClientId
        {
            get; private set;
        } = string.Empty;

        public PublicKeyFile(string contents)
        {
            // Example: "ssh-rsa AAAAB3 {pc-1}" yields "ssh-rsa", "AAAAB3" and "pc-1". Multiline
            // lets ^ match at any line start, and the first match wins; with no match every
            // property stays empty.
            Regex r = new Regex(@"^ssh-(?<keytype>\w+)\s+(?<key>([a-zA-Z0-9/+=])+)\s*({(?<client>([a-zA-Z0-9-])+)})?", RegexOptions.Multiline);
            Match m = r.Match(contents);
            if (m.Success)
            {
                KeyType = @"ssh-" + m.Result("${keytype}");
                Base64Key = m.Result("${key}");
                ClientId = m.Result("${client}");
            }
        }

        public PublicKeyFile(string keyType, string key, string clientId)
        {
            KeyType = keyType;
            Base64Key = key;
            ClientId = clientId;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("");
            sb.Append(@$"{KeyType} {Base64Key}");
            // Without a client id the result is just "ssh-rsa AAAAB3"; the tripled braces emit the
            // literal { and }.
            if (!String.IsNullOrEmpty(ClientId))
                sb.Append(@$" {{{ClientId}}}");

            return sb.ToString();
        }
    }
}
