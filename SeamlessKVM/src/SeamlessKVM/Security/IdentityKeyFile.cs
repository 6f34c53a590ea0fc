/*
 * Parses and formats one authorized-key line made of an "ssh-" key type, a Base64 key and an
 * optional client id in braces. AuthorizedKeyStore matches entries by type and key and groups them
 * by client id.
 */
using SeamlessKVM.Common;
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace SeamlessKVM.Security {
    public class IdentityKeyFile {
        public String KeyType { get; private set; } = string.Empty;
        public String Base64Key { get; private set; } = string.Empty;
        public String Comment { get; private set; } = string.Empty;
        public String ClientId { get; private set; } = string.Empty;

        public IdentityKeyFile(string contents) {
            // Unlike the known-hosts form, there is no hostname, and "ssh-" must start a line.
            // Example: "ssh-ed25519 AAAA {c-1}" gives "ssh-ed25519", "AAAA" and "c-1". Leading
            // spaces or any other prefix leave all fields empty.
            Regex reg = new Regex(@"^ssh-(?<keytype>\w+)\s+(?<key>([a-zA-Z0-9/+=])+)\s*({(?<client>([a-zA-Z0-9-])+)})?", RegexOptions.Multiline);
            Match mt = reg.Match(contents);
            if (mt.Success) {
                KeyType = "ssh-" + mt.Result("${keytype}");
                Base64Key = mt.Result("${key}");
                ClientId = mt.Result("${client}");
            }
        }

        public IdentityKeyFile(string keyType, string key, string clientId) {
            this.KeyType = keyType;
            this.Base64Key = key;
            this.ClientId = clientId;
        }

        /// <summary>
        /// The output parses back to the same type, key and client id.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append($"{KeyType} {Base64Key}");
            if (!string.IsNullOrEmpty(ClientId))
                sb.Append($" {{{ClientId}}}");

            return sb.ToString();
        }
    }
}
