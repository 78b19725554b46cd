using System;
using System.IO;
using CommonUtil;
using NoahDataInterfaces;
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void SimpleAESRoundTrips()
        {
            var aes = new SimpleAES();
            byte[] key = SimpleAES.GenerateEncryptionKey();
            byte[] vector = SimpleAES.GenerateEncryptionVector();

            string encrypted = aes.EncryptToString("Patient 4711", key, vector);
            // The ciphertext must not carry the plain text.
            Assert.DoesNotContain("Patient", encrypted);
            Assert.Equal("Patient 4711", aes.DecryptString(encrypted, key, vector));

            string withVector = aes.EncryptToBase64WithVector("Patient 4711", key);
            // Each call uses a new vector and carries it in the output. Two encryptions of the
            // same text therefore differ, and decrypting needs only the key.
            Assert.NotEqual(withVector, aes.EncryptToBase64WithVector("Patient 4711", key));
            Assert.Equal("Patient 4711", aes.DecryptFromBase64WithVector(withVector, key));
            // Input that holds no vector is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => aes.DecryptFromBase64WithVector("no-vector", key));
        }

        [Fact]
        public void TokensValidateOnlyWithTheirKey()
        {
            JWTSignature signature;
            string token = JWToken.MakeToken("server key", new JWTokenHeader(), new JWTokenPayload("bob", new DateTime(2030, 1, 1), 300), out signature);

            JWTokenPayload payload;
            Assert.True(JWToken.ValidateToken("server key", token, out payload));
            Assert.Equal("bob", payload.UserName);
            Assert.Equal(300, payload.RefreshTimeSecs);
            // A wrong key gives false. Malformed tokens (empty, or only two parts) throw
            // NoahExceptionEx instead.
            Assert.False(JWToken.ValidateToken("other key", token, out payload));
            Assert.Throws<NoahExceptionEx>(() => JWToken.ValidateToken("server key", "", out payload));
            Assert.Throws<NoahExceptionEx>(() => JWToken.ValidateToken("server key", "a.b", out payload));
        }

        [Fact]
        public void CryptoSerializerRoundTripsEncrypted()
        {
            using (var temp = new TempFolder())
            {
                string file = Path.Combine(temp.Path, "payload.bin");
                CryptoSerializer.Serialize(file, new Payload { Guid = "g-1", NoahVersion = "4.12", ServerName = "noahserver" });

                // The file on disk must not hold the server name in plain text.
                Assert.DoesNotContain("noahserver", File.ReadAllText(file));
                var payload = (Payload)CryptoSerializer.Deserialize(file);
                Assert.Equal("noahserver", payload.ServerName);
                Assert.Equal("4.12", payload.NoahVersion);
                // A missing file gives null rather than an exception.
                Assert.Null(CryptoSerializer.Deserialize(Path.Combine(temp.Path, "missing.bin")));
            }
        }
    }
}
