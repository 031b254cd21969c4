// Stands in for the XXTEA library the game uses to encrypt its saved data (corrected Block TEA, Base64 text).
using System;
using System.Text;

public static class XXTEA
{
	const uint Delta = 0x9E3779B9;
	static readonly Encoding Utf8 = new UTF8Encoding(false, true);

	// Base64 of the encrypted UTF-8 text; the last word holds the byte length.
	public static string NetEncrypt(string text, string key)
	{
		byte[] data = Utf8.GetBytes(text);
		uint[] v = new uint[Math.Max(2, (data.Length + 3) / 4 + 1)];
		Buffer.BlockCopy(data, 0, v, 0, data.Length);
		v[v.Length - 1] = (uint)data.Length;
		Encrypt(v, Key(key));
		return Convert.ToBase64String(ToBytes(v));
	}

	// The text again; throws on bad Base64, a wrong length or a wrong key.
	public static string NetDecrypt(string base64, string key)
	{
		byte[] bytes = Convert.FromBase64String(base64);
		if (bytes.Length < 8 || bytes.Length % 4 != 0)
			throw new FormatException("XXTEA: bad data length");
		uint[] v = new uint[bytes.Length / 4];
		Buffer.BlockCopy(bytes, 0, v, 0, bytes.Length);
		Decrypt(v, Key(key));
		int room = (v.Length - 1) * 4;
		uint length = v[v.Length - 1];
		if (length > room || (v.Length > 2 && length <= room - 4))
			throw new FormatException("XXTEA: bad data or key");
		return Utf8.GetString(ToBytes(v), 0, (int)length);
	}

	static uint[] Key(string key)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(key ?? string.Empty);
		uint[] k = new uint[4];
		Buffer.BlockCopy(bytes, 0, k, 0, Math.Min(16, bytes.Length));
		return k;
	}

	static byte[] ToBytes(uint[] v)
	{
		byte[] bytes = new byte[v.Length * 4];
		Buffer.BlockCopy(v, 0, bytes, 0, bytes.Length);
		return bytes;
	}

	static uint Mx(uint sum, uint y, uint z, int p, uint e, uint[] k)
	{
		return ((z >> 5 ^ y << 2) + (y >> 3 ^ z << 4)) ^ ((sum ^ y) + (k[(p & 3) ^ e] ^ z));
	}

	static void Encrypt(uint[] v, uint[] k)
	{
		int n = v.Length;
		uint z = v[n - 1], y, sum = 0;
		for (int rounds = 6 + 52 / n; rounds > 0; rounds--)
		{
			sum += Delta;
			uint e = sum >> 2 & 3;
			for (int p = 0; p < n; p++)
			{
				y = v[(p + 1) % n];
				z = v[p] += Mx(sum, y, z, p, e, k);
			}
		}
	}

	static void Decrypt(uint[] v, uint[] k)
	{
		int n = v.Length, rounds = 6 + 52 / n;
		uint y = v[0], z, sum = (uint)rounds * Delta;
		for (; rounds > 0; rounds--)
		{
			uint e = sum >> 2 & 3;
			for (int p = n - 1; p >= 0; p--)
			{
				z = v[(p + n - 1) % n];
				y = v[p] -= Mx(sum, y, z, p, e, k);
			}
			sum -= Delta;
		}
	}
}
