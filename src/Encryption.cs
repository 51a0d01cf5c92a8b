using System;
using System.Security.Cryptography;
using System.Text;

public static class Encryption
{
    // AES-256 key derived from a constant, so saved values can be read back in later runs.
    static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("CarGame.PlayerPrefs.Key"));
    const int IV_LENGTH = 16;

    // Output: Base64 of a random IV followed by the CBC cipher text.
    public static string Encrypt(string plainText)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            byte[] iv = RandomNumberGenerator.GetBytes(IV_LENGTH);
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv);
            byte[] result = new byte[IV_LENGTH + cipher.Length];
            Buffer.BlockCopy(iv, 0, result, 0, IV_LENGTH);
            Buffer.BlockCopy(cipher, 0, result, IV_LENGTH, cipher.Length);
            return Convert.ToBase64String(result);
        }
    }

    public static string Decrypt(string cipherText)
    {
        byte[] data = Convert.FromBase64String(cipherText);
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            byte[] plain = aes.DecryptCbc(data.AsSpan(IV_LENGTH), data.AsSpan(0, IV_LENGTH));
            return Encoding.UTF8.GetString(plain);
        }
    }
}
