/*
 * Holds a database object's full name and class as a lightweight IDbObject. Only the
 * auto-properties keep data. The constructors fill FullName and ObjectClass and leave the rest at
 * null or zero until assigned. Every other member, whether property accessor or method, throws
 * NotImplementedException, so callers may only read and write the stored properties.
 */
using System;
using System.Collections;
using System.Data;
using System.Threading;
using Devart.SytaTor.Data;
using Devart.Shell;

namespace Devart.SytaTor
{
    public class SampleObject : IDbObject
    {
        /// <summary>
        /// ObjectClass is stored as given; it is a Type and is separate from the ObjectType string.
        /// </summary>
        public SampleObject(string fullName, Type objectClass)
        {
            FullName = fullName;
            ObjectClass = objectClass;
        }

        /// <summary>
        /// ObjectClass becomes the runtime type of the passed object, not that object's own
        /// ObjectClass value. Only FullName is copied from it, and a null dbObject fails when
        /// FullName is read.
        /// </summary>
        public SampleObject(IDbObject dbObject): this(dbObject.FullName, dbObject.GetType())
        {
        }

        /// <summary>
        /// The chained constructor runs first, so the fullName given here replaces the copied
        /// FullName while ObjectClass still comes from dbObject.
        /// </summary>
        public SampleObject(IDbObject dbObject, string fullName): this(dbObject)
        {
            FullName = fullName;
        }

        #region IDbObjectDescriberHost Members

        /// <summary>
        /// These are the only members that keep state; Name, Owner, SchemaName, ObjectType,
        /// OwnerObject and ObjectId start at null or 0.
        /// </summary>
        public string Name { get; set; }
        public string FullName { get; set; }
        public string Owner { get; set; }
        public string SchemaName { get; set; }
        public Type ObjectClass { get; set; }
        public string ObjectType { get; set; }
        public IDbObject OwnerObject { get; set; }
        public long ObjectId { get; set; }

        /// <summary>
        /// From here on every accessor throws NotImplementedException, setters included, so
        /// assigning ObjectState, Location, IsNotCreated or IsSystem fails too.
        /// </summary>
        public IDbObjectModel Model
        {
            get { throw new NotImplementedException(); }
        }

        public string UID
        {
            get { throw new NotImplementedException(); }
        }

        public DbObjectState ObjectState
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public ITextAddress Location
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public IDataConnectionSupport ConnectionSupport
        {
            get { throw new NotImplementedException(); }
        }

        public IServerInformation ServerInformation
        {
            get { throw new NotImplementedException(); }
        }

        public SchemaType SchemaType
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsNotCreated
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public bool IsSystem
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public IDbObject SortEntity
        {
            get { throw new NotImplementedException(); }
        }

        public ModelInfo ModelInfo
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Validation, cloning, describing, DDL generation and schema queries all throw in the same
        /// way.
        /// </summary>
        public void CheckObjectValid()
        {
            throw new NotImplementedException();
        }

        public IDbObject CloneTo(IDbObject destinationObject)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The reader, list, cancellation token and text cache are never touched before the
        /// exception is thrown.
        /// </summary>
        public void CreateSchemaObjects(IDataReader reader, string groupName, IList list, bool forceRefresh, CancellationToken cancellation, bool cacheObjects, ITextCache textCache)
        {
            throw new NotImplementedException();
        }

        public bool Describe(bool force, IOptionGroup options = null)
        {
            throw new NotImplementedException();
        }

        public void DescribeAs(IDbObject dbObject)
        {
            throw new NotImplementedException();
        }

        public string GetAlternativePath(SchemaType schemaType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Both overloads of each text generator throw alike, whether or not server information is
        /// passed.
        /// </summary>
        public string GetAlterText(IDbObject originalObject, IOptionGroup options)
        {
            throw new NotImplementedException();
        }

        public string GetAlterText(IDbObject originalObject, IOptionGroup options, IServerInformation serverInformation)
        {
            throw new NotImplementedException();
        }

        public string GetDdlText(IOptionGroup options)
        {
            throw new NotImplementedException();
        }

        public string GetDdlText(IOptionGroup options, IServerInformation serverInformation)
        {
            throw new NotImplementedException();
        }

        public string GetDropText(IOptionGroup options)
        {
            throw new NotImplementedException();
        }

        public string GetDropText(IOptionGroup options, IServerInformation serverInformation)
        {
            throw new NotImplementedException();
        }

        public string GetPath()
        {
            throw new NotImplementedException();
        }

        public string GetPath(SchemaType schemaType)
        {
            throw new NotImplementedException();
        }

        public string GetRenameText(string newName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before the command or the cancellation token is used.
        /// </summary>
        public IDataReader GetSchemaInfo(string groupName, SchemaType? schemaType, object[] criteria, string schemaCriteria, IDbCommandExtension command, CancellationToken cancellation)
        {
            throw new NotImplementedException();
        }

        public string[] GetSchemaInfoGroups(IOptionGroup optionGroup)
        {
            throw new NotImplementedException();
        }

        public bool IsGroupDescribed(string groupName)
        {
            throw new NotImplementedException();
        }

        public void PartialCopyTo(IDbObject dbObject, params string[] data)
        {
            throw new NotImplementedException();
        }

        public bool PartialDescribe(bool force, params string[] data)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before any property changes, so FullName and Name keep their values.
        /// </summary>
        public void Rename(string newName)
        {
            throw new NotImplementedException();
        }

        public void SetGroupDescribed(string groupName, bool value)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
