using System.Security.Cryptography;
using System.Text;

public static class NetworkUtils
{
    /// <summary>
    /// Lowercase hex of the SHA-256 of the UTF-8 text.
    /// </summary>
    public static string SHAHash(string text)
    {
        using (SHA256 sha = SHA256.Create()) {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder hex = new StringBuilder();
            foreach (byte b in hash) {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
    }
}
