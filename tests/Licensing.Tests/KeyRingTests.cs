using System;
using System.Collections.Generic;
using System.Globalization;
using App.Licensing;
using Eagle._Components.Public;
using Licensing.Components.Private;
using Xunit;

namespace Licensing.Tests
{
    public sealed class KeyRingTests
    {
        /// <summary>
        /// Only the public key is set, which is enough for the name and signature lookups used
        /// here.
        /// </summary>
        private static KeyPair NewKeyPair(params byte[] publicKey)
        {
            KeyPair keyPair = new KeyPair();
            keyPair.SetPublicKey(publicKey);
            return keyPair;
        }

        [Fact]
        public void KeysAreAddedFoundByPublicKeyAndRemoved()
        {
            KeyRing ring = new KeyRing();
            Result error = null;
            int modified = 0;

            // An empty ring is not ready; a single key pair makes it ready.
            Assert.False(ring.IsReady());
            Assert.Equal(ReturnCode.Ok, ring.AddScript("first", NewKeyPair(1, 2, 3), false, false, ref modified, ref error));
            Assert.Equal(ReturnCode.Ok, ring.AddScript("second", NewKeyPair(4, 5), false, false, ref modified, ref error));
            // modified adds up across calls: one per key pair added, so 1 + 1 = 2.
            Assert.Equal(2, modified);
            Assert.True(ring.IsReady());
            Assert.True(ring.CheckSignature(new byte[] { 4, 5 }));
            // Only the exact public key bytes match. {4, 6} differs from {4, 5} in its last byte.
            Assert.False(ring.CheckSignature(new byte[] { 4, 6 }));

            IKeyFile found = null;
            Assert.Equal(ReturnCode.Ok, ring.GetScript("first", true, ref found, ref modified, ref error));
            Assert.Equal(new byte[] { 1, 2, 3 }, found.PublicBytes);

            // The copy is taken before the clear, and it still verifies afterwards, so it does not
            // share the ring's storage.
            KeyRing copy = new KeyRing(ring);

            Assert.Equal(ReturnCode.Ok, ring.ClearKeyPairs(ref error));
            Assert.False(ring.IsReady());
            Assert.False(ring.CheckSignature(new byte[] { 4, 5 }));
            // A failed lookup returns Error, resets found to null and names the key in the
            // message.
            Assert.Equal(ReturnCode.Error, ring.GetScript("first", true, ref found, ref modified, ref error));
            Assert.Null(found);
            Assert.Equal("failed to get keypair {first} from keyring", (string)error);
            Assert.True(copy.CheckSignature(new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void DuplicateNamesAreRefusedAndDuplicateKeysNeedAHiddenValue()
        {
            KeyRing ring = new KeyRing();
            Result error = null;
            int modified = 0;

            ring.AddScript("first", NewKeyPair(1, 2, 3), false, false, ref modified, ref error);

            // A duplicate name returns Error rather than throwing.
            Assert.Equal(ReturnCode.Error, ring.AddScript("first", NewKeyPair(7), false, false, ref modified, ref error));
            Assert.Equal("key pair name {first} already exists", (string)error);

            // The message for a public key stored twice formats the key with a hidden resource value.
            InvalidOperationException e = Assert.Throws<InvalidOperationException>(
                () => ring.AddScript("other", NewKeyPair(1, 2, 3), false, false, ref modified, ref error));
            Assert.Equal("hidden resource value 13200 is not in this build", e.Message);

            // With the fourth argument true, the duplicate key is accepted without building that
            // message. modified stays 2, because the failed adds did not count.
            Assert.Equal(ReturnCode.Ok, ring.AddScript("other", NewKeyPair(1, 2, 3), false, true, ref modified, ref error));
            Assert.Equal(2, modified);
        }

        [Fact]
        public void KeyFilesAreNotReadWithoutTheHiddenResources()
        {
            KeyRing ring = new KeyRing();
            Result error = null;
            int modified = 0;
            IEnumerable<IKeyFile> keyPairs = null;

            ring.AddScript("first", NewKeyPair(1, 2, 3), false, false, ref modified, ref error);

            // Both calls throw instead of returning Error, and keyPairs is left null.
            Assert.Throws<InvalidOperationException>(() => ring.EvaluateScript(
                new Interpreter(), null, "group", CultureInfo.InvariantCulture, false, false, ref error));
            Assert.Throws<InvalidOperationException>(() => ring.ParseScripts(
                new byte[] { 1, 2, 3 }, ref keyPairs, ref error));
            Assert.Null(keyPairs);
        }
    }
}
