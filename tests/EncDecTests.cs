/*
 * Encrypts a UTF-8 byte array with EncDec, checks the result differs from the input, and checks
 * that decryption restores the exact original bytes.
 */
using System.Text;
using Xunit;

namespace Plus.EverDrv.Tests
{
    public class EncDecTests
    {
        [Fact]
        public void DecryptArray_gives_back_what_EncryptByteArray_took()
        {
            byte[] plain = Encoding.UTF8.GetBytes("alice secret1 Work");
            byte[] cipher = EncDec.EncryptByteArray(plain);
            Assert.NotEqual(plain, cipher);
            Assert.Equal(plain, EncDec.DecryptArray(cipher));
        }
    }
}
