using System;
using System.Security.Cryptography;
using System.Text;

// The save file's format (SPlayerPrefs): DES over UTF-8 text, key and IV from the MD5 of the
// password, base64 text.
public class DESEncryption
{
    public string Encrypt(string text, string password)
    {
        using (DES des = CreateDES(password))
        using (ICryptoTransform encryptor = des.CreateEncryptor())
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }
    }

    // SPlayerPrefs uses the text whatever the answer: a value that doesn't decrypt reads as empty.
    public bool TryDecrypt(string cipher, string password, out string text)
    {
        text = string.Empty;
        try
        {
            using (DES des = CreateDES(password))
            using (ICryptoTransform decryptor = des.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(cipher);
                if (data.Length == 0)
                    return false;
                text = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
                return true;
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static DES CreateDES(string password)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(password));
        byte[] key = new byte[8];
        byte[] iv = new byte[8];
        Array.Copy(hash, 0, key, 0, 8);
        Array.Copy(hash, 8, iv, 0, 8);

        DES des = DES.Create();
        des.Key = key;
        des.IV = iv;
        return des;
    }
}
