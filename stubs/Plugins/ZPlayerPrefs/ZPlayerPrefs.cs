// Stand-in for the ZPlayerPrefs asset (encrypted PlayerPrefs): Initialize derives an AES key from
// the password and salt; keys are stored hashed and values encrypted, in plain PlayerPrefs.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
    static byte[] key;
    static byte[] keySalt;

    public static void Initialize(string password, string salt)
    {
        keySalt = Encoding.UTF8.GetBytes(salt);
        key = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), keySalt, 1000, HashAlgorithmName.SHA256, 32);
    }

    static void EnsureKey()
    {
        if (key == null) throw new InvalidOperationException("ZPlayerPrefs.Initialize must be called first");
    }

    static string StoredKey(string name)
    {
        EnsureKey();
        using (var h = new HMACSHA256(key))
            return "z_" + Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(name)));
    }

    static string Encrypt(string plain)
    {
        using (var aes = Aes.Create())
        {
            aes.Key = key;
            aes.GenerateIV();
            byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
            byte[] all = new byte[aes.IV.Length + data.Length];
            aes.IV.CopyTo(all, 0);
            data.CopyTo(all, aes.IV.Length);
            return Convert.ToBase64String(all);
        }
    }

    static string Decrypt(string stored)
    {
        byte[] all = Convert.FromBase64String(stored);
        using (var aes = Aes.Create())
        {
            aes.Key = key;
            byte[] iv = new byte[16];
            Array.Copy(all, iv, 16);
            byte[] data = new byte[all.Length - 16];
            Array.Copy(all, 16, data, 0, data.Length);
            return Encoding.UTF8.GetString(aes.DecryptCbc(data, iv));
        }
    }

    static string Read(string name)
    {
        string k = StoredKey(name);
        return PlayerPrefs.HasKey(k) ? Decrypt(PlayerPrefs.GetString(k)) : null;
    }

    static void Write(string name, string value) { PlayerPrefs.SetString(StoredKey(name), Encrypt(value)); }

    public static bool HasKey(string name) { return PlayerPrefs.HasKey(StoredKey(name)); }
    public static void DeleteKey(string name) { PlayerPrefs.DeleteKey(StoredKey(name)); }
    public static void DeleteAll() { PlayerPrefs.DeleteAll(); }
    public static void Save() { PlayerPrefs.Save(); }

    public static void SetInt(string name, int value) { Write(name, value.ToString(CultureInfo.InvariantCulture)); }
    public static void SetFloat(string name, float value) { Write(name, value.ToString("R", CultureInfo.InvariantCulture)); }
    public static void SetString(string name, string value) { Write(name, value ?? ""); }

    public static int GetInt(string name) { return GetInt(name, 0); }
    public static int GetInt(string name, int defaultValue)
    {
        string v = Read(name);
        return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;
    }
    public static float GetFloat(string name) { return GetFloat(name, 0f); }
    public static float GetFloat(string name, float defaultValue)
    {
        string v = Read(name);
        return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float r) ? r : defaultValue;
    }
    public static string GetString(string name) { return GetString(name, ""); }
    public static string GetString(string name, string defaultValue) { return Read(name) ?? defaultValue; }
}
