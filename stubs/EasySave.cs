// Stand-in for EasySave (string saving). Each string is a file in Application.persistentDataPath;
// with encryptionOn it is kept AES-encrypted under a key derived from encryptionPassword, so a file
// saved under another password does not load.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EasySave
{
    public static bool encryptionOn;
    public static string encryptionPassword = string.Empty;

    public static void saveString(string text, string fileName)
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), encryptionOn ? Encrypt(text) : text);
    }

    /// <summary>The saved string, or null when the file is missing or does not decrypt.</summary>
    public static string loadString(string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName);
        if (!File.Exists(path))
        {
            return null;
        }
        string data = File.ReadAllText(path);
        try
        {
            return encryptionOn ? Decrypt(data) : data;
        }
        catch (Exception e) when (e is CryptographicException || e is FormatException || e is ArgumentException)
        {
            Debug.LogWarning("EasySave: " + fileName + " does not decrypt");
            return null;
        }
    }

    private static Aes KeyFor(byte[] salt)
    {
        Aes aes = Aes.Create();
        aes.Key = Rfc2898DeriveBytes.Pbkdf2(encryptionPassword, salt, 10000, HashAlgorithmName.SHA256, 32);
        return aes;
    }

    /// <summary>Base64 of salt (16 bytes), IV (16 bytes) and the AES-CBC cipher text.</summary>
    private static string Encrypt(string text)
    {
        byte[] salt = RandomNumberGenerator.GetBytes(16);
        byte[] iv = RandomNumberGenerator.GetBytes(16);
        using (Aes aes = KeyFor(salt))
        {
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv);
            byte[] all = new byte[32 + cipher.Length];
            salt.CopyTo(all, 0);
            iv.CopyTo(all, 16);
            cipher.CopyTo(all, 32);
            return Convert.ToBase64String(all);
        }
    }

    private static string Decrypt(string data)
    {
        byte[] all = Convert.FromBase64String(data);
        using (Aes aes = KeyFor(all.AsSpan(0, 16).ToArray()))
        {
            return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(32), all.AsSpan(16, 16)));
        }
    }
}
