/*
 * Restores protected strings by XORing each character with a mask made from a caller-supplied seed
 * and a 16-byte key, which is read once from an embedded resource.
 */
using System.Reflection;

internal sealed class StringDecryptor
{
    public static string Decrypt(string text, int seed) => Decryptor.Instance.Decrypt(text, seed);
    public static string GetResourceName()
    {
        char[] buffer = ":-\t ".ToCharArray();
        var index = buffer.Length;
        while ((index -= 1) >= 0) buffer[index] = (char)(buffer[index] ^ 99);
        return new string(buffer);
    }

    private sealed class Decryptor
    {
        private static readonly ResourceNameCallback ResourceNameProvider = new(GetResourceName);
        public static readonly Decryptor Instance = new();
        private byte[] key;

        static Decryptor() { }

        private Decryptor()
        {
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceNameProvider());
            if (stream != null)
            {
                key = new byte[16];
                // Only the first 16 bytes are read, and key stays null if no resource matches.
                stream.Read(key, 0, key.Length);
            }
        }

        public string Decrypt(string text, int seed)
        {
            var index = text.Length;
            var buffer = text.ToCharArray();
            while ((index -= 1) >= 0)
                buffer[index] = (char)(buffer[index] ^ (key[seed & 15] | seed));
            return new string(buffer);
        }
    }

    private delegate string ResourceNameCallback();
}
