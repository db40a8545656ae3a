/*
 * Escapes text for XHTML and converts strings to Base64 ciphertext and back with Rijndael.
 * Encrypting UTF-8 encodes the text, writes it through a CryptoStream into a MemoryStream and
 * Base64-encodes the bytes. Decrypting reverses those steps with the same 32-byte key and 16-byte
 * IV, so output from Szyfruj or Szyfrujv2 can be read back by Deszyfruj or Deszyfrujv2. Nothing is
 * shared between calls, and each cipher method turns any exception into an empty string, so an
 * empty result from a decrypt method can mean bad input or an encrypted empty string.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;			//to jest potrzebne dla Szyfrowania
using System.Security.Cryptography;		//potrzebne do szyfrowania
using System.Runtime.InteropServices;

namespace Pomocne
{
    [ComVisible(false)]
    public class PomocneHTML
    {
        /// <summary>
        /// Escapes the five XML special characters; a null input throws NullReferenceException,
        /// since there is no try block here.
        /// </summary>
        public static string ConvertXHTMLEntities(string input)
        {
            // An existing &amp; is parked as NUL so it is not escaped twice: "a &amp; b & c"
            // becomes "a \0 b & c", then "a \0 b &amp; c", then "a &amp; b &amp; c". A NUL already
            // in the input also comes out as &amp;, and other entities such as &lt; still become
            // &amp;lt;.
            input = input.Replace("&amp;", "\0");
            input = input.Replace("&", "&amp;");
            input = input.Replace("\0", "&amp;");
            // Runs after the ampersand steps; in the other order the & of each new &lt; would be
            // escaped again to &amp;lt;.
            input = input.Replace("<", "&lt;");

            input = input.Replace(">", "&gt;");

            input = input.Replace("\"", "&quot;");

            input = input.Replace("'", "&apos;");
            return input;
        }
    }



    [ComVisible(false)]
    public class Szyfrowanie
    {
        /// <summary>
        /// Default RijndaelManaged settings give CBC mode with PKCS7 padding, so "abc" (3 UTF-8
        /// bytes) becomes one 16-byte block, which is 24 Base64 characters; an empty string still
        /// yields one padding block. Null text throws inside the try and yields "".
        /// </summary>
        public static string Szyfruj(string tekst)
        {
            try
            {
                //inicjuj 32 bajtowy klucz do szyfrowania
                byte[] tlab_bajtow_klucza = new byte[32];
                //inicjuj 16 bajtowy wektor do szyfrowania
                byte[] TlaWektora = new byte[16];

                byte[] BajtyTekstu = (new UTF8Encoding()).GetBytes(tekst);

                RijndaelManaged RMCrypto = new RijndaelManaged();
                MemoryStream ms = new MemoryStream();
                ICryptoTransform encryptor = RMCrypto.CreateEncryptor(tlab_bajtow_klucza, TlaWektora);
                CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                cs.Write(BajtyTekstu, 0, BajtyTekstu.Length);
                // Writes the padded final block; without it ms would lack the last block and
                // decryption would fail.
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch
            {
                return "";
            }
        }

        public static string Deszyfruj(string tekst)
        {
            try
            {
                //inicjuj 32 bajtowy klucz do szyfrowania
                byte[] tlab_bajtow_klucza = new byte[32];
                //inicjuj 16 bajtowy wektor do szyfrowania
                byte[] TlaWektora = new byte[16];

                //odtwarzanie string z bajtow
                byte[] BajtyTekstu = Convert.FromBase64String(tekst);

                //deszyfrowanie
                RijndaelManaged RMCrypto = new RijndaelManaged();
                ICryptoTransform decryptor = RMCrypto.CreateDecryptor(tlab_bajtow_klucza, TlaWektora);
                CryptoStream cs = new CryptoStream(new MemoryStream(BajtyTekstu), decryptor, CryptoStreamMode.Read);
                // PKCS7 ciphertext is never shorter than its plaintext, so this buffer fits the
                // result; for "abc" 16 bytes are allocated, 3 are filled and 13 stay zero.
                byte[] plain = new byte[BajtyTekstu.Length];
                cs.Read(plain, 0, plain.Length);
                // Removing NUL drops that zero tail, and also any NUL the original text held.
                return (new UTF8Encoding()).GetString(plain).Replace("\0","");
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// Same steps, key and IV as Szyfruj, so equal input gives an equal Base64 string.
        /// </summary>
        public static string Szyfrujv2(string tekst)
        {
            try
            {
                //inicjuj 32 bajtowy klucz do szyfrowania
                byte[] tlab_bajtow_klucza = new byte[32];
                //inicjuj 16 bajtowy wektor do szyfrowania
                byte[] TlaWektora = new byte[16];

                byte[] BajtyTekstu = (new UTF8Encoding()).GetBytes(tekst);

                RijndaelManaged RMCrypto = new RijndaelManaged();
                MemoryStream ms = new MemoryStream();
                ICryptoTransform encryptor = RMCrypto.CreateEncryptor(tlab_bajtow_klucza, TlaWektora);
                CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                cs.Write(BajtyTekstu, 0, BajtyTekstu.Length);
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch
            {
                return "";
            }
        }

        public static string Deszyfrujv2(string tekst)
        {
            try
            {
                //inicjuj 32 bajtowy klucz do szyfrowania
                byte[] tlab_bajtow_klucza = new byte[32];
                //inicjuj 16 bajtowy wektor do szyfrowania
                byte[] TlaWektora = new byte[16];

                //odtwarzanie string z bajtow
                byte[] BajtyTekstu = Convert.FromBase64String(tekst);

                //deszyfrowanie
                RijndaelManaged RMCrypto = new RijndaelManaged();
                ICryptoTransform decryptor = RMCrypto.CreateDecryptor(tlab_bajtow_klucza, TlaWektora);
                CryptoStream cs = new CryptoStream(new MemoryStream(BajtyTekstu), decryptor, CryptoStreamMode.Read);
                byte[] plain = new byte[BajtyTekstu.Length];
                cs.Read(plain, 0, plain.Length);
                return (new UTF8Encoding()).GetString(plain).Replace("\0", "");
            }
            catch
            {
                return "";
            }
        }
    }

}
