/*
 * Checks that a signature made with a freshly generated private key verifies its text under the
 * matching public key and fails once the text differs.
 */
using Xunit;

namespace AstroLords.Tests
{
    public class LoginTests
    {
        [Fact]
        public void SignedStringVerifiesWithItsPublicKeyAndNotOnceChanged()
        {
            string privateKey, publicKey;
            Crypto.GenerateKeys(out privateKey, out publicKey);
            string signature = Crypto.HashAndSignBytes("login=pilot", privateKey);

            Assert.True(Crypto.VerifySignedHash("login=pilot", signature, publicKey));
            Assert.False(Crypto.VerifySignedHash("login=pirate", signature, publicKey));
        }
    }
}
