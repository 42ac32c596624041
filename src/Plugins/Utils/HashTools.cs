/*
 * Computes MD5 digests of a string's UTF-8 bytes, a file's bytes or a byte array, returned as
 * lowercase hexadecimal.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;


namespace Plugins.Utils {
    public static class HashTools {
        public static string Md5(string strToEncrypt) {
            var data = Encoding.UTF8.GetBytes(strToEncrypt);

            return Md5(data);
        }

        public static string Md5File(string fileName) {
            var data = File.ReadAllBytes(fileName);

            return Md5(data);
        }

        public static string Md5(byte[] data) {
            StringBuilder sb = new StringBuilder();
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(data);

            for (int i = 0; i < hash.Length; i++) {
                // Each byte becomes two hex digits: 10 gives "a", which is padded to "0a". The 16
                // hash bytes yield 32 characters.
                sb.Append(Convert.ToString(hash[i], 16).PadLeft(2, '0'));
            }

            return sb.ToString().PadLeft(32, '0');
        }
    }
}
