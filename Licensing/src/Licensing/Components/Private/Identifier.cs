/*
 * Holds the identity of one object as a mutable record: a kind, a Guid id, a name, a group, a
 * description and attached client data, exposed through IIdentifier. The one-argument constructor
 * always gives the object an id. The five-argument constructor chains to it first, so the id it
 * generated is kept unless a non-empty Guid is supplied. Every property is virtual and plain
 * get/set, with no validation.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using _Attributes = Eagle._Attributes;
using _Components = Eagle._Components;
using _Constants = Eagle._Constants;
using _Containers = Eagle._Containers;
using _Interfaces = Eagle._Interfaces;
using _Shared = Eagle._Shared;
using _Subclasses = Eagle._Subclasses;
using Eagle._Attributes;
using Eagle._Containers.Private;
using Eagle._Components.Public;
using Eagle._Components.Public.Delegates;
using Eagle._Interfaces.Public;
using App.Licensing;
namespace Licensing.Components.Private
{
    [Serializable()]
    [ObjectId("9157cf40-c669-4856-aee4-21aaff96746d")]
    internal class Identifier : ScriptMarshalByRefObject,
            IIdentifier
    {
        #region Private Data
        private string name;
        private IdentifierKind kind;
        /// <summary>
        /// Always set during construction; the Id setter can later replace it with any value,
        /// including Guid.Empty.
        /// </summary>
        private Guid id;
        private IClientData clientData;
        private string group;
        private string description;
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region Public Constructors
        public Identifier(
            IdentifierKind kind /* in */
            )
        {
            this.kind = kind;
            // The id comes from passing this instance to InstanceHolder424.kcv, so an identifier
            // has an id even when the caller supplies none.
            this.id = InstanceHolder424.kcv(this);
        }

        ///////////////////////////////////////////////////////////////////////

        public Identifier(
            IdentifierKind kind,    /* in */
            Guid id,                /* in */
            string name,            /* in */
            string group,           /* in */
            string description     /* in */
            )
            : this(kind)
        {
            // Guid.Empty means no id was supplied. For example, passing Guid.Empty keeps the id
            // assigned by the chained constructor, while any other Guid replaces it.
            if (!Object.Equals(id, Guid.Empty))
                this.id = id;

            // Name, group and description are stored as given, and null is accepted for each.
            this.name = name;
            this.group = group;
            this.description = description;
        }
        #endregion

        ///////////////////////////////////////////////////////////////////////

        #region IIdentifier Members
        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        public virtual IdentifierKind Kind
        {
            get { return kind; }
            set { kind = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        public virtual Guid Id
        {
            get { return id; }
            // Unlike the constructor, this setter does not treat Guid.Empty specially and stores
            // it as is.
            set { id = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        public virtual IClientData ClientData
        {
            get { return clientData; }
            set { clientData = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        public virtual string Group
        {
            get { return group; }
            set { group = value; }
        }

        ///////////////////////////////////////////////////////////////////////

        public virtual string Description
        {
            get { return description; }
            set { description = value; }
        }
        #endregion
    }
}
