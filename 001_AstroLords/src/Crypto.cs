/*
 * Creates RSA key pairs as XML strings, signs the ASCII bytes of a string with SHA1 under the
 * private key, and checks such signatures with the public key. Signatures travel as lowercase hex
 * text, produced by ByteArrayToString and parsed back by StringToByteArray. Test runs one full
 * round trip and logs the outcome. Signing returns null on a CryptographicException, and
 * verification returns false on any exception.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

public class Crypto {
	
   public static void Test() 
   {
      try 
	  {
          string dataString = "Data to Sign";

          string privateKey;
          string publicKey;
          GenerateKeys(out privateKey, out publicKey);

         //Hash and sign the data. Pass a new instance of SHA1CryptoServiceProvider
         //to specify the use of SHA1 for hashing.
         string signedString = HashAndSignBytes(dataString, privateKey);

         //Verify the data and display the result to the 
         //console.
         if(VerifySignedHash(dataString, signedString, publicKey))
		 {
             Debug.Log("The data was verified.");
         }
         else
		 {
             Debug.Log("The data does not match the signature.");
         }
      }
      catch
      {
          Debug.Log("The data was not signed or verified");
      }
   }

    public static void GenerateKeys(out string privatekey, out string publickey)
    {
        // Each call builds a new provider with its default key size, so each call yields a fresh,
        // unrelated key pair.
        RSACryptoServiceProvider provider = new RSACryptoServiceProvider();

        // Passing true exports the private parameters as well; false exports only the public
        // modulus and exponent.
        privatekey = provider.ToXmlString(true);
        publickey = provider.ToXmlString(false);
    }

    public static string HashAndSignBytes(string dataString, string privatekey)
    {
        try {
            // ASCII turns non-ASCII characters into '?', so signer and verifier must encode the
            // same way for signatures to match.
            ASCIIEncoding ByteConverter = new ASCIIEncoding();
            
            byte[] DataToEncrypt = ByteConverter.GetBytes(dataString);

            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            provider.FromXmlString(privatekey);

         //Hash and sign the data. Pass a new instance of SHA1CryptoServiceProvider
         //to specify the use of SHA1 for hashing.
            byte[] signedBytes = provider.SignData(DataToEncrypt, new SHA1CryptoServiceProvider());
			string str = ByteArrayToString(signedBytes);
            return str;
      }
      catch(CryptographicException e) 
	  {
          Debug.Log(e.Message);
          // A null result makes a later VerifySignedHash call throw inside its try, so it reports
          // false.
          return null;
      }
    }
	
	public static bool VerifySignedHash(string stringToVerify, string signature, string publickey)
	{
		try 
		{
			Debug.Log(string.Format("stringToVerify = {0}, signature = {1}, publickey = {2}", stringToVerify, signature, publickey));
	        ASCIIEncoding byteConverter = new ASCIIEncoding();
	        byte[] dataToVerify = byteConverter.GetBytes(stringToVerify);

	        RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
	        provider.FromXmlString(publickey);

	        byte[] signedBytes = StringToByteArray(signature);

	        // VerifyData hashes the data with SHA1 and checks it against the decoded signature.
	        return provider.VerifyData(dataToVerify, new SHA1CryptoServiceProvider(), signedBytes);
	    }
		catch
		{
			// Any failure, such as bad key XML, malformed hex or null input, is reported as a
			// failed check instead of propagating.
			return false;
		}
	}

	public static string ByteArrayToString(byte[] ba)
	{
	  // Each byte becomes two lowercase hex digits, e.g. {0x0A, 0xFF} gives "0aff".
	  StringBuilder hex = new StringBuilder(ba.Length * 2);
	  foreach (byte b in ba)
	    hex.AppendFormat("{0:x2}", b);
	  return hex.ToString();
	}

	/// <summary>
	/// Reads the text as pairs of base-16 digits, e.g. "0aff" gives {10, 255}; it expects an even
	/// length.
	/// </summary>
	public static byte[] StringToByteArray(String hex)
	{
	  int NumberChars = hex.Length;
	  byte[] bytes = new byte[NumberChars / 2];
	  for (int i = 0; i < NumberChars; i += 2)
	    bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
	  return bytes;
	}
}
