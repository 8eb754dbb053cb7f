/*
 * Returns the SHA-1 hash of a string's UTF-8 bytes as 40 lowercase hex characters, two per byte,
 * so 0x0A becomes "0a".
 */
using System.Security.Cryptography;
using System.Text;

public static class SHA1
{
	public static string Hash(string strInput)
	{
		byte[] vBytes = Encoding.UTF8.GetBytes(strInput);
		SHA1CryptoServiceProvider coSHA1 = new SHA1CryptoServiceProvider();
		byte[] vHash = coSHA1.ComputeHash(vBytes);

		StringBuilder coBuilder = new StringBuilder(vHash.Length * 2);

		for (int a = 0; a < vHash.Length; ++a)
		{
			coBuilder.Append(vHash[a].ToString("x2"));
		}

		return coBuilder.ToString();
	}
}
