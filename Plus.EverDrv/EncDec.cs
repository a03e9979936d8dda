/*
 * Turns byte arrays into AES ciphertext and back with one key and IV, both derived by PBKDF2 from
 * the class's constant password and salt. Each call derives the same material again, so
 * DecryptArray reverses EncryptByteArray.
 */
using System.Text;
using System.Security.Cryptography;

namespace Plus.EverDrv
{
    public class EncDec
    {
        private const string _Password = @"PLACEHOLDER_PASSWORD";
        private const string _salt = @"PLACEHOLDER_SALT";

        /// <summary>
        /// Key and IV are consecutive slices of one PBKDF2 output stream. With RijndaelManaged's
        /// default 256-bit key and 128-bit block, GetBytes(32) yields the key and the next
        /// GetBytes(16) yields the IV, so swapping these calls would change both.
        /// </summary>
        private static void GenerateKeyFromPassword(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            byte[] salt = Encoding.UTF8.GetBytes(_salt);

            Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes(password, salt);
            rfc2898.IterationCount = 1000;
            key = rfc2898.GetBytes(keySize / 8);
            iv = rfc2898.GetBytes(blockSize / 8);
        }

        /// <summary>
        /// ファイル読み込み済みの配列を暗号化
        /// </summary>
        public static byte[] EncryptByteArray(byte[] srcArray)
        {
            var rijndael = new RijndaelManaged();
            // 鍵と初期ベクトルを生成。
            byte[] key;
            byte[] iv;
            GenerateKeyFromPassword(_Password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
            rijndael.Key = key;
            rijndael.IV = iv;
            // データを暗号化。
            byte[] encArray = null;
            using (ICryptoTransform encryptor = rijndael.CreateEncryptor())
            {
                // The default CBC mode with PKCS7 padding rounds output up to the next 16 bytes: a
                // 20-byte input gives 32 bytes, and an empty one gives a single 16-byte block.
                encArray = encryptor.TransformFinalBlock(srcArray, 0, srcArray.Length);
            }

            return encArray;
        }

        /// <summary>
        /// ファイル読み込み済みの配列を複合化
        /// </summary>
        public static byte[] DecryptArray(byte[] srcArray)
        {
            var rijndael = new RijndaelManaged();
            // 暗号化で作成した鍵と初期ベクトルを設定。
            byte[] key;
            byte[] iv;
            GenerateKeyFromPassword(_Password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
            rijndael.Key = key;
            rijndael.IV = iv;

            // データを復号化。
            byte[] decArray = null;
            using (ICryptoTransform decryptor = rijndael.CreateDecryptor())
            {
                // Input whose length is not a multiple of 16, or whose padding does not decode,
                // makes this throw.
                decArray = decryptor.TransformFinalBlock(srcArray, 0, srcArray.Length);
            }
            return decArray;
        }
    }
}
