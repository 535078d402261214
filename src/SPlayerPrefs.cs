/*
 * Wraps Unity PlayerPrefs so each entry is stored under an MD5 hash of the caller's key, a fixed
 * secret and device details, with a DES-encrypted string as its value. Ints and floats are written
 * as text through the same encrypted string path and parsed back on read. Each getter checks
 * HasKey first and returns its default when the hashed key is absent or reading or parsing throws.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
public class SPlayerPrefs
{
	
	private static string secretKey = "YOUR_SECRET_KEY";
	private static MD5CryptoServiceProvider mMD5CryptoServiceProvider = new MD5CryptoServiceProvider();
	private static DESEncryption desEncryption = new DESEncryption();
    
	public static void SetString(string key, string value)
	{
		SetSecureString (key, value, secretKey);
	}
    
	public static string GetString(string key, string defaultValue)
	{
		
		// HasKey hashes the key exactly as the setters do, so a missing entry returns the default
		// without decrypting.
		if (!HasKey(key))	return defaultValue;
		try {
			string temp = GetSecureString(key, secretKey);
			return temp;
		}catch (Exception ) {
			return defaultValue;
		}
	}
    
    
	public static string GetString(string key)
	{
		return GetString(key, string.Empty);
	}
    
	public static void SetInt(string key, int value)
	{
		SetString(key, value.ToString());
	}
    
	public static int GetInt(string key, int defaultValue)
	{
		if (!HasKey(key))	return defaultValue;
		try {
			string text = GetSecureString(key,secretKey);
			int val = int.Parse(text);
			return val;
		}catch (Exception ) {
			return defaultValue;
		}
	}
    
	public static int GetInt(string key)
	{
		return GetInt(key, 0);
	}
    
	public static void SetFloat(string key, float value)
	{
		// Invariant culture keeps the decimal point fixed, so 1.5 is stored as "1.5" and GetFloat
		// parses it the same way on any locale.
		SetSecureString(key, value.ToString(CultureInfo.InvariantCulture), secretKey);
	}
    
	public static float GetFloat(string key, float defaultValue)
	{
		if (!HasKey(key))
			return defaultValue;
		try {
			
			string val = GetSecureString(key,secretKey);
			float ret = float.Parse (val, CultureInfo.InvariantCulture);
			return ret;
		}catch (Exception ) {
			return defaultValue;
		}
	}
    
	public static float GetFloat(string key)
	{
		return GetFloat(key, 0f);
	}
    
	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(md5(key));
	}
    
	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
	}
    
	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(md5(key));
	}
    
	public static void Save()
	{
		PlayerPrefs.Save();
	}
    
	private static string md5(string s)
	{
		// The device model, name and type join the hash input, so renaming the device changes
		// every hashed key and earlier entries are no longer found.
		string md = SystemInfo.deviceModel+ SystemInfo.deviceName+  SystemInfo.deviceType;
		if(md == null) md= "YOUR_DEVICE_SALT";
		byte[] hash = mMD5CryptoServiceProvider.ComputeHash(new UTF8Encoding().GetBytes (s + secretKey + md));
		
		string ret = string.Empty;
		for (int i = 0; i < hash.Length; i++) {
			// Each byte becomes two lowercase hex digits, so 0x0A gives "0a" and the 16 MD5 bytes
			// give 32 characters.
			ret += System.Convert.ToString (hash [i], 16).PadLeft (2, '0');
		}
		return ret.PadLeft (32, '0');
	}
    
	public static void SetSecureString(string key, string value, string password)
	{
		string mdStr = md5(key);
		string epr = desEncryption.Encrypt(value, password);
		PlayerPrefs.SetString(mdStr, epr);
	}

	public static string GetSecureString(string key, string password)
	{
		string mdStr = md5(key);
		// The stored value is read by the same hashed key that SetSecureString wrote it under.
		string temp = PlayerPrefs.GetString(mdStr);
		string ret;
		desEncryption.TryDecrypt(temp, password, out ret);
		
		return ret;
	}

}
