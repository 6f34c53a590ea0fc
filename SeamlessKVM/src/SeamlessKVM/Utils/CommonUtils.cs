/*
 * Provides small static helpers: a 0–3 position check, a SHA-256 hex digest and a per-digit shift
 * to hex.
 */
using System.Security.Cryptography;
using System.Text;

namespace SeamlessKVM.Utils;

public class CommonUtils
{
    private CommonUtils()
    {
    }

    public static bool IsValidPosition(int pos)
    {
        return pos >= 0 && pos <= 3;
    }

    public static string SHA256Hash(string value)
    {
        StringBuilder hashStringBuilder = new StringBuilder();

        using (SHA256 sha256Hash = SHA256.Create())
        {
            Encoding encoding = Encoding.UTF8;

            // Hashes the UTF-8 bytes; each byte becomes two lowercase hex digits, giving 64
            // characters.
            byte[] data = sha256Hash.ComputeHash(encoding.GetBytes(value));

            foreach (var item in data)
                hashStringBuilder.Append(item.ToString("x2"));
        }

        return hashStringBuilder.ToString();
    }

    public static string GetShiftedHex(string value)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < value.Length; i++)
        {
            // Every character must be a decimal digit or int.Parse throws; adding 5 maps 0–9 to
            // 5–14, one hex digit each, so "37" becomes "8C".
            int num = int.Parse(value[i].ToString());
            num += 5;
            stringBuilder.Append(num.ToString("X"));
        }

        return stringBuilder.ToString();
    }
}
