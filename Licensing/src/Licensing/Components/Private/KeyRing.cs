/*
 * Keeps a table of named key files, guarded by a lock, and exposes it through the IScriptLoader
 * members, which add, look up, merge, list and filter entries by name or public key. The table
 * starts out null and is created on the first add or lookup. Until then, list calls report null
 * and membership checks report false. Every insertion, whether from AddScript, ContainsScript or
 * EvaluateScript, passes through the adding ContainsKeyPair overload. That overload rejects null
 * names, rejects an existing name unless duplicate is set, and rejects an already stored public
 * key unless force is set. Nested locking on syncRoot works because Monitor locks are reentrant.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Permissions;
using _Attributes = Eagle._Attributes;
using _Components = Eagle._Components;
using _Constants = Eagle._Constants;
using _Containers = Eagle._Containers;
using _Enumerations = Eagle._Enumerations;
using _Extensions = Eagle._Extensions;
using _Interfaces = Eagle._Interfaces;
using _Scripts = Eagle._Scripts;
using _Shared = Eagle._Shared;
using Eagle._Attributes;
using Eagle._Components.Public;
using Eagle._Components.Public.Delegates;
using Eagle._Constants;
using Eagle._Containers.Private;
using Eagle._Containers.Public;
using Eagle._Enumerations.Public;
using Eagle._Extensions;
using Eagle._Interfaces.Public;
using App.Licensing;
namespace Licensing.Components.Private
{
    [Serializable()]
    [ObjectId("321da87d-f70e-41a3-8fd8-70823fbbd23a")]
    internal sealed class KeyRing : Identifier, IScriptLoader
    {
        #region Private Data
        /// <summary>
        /// Maps each entry name to its key file and is touched only under syncRoot. Values may be
        /// null because the add path stores a null keyPair, so every loop skips null values. Every
        /// dictionary here is created without a comparer, so names compare ordinally and
        /// case-sensitively.
        /// </summary>
        private Dictionary<string, IKeyFile> ringKeyPairs;
        private readonly object syncRoot = new object();
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Constructors
        public KeyRing()
            : base(IdentifierKind.KeyRing)
        {
            // do nothing.
        }

        ///////////////////////////////////////////////////////////////////////

        public KeyRing(
            IScriptLoader keyRing
            )
            : this()
        {
            // Copies the source ring's table so that later changes to either ring do not show in
            // the other. If the source is null or not a KeyRing, the table stays null.
            lock (syncRoot)
            {
                this.ringKeyPairs = CloneKeyPairs(keyRing);
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Private Methods
        private static Dictionary<string, IKeyFile> GetKeyPairs(
            IScriptLoader keyRing
            )
        {
            // Returns the other ring's live dictionary, not a copy, or null when the argument is
            // not a KeyRing.
            KeyRing localKeyRing = keyRing as KeyRing;

            return (localKeyRing != null) ?
                localKeyRing.ringKeyPairs : null;
        }

        ///////////////////////////////////////////////////////////////////////

        private static Dictionary<string, IKeyFile> CloneKeyPairs(
            IScriptLoader keyRing
            )
        {
            KeyRing localKeyRing = keyRing as KeyRing;

            return (localKeyRing != null) ?
                localKeyRing.CloneKeyPairs() : null;
        }

        ///////////////////////////////////////////////////////////////////////

        private Dictionary<string, IKeyFile> CloneKeyPairs()
        {
            // Makes a shallow copy: a new dictionary holding the same IKeyFile references. The
            // copy is taken under the lock so that writers using this ring's methods cannot change
            // the table midway.
            lock (syncRoot)
            {
                // A table that was never created clones to null rather than to an empty
                // dictionary, so the copy's IsReady also stays false.
                if (ringKeyPairs == null)
                    return null;

                Dictionary<string, IKeyFile> result =
                    new Dictionary<string, IKeyFile>();

                foreach (KeyValuePair<string, IKeyFile> pair in ringKeyPairs)
                    result.Add(pair.Key, pair.Value);

                return result;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        private bool ContainsPublicKey(
            byte[] publicBytes,
            ref string name
            )
        {
            if (publicBytes == null)
                return false;

            lock (syncRoot)
            {
                if (ringKeyPairs == null)
                    return false;

                // Scans linearly and compares byte contents with MarshalOps.SequenceEqual. On the
                // first match, name receives that entry's key; otherwise name is left unchanged.
                foreach (KeyValuePair<string, IKeyFile> pair in ringKeyPairs)
                {
                    IKeyFile keyPair = pair.Value;

                    if (keyPair == null)
                        continue;

                    byte[] keyPublicBytes = keyPair.PublicBytes;

                    if (keyPublicBytes == null)
                        continue;

                    if (MarshalOps.SequenceEqual(
                            keyPublicBytes, publicBytes))
                    {
                        name = pair.Key;
                        return true;
                    }
                }

                return false;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        private bool ContainsKeyPair(
            string name,    /* in */
            IKeyFile keyPair,       /* in */
            bool duplicate, /* in */
            bool force,     /* in */
            ref Result error     /* out */
            )
        {
            // Null names are rejected before locking because dictionary keys cannot be null.
            if (name == null)
            {
                error = "invalid key pair name";
                return false;
            }

            lock (syncRoot)
            {
                // This is one of the places where the table is created lazily, so adding to a
                // fresh ring works.
                if (ringKeyPairs == null)
                    ringKeyPairs = new Dictionary<string, IKeyFile>();

                // The name-clash check runs only when duplicate is false.
                if (!duplicate && ringKeyPairs.ContainsKey(name))
                {
                    error = String.Format(
                        "key pair name {0} already exists",
                        FormatOps.WrapOrNull(name));

                    return false;
                }

                string existingName = GlobalState.EmptyString;

                // Skipped when force is set or keyPair is null. For example, if entry "a" holds
                // public bytes B, adding "b" with the same bytes B and force false fails and
                // reports "a" as the existing name.
                if (!force && (keyPair != null) && ContainsPublicKey(
                        keyPair.PublicBytes, ref existingName))
                {
                    error = String.Format(
                        "public key {1} already exists with name {2}",
                        FormatOps.WrapOrNull(name),
                        FlagConverter.ToHexadecimalString(keyPair.PublicBytes,
                            BasicResourceStore.GetInt32(13200) != 0),
                        FormatOps.WrapOrNull(existingName));

                    return false;
                }

                // Reached only after every enabled check passes; the key file reference itself is
                // stored, not a copy.
                ringKeyPairs.Add(name, keyPair);
                return true;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        private bool ContainsKeyPair(
            string name,    /* in */
            bool force,     /* in */
            out IKeyFile keyPair,    /* out */
            ref Result error     /* out */
            )
        {
            IKeyFile localKeyPair = null;

            keyPair = null;

            if (name == null)
            {
                error = "invalid key pair name";
                return false;
            }

            lock (syncRoot)
            {
                if (ringKeyPairs == null)
                    ringKeyPairs = new Dictionary<string, IKeyFile>();

                // A missing name fails only when force is set. Otherwise the call succeeds with
                // keyPair left null, so callers must check keyPair rather than just the return
                // value.
                if (!ringKeyPairs.TryGetValue(name, out localKeyPair))
                {
                    if (force)
                    {
                        error = String.Format(
                            "failed to get keypair {0} from keyring",
                            FormatOps.WrapOrNull(name));

                        return false;
                    }

                    return true;
                }

                if (!ringKeyPairs.ContainsKey(name))
                {
                    error = String.Format(
                        "key pair name {0} does not exist", FormatOps.WrapOrNull(
                        name));

                    return false;
                }

                // keyPair is assigned only on this path, where the name was found; the stored
                // value itself may still be null.
                keyPair = localKeyPair; /* EXEMPT: Out parameter. */
                return true;
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region IScriptLoader Members
        public bool IsReady()
        {
            lock (syncRoot)
            {
                // Returns true only when at least one entry exists, counting entries whose value
                // is null. A cleared or never-created table gives false.
                return (ringKeyPairs != null) && (ringKeyPairs.Count > 0);
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool CheckSignature(
            byte[] publicBytes
            )
        {
            // Returns true when any stored non-null key file's public bytes equal the given bytes
            // byte for byte. This is the same scan as ContainsPublicKey but without reporting the
            // name. Null input or a missing table gives false.
            if (publicBytes == null)
                return false;

            lock (syncRoot)
            {
                if (ringKeyPairs == null)
                    return false;

                foreach (KeyValuePair<string, IKeyFile> pair in ringKeyPairs)
                {
                    IKeyFile keyPair = pair.Value;

                    if (keyPair == null)
                        continue;

                    byte[] keyPublicBytes = keyPair.PublicBytes;

                    if ((keyPublicBytes != null) &&
                        MarshalOps.SequenceEqual(keyPublicBytes, publicBytes))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode ClearKeyPairs(
            ref Result error
            )
        {
            lock (syncRoot)
            {
                // Clearing keeps the dictionary object, so later adds reuse it. The method never
                // sets error and always returns Ok.
                if (ringKeyPairs != null)
                    ringKeyPairs.Clear();

                return ReturnCode.Ok;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode LoadScripts(
            ref StringList names,
            ref Result error
            )
        {
            lock (syncRoot)
            {
                IStringList localNames = new StringList();

                if (ringKeyPairs == null)
                {
                    // With no table, names becomes null rather than an empty list.
                    names = null;
                    return ReturnCode.Ok;
                }

                // Each non-null key file adds its groups into the shared localNames through
                // LoadKeyGroups. That list is passed by ref and may be replaced, and the final
                // contents are copied into a new StringList.
                foreach (IKeyFile pair in ringKeyPairs.Values)
                    if (pair != null)
                        pair.LoadKeyGroups(ref localNames);

                names = new StringList(localNames);
                return ReturnCode.Ok;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode AddScript(
            string name,        /* in */
            IKeyFile keyPair,           /* in */
            bool duplicate,     /* in */
            bool force,         /* in */
            ref int modified, /* out */
            ref Result error        /* out */
            )
        {
            lock (syncRoot)
            {
                if (!ContainsKeyPair(name, keyPair, duplicate, force, ref error))
                    return ReturnCode.Error;

                // modified goes up by one only when the add succeeded.
                modified++;
                return ReturnCode.Ok;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode GetScript(
            string name,            /* in */
            bool force,             /* in */
            ref IKeyFile keyPair,    /* out */
            ref int modified,     /* out */
            ref Result error         /* out */
            )
        {
            lock (syncRoot)
            {
                if (!ContainsKeyPair(name, force, out keyPair, ref error))
                    return ReturnCode.Error;

                // modified goes up whenever the lookup returns true, including when the name was
                // missing and force was off.
                modified++;
                return ReturnCode.Ok;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode ContainsScript(
            IScriptLoader ring,      /* in */
            bool duplicate,     /* in */
            bool force,         /* in */
            ref int modified, /* out */
            ref Result error         /* out */
            )
        {
            lock (syncRoot)
            {
                // Merges the source ring's entries, skipping and not counting null values. The
                // merge stops at the first failure, and entries added before it stay in place. For
                // example, with source entries "a", "b", "c", where "b" already exists here and
                // duplicate is false, "a" is added, modified rises by one, and Error is returned.
                Dictionary<string, IKeyFile> localKeyPairs = GetKeyPairs(ring);

                if (localKeyPairs != null)
                {
                    foreach (KeyValuePair<string, IKeyFile> pair in localKeyPairs)
                    {
                        IKeyFile keyPair = pair.Value;

                        if (keyPair != null)
                        {
                            if (!ContainsKeyPair(
                                    pair.Key, keyPair, duplicate, force,
                                    ref error))
                            {
                                return ReturnCode.Error;
                            }

                            modified++;
                        }
                    }
                }

                return ReturnCode.Ok;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode EvaluateScript(
            Interpreter interpreter,         /* in, may be NULL. */
            ExecutionPolicy? policy,     /* in, may be null. */
            string group,                 /* in: OPTIONAL. */
            CultureInfo cultureInfo,      /* in */
            bool duplicate,             /* in */
            bool force,                 /* in */
            ref Result error            /* out */
            )
        {
            // Starts from KeyFileTableHolder.CiByName and passes that dictionary by ref to
            // BootstrapTypeTable.csp, which may replace it. The call also takes several flags read
            // from BasicResourceStore.
            Dictionary<string, IKeyFile> localKeyPairs = KeyFileTableHolder.CiByName;

            ReturnCode code = BootstrapTypeTable.csp(
                interpreter, policy, group, cultureInfo,
                BasicResourceStore.GetInt32(13332) != 0, null,
                BasicResourceStore.GetInt32(13336) != 0,
                BasicResourceStore.GetInt32(13340) != 0, duplicate,
                BasicResourceStore.GetInt32(13344) != 0, ref localKeyPairs,
                ref error);

            // A non-Ok result returns before the ring is touched.
            if (code != ReturnCode.Ok)
                return code;

            // The merge happens under the lock only after csp has run outside it. As in
            // ContainsScript, a failure leaves earlier entries added, and no modified counter is
            // kept.
            lock (syncRoot)
            {
                if (localKeyPairs != null)
                {
                    foreach (KeyValuePair<string, IKeyFile> pair in localKeyPairs)
                    {
                        IKeyFile keyPair = pair.Value;

                        if (keyPair != null)
                        {
                            if (!ContainsKeyPair(
                                    pair.Key, keyPair, duplicate, force,
                                    ref error))
                            {
                                return ReturnCode.Error;
                            }
                        }
                    }
                }
            }

            return code;
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode LoadScripts(
            ref IEnumerable<IKeyFile> keyPairs, /* out */
            ref Result error                    /* out */
            )
        {
            lock (syncRoot)
            {
                // Returns a snapshot list of values, including null values, so later ring changes
                // do not affect the caller's copy.
                keyPairs = (ringKeyPairs != null) ?
                    new List<IKeyFile>(ringKeyPairs.Values) : null;

                return ReturnCode.Ok;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode ParseScripts(
            byte[] publicBytes,                 /* in */
            ref IEnumerable<IKeyFile> keyPairs, /* out */
            ref Result error                    /* out */
            )
        {
            lock (syncRoot)
            {
                // When no table exists, the result is SharedHolder106.Items instead of null.
                IEnumerable<IKeyFile> localKeyPairs = SharedHolder106.Items;

                if (ringKeyPairs != null)
                {
                    Result localError = ResultHolder.Result;

                    // The values are filtered through PluginLookupRunner.dce against publicBytes,
                    // together with a flag read from BasicResourceStore.
                    localKeyPairs = PluginLookupRunner.dce(
                        ringKeyPairs.Values, publicBytes,
                        BasicResourceStore.GetInt32(13368) != 0,
                        ref localError);

                    // Failure is reported only when the result is null and an error was also set.
                    // A null result without an error returns Ok with keyPairs null.
                    if ((localKeyPairs == null) && (localError != null))
                    {
                        error = localError;
                        return ReturnCode.Error;
                    }
                }

                keyPairs = localKeyPairs;
                return ReturnCode.Ok;
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ReturnCode FindScripts(
            string pattern,                     /* in */
            bool noCase,                        /* in */
            ref IEnumerable<IKeyFile> keyPairs, /* out */
            ref Result error                    /* out */
            )
        {
            lock (syncRoot)
            {
                IEnumerable<IKeyFile> localKeyPairs = SharedHolder106.Items;

                if (ringKeyPairs != null)
                {
                    Result localError = ResultHolder.Result;

                    // Same flow as ParseScripts, but the filter receives the name pattern and
                    // noCase instead of public bytes.
                    localKeyPairs = PluginLookupRunner.dce(
                        ringKeyPairs.Values, pattern, noCase,
                        BasicResourceStore.GetInt32(13384) != 0,
                        ref localError);

                    if ((localKeyPairs == null) && (localError != null))
                    {
                        error = localError;
                        return ReturnCode.Error;
                    }
                }

                keyPairs = localKeyPairs;
                return ReturnCode.Ok;
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region System.Object Overrides
        public override string ToString()
        {
            // The text form comes entirely from InstanceHolder201.iln applied to this ring.
            return InstanceHolder201.iln(this);
        }
        #endregion
    }
}
