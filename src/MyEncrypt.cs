/*
 * Converts strings to and from Base64 text with DES, using a static key string and a static byte
 * array as IV; neither method throws, since any failure is caught and replaced by a fallback
 * return value.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.IO;
using System.Text;

class MyEncrypt
{

    private static string mEncryptKey = "KEY_HERE";//定义钥匙  
    static byte[] Keys = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };


    /// <summary>  
    /// DES加密  
    /// </summary>  
    public static string EncryptDES( string encryptString )
    {
        string m_strEncrypt = mEncryptKey;
        try
        {
            // Only the first eight characters of the key string form the DES key; a shorter string
            // makes Substring throw, and the catch returns the input unchanged.
            byte[] rgbKey = System.Text.Encoding.UTF8.GetBytes( m_strEncrypt.Substring( 0, 8 ) );
            byte[] rgbIV = Keys;
            byte[] inputByteArray = Encoding.UTF8.GetBytes( encryptString );
            DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream( mStream, dCSP.CreateEncryptor( rgbKey, rgbIV ), CryptoStreamMode.Write );
            cStream.Write( inputByteArray, 0, inputByteArray.Length );
            cStream.FlushFinalBlock();
            // With the provider's default PKCS7 padding the ciphertext fills whole 8-byte blocks,
            // so a 5-byte input gives 8 bytes and 12 Base64 characters.
            return System.Convert.ToBase64String( mStream.ToArray() );
        }
        catch
        {
            return encryptString;
        }
    }

    /// <summary>  
    /// DES解密  
    /// </summary>  
    public static string DecryptDES( string decryptString )
    {
        string m_strEncrypt = mEncryptKey;
        try
        {
            byte[] rgbKey = Encoding.UTF8.GetBytes( m_strEncrypt );
            byte[] rgbIV = Keys;
            byte[] inputByteArray = System.Convert.FromBase64String( decryptString );
            DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream( mStream, DCSP.CreateDecryptor( rgbKey, rgbIV ), CryptoStreamMode.Write );
            cStream.Write( inputByteArray, 0, inputByteArray.Length );
            cStream.FlushFinalBlock();
            return Encoding.UTF8.GetString( mStream.ToArray() );

        }
        catch
        {
            // Bad Base64, a wrong key or broken padding all end here and yield null, unlike
            // EncryptDES, which falls back to its input.
            return null;
        }
    }

}
