using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The client's side of the login: encrypts text with the "exponent,modulus" public key (hex) that
/// GET_PUBLIC_KEY hands out, and writes the result in hex.
/// </summary>
static class RsaClient
{
    static byte[] Bytes(string hex) => Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();

    public static string Encrypt(string publicKey, string text)
    {
        string[] key = publicKey.Split(',');
        using (var rsa = new RSACryptoServiceProvider())
        {
            rsa.ImportParameters(new RSAParameters { Exponent = Bytes(key[0]), Modulus = Bytes(key[1]) });
            return string.Concat(rsa.Encrypt(Encoding.UTF8.GetBytes(text), false).Select(b => b.ToString("X2")));
        }
    }
}
