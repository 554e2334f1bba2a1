using System;
using System.Security.Cryptography;
using System.Text;

public static class StringUtils
{
	/// <summary>
	/// True when every character is below 128 (null counts as ASCII); printableOnly also refuses
	/// control characters.
	/// </summary>
	public static bool IsASCII(string value, bool printableOnly)
	{
		if (value == null) return true;
		foreach (char c in value)
		{
			if (c > 127 || (printableOnly && (c < 32 || c == 127))) return false;
		}
		return true;
	}

	/// <summary>
	/// 1 when a sorts after b, -1 before, 0 equal. Digit runs compare as numbers, so "1.10" sorts
	/// after "1.9"; null sorts first.
	/// </summary>
	public static int alphaNumericCompare(string a, string b)
	{
		if (a == null || b == null) return a == b ? 0 : (a == null ? -1 : 1);
		int i = 0, j = 0;
		while (i < a.Length && j < b.Length)
		{
			int c;
			if (isDigit(a[i]) && isDigit(b[j]))
			{
				int si = i, sj = j;
				while (i < a.Length && isDigit(a[i])) i++;
				while (j < b.Length && isDigit(b[j])) j++;
				string na = a.Substring(si, i - si).TrimStart('0'), nb = b.Substring(sj, j - sj).TrimStart('0');
				c = na.Length != nb.Length ? na.Length.CompareTo(nb.Length) : string.CompareOrdinal(na, nb);
			}
			else
			{
				c = a[i++].CompareTo(b[j++]);
			}
			if (c != 0) return Math.Sign(c);
		}
		return Math.Sign((a.Length - i).CompareTo(b.Length - j));
	}

	static bool isDigit(char c) { return c >= '0' && c <= '9'; }

	public static string toSHA256_Base64(string value)
	{
		return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(value)));
	}

	/// <summary>
	/// DES with PKCS7 padding; the key is the UTF-8 bytes of the 8-character string.
	/// </summary>
	public static string toDESEncrypt_Base64(string plain, string key, byte[] iv, CipherMode mode)
	{
		using (DES des = DES.Create())
		{
			des.Key = Encoding.UTF8.GetBytes(key);
			des.IV = iv;
			des.Mode = mode;
			des.Padding = PaddingMode.PKCS7;
			byte[] data = Encoding.UTF8.GetBytes(plain);
			using (ICryptoTransform encryptor = des.CreateEncryptor())
				return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
		}
	}
}
