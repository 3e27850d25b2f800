/*
 * Creates Oracle database object models from a type name given as a string. CreateDbObjectInstance
 * first tries the helper for tables, procedures and functions, which also attach a parent found
 * from the member path. Otherwise it builds columns, parameters or databases with no parent set.
 * Procedure and function models are also stored in the shared waitUpdateLocation field.
 */
#region Using Statements

using System.Collections.Generic;
using Devart.SytaTor.DbObjectModels.Oracle;
using Devart.SytaTor.ScriptSupport;
using Devart.Shell;
using Devart.SytaTor.DbObjectModels.Oracle.Exceptions;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.Repository;

#endregion

namespace Devart.SytaTor.ScriptSupport
{
	#region Class OracleScriptObjectBuilder

	internal sealed class OracleScriptObjectBuilder : ScriptObjectBuilder
	{
		#region Constructors

		public OracleScriptObjectBuilder(IIocContainer iocContainer, RepositoryOptions repositoryOptions)
			: base(iocContainer, repositoryOptions)
		{
		}

		#endregion

		#region Methods

		#region Protected methods

		protected override T CreateDbObjectInstance<T>(string typeDBObject, ILocation location, IList<string> members, params object[] parameters)
		{
			// A non-null result means the type was Table, Procedure or Function, and its parent is
			// already set.
			var model = (DbObjectModel)CreatedDefaultParentInstance<T>(typeDBObject, members, location);
			if (model != null)
			{
				return (T)(object)model;
			}
			switch (typeDBObject)
			{
				case "Column":
					model = new ColumnModel(new ObjectModelName(NameConverter), location);
					break;
				case "Parameter":
					model = new ParameterModel(location);
					break;
				case "Database":
					model = new DatabaseModel(new ObjectModelName(NameConverter), location);
					break;
			}

			// Any type name matched by neither switch leaves model null, so null is returned.
			return (T)(object)model;
		}

		private T CreatedDefaultParentInstance<T>(string typeDBObject, IList<string> members, ILocation location) where T : DbObjectModel
		{
			DbObjectModel model;
			switch (typeDBObject)
			{
				case "Table":
					model = new TableModel(new ObjectModelName(NameConverter), location);
					break;
				case "Procedure":
					model = new OracleProcedureModel(new ObjectModelName(NameConverter), location);
					// Kept in the inherited field as an ISourceObject; a later Procedure or
					// Function call replaces it.
					waitUpdateLocation = (ISourceObject)model;
					break;
				case "Function":
					model = new OracleFunctionModel(new ObjectModelName(NameConverter), location);
					waitUpdateLocation = (ISourceObject)model;
					break;
				default:
					return default(T);
			}

			if (model != null)
			{
				model.Parent = GetRootReferenceByMember(members, model.Type);
			}

			return (T)(object)model;
		}

		#endregion

		#endregion
	}

	#endregion
}
