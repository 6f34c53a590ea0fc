/*
 * Holds one known-hosts line, made of a hostname, an "ssh-" key type, a Base64 key and an optional
 * client id in braces. An entry is either parsed from text or built from parts, and ToString
 * writes it back in the same layout.
 */
using SeamlessKVM.Common;
using System;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ClusterHost {
    class KnownHostEntry {
        public String Hostname { get; private set; } = string.Empty;
        public String KeyType { get; private set; } = string.Empty;
        public String Base64Key { get; private set; } = string.Empty;
        public String ClientId { get; private set; } = string.Empty;

        public KnownHostEntry(string row) {
            // Example: "[host]:22 ssh-rsa AAAA {c-1}" gives hostname "[host]:22", KeyType
            // "ssh-rsa", key "AAAA" and ClientId "c-1". A row that does not match leaves all four
            // properties empty, and a missing brace group yields an empty ClientId.
            Regex reg = new Regex(@"^(?<hostname>([a-zA-Z0-9:.\[\]])+)\s+ssh-(?<keytype>\w+)\s+(?<key>([a-zA-Z0-9/+=])+)\s*({(?<client>([a-zA-Z0-9-])+)})?", RegexOptions.Multiline);
            Match mt = reg.Match(row);
            if (mt.Success) {
                Hostname = mt.Result("${hostname}");
                KeyType = "ssh-" + mt.Result("${keytype}");
                Base64Key = mt.Result("${key}");
                ClientId = mt.Result("${client}");
            }
        }

        public KnownHostEntry(string hostname, int port, string keyType, string key, string client) {
            // Example: hostname "host" and port 22 give "[host]:22", which the parser's hostname
            // pattern accepts.
            this.Hostname = string.Format("[{0}]:{1}", hostname, port.ToString());
            this.KeyType = keyType;
            this.Base64Key = key;
            this.ClientId = client;
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append($"{Hostname} {KeyType} {Base64Key}");
            if (!string.IsNullOrEmpty(ClientId))
                sb.Append($" {{{ClientId}}}");

            return sb.ToString();
        }
    }
}
