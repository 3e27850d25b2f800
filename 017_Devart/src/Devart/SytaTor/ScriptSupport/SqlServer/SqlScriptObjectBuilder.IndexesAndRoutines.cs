/*
 * Fills in SQL Server index, constraint, parameter, routine and trigger models as the script
 * parser reports clauses, writing onto the builder's current object. Each setter receives a
 * parameters array: values start at index 1, and index 0 names the action or index kind where the
 * code reads it. Simple clauses set flags or add named references. Alter statements instead queue
 * delegates on AlterAction through Delegate.Combine, so the target model is changed only when that
 * action runs. Trigger targets and trigger ordering also re-parent the current object and allocate
 * it once its parent is known.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ScriptSupport.SqlServer
{
	public sealed partial class SqlScriptObjectBuilder : ScriptObjectBuilder
	{
		/// <summary>
		/// Handles only IsClustered, IndexColumns and DataCompressionType; any other property name
		/// falls through both branches and is ignored. DataCompressionType is the one case that
		/// reaches the SetDataCompression call below.
		/// </summary>
		private void SetColumnstoreIndexProperty(string propertyName, object[] parameters)
		{
			SqlColumnstoreIndexModel currentObject = this.GetCurrentObject<SqlColumnstoreIndexModel>();
			string a;
			if ((a = propertyName) != null)
			{
				if (!(a == "IsClustered"))
				{
					if (a != "IndexColumns")
					{
						if (a != "DataCompressionType")
						{
							return;
						}
					}
					else
					{
						this.AddIndexColumns(currentObject, "TargetColumns", parameters);
						return;
					}
				}
				else
				{
					currentObject.IsClustered = (bool)parameters[1];
					return;
				}
				this.SetDataCompression(currentObject, parameters);
			}
		}

		/// <summary>
		/// For FulltextCatalog, parameters[1] is the catalog name and parameters[2] the filegroup
		/// name; either may be null or empty, and only the non-empty ones become references.
		/// Unlisted property names are ignored.
		/// </summary>
		private void SetFullTextIndexProperty(string propertyName, object[] parameters)
		{
			SqlFullTextIndexModel currentObject = this.GetCurrentObject<SqlFullTextIndexModel>();
			switch (propertyName)
			{
			case "FulltextCatalog":
			{
				string text = (string)parameters[1];
				string text2 = (string)parameters[2];
				if (!string.IsNullOrEmpty(text))
				{
					((DbObjectModel)currentObject).AddReference(base.CreateReference(text, TextSpan.Empty, DbObjectType.FulltextCatalog, "FullTextCatalog"));
				}
				if (!string.IsNullOrEmpty(text2))
				{
					((DbObjectModel)currentObject).AddReference(base.CreateReference(text2, TextSpan.Empty, DbObjectType.FileGroup, "Filegroup"));
				}
				return;
			}
			case "KeyIndex":
				// KeyIndex becomes an Index reference parented like this index, so the key index
				// is looked up under the same parent object.
				this.CreatePrimaryIndexReference(currentObject, (string)parameters[1], TextSpan.Empty);
				return;
			case "SearchPropertyList":
				currentObject.SearchPropertyList = base.CreateReference(base.NameConverter.ClearQuotes((string)parameters[1]), TextSpan.Empty, DbObjectType.SearchPropertyList, "SearchPropertyList");
				return;
			case "ChangeTracking":
				currentObject.ChangeTrackingState = this.ParseChangeTracking((string)parameters[1]);
				return;
			case "Stoplist":
				this.ParseStoplist(currentObject, (string)parameters[1]);
				return;
			}
		}

		/// <summary>
		/// Trims and upper-cases the value so that "off" or " System " are matched as keywords. Any
		/// other text is taken as a stoplist name; for example "[MyList]" sets CUSTOM and a
		/// reference to MyList with its quotes cleared.
		/// </summary>
		private void ParseStoplist(SqlFullTextIndexModel currentIndex, string value)
		{
			switch (value.Trim().ToUpper())
			{
			case "OFF":
				currentIndex.StoplistState = StoplistLocation.OFF;
				return;
			case "SYSTEM":
				currentIndex.StoplistState = StoplistLocation.SYSTEM;
				return;
			}
			currentIndex.StoplistState = StoplistLocation.CUSTOM;
			currentIndex.Stoplist = base.CreateReference(base.NameConverter.ClearQuotes(value), TextSpan.Empty, DbObjectType.FulltextStoplist, "Stoplist");
		}

		/// <summary>
		/// Matching is case-insensitive. "population" maps to Off like "off", and any other text
		/// throws ArgumentException.
		/// </summary>
		private ChangeTracking ParseChangeTracking(string value)
		{
			ChangeTracking result;
			switch (value.ToLower())
			{
			case "manual":
				result = ChangeTracking.Manual;
				break;
			case "auto":
				result = ChangeTracking.Auto;
				break;
			case "off":
			case "population":
				result = ChangeTracking.Off;
				break;
			default:
				throw new ArgumentException();
			}
			return result;
		}

		/// <summary>
		/// With no parameters, all four levels default to MEDIUM. When parameters[2] is true,
		/// parameters[1] holds alternating key/value items that are stored as given. Otherwise its
		/// first four items are positional: ["low","medium","high","low"] gives LEVEL_1=LOW,
		/// LEVEL_2=MEDIUM, LEVEL_3=HIGH and LEVEL_4=LOW.
		/// </summary>
		private void SetTesselationGrid(SqlSpatialIndexModel index, object[] parameters = null)
		{
			if (index.TesselationGrid == null)
			{
				index.TesselationGrid = new Dictionary<string, string>();
			}
			if (parameters != null)
			{
				List<string> list = (List<string>)parameters[1];
				if ((bool)parameters[2])
				{
					for (int i = 0; i < list.Count; i += 2)
					{
						string key = list[i];
						string value = list[i + 1];
						index.TesselationGrid[key] = value;
					}
					return;
				}
				for (int j = 0; j < 4; j++)
				{
					index.TesselationGrid[this.CreateDensityLevel(j + 1)] = list[j].ToUpperInvariant();
				}
				return;
			}
			else
			{
				for (int k = 1; k <= 4; k++)
				{
					index.TesselationGrid.Add(this.CreateDensityLevel(k), "MEDIUM");
				}
				return;
			}
		}

		/// <summary>
		/// For example, level 3 yields "LEVEL_3", the key format used by the tesselation grid.
		/// </summary>
		private string CreateDensityLevel(int level)
		{
			return string.Format("{0}{1}", "LEVEL_", level);
		}

		/// <summary>
		/// Accepts four bare numbers in the order xmin, ymin, xmax, ymax, or eight items as
		/// name/value pairs in any order. A wrong count, an unparsable number or an unknown name
		/// reports a builder error and returns before any bound is written.
		/// </summary>
		private void SetBoundingBox(SqlSpatialIndexModel index, object parameter)
		{
			List<string> list = (List<string>)parameter;
			// Each bound starts at -1.0, and that value is kept if the pair form never names the
			// bound.
			double num = -1.0;
			double num2 = -1.0;
			double num3 = -1.0;
			double num4 = -1.0;
			if (list.Count == 4)
			{
				// Note the positional mapping: list[1] goes to num3 (YMin) and list[2] goes to
				// num2 (XMax).
				if (!double.TryParse(list[0], out num) || !double.TryParse(list[1], out num3) || !double.TryParse(list[2], out num2) || !double.TryParse(list[3], out num4))
				{
					this.ProcessBuilderError(string.Format(SqlScriptSupportSR.ErrorMessage_IndexInvalidBoundaries, index.Name), index);
					return;
				}
			}
			else
			{
				if (list.Count != 8)
				{
					this.ProcessBuilderError(string.Format(SqlScriptSupportSR.ErrorMessage_IndexInvalidBoundaries, index.Name), index);
					return;
				}
				for (int i = 0; i < list.Count; i += 2)
				{
					double num5;
					if (!double.TryParse(list[i + 1], out num5))
					{
						this.ProcessBuilderError(string.Format(SqlScriptSupportSR.ErrorMessage_IndexInvalidBoundaries, index.Name), index);
						return;
					}
					switch (list[i].ToLowerInvariant())
					{
					case "xmin":
						num = num5;
						break;
					case "xmax":
						num2 = num5;
						break;
					case "ymin":
						num3 = num5;
						break;
					case "ymax":
						num4 = num5;
						break;
					default:
						this.ProcessBuilderError(string.Format(SqlScriptSupportSR.ErrorMessage_IndexInvalidBoundaries, index.Name), index);
						return;
					}
				}
			}
			index.XMin = num;
			index.YMin = num3;
			index.XMax = num2;
			index.YMax = num4;
		}

		/// <summary>
		/// Defaults the parent type mask to table, view or user table type.
		/// </summary>
		private void SetTableReference(IDbObjectModel index, object[] parameters)
		{
			this.SetTableReference(index, DbObjectType.Table | DbObjectType.View | DbObjectType.UserTableType, parameters);
		}

		/// <summary>
		/// parameters[1] is the dotted name, split into parts, and parameters[2] is its span.
		/// </summary>
		private void SetTableReference(IDbObjectModel index, BitSet targetMask, object[] parameters)
		{
			IList<string> list = (List<string>)parameters[1];
			IList<string> list2 = new List<string>();
			int num = list.Count;
			// For index kinds other than FullTextIndex, the last name part is dropped, so
			// ["dbo","T","IX"] gives a parent of ["dbo","T"]. For FullTextIndex, the whole list
			// names the parent.
			if (parameters[0].ToString() != "FullTextIndex")
			{
				num--;
			}
			for (int i = 0; i < num; i++)
			{
				list2.Add(base.NameConverter.ClearQuotes(list[i]));
			}
			IDbObjectReference dbObjectReference = base.CreateReference(list2, (TextSpan)parameters[2], (DbObjectType)targetMask, "Parent");
			// For ALTER statements the full name also becomes an Index reference, parented to the
			// table reference so that it resolves within that table.
			if (index is IAlterObjectModel)
			{
				IDbObjectReference dbObjectReference2 = base.CreateReference(base.NameConverter.ClearQuotes(list), TextSpan.Empty, DbObjectType.Index, "AlteredObjectName");
				dbObjectReference2.Parent = dbObjectReference;
				index.AddReference(dbObjectReference2);
			}
			index.AddReference(dbObjectReference);
		}

		/// <summary>
		/// Copies the name and system-naming flag from the current unique key, so this must run
		/// while the key is the current object. Because the back-reference is built after
		/// index.Name is set, it carries the key's name.
		/// </summary>
		private void SetRelatedKey(SqlRelationalIndexModel index)
		{
			UniqueKeyModel currentObject = this.GetCurrentObject<UniqueKeyModel>();
			index.IsUnique = true;
			index.Name = currentObject.Name;
			index.IsSystemNamed = currentObject.IsSystemNamed;
			((DbObjectModel)index).AddReference(base.CreateReference(currentObject.Name, null, currentObject.Type, "Index_RelatedKey"));
			((DbObjectModel)currentObject).AddReference(base.CreateReference(index.Name, null, index.Type, "Key_RelatedIndex"));
		}

		/// <summary>
		/// parameters[1] holds the column names and parameters[2] their spans, paired by position.
		/// The span list must be at least as long as the name list.
		/// </summary>
		private void AddIndexColumns(SqlIndexModel index, string property, object[] parameters)
		{
			IList<string> list = base.NameConverter.ClearQuotes((List<string>)parameters[1]);
			List<TextSpan> list2 = (List<TextSpan>)parameters[2];
			for (int i = 0; i < list.Count; i++)
			{
				((DbObjectModel)index).AddReference(base.CreateReference(list[i], list2[i], DbObjectType.Column, property));
			}
		}

		/// <summary>
		/// Relational indexes use the base handling. Other index kinds get a TargetColumns
		/// reference from parameters[1] and [2], plus full-text details when applicable.
		/// </summary>
		protected override void AddColumn(IDbObjectModel index, object[] parameters)
		{
			if (index is SqlRelationalIndexModel)
			{
				base.AddColumn(index, parameters);
				return;
			}
			IDbObjectReference dbObjectReference = base.CreateReference((string)parameters[1], (TextSpan)parameters[2], DbObjectType.Column, "TargetColumns");
			index.AddReference(dbObjectReference);
			this.TryAddFullTextIndexColumn(index, dbObjectReference, parameters);
		}

		/// <summary>
		/// Does nothing for non-full-text indexes. parameters[3] and [4] give an optional type
		/// column with its span. parameters[5] and [6] are passed unchanged into the column
		/// details, which always receive the main column reference.
		/// </summary>
		private void TryAddFullTextIndexColumn(IDbObjectModel index, IDbObjectReference reference, object[] parameters)
		{
			SqlFullTextIndexModel sqlFullTextIndexModel = index as SqlFullTextIndexModel;
			if (sqlFullTextIndexModel == null)
			{
				return;
			}
			string text = (string)parameters[3];
			IDbObjectReference dbObjectReference = null;
			if (!string.IsNullOrEmpty(text))
			{
				dbObjectReference = base.CreateReference(text, (TextSpan)parameters[4], DbObjectType.Column, "TargetTypeColumns");
				((DbObjectModel)sqlFullTextIndexModel).AddReference(dbObjectReference);
			}
			sqlFullTextIndexModel.ColumnsDetails.Add(new FullTextIndexColumnDetails(reference, dbObjectReference, (string)parameters[5], (bool)parameters[6]));
		}

		/// <summary>
		/// Each recognised action appends a delegate rather than replacing the existing ones. When
		/// a combined Func is invoked, every delegate runs but only the last one's result is
		/// returned. The base handler is always called afterwards.
		/// </summary>
		protected override void SetIndexAlterAction(object[] parameters)
		{
			IAlterObjectModel alterObjectModel = base.CurrentObject as IAlterObjectModel;
			string a = parameters[0].ToString();
			if (a != null)
			{
				if (!(a == "AddMember"))
				{
					if (a == "IsDisableIndex")
					{
						alterObjectModel.AlterAction = (Func<IDbObjectModel, AlterActionType>)Delegate.Combine(alterObjectModel.AlterAction, new Func<IDbObjectModel, AlterActionType>(delegate(IDbObjectModel index)
						{
							((SqlIndexModel)index).IsDisabled = (bool)parameters[1];
							return AlterActionType.Empty;
						}));
					}
				}
				else
				{
					alterObjectModel.AlterAction = (Func<IDbObjectModel, AlterActionType>)Delegate.Combine(alterObjectModel.AlterAction, new Func<IDbObjectModel, AlterActionType>(delegate(IDbObjectModel index)
					{
						// The parameters array is captured, so the column is added from the same
						// values when the alter action later runs.
						this.AddColumn(index, parameters);
						return AlterActionType.Add;
					}));
				}
			}
			base.SetIndexAlterAction(parameters);
		}

		private void CreatePrimaryIndexReference(IDbObjectModel currentIndex, string primaryIndexName, TextSpan span)
		{
			IDbObjectReference dbObjectReference = base.CreateReference(primaryIndexName, span, DbObjectType.Index, "Index_PrimaryIndex");
			dbObjectReference.Parent = currentIndex.Parent;
			currentIndex.AddReference(dbObjectReference);
		}

		/// <summary>
		/// CheckOptions is nullable. Null or true leaves the constraint enabled and trusted, while
		/// false keeps it enabled but marks it not trusted. Other property names go to the base
		/// handler.
		/// </summary>
		protected override void SetCheckConstraintProperty(string propertyName, params object[] parameters)
		{
			SqlCheckConstraintModel currentObject = this.GetCurrentObject<SqlCheckConstraintModel>();
			string a;
			if ((a = propertyName) != null)
			{
				if (a == "NotForReplication")
				{
					currentObject.IsNotForReplication = (bool)parameters[1];
					return;
				}
				if (a == "CheckOptions")
				{
					bool? flag = (bool?)parameters[1];
					if (flag == null || flag.Value)
					{
						currentObject.Enabled = true;
						currentObject.IsNotTrusted = false;
						return;
					}
					currentObject.Enabled = true;
					currentObject.IsNotTrusted = true;
					return;
				}
			}
			base.SetCheckConstraintProperty(propertyName, parameters);
		}

		/// <summary>
		/// Mirrors the check-constraint handling: CheckOptions never disables the key. Null or true
		/// clears IsNotTrusted, and false sets it.
		/// </summary>
		protected override void SetForeignKeyProperty(string propertyName, params object[] parameters)
		{
			SqlForeignKeyModel currentObject = this.GetCurrentObject<SqlForeignKeyModel>();
			string a;
			if ((a = propertyName) != null)
			{
				if (a == "NotForReplication")
				{
					currentObject.IsNotForReplication = (bool)parameters[1];
					return;
				}
				if (a == "CheckOptions")
				{
					bool? flag = (bool?)parameters[1];
					if (flag == null || flag.Value)
					{
						currentObject.IsDisabled = (currentObject.IsNotTrusted = false);
						return;
					}
					currentObject.IsDisabled = false;
					currentObject.IsNotTrusted = true;
					return;
				}
			}
			base.SetForeignKeyProperty(propertyName, parameters);
		}

		/// <summary>
		/// Varying also forces the parameter's direction to Output. Readonly and Varying ignore the
		/// parameters array.
		/// </summary>
		protected override void SetParameterProperty(string propertyName, params object[] parameters)
		{
			SqlParameterModel currentObject = this.GetCurrentObject<SqlParameterModel>();
			string a;
			if ((a = propertyName) != null)
			{
				if (a == "Readonly")
				{
					currentObject.IsReadOnly = true;
					return;
				}
				if (a == "DefaultValue")
				{
					currentObject.Default = (string)parameters[1];
					return;
				}
				if (a == "Varying")
				{
					currentObject.IsVarying = true;
					currentObject.Direction = ParameterDirection.Output;
					return;
				}
			}
			base.SetParameterProperty(propertyName, parameters);
		}

		/// <summary>
		/// Uses the current parameter, or else the previous object cast to ParameterModel. The
		/// parameter receives a fresh table type model as its data type and a ReturnValue
		/// direction.
		/// </summary>
		private void CreateTableTypeReference(params object[] parameters)
		{
			ParameterModel parameterModel = base.GetCurrentObject<ParameterModel>() ?? (ParameterModel)base.PreviousObject;
			SqlTableTypeModel sqlTableTypeModel = new SqlTableTypeModel(new ObjectModelName(base.NameConverter), null);
			parameterModel.DataType = base.CreateReference(sqlTableTypeModel.Name, null, sqlTableTypeModel.Type, null);
			parameterModel.DataType.Object = sqlTableTypeModel;
			parameterModel.Direction = ParameterDirection.ReturnValue;
			// With an argument, parameters[0] is passed to CreateViewColumns, and each resulting
			// column is parented to a reference to this parameter.
			if (parameters.Length != 0)
			{
				foreach (IDbObjectModel dbObjectModel in base.CreateViewColumns((string)parameters[0], false))
				{
					dbObjectModel.Parent = base.CreateReference(parameterModel);
				}
			}
		}

		/// <summary>
		/// ExecuteAs takes parameters[1] verbatim. Encryption only sets the flag. Other names are
		/// delegated to the base handler.
		/// </summary>
		protected override void SetStoredRoutineProperty(string propertyName, params object[] parameters)
		{
			IStoredRoutine storedRoutine = base.CurrentObject as IStoredRoutine;
			string a;
			if ((a = propertyName) != null)
			{
				if (a == "ExecuteAsClause")
				{
					storedRoutine.ExecuteAs = (string)parameters[1];
					return;
				}
				if (a == "Encryption")
				{
					storedRoutine.IsEncrypted = true;
					return;
				}
			}
			base.SetStoredRoutineProperty(propertyName, parameters);
		}

		protected override void SetTriggerProperty(string propertyName, object[] parameters)
		{
			SqlTriggerModel currentObject = this.GetCurrentObject<SqlTriggerModel>();
			// parameters[1] is read before the switch, so every call must pass at least two items,
			// even for names handled by the base class.
			object obj = parameters[1];
			string a;
			if ((a = propertyName) != null)
			{
				if (!(a == "Event"))
				{
					if (a == "NotForReplication")
					{
						currentObject.IsNotForReplication = (bool)obj;
						return;
					}
					if (a == "IsAppend")
					{
						currentObject.IsAppend = (bool)obj;
						return;
					}
					if (a == "LogonTrigger")
					{
						currentObject.IsLogon = (bool)obj;
						return;
					}
				}
				else
				{
					// Sets the events from the list in parameters[1], then resets the order of
					// each listed event to NotSet, overwriting any order already stored for it.
					currentObject.ExecutionEvents = SqlTriggerEvent.FromList(parameters[1] as List<string>);
					if (currentObject.TriggerOrders == null)
					{
						currentObject.TriggerOrders = new Dictionary<SqlTriggerEvent, TriggerOrder>();
					}
					foreach (SqlTriggerEvent key in currentObject.ExecutionEvents.AsPrimitives().Cast<SqlTriggerEvent>())
					{
						currentObject.TriggerOrders[key] = TriggerOrder.NotSet;
					}
					return;
				}
			}
			base.SetTriggerProperty(propertyName, parameters);
		}

		/// <summary>
		/// A string target is a DDL scope such as database or server. Anything else is treated as a
		/// list of name parts for a DML trigger.
		/// </summary>
		protected override void SetTriggerTarget(object target)
		{
			if (target is string)
			{
				this.SetDdlTarget(target.ToString());
				return;
			}
			this.SetDmlTriggerTarget(target as List<string>);
		}

		/// <summary>
		/// ReturnsNullOnNullInput and CalledOnNullInput set both flags in opposite directions, so
		/// whichever clause comes last wins. Unknown names are ignored and not passed to the base
		/// handler.
		/// </summary>
		protected override void SetFunctionProperty(string propertyName, params object[] parameters)
		{
			SqlFunctionModel currentObject = this.GetCurrentObject<SqlFunctionModel>();
			switch (propertyName)
			{
			case "Schemabinding":
				currentObject.IsSchemaBound = true;
				return;
			case "ReturnsNullOnNullInput":
				currentObject.CalledOnNullInput = false;
				currentObject.ReturnsNullOnNullInput = true;
				return;
			case "CalledOnNullInput":
				currentObject.CalledOnNullInput = true;
				currentObject.ReturnsNullOnNullInput = false;
				return;
			case "NativeCompilation":
				currentObject.IsNativeCompilation = true;
				return;
			}
		}

		protected override void SetProcedureProperty(string propertyName, params object[] parameters)
		{
			SqlProcedureModel currentObject = this.GetCurrentObject<SqlProcedureModel>();
			switch (propertyName)
			{
			case "ProcNumber":
				// int.Parse throws on text that is not a number.
				currentObject.Number = int.Parse((string)parameters[1]);
				return;
			case "ForReplication":
				currentObject.ForReplication = true;
				return;
			case "Recompile":
				currentObject.Recompile = true;
				return;
			case "Schemabinding":
				currentObject.IsSchemaBound = true;
				return;
			case "NativeCompilation":
				currentObject.IsNativeCompilation = true;
				return;
			}
		}

		/// <summary>
		/// Compared case-insensitively. "database" reuses the current database reference, "server"
		/// builds an unnamed Server reference, and any other text returns with nothing changed.
		/// </summary>
		private void SetDdlTarget(string target)
		{
			IDbObjectModel currentObject = base.CurrentObject;
			string a = target.ToLowerInvariant();
			IDbObjectReference dbObjectReference;
			if (a == "database")
			{
				dbObjectReference = base.CurrentDatabase;
			}
			else if (a == "server")
			{
				dbObjectReference = base.CreateReference(string.Empty, null, DbObjectType.Server, null);
			}
			else
			{
				return;
			}
			IAlterObjectModel alterObjectModel = currentObject as IAlterObjectModel;
			if (alterObjectModel != null)
			{
				// Alter targets are re-parented together with the object so their names resolve in
				// the same scope.
				foreach (IDbObjectReference dbObjectReference2 in alterObjectModel.Targets)
				{
					dbObjectReference2.Parent = dbObjectReference;
				}
			}
			currentObject.Parent = dbObjectReference;
			// Allocation happens only after Parent is set, so the object is placed under the
			// chosen scope.
			base.AllocateObject(currentObject, false);
		}

		private void SetDmlTriggerTarget(List<string> targetNames)
		{
			IDbObjectModel currentObject = base.CurrentObject;
			// The trigger takes the parent of its table or view reference rather than the table
			// itself. Alter targets follow that same parent.
			IDbObjectReference dbObjectReference = base.CreateReference(targetNames, null, DbObjectType.Table | DbObjectType.View, "TargetObject");
			currentObject.AddReference(dbObjectReference);
			currentObject.Parent = dbObjectReference.Parent;
			IAlterObjectModel alterObjectModel = currentObject as IAlterObjectModel;
			if (alterObjectModel != null)
			{
				foreach (IDbObjectReference dbObjectReference2 in alterObjectModel.Targets)
				{
					dbObjectReference2.Parent = currentObject.Parent;
				}
			}
			base.AllocateObject(currentObject, false);
		}

		private void CloseTrigger(IAlterObjectModel alterObjectModel)
		{
			// Reads @triggername and @namespace now, but @stmttype and @order only when the alter
			// action runs. This assignment replaces any AlterAction already queued rather than
			// combining with it.
			SqlScriptObjectBuilder.ObjectBuildParameters objectBuildParameters = this.currentParameters;
			string value = objectBuildParameters["@triggername"].Value;
			this.AddTriggerReference(alterObjectModel, value, objectBuildParameters["@namespace"].Value);
			alterObjectModel.AlterAction = ((IDbObjectModel model) => {
				SqlTriggerModel sqlTriggerModel = (SqlTriggerModel)model;
				if (sqlTriggerModel.TriggerOrders == null)
				{
					sqlTriggerModel.TriggerOrders = new Dictionary<SqlTriggerEvent, TriggerOrder>();
				}
				// Lower-cases the statement type before looking up the event. The order text is
				// parsed case-insensitively as a TriggerOrder name, and unknown text makes
				// Enum.Parse throw.
				sqlTriggerModel.TriggerOrders[SqlTriggerEvent.FromString(objectBuildParameters["@stmttype"].Value.ToLower())] = this.ParseTriggerOrder(objectBuildParameters["@order"].Value);
				return AlterActionType.Empty;
			});
		}

		/// <summary>
		/// Splits the trigger name into parts with NameConverter. A non-empty namespace passes
		/// through SetDdlTarget, which works on the builder's current object, not on the argument.
		/// </summary>
		private void AddTriggerReference(IAlterObjectModel alterObjectModel, string triggerName, string namespaceParam)
		{
			List<string> names = new List<string>(base.NameConverter.Split(triggerName));
			IDbObjectReference reference = base.CreateReference(names, DbObjectType.Trigger, null, "AlteredObjectName");
			alterObjectModel.AddReference(reference);
			alterObjectModel.Name = triggerName;
			if (!string.IsNullOrEmpty(namespaceParam))
			{
				this.SetDdlTarget(namespaceParam);
			}
		}

		private TriggerOrder ParseTriggerOrder(string text)
		{
			return (TriggerOrder)Enum.Parse(typeof(TriggerOrder), text, true);
		}

		/// <summary>
		/// parameters[0] picks the action. AlterLockEscalation replaces the queued AlterAction,
		/// while the other recognised actions append to it. Unrecognised actions go to the base
		/// handler.
		/// </summary>
		protected override void SetTableAlterAction(object[] parameters)
		{
			string a = parameters[0].ToString();
			IAlterObjectModel alterObjectModel = base.CurrentObject as IAlterObjectModel;
			if (a == "AlterLockEscalation")
			{
				alterObjectModel.AlterAction = delegate(IDbObjectModel table)
				{
					(table as SqlTableModel).LockEscalation = (string)parameters[1];
					return AlterActionType.Empty;
				};
				return;
			}
			if (a == "ChangeMember")
			{
				alterObjectModel.AlterAction = (Func<IDbObjectModel, AlterActionType>)Delegate.Combine(alterObjectModel.AlterAction, new Func<IDbObjectModel, AlterActionType>(delegate(IDbObjectModel table)
				{
					// parameters[2] lists constraint names (quotes cleared), parameters[3] is a
					// nullable flag and parameters[4] a bool. Only check constraints and foreign
					// keys of the table whose names match through IsNameEquals are updated.
					if (parameters[1].ToString() == "Constraints")
					{
						bool? flag = (bool?)parameters[3];
						bool isCheckedNearConstraint = (bool)parameters[4];
						IEnumerable<string> names = from n in (IList<string>)parameters[2]
						select base.NameConverter.ClearQuotes(n);
						IEnumerable<IDbObjectModel> enumerable = from c in table.Members.GetMembersByMask(DbObjectType.CheckConstraint | DbObjectType.ForeignKey)
							where names.FirstOrDefault((string name1) => this.IsNameEquals(name1, c.Name)) != null
							select c;
						foreach (IDbObjectModel dbObjectModel in enumerable)
						{
							if (dbObjectModel.Type == DbObjectType.CheckConstraint)
							{
								SqlCheckConstraintModel sqlCheckConstraintModel = (SqlCheckConstraintModel)dbObjectModel;
								// The helper returns a disabled state, so it is negated to get
								// Enabled. The current value is passed as "was disabled".
								sqlCheckConstraintModel.Enabled = !this.GetDisabledCheckConstraintValue(flag, isCheckedNearConstraint, !sqlCheckConstraintModel.Enabled);
								sqlCheckConstraintModel.IsNotTrusted = this.GetIsNotTrustedCheckConstraintValue(flag, isCheckedNearConstraint, sqlCheckConstraintModel.IsNotTrusted);
							}
							else if (dbObjectModel.Type == DbObjectType.ForeignKey)
							{
								SqlForeignKeyModel sqlForeignKeyModel = (SqlForeignKeyModel)dbObjectModel;
								sqlForeignKeyModel.IsDisabled = this.GetDisabledCheckConstraintValue(flag, isCheckedNearConstraint, sqlForeignKeyModel.IsDisabled);
								sqlForeignKeyModel.IsNotTrusted = this.GetIsNotTrustedCheckConstraintValue(flag, isCheckedNearConstraint, sqlForeignKeyModel.IsNotTrusted);
							}
						}
					}
					return AlterActionType.Empty;
				}));
				return;
			}
			if (a == "ChangeTracking")
			{
				alterObjectModel.AlterAction = (Func<IDbObjectModel, AlterActionType>)Delegate.Combine(alterObjectModel.AlterAction, new Func<IDbObjectModel, AlterActionType>(delegate(IDbObjectModel table)
				{
					SqlTableModel sqlTableModel = (SqlTableModel)table;
					// parameters[1] sets ChangeTracking and parameters[2] sets
					// TrackColumnsUpdated.
					sqlTableModel.ChangeTracking = (bool)parameters[1];
					sqlTableModel.TrackColumnsUpdated = (bool)parameters[2];
					return AlterActionType.Empty;
				}));
				return;
			}
			if (a == "DirectoryName")
			{
				alterObjectModel.AlterAction = (Func<IDbObjectModel, AlterActionType>)Delegate.Combine(alterObjectModel.AlterAction, new Func<IDbObjectModel, AlterActionType>(delegate(IDbObjectModel table)
				{
					SqlTableModel sqlTableModel = (SqlTableModel)table;
					sqlTableModel.DirectoryName = (string)parameters[1];
					return AlterActionType.Empty;
				}));
				return;
			}
			base.SetTableAlterAction(parameters);
		}

		/// <summary>
		/// The result depends only on isCheckedNearConstraint: true gives false (not disabled) and
		/// false gives true.
		/// </summary>
		private bool GetDisabledCheckConstraintValue(bool? isAlterChecked, bool isCheckedNearConstraint, bool wasDisabled)
		{
			return !isCheckedNearConstraint;
		}
	}
}
