/*
 * Encrypts and decrypts byte arrays with keys held as constants. Encrypt and Decrypt are a
 * matching AES-CBC pair sharing one key and IV, so output of one is input to the other.
 * Decrypt_legacy reads a Triple DES ECB format keyed by an MD5 hash of a separate string. Each
 * call builds its own cipher objects.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EvmeVik
{
  public class CryptoEngine
  {
    private const string KEY_legacy = "LEGACY_KEY_PLACEHOLDER";
    /// <summary>
    /// KEY and IV are Base64 decoded on every call; the IV must decode to 16 bytes to match the
    /// 128-bit block, and the key to a valid AES length, or assigning them throws.
    /// </summary>
    private const string KEY = "AES_KEY_BASE64_PLACEHOLDER";
    private const string IV = "AES_IV_BASE64_PLACEHOLDER";

    public static byte[] Encrypt(byte[] data)
    {
      byte[] bKey = Convert.FromBase64String(KEY);
      byte[] bIV = Convert.FromBase64String(IV);

      byte[] toret = null;
      using (AesCryptoServiceProvider myAes = new AesCryptoServiceProvider())
      {
        myAes.BlockSize = 128;
        myAes.KeySize = 256;
        myAes.Padding = PaddingMode.PKCS7;
        myAes.Mode = CipherMode.CBC;
        myAes.Key = bKey;
        myAes.IV = bIV;

        // Create a encryptor to perform the stream transform.
        ICryptoTransform encryptor = myAes.CreateEncryptor(myAes.Key, myAes.IV);

        // Create the streams used for encryption.
        using (MemoryStream msEncrypt = new MemoryStream())
        {
          using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
          {
            csEncrypt.Write(data, 0, data.Length);
            // Closing the CryptoStream writes the final PKCS7-padded block into msEncrypt before
            // ToArray reads it; 20 input bytes give 32 bytes out, and 16 also give 32.
            csEncrypt.Close();
            msEncrypt.Flush();

            toret = msEncrypt.ToArray();
          }
        }
      }

      return toret;
    }

    public static byte[] Decrypt_legacy(byte[] data)
    {
      byte[] toret = null;
      byte[] key;

      using (var hashmd5 = new MD5CryptoServiceProvider())
      {
        // MD5 yields 16 bytes, a length Triple DES accepts as a key.
        key = hashmd5.ComputeHash(Encoding.UTF8.GetBytes(KEY_legacy));
        hashmd5.Clear();
      }

      using (var tdes = new TripleDESCryptoServiceProvider())
      {
        tdes.Key = key;
        tdes.Mode = CipherMode.ECB;
        tdes.Padding = PaddingMode.PKCS7;
        ICryptoTransform cTransform = tdes.CreateDecryptor();

        using (MemoryStream msDecrypt = new MemoryStream())
        {
          using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, cTransform, CryptoStreamMode.Write))
          {
            csDecrypt.Write(data, 0, data.Length);
            csDecrypt.Close();
            msDecrypt.Flush();

            toret = msDecrypt.ToArray();
          }
        }
      }

      return toret;
    }

    public static byte[] Decrypt(byte[] data)
    {
      byte[] bKey = Convert.FromBase64String(KEY);
      byte[] bIV = Convert.FromBase64String(IV);
      byte[] toret = null;
      // Rijndael is AES and is Block Size is 16 bytes
      using (AesCryptoServiceProvider myAes = new AesCryptoServiceProvider())
      {
        myAes.BlockSize = 128;
        myAes.KeySize = 256;
        myAes.Padding = PaddingMode.PKCS7;
        myAes.Mode = CipherMode.CBC;
        myAes.Key = bKey;
        myAes.IV = bIV;

        // Create a decryptor to perform the stream transform.
        ICryptoTransform decryptor = myAes.CreateDecryptor(myAes.Key, myAes.IV);

        // Create the streams used for decryption.
        using (MemoryStream msDecrypt = new MemoryStream())
        {
          using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write))
          {
            csDecrypt.Write(data, 0, data.Length);
            // Close runs the final transform and strips the padding; input not a multiple of 16
            // bytes, or with bad padding, throws here.
            csDecrypt.Close();
            msDecrypt.Flush();

            toret = msDecrypt.ToArray();
          }
        }
      }
      return toret;
    }

  }
}
