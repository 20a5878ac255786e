// Stand-in for VALNEVO_WEB_AGS_REGLib, the COM helper library of the web console that reads the
// registry and encodes passwords and keys; it can't be had here. It does the same work with its
// own code: registry reads go through Microsoft.Win32.Registry, and the encodings are its own
// reversible ones, whose encoded text is digits only.
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace VALNEVO_WEB_AGS_REGLib
{
    public interface WebAGSReg
    {
        object GetEncodedSQLPswd(string text);
        object GetDecodedSQLPswd(string encoded);
        object AJSEncodedProfilePassword(string text);
        object AJSDecodeProfilePassword(string encoded);
        int IsFunctionExists(object instance, string functionName);
        object ReadRegValue(string machine, int hive, string keyPath, int samDesired, string valueName, int regType, ref object value);
    }

    public class WebAGSRegClass : WebAGSReg
    {
        private const string SQL_KEY = "WebAGSReg:SQL";
        private const string PROFILE_KEY = "WebAGSReg:Profile";
        private const int HKEY_LOCAL_MACHINE = 2;
        private const int FUNCTION_NOT_EXISTS = 1, FUNCTION_EXISTS = 2;

        public object GetEncodedSQLPswd(string text) { return Encode(text, SQL_KEY); }
        public object GetDecodedSQLPswd(string encoded) { return Decode(encoded, SQL_KEY); }
        public object AJSEncodedProfilePassword(string text) { return Encode(text, PROFILE_KEY); }
        public object AJSDecodeProfilePassword(string encoded) { return Decode(encoded, PROFILE_KEY); }

        /// <summary>
        /// FUNCTION_EXISTS when the object has a public method of that name.
        /// </summary>
        public int IsFunctionExists(object instance, string functionName)
        {
            return instance.GetType().GetMethods().Any(m => m.Name == functionName) ? FUNCTION_EXISTS : FUNCTION_NOT_EXISTS;
        }

        /// <summary>
        /// Reads a value of this machine's registry (hive 2 local machine, else current user). A
        /// missing key or value throws; a multi-string value comes back joined with ';'.
        /// </summary>
        public object ReadRegValue(string machine, int hive, string keyPath, int samDesired, string valueName, int regType, ref object value)
        {
            RegistryKey root = hive == HKEY_LOCAL_MACHINE ? Registry.LocalMachine : Registry.CurrentUser;
            using (RegistryKey key = root.OpenSubKey(keyPath))
            {
                object read = key == null ? null : key.GetValue(valueName);
                if (read == null)
                    throw new ArgumentException(string.Format("Registry value not found: {0}\\{1}\\{2}", root.Name, keyPath, valueName));
                value = read is string[] ? string.Join(";", (string[])read) : read;
                return value;
            }
        }

        /// <summary>
        /// Each UTF-8 byte, shifted by the key, becomes three digits; three digits of checksum follow.
        /// </summary>
        private static string Encode(string text, string key)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
                sb.Append(((bytes[i] + key[i % key.Length]) % 256).ToString("000"));
            return sb.Append(Checksum(bytes).ToString("000")).ToString();
        }

        private static string Decode(string encoded, string key)
        {
            if (encoded == null || encoded.Length < 3 || encoded.Length % 3 != 0 || !encoded.All(char.IsDigit))
                throw new FormatException("The text was not encoded by WebAGSReg.");
            byte[] bytes = new byte[encoded.Length / 3 - 1];
            for (int i = 0; i < bytes.Length; i++)
            {
                int shifted = int.Parse(encoded.Substring(i * 3, 3));
                if (shifted > 255)
                    throw new FormatException("The text was not encoded by WebAGSReg.");
                bytes[i] = (byte)((shifted - key[i % key.Length] + 512) % 256);
            }
            if (Checksum(bytes) != int.Parse(encoded.Substring(encoded.Length - 3)))
                throw new FormatException("The text was not encoded by WebAGSReg.");
            return Encoding.UTF8.GetString(bytes);
        }

        private static int Checksum(byte[] bytes)
        {
            int sum = 7;
            foreach (byte b in bytes)
                sum = (sum * 31 + b) % 997;
            return sum;
        }
    }
}
