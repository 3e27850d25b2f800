/*
 * Builds Oracle object models from a kind name. CreateDbObjectInstance first tries the
 * schema-level kinds (table, procedure, function), which get a Schema parent reference, and
 * otherwise creates a column, parameter or database model.
 */
#region Using directives

using System;

using Devart.Common;
using Devart.SytaTor.ScriptSupport.Commands;
using Devart.SytaTor.ScriptSupport.Commands.Oracle;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.Localization;

#endregion

namespace Devart.SytaTor.ScriptSupport.Oracle
{
    public sealed class OracleScriptObjectBuilder : ScriptObjectBuilder
    {
        #region Constructors
        public OracleScriptObjectBuilder(Shell.IIocContainer container)
            : base(container)
        {
        }
        #endregion

        protected override T CreateDbObjectInstance<T>(string type, params object[] parameters)
        {
            // A non-null result means the kind was schema-level and already has its parent set, so
            // the switch below is skipped.
            DbObjectModel result = (DbObjectModel)CreateSchemaLevelObject<T>(type);

            if (result != null)
                return (T)(object)result;

            switch (type)
            {
                case "Column":
                    result = new OracleColumnModel(new ObjectModelName(NameConverter));
                    break;
                case "Parameter":
                    result = new ParameterModel();
                    break;
                case "Database":
                    result = new DatabaseModel(new ObjectModelName(this.NameConverter));
                    break;
            }
            // For an unrecognised kind, result stays null and null is returned.
            return (T)(object)result;
        }

        private T CreateSchemaLevelObject<T>(string type) where T : DbObjectModel
        {
            DbObjectModel model;

            switch (type)
            {
                case "Table":
                    model = new OracleTableModel(new ObjectModelName(NameConverter));
                    break;
                case "Procedure":
                    model = new OracleProcedureModel(new ObjectModelName(NameConverter));
                    // The procedure model is stored in waitUpdateLocation; a later procedure or
                    // function replaces it, and other kinds leave it as is.
                    waitUpdateLocation = (ISourceObject)model;
                    break;
                case "Function":
                    model = new OracleFunctionModel(new ObjectModelName(NameConverter));
                    waitUpdateLocation = (ISourceObject)model;
                    break;
                default:
                    return null;
            }

            // Only the reference's Type is set.
            model.Parent = new DbObjectReference() { Type = DbObjectType.Schema };

            return (T)(object)model;
        }
    }
}
