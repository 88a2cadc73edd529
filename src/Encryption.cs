using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES encryption of the local data (PlayerPrefs, cache). Deterministic: the same text always
/// gives the same cipher, since encrypted names are the PlayerPrefs keys.
/// </summary>
public static class Encryption {

	private const string SECRET = "shop-assistant-local-secret";
	// Leads every plain block, so data that was never encrypted is refused
	private static readonly byte[] MARK = { 0x53, 0x41, 0x4c, 0x45 };
	private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes(SECRET));
	private static readonly byte[] iv = MD5.HashData(Encoding.UTF8.GetBytes(SECRET));

	public static string EncryptText(string text) {
		return Convert.ToBase64String(EncryptBytes(Encoding.UTF8.GetBytes(text)));
	}

	public static string DecryptText(string text) {
		return Encoding.UTF8.GetString(DecryptBytes(Convert.FromBase64String(text)));
	}

	public static byte[] EncryptBytes(byte[] data) {
		byte[] plain = new byte[MARK.Length + data.Length];
		MARK.CopyTo(plain, 0);
		data.CopyTo(plain, MARK.Length);
		using(Aes aes = CreateAes())
			return aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
	}

	// Throws on data that EncryptBytes did not make
	public static byte[] DecryptBytes(byte[] data) {
		byte[] plain;
		using(Aes aes = CreateAes())
			plain = aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
		for(int i = 0; i < MARK.Length; i++)
			if(plain.Length < MARK.Length || plain[i] != MARK[i])
				throw new CryptographicException("Data is not encrypted");
		byte[] result = new byte[plain.Length - MARK.Length];
		Array.Copy(plain, MARK.Length, result, 0, result.Length);
		return result;
	}

	private static Aes CreateAes() {
		Aes aes = Aes.Create();
		aes.Key = key;
		aes.IV = iv;
		return aes;
	}
}
