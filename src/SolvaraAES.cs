using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES-256-CBC with PKCS7 padding on UTF-8 text. Cipher text and IVs are Base64 strings; requests
/// send a fresh IV with each call, the save file uses the fixed default IV.
/// </summary>
public class SolvaraAES
{
	#region Variables

	private const string EncryptionKey = "q7Vx2LmR9tKd4WzP8nYc3HsJ6bFg1AeU";
	private const string DefaultIV = "Xk3v9QmT2pLw7RzN5cYb8A==";

	private static SolvaraAES _instance;

	#endregion

	#region Properties

	public static SolvaraAES Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SolvaraAES();
			}
			return _instance;
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// The shared secret, also mixed into the requests' MD5 hash.
	/// </summary>
	public string GetDefaultEncryptionKey()
	{
		return EncryptionKey;
	}

	/// <summary>
	/// 16 random bytes as Base64.
	/// </summary>
	public string GenerateEncryptionVectorString()
	{
		return Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
	}

	public string Encrypt(string plainText)
	{
		return Encrypt(plainText, DefaultIV);
	}

	public string Encrypt(string plainText, string iv)
	{
		using (Aes aes = CreateAes(iv))
		{
			byte[] plain = Encoding.UTF8.GetBytes(plainText);
			return Convert.ToBase64String(aes.EncryptCbc(plain, aes.IV));
		}
	}

	public string Decrypt(string cipherText)
	{
		return Decrypt(cipherText, DefaultIV);
	}

	public string Decrypt(string cipherText, string iv)
	{
		using (Aes aes = CreateAes(iv))
		{
			byte[] plain = aes.DecryptCbc(Convert.FromBase64String(cipherText), aes.IV);
			return Encoding.UTF8.GetString(plain);
		}
	}

	private Aes CreateAes(string iv)
	{
		Aes aes = Aes.Create();
		aes.Key = Encoding.UTF8.GetBytes(EncryptionKey);
		aes.IV = Convert.FromBase64String(iv);
		return aes;
	}

	#endregion
}
