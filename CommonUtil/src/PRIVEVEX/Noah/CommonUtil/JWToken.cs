/*
 * Builds and checks signed tokens of the form header.payload.signature, where each part is Base64
 * of JSON. MakeToken serializes a JWTokenHeader and a JWTokenPayload, then signs the two encoded
 * parts, joined by a dot, with HMAC-SHA256 under the UTF-8 bytes of Key. It then appends the JSON
 * of the signature object. ValidateToken splits a token with GetTokenValues, re-signs the decoded
 * header and payload with MakeToken, and compares the two signatures in FixedTimeEquals.
 */
using log4net;
using NoahDataInterfaces;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PRIVEVEX.Noah.CommonUtil
{
    public class JWTokenHeader
    {
        public string alg { get; private set; }
        public string type { get; private set; }
        public JWTokenHeader()
        {
            alg = "HS256";
            type = "JWT";
        }
    }

    public class JWTokenPayload
    {
        public string UserName { get; set; }
        public Guid GUID { get; set; }
        public DateTime ExpireryDate { get; set; }
        public int RefreshTimeSecs { get; set; }
        public JWTokenPayload(string userName, DateTime expireryDate, int refreshTimeSecs)
        {
            UserName = userName;
            ExpireryDate = expireryDate;
            RefreshTimeSecs = refreshTimeSecs;
            // Each payload gets a fresh random GUID, so two tokens for the same user and expiry
            // still differ.
            GUID = Guid.NewGuid();
        }
    }
    public class JWTSignature
    {
        public JWTSignature(byte[] signature)
        {
            Signature = signature;
        }

        public byte[] Signature { get; private set; }
    }

    public static class JWToken
    {
        private static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        private static string Base64Decode(string base64EncodedData)
        {
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }

        public static string MakeToken(string Key, JWTokenHeader header, JWTokenPayload payload, out JWTSignature signature)
        {
            var encoding = System.Text.Encoding.UTF8;

            string headerValue = Base64Encode(JsonConvert.SerializeObject(header));
            string payloadValue = Base64Encode(JsonConvert.SerializeObject(payload));

            var hmac = new HMACSHA256(encoding.GetBytes(Key));

            // The HMAC covers the Base64 header and payload text, not the raw JSON. Json.NET
            // writes the byte array as a Base64 string inside the signature JSON, and that JSON is
            // Base64-encoded again as the third part.
            signature = new JWTSignature(hmac.ComputeHash(encoding.GetBytes(headerValue + "." + payloadValue)));

            return headerValue + "." +
                   payloadValue + "." +
                   Base64Encode(JsonConvert.SerializeObject(signature));
        }

        public static void GetTokenValues(string token, out JWTokenHeader h, out JWTokenPayload p, out JWTSignature signature)
        {
            string[] tokenParts = token.Split('.');
            // Base64 output never contains a dot, so a token built by MakeToken always splits into
            // exactly three parts.
            if (tokenParts.Length != 3) throw new NoahExceptionEx(NoahExceptionType.IllegalToken, String.Format("Token {0} has an illegal format", token));

            var sHeader = Base64Decode(tokenParts[0]);
            h = JsonConvert.DeserializeObject<JWTokenHeader>(sHeader);

            var sPayload = Base64Decode(tokenParts[1]);
            p = JsonConvert.DeserializeObject<JWTokenPayload>(sPayload);

            var sSignature = Base64Decode(tokenParts[2]);
            signature = JsonConvert.DeserializeObject<JWTSignature>(sSignature);
        }

        public static bool ValidateToken(string Key, string token, out JWTokenPayload payload)
        {
            if (token == null || token == "")
            {
                l.log.ErrorFormat("JWToken.ValidateToken: Missing token");
                throw new NoahExceptionEx(NoahExceptionType.MissingToken, "Missing token");
            }

            JWTokenHeader header;
            JWTSignature sig;
            GetTokenValues(token, out header, out payload, out sig);

            JWTSignature encryptedSig;
            // The returned token is ignored and only the recomputed signature is used. It matches
            // only if re-serializing the decoded header and payload reproduces the original
            // encoded text exactly.
            MakeToken(Key, header, payload, out encryptedSig);

            return FixedTimeEquals(encryptedSig.Signature, sig.Signature);
        }

        private static bool FixedTimeEquals(byte[] a, byte[] b)
        {
            // Unequal lengths return false at once. Otherwise every byte pair is XORed into diff,
            // so the loop always runs the full length. For {1,2} against {1,3}, diff becomes 1 and
            // the result is false.
            if (a.Length != b.Length) return false;
            int diff = 0;
            for (int i = 0; i < a.Length; i++) diff |= a[i] ^ b[i];
            return diff == 0;
        }
    }
}
