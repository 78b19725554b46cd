/*
 * Holds one licensing identity record: a large set of string, byte-array, version, stream,
 * container and flag values supplied once through the public constructor. The values are exposed
 * mostly through read-only properties, rendered as labeled text by ToString and reset by Dispose.
 * The public constructor first chains to the private one, which creates the lock object and the
 * starting containers. It then assigns every field under that lock and hands the culture and wait
 * handle to SetCultureInfo and SetSharedEventWaitHandle. Most properties check disposal and then
 * touch their field inside syncRoot, but the identifier-interface properties, Attempts and
 * ToString read without that lock. Dispose with disposing true releases the wait handle, wheel
 * ids, rules and containers, replaces each field with a holder value or default, and always
 * finishes by calling the base class and marking the object disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using _Attributes = Eagle._Attributes;
using _Components = Eagle._Components;
using _Containers = Eagle._Containers;
using _Interfaces = Eagle._Interfaces;
using _Licensing = Licensing.Components;

namespace App.Licensing
{
    [_Attributes.ObjectId("8b4c2ba5-3a56-4b83-b335-dcdced10b3f8")]
    internal sealed partial class LicenseIdentifier : LicenseObjectBase, _Interfaces.Public.IIdentifier, _Interfaces.Public.IIdentifierBase, _Interfaces.Public.IIdentifierName, _Interfaces.Public.IHaveClientData, _Interfaces.Public.IGetClientData, _Interfaces.Public.ISetClientData
    {
        /// <summary>
        /// Single lock object used by every locked getter and setter, by the public constructor's
        /// assignments and by Dispose. It is readonly and is created before any other field is set,
        /// so all lock blocks in the class synchronize on this one instance.
        /// </summary>
        private readonly object syncRoot;
        /// <summary>
        /// This is the only collection the private constructor creates fresh for each object. The
        /// containers below start from values read from holder classes, and Dispose passes this
        /// table to SharedHolder002.DisposeHandles before replacing it.
        /// </summary>
        private Dictionary<long, SandboxHandle> handles;
        /// <summary>
        /// Each of these four containers is cleared or disposed through its own helper in Dispose
        /// before its reference is put back to the holder value it started from.
        /// </summary>
        private List<_Components.Public.AnyTriplet<string, byte[], string>> triplets;
        private _Containers.Public.StringList strings;
        private _Containers.Public.ObjectDictionary objects;
        private _Containers.Public.StringDictionary settings;
        private _Interfaces.Public.ICallFrame callFrame;
        /// <summary>
        /// sequence and finished are set to 0 and false by both constructors and again by Dispose.
        /// finished decides whether Dispose passes the ids list to CleanupWheels.
        /// </summary>
        private long sequence;
        private bool finished;
        private string location;
        /// <summary>
        /// The public constructor never assigns this field directly. The waitHandle argument is
        /// handed to SetSharedEventWaitHandle, and Dispose releases whatever is stored here through
        /// InstanceHolder345 before swapping it for WaitHandleHolder.WaitHandle.
        /// </summary>
        private _Licensing.Private.SharedEventWaitHandle waitHandle;
        private ulong? limit;
        private _Containers.Public.LongList ids;
        private PluginDataSelector context;
        private _Interfaces.Public.IRuleSet rules;
        private Type targetType;
        private Version minVersion;
        private Version maxVersion;
        private string vendor;
        private string product;
        private byte[] signature;
        private Encoding textEncoding;
        private string author;
        private string comment;
        private string key;
        private Stream payload;
        private IEnumerable<IKeyFile> items;
        private IKeyFile header;
        private string label;
        private string summary;
        private byte[] data;
        private byte[] hash;
        private string checksum;
        private _Licensing.Public.ConfigurationPhase phase;
        private _Components.Public.TrustFlags trust;
        private int? level;
        /// <summary>
        /// Attempts reads this field through Interlocked without syncRoot, and Dispose resets it
        /// through Interlocked.Exchange. The constructor and ToString use plain reads and writes.
        /// </summary>
        private int attempts;
        private bool isTrusted;
        private bool isLocked;
        private bool isHidden;
        private bool isReadOnly;
        private bool isEmbedded;
        private bool isVerified;
        private bool isExpired;
        private bool isOffline;
        private bool isPersistent;
        private bool isEnabled;
        private bool isDefault;
        /// <summary>
        /// Set in the finally block of Dispose. It guards the field resets, so a second Dispose
        /// call skips them.
        /// </summary>
        private bool disposed;

        ///////////////////////////////////////////////////////////////////////

        #region Private Constructors
        private LicenseIdentifier(
            object clientData,
            _Components.Public.Interpreter interpreter,
            _Interfaces.Public.IPlugin plugin,
            string tag,
            _Components.Public.PolicyType? policyType,
            _Components.Public.ExecutionPolicy? executionPolicy
            )
            : base(clientData, interpreter, plugin, tag, policyType, executionPolicy)
        {
            // Must be assigned before the lock statement that follows, since every later lock
            // block, including the public constructor's, depends on this same object.
            this.syncRoot = new object();
            lock (syncRoot)
            {
                // A new, empty table for each object. Dispose later hands it to
                // SharedHolder002.DisposeHandles and then replaces it with
                // HandleTableHolder.BhByIdTable.
                handles = new Dictionary<long, SandboxHandle>();
                triplets = TripletListHolder.Triplets;
                strings = StringListHolder.Strings;
                objects = ObjectSettingsHolder.ObjectSettings;
                settings = EmptyStringDictionary.StringSettings;
                callFrame = CallFrameHolder.CallFrame;
                // These starting values are written again by the public constructor after its own
                // assignments and restored by Dispose, so they hold whenever a constructor or
                // Dispose finishes.
                sequence = 0;
                finished = false;
            }
        }
        #endregion

        #region Public Constructors
        /// <summary>
        /// The this(...) call runs first: it passes clientData, interpreter, plugin, tag and the
        /// two policy values to the base class and sets up syncRoot and the containers. Only after
        /// that does this body store the remaining arguments.
        /// </summary>
        public LicenseIdentifier(
            System.Globalization.CultureInfo culture,
            object clientData,
            string name,
            System.Guid id,
            string group,
            string description,
            string location,
            _Licensing.Private.SharedEventWaitHandle waitHandle,
            ulong? limit,
            _Containers.Public.LongList ids,
            PluginDataSelector context,
            _Interfaces.Public.IRuleSet rules,
            _Components.Public.Interpreter interpreter,
            _Interfaces.Public.IPlugin plugin,
            System.Type targetType,
            System.Version minVersion,
            System.Version maxVersion,
            string vendor,
            string product,
            byte[] signature,
            Encoding textEncoding,
            string author,
            string comment,
            string key,
            string tag,
            System.IO.Stream payload,
            IEnumerable<IKeyFile> items,
            IKeyFile header,
            string label,
            string summary,
            byte[] data,
            byte[] hash,
            string checksum,
            _Licensing.Public.ConfigurationPhase phase,
            _Components.Public.TrustFlags trust,
            _Components.Public.PolicyType? policyType,
            _Components.Public.ExecutionPolicy? executionPolicy,
            int? level,
            int attempts,
            bool isTrusted,
            bool isLocked,
            bool isHidden,
            bool isReadOnly,
            bool isEmbedded,
            bool isVerified,
            bool isExpired,
            bool isOffline,
            bool isPersistent,
            bool isEnabled,
            bool isDefault
            ) : this(clientData, interpreter, plugin, tag, policyType, executionPolicy)
        {
            // Every argument is stored exactly as given, with no null or range check. A null
            // string, array or version is kept as null, and ToString tests each value before
            // adding it.
            lock (syncRoot)
            {
                this.name = name;
                // kind is always Interpreter after construction, because there is no kind
                // parameter. The public Kind setter can change it afterward.
                this.kind = _Components.Public.IdentifierKind.Interpreter;
                this.id = id;
                this.group = group;
                this.description = description;
                this.location = location;
                this.limit = limit;
                this.ids = ids;
                this.context = context;
                this.rules = rules;
                this.targetType = targetType;
                this.minVersion = minVersion;
                this.maxVersion = maxVersion;
                this.vendor = vendor;
                this.product = product;
                this.signature = signature;
                this.textEncoding = textEncoding;
                this.author = author;
                this.comment = comment;
                this.key = key;
                this.payload = payload;
                this.items = items;
                this.header = header;
                this.label = label;
                this.summary = summary;
                this.data = data;
                this.hash = hash;
                this.checksum = checksum;
                this.phase = phase;
                this.trust = trust;
                this.level = level;
                this.attempts = attempts;
                this.isTrusted = isTrusted;
                this.isLocked = isLocked;
                this.isHidden = isHidden;
                this.isReadOnly = isReadOnly;
                this.isEmbedded = isEmbedded;
                this.isVerified = isVerified;
                this.isExpired = isExpired;
                this.isOffline = isOffline;
                this.isPersistent = isPersistent;
                this.isEnabled = isEnabled;
                this.isDefault = isDefault;
                // Resets the two values the private constructor already set, so the chained call
                // and this body agree.
                sequence = 0;
                finished = false;

                // Both calls run inside the lock after every field is assigned. The culture and
                // waitHandle arguments are passed only to these methods, with false as the second
                // argument to SetSharedEventWaitHandle.
                this.SetCultureInfo(culture);
                this.SetSharedEventWaitHandle(waitHandle, false);
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Properties
        public string Location
        {
            get
            {
                // The same pattern runs through the properties below: CheckDisposed runs first,
                // outside the lock, and the field is then read inside syncRoot so the value
                // matches the last write made under that lock on any thread.
                CheckDisposed();

                lock (syncRoot)
                {
                    return location;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public _Licensing.Private.SharedEventWaitHandle WaitHandle
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return waitHandle;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public ulong? Limit
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return limit;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public _Containers.Public.LongList Ids
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return ids;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public PluginDataSelector Context
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return context;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public _Interfaces.Public.IRuleSet Rules
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return rules;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public Type TargetType
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return targetType;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public Version MinVersion
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return minVersion;
                }
            }

            // The private setters take the lock but do not call CheckDisposed, unlike the public
            // setters further down. Code in this class can therefore assign these fields without
            // the disposal check.
            private set
            {
                lock (syncRoot)
                {
                    minVersion = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public Version MaxVersion
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return maxVersion;
                }
            }

            private set
            {
                lock (syncRoot)
                {
                    maxVersion = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public string Vendor
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return vendor;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public string Product
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return product;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public byte[] Signature
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    // Returns the stored array reference itself, not a copy. A caller that changes
                    // the returned bytes changes what this object holds and what ToString later
                    // encodes as Base64.
                    return signature;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public Encoding TextEncoding
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return textEncoding;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public string Author
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return author;
                }
            }

            private set
            {
                lock (syncRoot)
                {
                    author = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public string Comment
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return comment;
                }
            }

            private set
            {
                lock (syncRoot)
                {
                    comment = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public string Key
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return key;
                }
            }

            private set
            {
                lock (syncRoot)
                {
                    key = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public Stream Payload
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    // Returns the stored Stream object itself, so its position and state are
                    // shared with every other holder of that reference.
                    return payload;
                }
            }

            private set
            {
                lock (syncRoot)
                {
                    payload = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public IEnumerable<IKeyFile> Items
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return items;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public IKeyFile Header
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return header;
                }
            }

            // Header and Data have public setters that run CheckDisposed before taking the lock,
            // the same order the getters use.
            set
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    header = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public string Label
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return label;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public string Summary
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return summary;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public byte[] Data
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return data;
                }
            }

            set
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    data = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public byte[] Hash
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return hash;
                }
            }

            private set
            {
                lock (syncRoot)
                {
                    hash = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public string Checksum
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return checksum;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public _Licensing.Public.ConfigurationPhase Phase
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return phase;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public _Components.Public.TrustFlags Trust
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return trust;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public int? Level
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return level;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public int Attempts
        {
            get
            {
                CheckDisposed();
                // CompareExchange with 0 as both the new value and the comparand acts as an atomic
                // read. If attempts is 0 it writes 0 back, otherwise it leaves the value alone,
                // and either way it returns the current value without taking syncRoot.
                return Interlocked.CompareExchange(ref attempts, 0, 0);
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsTrusted
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return isTrusted;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsLocked
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return isLocked;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsHidden
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return isHidden;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsReadOnly
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return isReadOnly;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsEmbedded
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return isEmbedded;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsVerified
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return isVerified;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsExpired
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return isExpired;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsOffline
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return isOffline;
                }
            }

            // IsOffline, IsPersistent, IsEnabled and IsDefault are the flags with public setters
            // here. The remaining flags are exposed through getters only and keep the
            // constructor's value.
            set
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    isOffline = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsPersistent
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return isPersistent;
                }
            }

            set
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    isPersistent = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsEnabled
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return isEnabled;
                }
            }

            set
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    isEnabled = value;
                }
            }
        }

        ///////////////////////////////////////////////////////////////////////

        public bool IsDefault
        {
            get
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    return isDefault;
                }
            }

            set
            {
                CheckDisposed();

                lock (syncRoot)
                {
                    isDefault = value;
                }
            }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region IIdentifier Members
        private string name;
        /// <summary>
        /// The identifier-interface properties check disposal but read and write their fields
        /// without syncRoot, unlike the properties above, so they rely on the caller for ordering
        /// between threads.
        /// </summary>
        public string Name
        {
            get { CheckDisposed(); return name; }
            set { CheckDisposed(); name = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        private _Components.Public.IdentifierKind kind;
        public _Components.Public.IdentifierKind Kind
        {
            get { CheckDisposed(); return kind; }
            set { CheckDisposed(); kind = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        private Guid id;
        public Guid Id
        {
            get { CheckDisposed(); return id; }
            set { CheckDisposed(); id = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        private string group;
        public string Group
        {
            get { CheckDisposed(); return group; }
            set { CheckDisposed(); group = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        private string description;
        public string Description
        {
            get { CheckDisposed(); return description; }
            set { CheckDisposed(); description = value; }
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Wrapped Object Methods
        public override string ToString()
        {
            // Builds the text only from fields that differ from their unset value, each under a
            // fixed label. It takes no lock, so the values read can mix old and new state if
            // another thread writes during the call.
            CheckDisposed();

            // Each entry pairs a label with a string. The labels are the first arguments to Add
            // and do not follow the field names; for example, location is written under
            // "AuthToken" and attempts under "ManagedThreadId". Code that parses this output must
            // go by these labels.
            _Containers.Public.StringPairList list = new _Containers.Public.StringPairList();
            object value = null;

            // The assignment sits inside the null test: value takes the weak id looked up for this
            // object, and the entry is added only when that lookup is non-null.
            if (null != (value = SharedHolder170.GetWeakId(this)))
                list.Add("WeakId", value.ToString());

            if (null != name)
                list.Add("Name", name);

            // Execute is the kind Dispose assigns, so it counts as unset and is omitted. A freshly
            // constructed object has Interpreter, so it always shows a Kind entry.
            if (_Components.Public.IdentifierKind.Execute != kind)
                list.Add("Kind", kind.ToString());

            // Guid.Empty is the value Dispose restores, so an empty id produces no entry.
            if (Guid.Empty != id)
                list.Add("Id", id.ToString());

            if (null != group)
                list.Add("Group", group);

            if (null != description)
                list.Add("Description", description);

            if (null != location)
                list.Add("AuthToken", location);

            if (null != waitHandle)
                list.Add("WaitHandle", waitHandle.ToString());

            if (limit != null)
                list.Add("LeaseTimeout", limit.ToString());

            if (ids != null)
                list.Add("WheelIds", ids.ToString());

            if (context != null)
                list.Add("Sandbox", context.ToString());

            if (rules != null)
                list.Add("RuleSet", rules.ToString());

            // interpreter and plugin come from base-class getters rather than from fields of this
            // class. Each is added only when non-null.
            _Components.Public.Interpreter interpreter = GetInterpreter();

            if (interpreter != null)
                list.Add("Interpreter", interpreter.ToString());

            _Interfaces.Public.IPlugin plugin = GetPlugin();

            if (plugin != null)
                list.Add("Plugin", plugin.ToString());

            // This line is reached whenever targetType differs from TypeHolder.CachedType. If targetType
            // is null at that point, the ToString call on it throws.
            if (targetType != TypeHolder.CachedType)
                list.Add("CommandType", targetType.ToString());

            // System.Version overloads != to compare by value. A version equal to
            // SharedHolder083.ProductVersion, which is what Dispose assigns, is omitted even when
            // it is a different Version instance.
            if (minVersion != SharedHolder083.ProductVersion)
                list.Add("CLRVersion", minVersion.ToString());

            if (maxVersion != SharedHolder083.ProductVersion)
                list.Add("CoreVersion", maxVersion.ToString());

            if (vendor != null)
                list.Add("Version", vendor);

            if (product != null)
                list.Add("PatchLevel", product);

            // Byte arrays are written as Base64 text; for example, the three bytes 1, 2, 3 become
            // "AQID".
            if (signature != null)
                list.Add("Patch", Convert.ToBase64String(signature));

            // The encoding is written as a list built from its EncodingName and CodePage, not as
            // the Encoding object's own ToString text.
            if (textEncoding != null)
                list.Add("PatchEncoding", _Containers.Public.StringList.MakeList(textEncoding.EncodingName, textEncoding.CodePage));

            if (author != null)
                list.Add("MachineName", author);

            if (comment != null)
                list.Add("UserName", comment);

            if (key != null)
                list.Add("StreamName", key);

            // The domain name comes from GetDomainName instead of a field here and is added only
            // when non-null.
            string domainName = GetDomainName();

            if (domainName != null)
                list.Add("DomainName", domainName);

            if (payload != null)
                list.Add("Stream", payload.ToString());

            if (items != null)
                list.Add("StrongNames", items.ToString());

            if (header != null)
                list.Add("StrongName", header.ToString());

            if (label != null)
                list.Add("Hash", label);

            if (summary != null)
                list.Add("CHash", summary);

            if (data != null)
                list.Add("Challenge", Convert.ToBase64String(data));

            if (hash != null)
                list.Add("Response", Convert.ToBase64String(hash));

            if (checksum != null)
                list.Add("SessionId", checksum);

            if (_Licensing.Public.ConfigurationPhase.None != phase)
                list.Add("ConfigurationPhase", phase.ToString());

            if (_Components.Public.TrustFlags.None != trust)
                list.Add("TrustFlags", trust.ToString());

            // Policy type and execution policy are looked up through static helpers that take this
            // object, not read from fields. Each nullable result is added only when it has a
            // value.
            _Components.Public.PolicyType? policyType = SharedHolder062.GetPolicyType(this);

            if (policyType != null)
                list.Add("PolicyType", policyType.Value.ToString());

            _Components.Public.ExecutionPolicy? executionPolicy = SharedHolder087.GetExecutionPolicy(this);

            if (executionPolicy != null)
                list.Add("ExecutionPolicyEx", executionPolicy.Value.ToString());

            if (level != null)
                list.Add("ProcessId", level.Value.ToString());

            // This is a plain read of attempts rather than the Interlocked read used by Attempts;
            // a count of zero is omitted.
            if (attempts != 0)
                list.Add("ManagedThreadId", attempts.ToString());

            // Each flag is added only when true, and its text is then bool's ToString result,
            // "True". A false flag produces no entry at all.
            if (isTrusted)
                list.Add("Interactive", isTrusted.ToString());

            if (isLocked)
                list.Add("Console", isLocked.ToString());

            if (isHidden)
                list.Add("HasConfigurationPath", isHidden.ToString());

            if (isReadOnly)
                list.Add("Replicated", isReadOnly.ToString());

            if (isEmbedded)
                list.Add("NewSession", isEmbedded.ToString());

            if (isVerified)
                list.Add("SoftOnly", isVerified.ToString());

            if (isExpired)
                list.Add("Permanent", isExpired.ToString());

            if (isOffline)
                list.Add("Locked", isOffline.ToString());

            if (isPersistent)
                list.Add("Global", isPersistent.ToString());

            if (isEnabled)
                list.Add("Impersonate", isEnabled.ToString());

            if (isDefault)
                list.Add("Executed", isDefault.ToString());

            // The whole list is turned into one string by StringPairList.ToString, in the order
            // the entries were added above.
            return list.ToString();
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region IDisposable "Pattern" Members
        protected override void Dispose(
            bool disposing /* in */
            )
        {
            // The try/finally ensures base.Dispose runs even if a release helper below throws. In
            // that case the fields after the failing step keep their old values.
            try
            {
                // disposed guards the whole reset block, so a repeated call changes no field here
                // but still reaches the finally block.
                if (!disposed)
                {
                    // With disposing false, no field of this class is touched and only the base
                    // class is called.
                    if (disposing)
                    {
                        // The resets run under syncRoot, so they cannot interleave with a locked
                        // getter or setter running on another thread.
                        lock (syncRoot)
                        {
                            ////////////////////////////////
                            // dispose managed resources.
                            ////////////////////////////////

                            name = StringHolder.Text;
                            // Execute, Guid.Empty and the holder values assigned below are the
                            // same values ToString compares against, so a reset field drops out of
                            // ToString output.
                            kind = _Components.Public.IdentifierKind.Execute;
                            id = Guid.Empty;
                            group = StringHolder.Text;
                            description = StringHolder.Text;
                            location = StringHolder.Text;

                            // The wait handle is passed to InstanceHolder345.Dispose before the
                            // reference is replaced. Reversing the two steps would replace the
                            // handle without it ever reaching the helper.
                            if (waitHandle != null)
                            {
                                InstanceHolder345.Dispose(waitHandle);
                                waitHandle = WaitHandleHolder.WaitHandle;
                            }

                            // limit and level are nullable, so null is their unset value and
                            // ToString leaves them out.
                            limit = null;

                            if (ids != null)
                            {
                                // The wheel ids go to CleanupWheels only while finished is false.
                                // In both cases the list reference is then replaced with
                                // LongListHolder.Values.
                                if (!finished)
                                    SharedHandlerOneHundredFortyThree.CleanupWheels(ids);

                                ids = LongListHolder.Values;
                            }

                            // context is replaced with PluginDataSelectorHolder.BgHandler
                            // directly, with no release call of its own.
                            context = PluginDataSelectorHolder.BgHandler;
                            // rules is not assigned here; releasing and resetting it is left to
                            // DisposeRules.
                            this.DisposeRules();
                            // targetType and both versions are reset to the holder values that
                            // ToString compares against.
                            targetType = TypeHolder.CachedType;
                            minVersion = SharedHolder083.ProductVersion;
                            maxVersion = SharedHolder083.ProductVersion;
                            vendor = StringHolder.Text;
                            product = StringHolder.Text;
                            signature = ByteArrayHolder.Bytes;
                            textEncoding = EncodingHolder.Encoding;
                            author = StringHolder.Text;
                            comment = StringHolder.Text;
                            key = StringHolder.Text;
                            // The payload stream is not disposed here; only the reference is
                            // swapped for StreamHolder.Stream, so closing the stream stays with
                            // whoever supplied it.
                            payload = StreamHolder.Stream;
                            items = SharedHolder106.Items;
                            header = RecordHolder.Record;
                            label = StringHolder.Text;
                            summary = StringHolder.Text;
                            data = ByteArrayHolder.Bytes;
                            hash = ByteArrayHolder.Bytes;
                            checksum = StringHolder.Text;
                            phase = _Licensing.Public.ConfigurationPhase.None;
                            trust = _Components.Public.TrustFlags.None;
                            level = null;
                            // Interlocked.Exchange matches the interlocked read in Attempts, so a
                            // concurrent reader sees either the old count or zero and never a torn
                            // value.
                            Interlocked.Exchange(ref attempts, 0);
                            isTrusted = false;
                            isLocked = false;
                            isHidden = false;
                            isReadOnly = false;
                            isEmbedded = false;
                            isExpired = false;
                            isOffline = false;
                            isPersistent = false;
                            isEnabled = false;
                            isDefault = false;

                            // Each remaining container goes through its own release helper before
                            // its reference is replaced with a holder value. The null checks skip
                            // the helper for a container that is already null.
                            if (handles != null)
                            {
                                // Receives the table the private constructor created for this
                                // object.
                                SharedHolder002.DisposeHandles(handles);
                                handles = HandleTableHolder.BhByIdTable;
                            }

                            if (triplets != null)
                            {
                                TripletListCleaner.Clear(triplets);
                                triplets = TripletListHolder.Triplets;
                            }

                            if (strings != null)
                            {
                                InstanceHolder446.Dispose(strings);
                                strings = StringListHolder.Strings;
                            }

                            if (objects != null)
                            {
                                SharedHolder112.Dispose(objects);
                                objects = ObjectSettingsHolder.ObjectSettings;
                            }

                            if (settings != null)
                            {
                                StringDictionaryCleaner.Clear(settings);
                                settings = EmptyStringDictionary.StringSettings;
                            }

                            // callFrame, sequence and finished return to the values the private
                            // constructor gave them.
                            callFrame = CallFrameHolder.CallFrame;
                            sequence = 0;
                            finished = false;
                        }
                    }
                }
            }
            finally
            {
                // base.Dispose runs on every call, including repeated ones, and disposed is set
                // only after it returns. If base.Dispose throws, disposed keeps its previous
                // value.
                base.Dispose(disposing);

                this.disposed = true;
            }
        }
        #endregion
    }
}
