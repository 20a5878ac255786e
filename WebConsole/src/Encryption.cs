/*
 * Creates RSA key pairs for login, checks credentials, and encodes or decodes passwords and other
 * values. C5010 makes a key pair, writes the full pair to an XML file under the application's XML
 * folder, and returns the public exponent and modulus as hex together with a file token. The
 * client sends back the hex ciphertexts and that token, and C5020 loads the file, decrypts
 * username and password, and deletes the file. It then compares them with the configured
 * credentials, decoded through WebAGSReg, and returns an encoded machine name. The szKeyPair field
 * is shared between these calls.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Security.Cryptography;
using System.Text;
using VALNEVO_WEB_AGS_REGLib;
using System.IO;

public class Encryption : IDisposable
{
    /// <summary>
    /// Logger shared by every method for trace, parameter and error output.
    /// </summary>
    Logger objLog = new Logger();
    /// <summary>
    /// Left false, so every RSA Encrypt/Decrypt here uses PKCS#1 v1.5 padding, and C6010 uses the
    /// matching overhead figure.
    /// </summary>
    private bool bOptimalAsymmetricEncryptionPadding = false;
    /// <summary>
    /// C6030 reduces the millisecond value modulo this limit, and C6050 stops decoding when a
    /// three-digit code is above it.
    /// </summary>
    private const int ENCRYPT_KEY_LIMIT = 256;
    /// <summary>
    /// XOR mask applied to the per-call key, so that the key can travel as the first token of the
    /// encoded text.
    /// </summary>
    private const int ENCRYPT_KEY_VALUE = 122;
    /// <summary>
    /// With ENCRYPT_KEY_MIN this bounds the band of keys that C6030 shifts up by this same amount.
    /// </summary>
    private const int ENCRYPT_KEY_MAX = 128;
    private const int ENCRYPT_KEY_MIN = 32;
    /// <summary>
    /// Instance state that C5010 and C5020 both overwrite, so one instance should follow a single
    /// key-exchange flow at a time.
    /// </summary>
    private string szKeyPair; // Store Public and Private Key pair during session

	public Encryption()
	{
	}

    /// <summary>
    /// To Get the Public Key from the Public and Private Key Pair
    /// </summary>
    /// <returns></returns>
    public string C5010_GetPublicKey()
    {
        // Uses the provider's default key size. On success it returns
        // "EXPONENTHEX,MODULUSHEX|||token", where the token after the ||| is what C5020 needs as
        // IN_szUniqueDateTime to find the key file. Any exception is logged and an empty string is
        // returned.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C5010_GetPublicKey");

        string szPublicKey = string.Empty;
        StreamWriter objStreamWriter = null;
        RSACryptoServiceProvider objRSACryptoServiceProvider = null;

        try
        {
            // Initialize instance
            objRSACryptoServiceProvider = new RSACryptoServiceProvider();

            string szExecutionPath = AppDomain.CurrentDomain.BaseDirectory;
            // The key folder is fixed relative to the application base directory, and C5020
            // rebuilds this same path to find the file.
            szExecutionPath = szExecutionPath + "\\XML";

            // Creating an XML folder
            if (!Directory.Exists(szExecutionPath))
            {
                Directory.CreateDirectory(szExecutionPath);
            }

            // Create a new Key Pair
            szKeyPair = objRSACryptoServiceProvider.ToXmlString(true);

            // DateTime.ToString("s") gives the pattern yyyy-MM-ddTHH:mm:ss, and removing '-', ':'
            // and 'T' leaves 14 digits. The 32-character "N" GUID appended next keeps two requests
            // in the same second from sharing a file.
            DateTime date = DateTime.Now;
            string filename = date.ToString("s");
            filename = filename.Replace("-", "");
            filename = filename.Replace(":", "");
            filename = filename.Replace("T", "");
            filename = filename + Guid.NewGuid().ToString("N");

            // Writing the Key Pair into an XML File
            using (objStreamWriter = File.CreateText(szExecutionPath + "\\" + filename + "_PublicPrivateKey.xml"))
            {
                // The text written is ToXmlString(true), so the file holds the private parameters
                // needed later for decryption.
                objStreamWriter.Write(szKeyPair);
            }

	        // Passing false exports only the public parameters, so the private key never reaches
	        // the returned string.
	        RSAParameters objRSAParameters = objRSACryptoServiceProvider.ExportParameters(false);     
	        
            // Get only Public Key
            szPublicKey = C5040_ToHexString(objRSAParameters.Exponent) + "," + C5040_ToHexString(objRSAParameters.Modulus)+"|||"+filename;

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "OUT_szKeyToSend", szPublicKey);
        }
        catch (Exception objException)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in C5010_GetPublicKey");
        }
        finally
        {
            objStreamWriter = null;
            objRSACryptoServiceProvider = null;
        }

        return szPublicKey;
    }

    /// <summary>
    /// This Method is used to validate the user credentials
    /// </summary>
    /// <param name="IN_szUsername">Username to be verified</param>
    /// <param name="IN_szPassword">Password to be verified</param>
    /// <param name="IN_szMachineName">Machinename to be encrypted</param>
    /// <returns>Encrypted Machinename</returns>
    public string C5020_ValidateUser(string IN_szUsername, string IN_szPassword, string IN_szMachineName, string IN_szUniqueDateTime)
    {
        // IN_szUsername and IN_szPassword must be hex strings of RSA ciphertext made with the
        // public key from C5010. The method returns the encoded machine name when both credentials
        // match, and the literal "Invalid User" otherwise or on error.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C5020_ValidateUser");

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szUsername", IN_szUsername);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szPassword", IN_szPassword);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szMachineName", IN_szMachineName);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szUniqueDateTime", IN_szUniqueDateTime);

        bool blIsValid = false;
        bool blIsDigitsOnly = false;

        StreamReader file = null;

        RSACryptoServiceProvider objRSACryptoServiceProvider = null;

        WebAGSReg objAGSRegDll = null;
        string szUsername = string.Empty;
        string szPassword = string.Empty;
        string szEncryptedData = string.Empty;
        string szKeyFilePath = string.Empty;

        // Get the decrypted values
        try
        {
            objRSACryptoServiceProvider = new RSACryptoServiceProvider();
            string szExecutionPath = AppDomain.CurrentDomain.BaseDirectory;
            string szKeyFolder = Path.GetFullPath(szExecutionPath + "\\XML");
            // GetFullPath resolves any ".." segments in the token, so the directory check below
            // compares the real target folder.
            szExecutionPath = Path.GetFullPath(szExecutionPath + "\\XML\\" + IN_szUniqueDateTime + "_PublicPrivateKey.xml");

            // The key pair file must be located directly in the XML folder
            if (!string.Equals(Path.GetDirectoryName(szExecutionPath), szKeyFolder, StringComparison.OrdinalIgnoreCase))
            {
                // For example, a token of "..\x" resolves to the base directory rather than the
                // XML folder, so it is rejected before any file is read.
                throw new ArgumentException("Key file is not located in the key folder", "IN_szUniqueDateTime");
            }

            
                // Set only after the folder check passes, so the finally block can delete only a
                // file inside the XML folder.
                szKeyFilePath = szExecutionPath;
                using (file = new StreamReader(szExecutionPath))
                {
                    // The file text replaces the szKeyPair field, so any pair left there by an
                    // earlier C5010 call is lost.
                    szKeyPair = file.ReadToEnd();
                }

                // Load Key from string into the RSA Parameters
                objRSACryptoServiceProvider.FromXmlString(szKeyPair);

                // Decrypting the data
                szUsername = System.Text.Encoding.UTF8.GetString(objRSACryptoServiceProvider.Decrypt(C5050_ToHexByte(IN_szUsername), false));
                // Decrypt(..., false) expects PKCS#1 v1.5 ciphertext. If either decryption throws,
                // the value not yet assigned stays string.Empty and validation still runs with it.
                szPassword = System.Text.Encoding.UTF8.GetString(objRSACryptoServiceProvider.Decrypt(C5050_ToHexByte(IN_szPassword), false));
        }
        catch (System.Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error on decrypt username and password in C5020_ValidateUser");
        }
        finally
        {
            file = null;
            objRSACryptoServiceProvider = null;

            // Delete the public and private key pair, whether or not decryption completed
            if (!string.IsNullOrEmpty(szKeyFilePath) && File.Exists(szKeyFilePath))
            {
                try
                {
                    // Deleting the file makes each token single use: a repeated call with the same
                    // token finds no file, the read throws, and both credentials stay empty.
                    File.Delete(szKeyFilePath);
                }
                catch (Exception exDelete)
                {
                    objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, exDelete, "Error on delete key pair in C5020_ValidateUser");
                }
            }
        }

        // Validate the user
        try
        {
            objAGSRegDll = new WebAGSRegClass();

            // The configured values are stored encoded, so both are decoded before they are
            // compared.
            string sDefaultUser = ConfigurationManager.AppSettings["USER_NAME"];
            string sDefaultPwd = ConfigurationManager.AppSettings["PASSWORD"];

            // Decrypt the decrypted data into normal string
            sDefaultUser = objAGSRegDll.GetDecodedSQLPswd(sDefaultUser).ToString();
            sDefaultPwd = objAGSRegDll.GetDecodedSQLPswd(sDefaultPwd).ToString();

            // Validate Username
            if (szUsername.ToUpper() == sDefaultUser.ToUpper())
            {
                // The username match ignores case because both sides are upper-cased. The password
                // check below is an exact comparison and also requires this flag.
                blIsValid = true;
            }

            // Validate Password
            if (blIsValid && szPassword == sDefaultPwd)
            {
                blIsValid = true;
            }
            else
            {
                // Reached when either the username or the password failed to match.
                blIsValid = false;
            }

            if (blIsValid)
            {
                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Encrypt Machine Name for Key");

                // Encoding is repeated until the result, with backslashes and braces removed, is
                // digits only. For example, "{\158\133\134}" passes as "158133134". The loop has
                // no attempt limit.
                while (!blIsDigitsOnly)
                {
                    //Encrypt the Machine Name
                    szEncryptedData = objAGSRegDll.GetEncodedSQLPswd(IN_szMachineName).ToString();

                    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szEncryptedData", szEncryptedData);

                    if (C6050_IsDigitsOnly(szEncryptedData.Replace("\\", "").Replace("{", "").Replace("}", "")))
                    {
                        blIsDigitsOnly = true;
                    }
                }
            }
            else
            {
                // The same literal marks both a credential mismatch and an exception in the catch
                // below, so callers cannot tell the two apart.
                szEncryptedData = "Invalid User";
            }
        }
        catch (System.Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error on Encrypt Key in C5020_ValidateUser");
            szEncryptedData = "Invalid User";
        }
        finally
        {
            objAGSRegDll = null;
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "Encrypted String", szEncryptedData);

        return szEncryptedData;
    }

    /// <summary>
    /// This Method is used to Decrypt a given string using AGS DLL
    /// </summary>
    /// <param name="IN_szEncryptedString">Encrypted text which need to be decrypted</param>
    /// <returns>Decrypted value</returns>
    public string C5000_DecryptUsingDll(string IN_szEncryptedString)
    {
        // The input is the default result, so if the COM call throws, the caller gets the input
        // back unchanged.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C5000_DecryptUsingDll");

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szEncryptedString", IN_szEncryptedString);

        string szReturn = IN_szEncryptedString; // Defaultly pass the same value until dll fail

        WebAGSReg objAGSRegDll = null;

        try
        {
            objAGSRegDll = new WebAGSRegClass();
            szReturn = objAGSRegDll.GetDecodedSQLPswd(IN_szEncryptedString).ToString();
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in C5000_DecryptUsingDll");
        }
        finally
        {
            objAGSRegDll = null;
        }

        // Only a mask is logged for the result, so the decoded value never reaches the log.
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szReturn", "********");

        return szReturn;
    }

    /// <summary>
    /// This method is used to validate the encrypted Key using server configured machine name and return the security key for client
    /// </summary>
    /// <param name="IN_szKey">Key which is obtained from client side after validating login</param>
    /// <returns>Return true or false of key validation</returns>
    public bool C5030_ValidateKey(string IN_szKey,string IN_szMachineName)
    {
        // Decodes both arguments through C5000 and treats the key as valid only when the two
        // decoded strings are exactly equal. Because C5000 returns its input when decoding fails,
        // the comparison then uses the raw strings.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C5030_ValidateKey");

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szKey", IN_szKey);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szMachineName", IN_szMachineName);

        bool blIsValid = false;

        string szKey=string.Empty;
        string szEncryptedKey = IN_szKey;

        string szMachineName=string.Empty;
        //Decrypting Key         
        try
        {
            // A null IN_szKey or IN_szMachineName throws here, which the catch turns into a false
            // result.
            szKey = this.C5000_DecryptUsingDll(szEncryptedKey.ToString());
            szMachineName = this.C5000_DecryptUsingDll(IN_szMachineName.ToString());

            // Validate Machine name
            if (szKey == szMachineName)
            {
                blIsValid = true;
            }
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szKey", szKey);
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szMachineName", szMachineName);
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in C5030_ValidateKey");
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "Key Validation", blIsValid.ToString());


        return blIsValid;
    }

    /// <summary>
    /// This method is used to convert byte to stirng
    /// </summary>
    /// <returns></returns>
    private string C5040_ToHexString(byte[] IN_byteValue)
    {
        // Produces uppercase hex, two characters per byte with the high nibble first. For example,
        // the bytes 01 00 01 become "010001".
        int iCount = 0;
        int iPosition = 0;
        int iLength = IN_byteValue.Length;
        char[] hexChars;
        char[] c = new char[iLength * 2];

        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C5040_ToHexString");

        hexChars = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
        while (iCount < iLength)
        {
            byte b = IN_byteValue[iCount++];
            // b / 16 selects the high nibble and b % 16 the low one. For example, 0xAF (175) gives
            // 10 → 'A' and 15 → 'F'.
            c[iPosition++] = hexChars[b / 0x10];
            c[iPosition++] = hexChars[b % 0x10];
        }
        return new string(c, 0, c.Length);
    }

    /// <summary>
    /// This method is used to convert string to user defined hexa byte.
    /// </summary>
    /// <param name="IN_szString">String that need to be converted as bytes</param>
    /// <returns>Return byte value</returns>
    private byte[] C5050_ToHexByte(string IN_szString)
    {
        byte[] bytes = new byte[IN_szString.Length / 2];
        bytes = new byte[IN_szString.Length / 2]; ;

        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C5050_ToHexByte");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szstring", IN_szString);

        for (int x = 0, i = 0; i < IN_szString.Length; x++, i++)
        {
            // Both cases of hex letters are accepted: 'a' (0x61) minus 0x57 and 'A' (0x41) minus
            // 0x37 both give 10, and digits minus 0x30 give 0–9.
            byte b = (byte)IN_szString[i];
            if (b > 0x60)
                b -= 0x57;
            else if (b > 0x40)
                b -= 0x37;
            else
                b -= 0x30;
            // ++i takes the second character of the pair in the same pass, so each iteration fills
            // one byte. An odd-length string reads past its end and throws
            // IndexOutOfRangeException.
            byte b2 = (byte)IN_szString[++i];
            if (b2 > 0x60)
                b2 -= 0x57;
            else if (b2 > 0x40)
                b2 -= 0x37;
            else
                b2 -= 0x30;
            // For example, "1f" gives 1 << 4 plus 15, which is 0x1F (31).
            bytes[x] = (byte)((b << 4) + b2);
        }
        return bytes;
    }

    /// <summary>
    /// This method is used to get byte value of string
    /// </summary>
    /// <param name="IN_szString">String to be converted as byte array</param>
    /// <returns>Return converted byte array</returns>
    private byte[] C5060_GetBytes(string IN_szString)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C5060_GetBytes");

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szString", IN_szString);

        // Copies the raw UTF-16 code units, two bytes per char, in memory order; on a
        // little-endian machine "A" becomes 0x41, 0x00.
        byte[] bytes = new byte[IN_szString.Length * sizeof(char)];
        System.Buffer.BlockCopy(IN_szString.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    private string C5070_Encrypt(string IN_szText, string IN_szPublicKeyXml, int IN_iKeySize)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C5070_Encrypt");

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szText", "********");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szpublicKeyXml", IN_szPublicKeyXml);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iKeySize", IN_iKeySize.ToString());


        // The text is UTF-8 encoded before RSA, and the ciphertext is returned as Base64; C5090
        // reverses both steps.
        byte[] bData = C5080_EncryptByteArray(System.Text.Encoding.UTF8.GetBytes(IN_szText), IN_szPublicKeyXml, IN_iKeySize);
        return Convert.ToBase64String(bData);
    }

    private byte[] C5080_EncryptByteArray(byte[] IN_byteData, string IN_szPublicKeyXml, int IN_iKeySize)
    {
        // The length limit comes from the requested key size, not from the key in the XML, and it
        // is computed before the argument checks.
        int iMaxLength = C6010_GetMaxDataLength(IN_iKeySize);

        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C5080_EncryptByteArray");

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_byteData", IN_byteData.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szPublicKeyXml", IN_szPublicKeyXml);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iKeySize", IN_iKeySize.ToString());

        if (IN_byteData == null || IN_byteData.Length == 0)
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Data are empty");
            throw new ArgumentException("Data are empty", "data");
        }
        if (IN_byteData.Length > iMaxLength)
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Maximum data length is " + iMaxLength);
            
            throw new ArgumentException(string.Format("Maximum data length is {0}", iMaxLength), "data");
        }
        if (!C6020_IsKeySizeValid(IN_iKeySize))
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Key size is not valid");
            throw new ArgumentException("Key size is not valid", "keySize");
        }

        if (string.IsNullOrEmpty(IN_szPublicKeyXml))
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Key is null or empty");
            throw new ArgumentException("Key is null or empty", "publicKeyXml");
        }

        // The size passed to the constructor sets up a provider whose key FromXmlString then
        // replaces, so the effective key is the one in the XML.
        using (var provider = new RSACryptoServiceProvider(IN_iKeySize))
        {         

            provider.FromXmlString(IN_szPublicKeyXml);

            return provider.Encrypt(IN_byteData, bOptimalAsymmetricEncryptionPadding);
        }
    }
    private string C5090_Decrypt(string IN_szText, string IN_szPublicAndPrivateKeyXml, int IN_iKeySize)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C5090_Decrypt");

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szText", IN_szText);
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szPublicAndPrivateKeyXml", "********");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iKeySize", IN_iKeySize.ToString());

        // Expects Base64 input such as C5070 produces, and returns UTF-8 text.
        var bData = C6000_DecryptByteArray(Convert.FromBase64String(IN_szText), IN_szPublicAndPrivateKeyXml, IN_iKeySize);
        return System.Text.Encoding.UTF8.GetString(bData);
    }

    /// <summary>
    /// This is used to decrypt byte data using RSA algorithm
    /// </summary>
    /// <param name="IN_byteData">Element data to be decrypted</param>
    /// <param name="IN_szPublicAndPrivateKeyXml">Key to be used for decryption.</param>
    /// <param name="IN_iKeySize">Size of Key in bits</param>
    /// <returns></returns>
    private byte[] C6000_DecryptByteArray(byte[] IN_byteData, string IN_szPublicAndPrivateKeyXml, int IN_iKeySize)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C6000_DecryptByteArray");

        if (IN_byteData == null || IN_byteData.Length == 0)
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Data are empty");
            throw new ArgumentException("Data are empty", "data");
        }

        if (!C6020_IsKeySizeValid(IN_iKeySize))
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Key size is not valid");
            throw new ArgumentException("Key size is not valid", "keySize");
        }
        if (string.IsNullOrEmpty(IN_szPublicAndPrivateKeyXml))
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Key is null or empty");
            throw new ArgumentException("Key is null or empty", "publicAndPrivateKeyXml");
        }

        using (var provider = new RSACryptoServiceProvider(IN_iKeySize))
        {
            provider.FromXmlString(IN_szPublicAndPrivateKeyXml);
            // The XML must include the private parameters, or Decrypt fails.
            return provider.Decrypt(IN_byteData, bOptimalAsymmetricEncryptionPadding);
        }
    }

    /// <summary>
    /// This method is used to get the maximum data length for a given key size
    /// </summary>
    /// <param name="IN_iKeySize">Key size in bits</param>
    /// <returns>Max data length in int</returns>
    private int C6010_GetMaxDataLength(int IN_iKeySize)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C6010_GetMaxDataLength");

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iKeySize", IN_iKeySize.ToString());

        if (bOptimalAsymmetricEncryptionPadding)
        {
            // Worked example for a 1024-bit key: (1024 - 384) / 8 = 80, so this branch gives 87.
            return ((IN_iKeySize - 384) / 8) + 7;
        }
        // For a 1024-bit key this gives 80 + 37 = 117, which is the 128-byte modulus minus the 11
        // bytes of PKCS#1 v1.5 padding.
        return ((IN_iKeySize - 384) / 8) + 37;
    }

    /// <summary>
    /// This method is used to validate whether a given key ksize is valid
    /// </summary>
    /// <param name="IN_iKeySize">Key size in bits</param>
    /// <returns>True on success or false on fail</returns>
    private bool C6020_IsKeySizeValid(int IN_iKeySize)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C6020_IsKeySizeValid");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iKeySize", IN_iKeySize.ToString());

        // Accepts 384 to 16384 bits in steps of 8; for example, 1024 passes and 1020 fails.
        return IN_iKeySize >= 384 && IN_iKeySize <= 16384 && IN_iKeySize % 8 == 0;
    }

    public string C6030_EncryptPass(string IN_szText)
    {
        // Output has the form "{\kkk\ccc...}": kkk is the key XOR 122 and each ccc is one
        // character XOR the key, padded to at least three digits. Null input, or input shorter
        // than two characters, returns an empty string.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C6030_EncryptPass");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szText", "********");

        char[] cText;
        int iCount;
        int iKey;
        int iChar;
        int iLength;
        int iVal;
        string szEncryptedPass = "";
        string szEncryptedValue;
        szEncryptedValue = "";

        try
        {
            // Get the length
            iLength = IN_szText.Length;

            if (iLength > 1)
            {
                cText = IN_szText.ToCharArray();

                iVal = System.DateTime.Now.Millisecond;
                // Millisecond values run from 0 to 999, so after the modulo the key is 0–255.
                iKey = iVal % ENCRYPT_KEY_LIMIT; // iVal is used to handle the argument overflow issue.

                // Keys 33–127 are lifted by 128, so final keys fall in 0–32 or 128–255. For
                // example, millisecond 100 gives 228, while 500 gives 244 and stays 244.
                if (iKey < ENCRYPT_KEY_MAX && iKey > ENCRYPT_KEY_MIN)
                {
                    iKey += ENCRYPT_KEY_MAX;
                }

                szEncryptedValue = "{\\";
                // For example, with key 228 the header is 228 ^ 122 = 158, and "ab" then encodes
                // to "{\158\133\134}".
                szEncryptedValue = szEncryptedValue + ((ushort)(iKey ^ ENCRYPT_KEY_VALUE)).ToString("000");
                

                // Encrypt the Account name data
                for (iCount = 0; iCount < iLength; iCount++)
                {
                    iChar = cText[iCount];
                    // For example, 'a' (97) ^ 228 = 133 and 'b' (98) ^ 228 = 134.
                    szEncryptedValue = szEncryptedValue + "\\" + ((ushort)(iChar ^ iKey)).ToString("000");
                }

                szEncryptedValue += "}";

                szEncryptedPass = szEncryptedValue;
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in Encryptpass");
        }

        return szEncryptedPass;
    }

    public string C6060_DecryptPass(string IN_szPassword)
    {
        char[] cPassword;
        int iCount, iKey, iChar;
        string szPassword;
        string szDecryptedPass = "";
        szPassword = "";

        // Works on raw characters, not on "\ddd" text. The first char XOR 122 restores the key,
        // and each later char XOR the key restores the text. For example, chars 158, 133, 134 give
        // key 228, then "ab".
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C6060_DecryptPass");

        try
        {
            // An empty input returns empty. A null input passes this test, throws at ToCharArray,
            // and is caught, so it also returns an empty string.
            if (IN_szPassword != "")
            {
                // Split the encrypted password as array of characters
                cPassword = IN_szPassword.ToCharArray();

                iChar = Convert.ToInt32(cPassword[0]);
                iKey = iChar ^ ENCRYPT_KEY_VALUE; // Get the key used for the encryption

                // Decrypt the password using ^ operator with respect to key.
                for (iCount = 1; iCount < cPassword.Length; iCount++)
                {
                    iChar = Convert.ToInt32(cPassword[iCount]);
                    szPassword = szPassword + (char)(iChar ^ iKey);
                }
            }

            szDecryptedPass = szPassword;
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in DecryptPass");
        }
        return szDecryptedPass;
    }

    public string C6050_DecodePass(string IN_szPassword)
    {
        // Drops the first and last characters, normally the braces, and turns each backslash
        // followed by three digits into the char with that code. All other characters are copied
        // as they are. For example, "{\158\133\134}" yields chars 158, 133, 134, which
        // C6060_DecryptPass can then turn back into text.
        string szPwd = "";
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C6050_DecodePass");
        try
        {
            string szChar;
            string szReturn = "";
            int iDecimal;
            // Input shorter than two characters makes Substring throw, and the catch returns an
            // empty string.
            int iLen = IN_szPassword.Length - 2;
            // Get the encoded password removing the paranethesis and "\"(backslash) symbols
            IN_szPassword = IN_szPassword.Substring(1, iLen);

            if (!string.IsNullOrEmpty(IN_szPassword))
            {
                iLen = IN_szPassword.Length - 1;
                for (int Count = 0; Count <= iLen; Count++)
                {
                    szChar = IN_szPassword.Substring(Count, 1);

                    // See whether the "\" is encoded specific or not. If "\" symbol then its encoded specific.
                    if (szChar != "\\")
                    {
                        szReturn = szReturn + IN_szPassword.Substring(Count, 1);
                    }
                    else // else symbol is encoded
                    {
                        // Fewer than three characters follow the backslash, so it cannot start a
                        // code and is kept literally.
                        if (Count + 3 > iLen)
                        {
                            szReturn = szReturn + IN_szPassword.Substring(Count, 1); // Append the value as normal character
                        }
                        else if ((!C6050_IsDigitsOnly(IN_szPassword.Substring(Count + 1, 1)))
                            || (!C6050_IsDigitsOnly(IN_szPassword.Substring(Count + 2, 1)))
                            || (!C6050_IsDigitsOnly(IN_szPassword.Substring(Count + 3, 1))))
                        {
                            // If we get non numeric char after "\"(symbol), then need to consider as normal character
                            szReturn = szReturn + IN_szPassword.Substring(Count, 1); // Append the value as normal character
                        }
                        else
                        {
                            szChar = "";
                            szChar = IN_szPassword.Substring(Count + 1, 1);
                            szChar = szChar + IN_szPassword.Substring(Count + 2, 1);
                            szChar = szChar + IN_szPassword.Substring(Count + 3, 1);

                            iDecimal = Int32.Parse(szChar);
                            // A code above 256 ends decoding early, and the characters gathered so
                            // far are still returned; 256 itself is accepted.
                            if (iDecimal > ENCRYPT_KEY_LIMIT)
                                break;
                            else
                                szReturn = szReturn + Convert.ToChar(iDecimal);

                            // Skips the three digits just consumed; the loop's Count++ then moves
                            // to the next character.
                            Count = Count + 3;
                        }
                    }
                }
                szPwd = szReturn;
            }
        }
        catch (System.Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in C6050_DecodePass");
        }
        return szPwd;
    }

    private bool C6040_IsNumeric(string IN_szValue)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C6040_IsNumeric");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szValue", IN_szValue);

        float fNum;
        // float.TryParse uses the current culture, so decimal separators and signs follow it.
        bool ret = float.TryParse(IN_szValue, out fNum);

        return ret;
    }

    private bool C6050_IsDigitsOnly(string IN_szValue)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C6050_IsDigitsOnly");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szValue", IN_szValue);


        Boolean blIsDigitOnly = true;
        // A null or blank value is not digits only
        if (string.IsNullOrEmpty(IN_szValue))
        {
            blIsDigitOnly = false;
        }
        else
        {
            foreach (char c in IN_szValue)
            {
                // char.IsDigit accepts any Unicode decimal digit, not only ASCII 0–9.
                if (!char.IsDigit(c))
                {
                    blIsDigitOnly = false;
                    break;
                }
            }
        }
        return blIsDigitOnly;
    }

    /// <summary>
    /// This method is used to encode the password provided in AJS
    /// </summary>
    /// <param name="IN_szPassword"></param>
    /// <returns></returns>
    public string C6070_EncodeProfilePassword(string IN_szPassword)
    {
        WebAGSReg objAGSRegDll = null;
        string szEncodedData = string.Empty;

        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C6070_EncodeProfilePassword");

        try
        {
            // Get the encoded password
            szEncodedData = IN_szPassword;

            // Null or empty input is returned as given without creating the COM object. Because
            // the result already holds the input, a COM failure also returns the input unchanged.
            if (!string.IsNullOrEmpty(IN_szPassword))
            {
                objAGSRegDll = new WebAGSRegClass();
                szEncodedData = objAGSRegDll.AJSEncodedProfilePassword(IN_szPassword).ToString();
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in C6070_EncodeProfilePassword");
        }
        finally
        {
            objAGSRegDll = null;
        }
        return szEncodedData;
    }

    /// <summary>
    /// This method is used to decode the password provided for adding new calendar in AJS
    /// </summary>
    /// <param name="IN_szPassword"></param>
    /// <returns></returns>
    public string C6060_DecodeProfilePassword(string IN_szPassword)
    {
        WebAGSReg objAGSRegDll = null;
        string szDecodedValue = string.Empty;

        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "C6060_DecodeProfilePassword");
        try
        {
            szDecodedValue = IN_szPassword;

            // As with the encode counterpart, empty input or a failing COM call leaves the input
            // as the result.
            if (!string.IsNullOrEmpty(IN_szPassword))
            {             
                objAGSRegDll = new WebAGSRegClass();
                szDecodedValue = objAGSRegDll.AJSDecodeProfilePassword(IN_szPassword).ToString();
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in C6060_DecodeProfilePassword");
        }
        finally
        {
            objAGSRegDll = null;
        }

        return szDecodedValue;
    }

    /// <summary>
    /// To dispose the object while Garbage Collect
    /// </summary>
    public void Dispose()
    {
        // Only suppresses finalization; none of the fields are released here.
        GC.SuppressFinalize(this);
    }
}
