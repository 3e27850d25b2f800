/*
 * Base for loaders of extended properties whose parent is of the type given to the constructor.
 * The query name is that type's name plus ExtendedProperty. Subclasses either pass a fixed query
 * to the constructor or override GetQuery. Read creates the model, lets the virtual Read(r, model)
 * fill it, and adds it with no parent type.
 */
using System.Data;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace ExtendedProperties
{
    internal abstract class ExtendedPropertyLoader : CollectionQueryBase
    {
        string fixedQuery;
        DbObjectType parentType;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ExtendedPropertyLoader(DbObjectType type, string query = null)
            : base(type.ToString() + "ExtendedProperty")
        {
            fixedQuery = query;
            parentType = type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetQuery(string version)
        {
            if (fixedQuery == null)
            {
                // With no query passed in and no override, fetching fails here instead of running
                // a null query.
                throw new NoNullAllowedException("Either override method or initialize the 'query' field in the constructor");
            }

            return fixedQuery;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Read(IDataReader r)
        {
            var model = CreateExtendedPropertyModel(r);
            Read(r, model);
            AddModel(model, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Read(IDataReader r, SqlExtendedPropertyModel model)
        {
            model.Parent = CreateReference(r.GetString(r.GetOrdinal("parent")), parentType, null);
        }
    }
}
