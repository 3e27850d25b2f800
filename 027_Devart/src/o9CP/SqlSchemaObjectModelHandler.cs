/*
 * Base class for handlers of objects that live in a schema. It keeps the object and schema names
 * given to the constructor and links the models its subclasses read to their schema. BeforeFetch
 * loads the schema collection from Context, so SetSchema works only after BeforeFetch has run.
 * SetSchema looks the schema up through y9SL.u9Sy, reusing schemaIndex across calls. On a hit it
 * sets the model's UIDs and Parent and passes the model to e9SK.
 */
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Repository;

namespace o9CP
{
    internal abstract class SqlSchemaObjectModelHandler : M9Ni
    {
        private IDescribeModelCollection schemas;
        /// <summary>
        /// Kept between SetSchema calls and passed by ref to y9SL.u9Sy, so each lookup can start
        /// from where the last one left it.
        /// </summary>
        private int schemaIndex;
        private string schemaName;
        private string objectName;

        public SqlSchemaObjectModelHandler(string typeName, string objectName, string schemaName)
            : base(typeName)
        {
            SchemaName = schemaName;
            ObjectName = objectName;
        }

        /// <summary>
        /// The setter is private, so the name is fixed at construction. Subclasses read it to build
        /// their query filters.
        /// </summary>
        public string SchemaName
        {
            get
            {
                return schemaName;
            }
            private set
            {
                schemaName = value;
            }
        }

        public string ObjectName
        {
            get
            {
                return objectName;
            }
            private set
            {
                objectName = value;
            }
        }

        public override void BeforeFetch()
        {
            base.BeforeFetch();
            schemas = Context.GetCollection((IServerReader)this, Devart.SytaTor.DbObjectType.Schema);
        }

        protected void SetSchema(Devart.SytaTor.IDbObjectModel model, string schemaName, Devart.SytaTor.DbObjectType? objectType = null)
        {
            // The schema collection must already be set by BeforeFetch; calling this before it
            // passes a null collection.
            Devart.SytaTor.IDbObjectModel schema = y9SL.u9Sy(schemas, schemaName, ref schemaIndex);
            if (schema != null)
            {
                model.RootUID = model.ParentUID = schema.UID;
                model.Parent = G9SX(schema.Name, Devart.SytaTor.DbObjectType.Schema, null);
                // objectType defaults to null and is passed to e9SK unchanged.
                e9SK(model, objectType);
            }
        }
    }
}
