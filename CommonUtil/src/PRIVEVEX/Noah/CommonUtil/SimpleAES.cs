/*
 * Provides two kinds of reversible string encryption. Instances wrap AES: the constructor builds
 * default encryptor and decryptor transforms from the Key and Vector fields. Encrypt and Decrypt
 * use those transforms unless both a key and a vector are passed. Results travel either as
 * three-digit decimal byte strings or as a Base64 vector and ciphertext joined by a colon. The
 * static DoESmagic and UndoESmagic first require Common.ValidateCaller to succeed, then protect or
 * unprotect text with Windows DPAPI for the current user, using the Entropy bytes and Base64.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using log4net;
using PRIVEVEX.Noah.CommonUtil;
using System.Runtime.InteropServices;


namespace PRIVEVEX.Noah.CommonUtil
{
    public class SimpleAES { 
    	        
        /// <summary>
        /// Built once per instance and reused by every call that does not supply its own key and
        /// vector.
        /// </summary>
        private ICryptoTransform EncryptorTransform, DecryptorTransform;
        private UTF8Encoding UTFEncoder;

    public SimpleAES()
    {      
      AesCryptoServiceProvider aes = new AesCryptoServiceProvider();      
      EncryptorTransform = aes.CreateEncryptor(Key, Vector);      
      DecryptorTransform = aes.CreateDecryptor(Key, Vector);      
      UTFEncoder = new System.Text.UTF8Encoding();      
     }
    /// <summary>
    /// A new provider creates a fresh random key on each call; with the default key size, the key
    /// is 32 bytes.
    /// </summary>
    public static byte[] GenerateEncryptionKey()        
    {       
      AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
      aes.GenerateKey();
      return aes.Key;      
    }
    public static byte[] GenerateEncryptionVector()            
    {
      AesCryptoServiceProvider aes = new AesCryptoServiceProvider();      
      aes.GenerateIV();      
      return aes.IV;      
    }

    #region Encrypt/Decrypt methods
    public string EncryptToString(string TextValue, byte[] key = null, byte[] vector = null)
    {      
      return ByteArrToString(Encrypt(TextValue, key, vector));      
    }

    //Encrypts a string using the supplied key. Returns an array of bytes containing the encrypted data.
    public byte[] Encrypt(string TextValue, byte[] key = null, byte[] vector = null)
    {            
      //Translates our text value into a byte array.
      Byte[] bytes = UTFEncoder.GetBytes(TextValue);

      //Used to stream the data in and out of the CryptoStream.
      MemoryStream memoryStream = new MemoryStream();

      /*
       * We will have to write the unencrypted bytes to the stream,
       * then read the encrypted result back from the stream.
       */
      ICryptoTransform encryptorTransform = null;
      // If either the key or the vector is null, the instance transforms are used instead.
      if ((key != null) && (vector != null))
      {
        AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
        encryptorTransform = aes.CreateEncryptor(key, vector);
      }
      else
      {
         encryptorTransform = EncryptorTransform;
      }
      CryptoStream cryptostream = new CryptoStream(memoryStream, encryptorTransform, CryptoStreamMode.Write);

      cryptostream.Write(bytes, 0, bytes.Length);
      // FlushFinalBlock writes the padded last block, so the output length is the next multiple of
      // 16: 5 input bytes give 16, and 16 give 32. The stream must be flushed before it is read
      // back.
      cryptostream.FlushFinalBlock();

      //Read the encrypted bytes from the memory stream.
      memoryStream.Position = 0;
      byte[] encrypted = new byte[memoryStream.Length];
      memoryStream.Read(encrypted, 0, encrypted.Length);

      //Close both the MemoryStream and the CryptoStream.
      cryptostream.Close();
      memoryStream.Close();      
      return encrypted;
    }
    public string EncryptToBase64WithVector(string txt, byte[] key)
    {
      SimpleAES aes = new SimpleAES();
      byte[] vector = SimpleAES.GenerateEncryptionVector();
      byte[] enc = aes.Encrypt(txt, key, vector);
      // Each call uses a new random IV and puts it in front of the ciphertext. Base64 never
      // contains a colon, so the result splits back into exactly two parts.
      return Convert.ToBase64String(vector) + Separator + Convert.ToBase64String(enc);
    }

    // Decrypts a byte array into a string using the supplied key.
    public string DecryptString(string EncryptedString, byte[] key = null, byte[] vector = null)
    {      
      return Decrypt(StrToByteArray(EncryptedString), key, vector);
    }
    public string Decrypt(byte[] EncryptedValue, byte[] key = null, byte[] vector = null)
    {
      ICryptoTransform decryptorTransform = null;
      if ((key != null) && (vector != null))
      {
        AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
        decryptorTransform = aes.CreateDecryptor(key, vector);
      }
      else
      {
        decryptorTransform = DecryptorTransform; 
      }

      MemoryStream memoryStream = new MemoryStream();      
      CryptoStream cryptostream = new CryptoStream(memoryStream,decryptorTransform,CryptoStreamMode.Write);

      cryptostream.Write(EncryptedValue, 0, EncryptedValue.Length);
      // With a wrong key or damaged data, the padding check here usually throws a
      // CryptographicException.
      cryptostream.FlushFinalBlock();

      //Read the encrypted bytes from the memory stream.      
      memoryStream.Position = 0;
      byte[] decryptedBytes = new byte[memoryStream.Length];
      memoryStream.Read(decryptedBytes, 0, decryptedBytes.Length);
      memoryStream.Close();
      
      return UTFEncoder.GetString(decryptedBytes);
    }

    public string DecryptFromBase64WithVector(string encrytedBase64String, byte[] key)
    {
      SimpleAES aes = new SimpleAES();
      string[] splitVectorFromTxt = encrytedBase64String.Split(new char[] { Separator[0] });
      // Input with anything other than exactly one separator is rejected before any decoding.
      if (splitVectorFromTxt.Length != 2)
      {
        l.log.ErrorFormat("SimpleAES.DecryptFromBase64WithVector: Illegal input in string {0}", encrytedBase64String);
        throw new ArgumentException("Illegal input");
      }
      byte[] vector = Convert.FromBase64String(splitVectorFromTxt[0]);
      return aes.Decrypt(Convert.FromBase64String(splitVectorFromTxt[1]), key, vector);
    }

    //Converts a string containing encoded Int16 bytes to an array of bytes
    public byte[] StrToByteArray(string str)
    {      
      if (str.Length == 0)      
        throw new Exception("Invalid string value in StrToByteArray");

      byte val;      
      // Each byte takes three digits, so the length should be a multiple of 3; otherwise the last
      // Substring runs past the end and throws. "007042200" gives {7, 42, 200}, and a group above
      // 255 makes byte.Parse throw.
      byte[] byteArr = new byte[str.Length / 3];      
      int i = 0;      
      int j = 0;      
      do      
      {        
        val = byte.Parse(str.Substring(i, 3));          
        byteArr[j++] = val;          
        i += 3;         
      }      
      while (i < str.Length);

      return byteArr;
    }
    //same comment as above.  Normally the conversion would use an ASCII encoding in the byte array.
    public string ByteArrToString(byte[] byteArr)
    {      
      byte val;      
      string tempStr = "";      
      // Pads each byte to three decimal digits, so {7, 42, 200} becomes "007042200" and the text
      // is always three times the byte count.
      for (int i = 0; i <= byteArr.GetUpperBound(0); i++)      
      {        
        val = byteArr[i];          
        if (val < (byte)10)          
          tempStr += "00" + val.ToString();          
        else          
          if (val < (byte)100)            
            tempStr += "0" + val.ToString();            
          else              
            tempStr += val.ToString();                 
      }
      return tempStr;
    }

    public static string DoESmagic(string input)
    {
      if (!global::CommonUtil.Common.ValidateCaller())
        return null;

      // Every exception is caught, so null means either a refused caller or a failed protection.
      try
      {
        var securedString = ToSecureString(input);
        return EncryptString(securedString);
      }
      catch (Exception)
      {
        l.log.ErrorFormat("SimpleAES.DoESmagic: Failed");
      }
      return null;
    }

    public static string UndoESmagic(string input)
    {
      if (!global::CommonUtil.Common.ValidateCaller())
        return null;

      try
      {
        // Resolves to the private static DPAPI overload rather than the public instance one,
        // because that overload needs no default arguments. It turns any failure into an empty
        // SecureString, so bad input yields an empty string here rather than null.
        var securedString = DecryptString(input);
        return ToManagedString(securedString);
      }
      catch
      {
        l.log.ErrorFormat("SimpleAES.UndoESmagic: Failed");
      }
      return null;
    }

    private static readonly String Separator = ":";
    /// <summary>
    /// The same bytes must be passed to Protect and Unprotect; changing them makes all earlier
    /// output unreadable.
    /// </summary>
    private static readonly byte[] Entropy = System.Text.Encoding.Unicode.GetBytes(@"ENTROPY_PLACEHOLDER");

    static string EncryptString(System.Security.SecureString input)
    {
      // CurrentUser scope means only the same Windows user can unprotect the result. The text goes
      // in as UTF-16 bytes, which DecryptString reads back the same way.
      byte[] encryptedData = System.Security.Cryptography.ProtectedData.Protect(
         System.Text.Encoding.Unicode.GetBytes(ToManagedString(input)),
          Entropy,
         DataProtectionScope.CurrentUser);
      return Convert.ToBase64String(encryptedData);
    }

    static System.Security.SecureString DecryptString(string encryptedData)
    {
      try
      {
        byte[] decryptedData = System.Security.Cryptography.ProtectedData.Unprotect(
            Convert.FromBase64String(encryptedData),
            Entropy,
            DataProtectionScope.CurrentUser);
        return ToSecureString(System.Text.Encoding.Unicode.GetString(decryptedData));
      }
      catch
      {
        return new System.Security.SecureString();
      }
    }

    static System.Security.SecureString ToSecureString(string input)
    {
      System.Security.SecureString secure = new System.Security.SecureString();
      foreach (char c in input)
      {
        secure.AppendChar(c);
      }
      secure.MakeReadOnly();
      return secure;
    }

    static string ToManagedString(System.Security.SecureString input)
    {
      IntPtr unmanagedString = IntPtr.Zero;
      try
      {
        unmanagedString = Marshal.SecureStringToBSTR(input);
        return Marshal.PtrToStringBSTR(unmanagedString);
      }
      finally
      {
        // Runs even if the conversion throws, zeroing and freeing the unmanaged copy of the text.
        Marshal.ZeroFreeBSTR(unmanagedString);
      }
    }
    #endregion  

    #region Member vars
    //Key (32 bytes) and vector (16 bytes) to be supplied at deployment.
    private byte[] Key = new byte[32];
    /// <summary>
    /// Instance field initializers run before the constructor body even though they are declared
    /// last, so the constructor always gets a 32-byte Key and a 16-byte Vector.
    /// </summary>
    private byte[] Vector = new byte[16];
    #endregion
  }
          
}
