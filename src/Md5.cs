using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5 digest of a string's UTF-8 bytes as lower-case hex, the form PHP's md5() gives, for the
/// server requests' hash field.
/// </summary>
public static class Md5
{
	public static string Sum(string text)
	{
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
		StringBuilder hex = new StringBuilder(hash.Length * 2);
		for (int i = 0; i < hash.Length; i++)
		{
			hex.Append(hash[i].ToString("x2"));
		}
		return hex.ToString();
	}
}
