using System;
using System.Security.Cryptography;
using System.Text;

namespace CyteBex
{
	public class CryptoEngine
	{
		private const string KEY = "YOUR_ENCRYPTION_KEY";

		#region Public Methods
		/// <summary>
		/// UTF-8 bytes go through 3DES in ECB mode with PKCS7 padding, then Base64. Decrypt must
		/// use the same useHashing flag, because that flag picks the key bytes.
		/// </summary>
		public static string Encrypt(string ToEncrypt, bool useHashing)
		{
			// Shortcut method converts directly from a string to
			// an encrypted string, but uses internal UTF8 converter
			// to first convert string to a byte array

			byte[] keyArray;
			byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(ToEncrypt);

			if (useHashing)
			{
				MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
				// MD5 always yields 16 bytes, a length 3DES accepts as a key. The unhashed branch
				// depends on the byte length of KEY instead.
				keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(KEY));
				hashmd5.Clear();
			}
			else
			{
				keyArray = UTF8Encoding.UTF8.GetBytes(KEY);
			}

			TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
			tdes.Key = keyArray;
			tdes.Mode = CipherMode.ECB;
			tdes.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = tdes.CreateEncryptor();
			byte[] resultArray = cTransform.TransformFinalBlock(
				toEncryptArray, 0, toEncryptArray.Length);

			tdes.Clear();

			return Convert.ToBase64String(resultArray, 0, resultArray.Length);
		}

		/// <summary>
		/// A null input throws ArgumentNullException, non-Base64 input throws FormatException, and
		/// a wrong key or padding throws CryptographicException. The registry readers catch all of
		/// these and treat the value as absent.
		/// </summary>
		public static string Decrypt(string cypherString, bool useHashing)
		{
			// Shortcut method converts directly from an
			// encrypted string to string but uses UTF8
			// converter to convert byte array to string.

			byte[] keyArray;
			byte[] toDecryptArray = Convert.FromBase64String(cypherString);

			if (useHashing)
			{
				MD5CryptoServiceProvider hashmd5 = new MD5CryptoServiceProvider();
				keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(KEY));
				hashmd5.Clear();
			}
			else
			{
				keyArray = UTF8Encoding.UTF8.GetBytes(KEY);
			}

			TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
			tdes.Key = keyArray;
			tdes.Mode = CipherMode.ECB;
			tdes.Padding = PaddingMode.PKCS7;

			ICryptoTransform cTransform = tdes.CreateDecryptor();

			try
			{
				byte[] resultArray = cTransform.TransformFinalBlock(
					toDecryptArray, 0, toDecryptArray.Length);

				tdes.Clear();

				return UTF8Encoding.UTF8.GetString(resultArray);
			}
			catch (System.Exception excDecrypt)
			{
				throw excDecrypt;
			}
		}
		#endregion Public Methods
	} // End class CryptoEngine
} // End namespace CyteBex
