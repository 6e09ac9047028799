using System.IO;

/// <summary>
/// A text file stored as the Base64 output of SolvaraAES with its default IV, which is also how
/// UserDataManager reads it back by hand.
/// </summary>
public static class EncryptedFileStream
{
	/// <summary>
	/// The decrypted text, or null when there is no such file.
	/// </summary>
	public static string Read(string path)
	{
		if (!File.Exists(path))
		{
			return null;
		}
		return SolvaraAES.Instance.Decrypt(File.ReadAllText(path));
	}

	public static void Write(string path, string text)
	{
		File.WriteAllText(path, SolvaraAES.Instance.Encrypt(text));
	}
}
