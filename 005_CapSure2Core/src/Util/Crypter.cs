/*
 * Encrypts strings to Base64 text and decrypts them back, using one shared symmetric algorithm
 * with a key and IV fixed when the type initialises. encrypt sends UTF-8 bytes through a
 * write-mode CryptoStream into memory and Base64-encodes the result; decrypt runs the same steps
 * in reverse.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace CapSure2.Core.Util
{	
	public static class Crypter
	{
		private static readonly byte[] _rgbIV_;
		private static readonly byte[] _key_;
		private static SymmetricAlgorithm _rijn_;

		static Crypter()
		{
			_rgbIV_ = Encoding.ASCII.GetBytes("IV-PLACEHOLDER16");
			_key_ = Encoding.ASCII.GetBytes("KEY-PLACEHOLDER-0123456789ABCDEF");
			// SymmetricAlgorithm.Create() returns the platform's configured default algorithm, and
			// its default mode and padding apply in both directions.
			_rijn_ = SymmetricAlgorithm.Create();

		}
		public static string encrypt(string stream)
		{
			byte[] inputArray = UTF8Encoding.UTF8.GetBytes(stream);
            string returnVal;
            using (MemoryStream msToEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msToEncrypt, _rijn_.CreateEncryptor(_key_, _rgbIV_),
                                                                    CryptoStreamMode.Write))
                {
                    csEncrypt.Write(inputArray, 0, inputArray.Length);
                }
                // Disposing the CryptoStream first writes the final padded block; ToArray still
                // works on the closed MemoryStream.
                returnVal = Convert.ToBase64String(msToEncrypt.ToArray());
            }
            return returnVal;
		}

		public static string decrypt(string stream)
		{
			// Bad Base64 throws FormatException here; bad ciphertext throws CryptographicException
			// when the stream is disposed.
			byte[] inputArray = Convert.FromBase64String(stream);

            string returnVal;
            using (MemoryStream msDecrypt = new MemoryStream())
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, _rijn_.CreateDecryptor(_key_, _rgbIV_),
                                                                 CryptoStreamMode.Write))
                {
                    csDecrypt.Write(inputArray, 0, inputArray.Length);
                }
                returnVal = UTF8Encoding.UTF8.GetString(msDecrypt.ToArray());
            }
            return returnVal;
		}
  
	}
	
}
