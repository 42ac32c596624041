// Stands in for the XXTEA plug-in (Xxtea.XXTEAUtils): standard XXTEA over UTF-8, with Base64 text.
using System;
using System.Text;

namespace Xxtea;

#if XXTEA_INTERNAL
internal
#else
public
#endif
static class XXTEAUtils
{
    private const uint DELTA = 0x9E3779B9;

    public static string EncryptToBase64String(string data, string key) => Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(data), Encoding.UTF8.GetBytes(key)));

    // Throws when the text is not Base64 or does not decrypt under the key.
    public static string DecryptBase64StringToString(string data, string key)
    {
        byte[] bytes = Decrypt(Convert.FromBase64String(data), Encoding.UTF8.GetBytes(key));
        if (bytes == null) throw new FormatException("XXTEA: data does not decrypt under this key");
        return Encoding.UTF8.GetString(bytes);
    }

    // The plain length is kept in an extra last word, so Decrypt returns the exact bytes.
    public static byte[] Encrypt(byte[] data, byte[] key)
    {
        if (data.Length == 0) return data;
        return _ToBytes(_Encrypt(_ToWords(data, true), _ToWords(_FixKey(key), false)), false);
    }

    // Returns null when the stored length does not fit the data (wrong key or damaged data).
    public static byte[] Decrypt(byte[] data, byte[] key)
    {
        if (data.Length == 0) return data;
        return _ToBytes(_Decrypt(_ToWords(data, false), _ToWords(_FixKey(key), false)), true);
    }

    private static uint _MX(uint sum, uint y, uint z, int p, uint e, uint[] k) => ((z >> 5 ^ y << 2) + (y >> 3 ^ z << 4)) ^ ((sum ^ y) + (k[(p & 3) ^ (int)e] ^ z));

    private static uint[] _Encrypt(uint[] v, uint[] k)
    {
        int n = v.Length - 1;
        if (n < 1) return v;
        uint z = v[n], y, sum = 0, e;
        int p, q = 6 + 52 / (n + 1);
        while (0 < q--)
        {
            sum = unchecked(sum + DELTA);
            e = sum >> 2 & 3;
            for (p = 0; p < n; p++)
            {
                y = v[p + 1];
                z = unchecked(v[p] += _MX(sum, y, z, p, e, k));
            }
            y = v[0];
            z = unchecked(v[n] += _MX(sum, y, z, p, e, k));
        }
        return v;
    }

    private static uint[] _Decrypt(uint[] v, uint[] k)
    {
        int n = v.Length - 1;
        if (n < 1) return v;
        uint z, y = v[0], sum, e;
        int p, q = 6 + 52 / (n + 1);
        sum = unchecked((uint)(q * DELTA));
        while (sum != 0)
        {
            e = sum >> 2 & 3;
            for (p = n; p > 0; p--)
            {
                z = v[p - 1];
                y = unchecked(v[p] -= _MX(sum, y, z, p, e, k));
            }
            z = v[n];
            y = unchecked(v[0] -= _MX(sum, y, z, p, e, k));
            sum = unchecked(sum - DELTA);
        }
        return v;
    }

    private static byte[] _FixKey(byte[] key)
    {
        byte[] fixedKey = new byte[16];
        Array.Copy(key, fixedKey, Math.Min(key.Length, 16));
        return fixedKey;
    }

    private static uint[] _ToWords(byte[] data, bool includeLength)
    {
        int n = (data.Length + 3) >> 2;
        uint[] result = new uint[includeLength ? n + 1 : n];
        if (includeLength) result[n] = (uint)data.Length;
        for (int i = 0; i < data.Length; i++) result[i >> 2] |= (uint)data[i] << ((i & 3) << 3);
        return result;
    }

    private static byte[] _ToBytes(uint[] data, bool includeLength)
    {
        int n = data.Length << 2;
        if (includeLength)
        {
            int m = (int)data[data.Length - 1];
            n -= 4;
            if (m < n - 3 || m > n) return null;
            n = m;
        }
        byte[] result = new byte[n];
        for (int i = 0; i < n; i++) result[i] = (byte)(data[i >> 2] >> ((i & 3) << 3));
        return result;
    }
}
