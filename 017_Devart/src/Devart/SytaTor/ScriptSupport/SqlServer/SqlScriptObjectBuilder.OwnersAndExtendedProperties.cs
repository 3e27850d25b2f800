/*
 * Fills SQL Server object models from parsed script events and keeps track of the current schema
 * used to resolve names. Each property setter takes a property name and an argument array that
 * usually carries its value at index 1. It writes that value to the object returned by
 * GetCurrentObject<T>, and names it does not recognize are ignored. Owner changes swap the current
 * schema, and a named temporary change saves the prior schema so a later empty name can restore
 * it. An extended property is assembled from collected @name, @value and @levelN arguments, and
 * its value text is parsed as an expression to derive a data type, collation and normalized value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.Script;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.ScriptSupport.SqlServer
{
	public sealed partial class SqlScriptObjectBuilder : ScriptObjectBuilder
	{
		/// <summary>
		/// The default schema is stored directly in DefaultSchema as a schema reference with no
		/// role name. SetUserProperty, by contrast, adds the schema as a "DefaultSchema" reference.
		/// </summary>
		private void SetApplicationRoleProperty(string propertyName, object[] parameters)
		{
			SqlApplicationRoleModel GetCurrentObject = base.GetCurrentObject<SqlApplicationRoleModel>();
			switch (propertyName)
			{
				case "DefaultSchemaName":
					GetCurrentObject.DefaultSchema = CreateReference((string)parameters[1], null, DbObjectType.Schema, null);
					break;
				case "Password":
					GetCurrentObject.Password = (string)parameters[1];
					break;
			}
		}
		/// <summary>
		/// Only the "AddMember" action is handled, with the member name in parameters[1]. Any other
		/// action returns and leaves AlterAction as it was.
		/// </summary>
		private void SetDatabaseRoleAlterAction(params object[] parameters)
		{
			IAlterObjectModel alterObject = base.CurrentObject as IAlterObjectModel;
			string action = parameters[0].ToString();
			if (!(action == "AddMember"))
			{
				return;
			}
			SetDatabaseRoleAlterAction(alterObject, parameters[1].ToString());
		}

		/// <summary>
		/// The member reference is created now, so it resolves against the current scope at parse
		/// time. It is attached to the role only when the returned delegate is invoked later, and
		/// the delegate reports the change as Alter. The member may be a user, an application role
		/// or a database role.
		/// </summary>
		private void SetDatabaseRoleAlterAction(IAlterObjectModel alterObject, string memberName)
		{
			IDbObjectReference reference = CreateReference(memberName, null, DbObjectType.User | DbObjectType.ApplicationRole | DbObjectType.DatabaseRole, "RoleMember");
			alterObject.AlterAction = new Func<IDbObjectModel, AlterActionType>(delegate (IDbObjectModel role)
			{
				role.AddReference(reference);
				return AlterActionType.Alter;
			} );
		}

		/// <summary>
		/// Login, certificate, key and language names have their identifier quotes removed.
		/// Password and SID are stored exactly as received. The default schema becomes a
		/// "DefaultSchema" reference on the user rather than a property value.
		/// </summary>
		private void SetUserProperty(string propertyName, params object[] parameters)
		{
			SqlUserModel GetCurrentObject = base.GetCurrentObject<SqlUserModel>();
			switch (propertyName)
			{
				case "LoginName":
					GetCurrentObject.LoginName = base.NameConverter.ClearQuotes((string)parameters[1]);
					break;
				case "CertificateName":
					GetCurrentObject.CertificateName = base.NameConverter.ClearQuotes((string)parameters[1]);
					break;
				case "AsymmetricKey":
					GetCurrentObject.AsymmetricKey = base.NameConverter.ClearQuotes((string)parameters[1]);
					break;
				case "DefaultSchemaName":
					((DbObjectModel)GetCurrentObject).AddReference(base.CreateReference((string)parameters[1], null, DbObjectType.Schema, "DefaultSchema"));
					break;
				case "DefaultLanguage":
					GetCurrentObject.DefaultLanguage = base.NameConverter.ClearQuotes((string)parameters[1]);
					break;
				case "Password":
					GetCurrentObject.Password = (string)parameters[1];
					// HasPassword is set true only when the password text is not null or empty, so
					// an empty password leaves it false.
					GetCurrentObject.HasPassword = !string.IsNullOrEmpty(GetCurrentObject.Password);
					break;
				case "SID":
					GetCurrentObject.Sid = (string)parameters[1];
					break;
			}
		}

		/// <summary>
		/// FileGroup is treated as an identifier (ClearQuotes) and InPath as a string literal
		/// (ClearStringQuotes). IsDefault and AccentSensitivity need a boxed bool in parameters[1],
		/// otherwise the cast throws.
		/// </summary>
		public void SetFulltextCatalogProperty(string propertyName, params object[] parameters)
		{
			SqlFullTextCatalogModel GetCurrentObject = base.GetCurrentObject<SqlFullTextCatalogModel>();
			switch (propertyName)
			{
				case "SetFilegroup":
					GetCurrentObject.FileGroup = base.NameConverter.ClearQuotes((string)parameters[1]);
					break;
				case "InPath":
					GetCurrentObject.InPath = base.NameConverter.ClearStringQuotes((string)parameters[1]);
					break;
				case "IsDefault":
					GetCurrentObject.IsDefault = (bool)parameters[1];
					break;
				case "AccentSensitivity":
					GetCurrentObject.AccentSensitivity = (bool)parameters[1];
					break;
			}
		}

		protected override IDbObjectReference CurrentRoot => CurrentSchema;

		/// <summary>
		/// Prefers a schema root found from the current object and falls back to the currentSchema
		/// field set by InitOwners and ChangeCurrentSchema.
		/// </summary>
		private IDbObjectReference CurrentSchema => base.GetCurrentObjectRoot(DbObjectType.Schema) ?? currentSchema;

		/// <summary>
		/// For "Database", the base class switches the database and the schema is reset to dbo
		/// permanently. For "Schema", the unquoted name in parameters[1] becomes current and the
		/// previous schema is saved. An empty name instead restores the saved schema. Example:
		/// Schema "[sales]" makes sales current and saves the prior schema, and a later Schema ""
		/// brings it back.
		/// </summary>
		protected override void ChangeCurrentOwner(object[] parameters)
		{
			string text = (string)parameters[0];
			if (!(text == "Database"))
			{
				if (!(text == "Schema"))
				{
					return;
				}
				string text2 = base.NameConverter.ClearQuotes((string)parameters[1]);
				ChangeCurrentSchema(text2, !string.IsNullOrEmpty(text2));
			}
			else
			{
				base.ChangeCurrentOwner(parameters);
				ChangeCurrentSchema("dbo", false);
			}
		}

		/// <summary>
		/// The schema-level test uses a bitwise AND, so a combined type with any schema-level bit
		/// maps to Schema. Server is excluded from the server-level case so it is not given itself
		/// as root.
		/// </summary>
		protected override DbObjectType GetRootType(DbObjectType memberType)
		{
			if ((DbObjectType.SchemaLevelObjects & memberType) != 0)
			{
				return DbObjectType.Schema;
			}
			if (DbObjectType.DatabaseLevelObjects.Contains(memberType))
			{
				return DbObjectType.Database;
			}
			if (DbObjectType.ServerLevelObjects.Contains(memberType) && memberType != DbObjectType.Server)
			{
				return DbObjectType.Server;
			}
			return base.GetRootType(memberType);
		}

		/// <summary>
		/// Fills in the last root name only when it is missing or empty. For Schema, the current
		/// schema name is used when fewer than three names are given or the first is empty;
		/// otherwise an empty string is used. Example: ["db", ""] becomes ["db", currentSchema],
		/// and ["srv", "db", ""] becomes ["srv", "db", ""]. Database uses a threshold of two names,
		/// so [""] becomes [currentDatabase]. An empty list gets the name appended, and other types
		/// are untouched.
		/// </summary>
		protected override void ExactRootNames(IList<string> names, DbObjectType type)
		{
			int num = names.Count - 1;
			if (num >= 0 && !string.IsNullOrEmpty(names[num]))
			{
				return;
			}
			string text = null;
			if (type == DbObjectType.Schema)
			{
				text = ((num < 2 || string.IsNullOrEmpty(names[0])) ? CurrentSchema.Name : string.Empty);
			}
			else
			{
				if (type != DbObjectType.Database)
				{
					return;
				}
				text = ((num < 1 || string.IsNullOrEmpty(names[0])) ? base.CurrentDatabase.Name : string.Empty);
			}
			if (num < 0)
			{
				names.Add(text);
			}
			else
			{
				names[num] = text;
			}
		}

		/// <summary>
		/// Base owners are initialized first so the schema reference can resolve within them. A
		/// missing Schema entry throws, so a default schema is a precondition for using the
		/// builder.
		/// </summary>
		protected override void InitOwners(Dictionary<DbObjectType, string> ownerNames)
		{
			base.InitOwners(ownerNames);
			if (ownerNames.TryGetValue(DbObjectType.Schema, out var value))
			{
				currentSchema = GetRootReference(new List<string> { value }, DbObjectType.Schema);
				return;
			}
			throw new ArgumentException("Need to specify schema object in DefaultOwners property!");
		}

		/// <summary>
		/// Adds Schema to the root types the base class accepts.
		/// </summary>
		protected override bool IsRoot(DbObjectType type)
		{
			if (!base.IsRoot(type))
			{
				return type == DbObjectType.Schema;
			}
			return true;
		}

		/// <summary>
		/// Queues and parameters never change the current schema, even when the base class would
		/// allow it.
		/// </summary>
		protected override bool AllowChangeSchema(ScriptObject current)
		{
			if (base.AllowChangeSchema(current))
			{
				if (current.Object != null && current.Object.Type == DbObjectType.Queue)
				{
					return false;
				}
				if (current.Object != null && current.Object.Type == DbObjectType.Parameter)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The saved schema is read back before a new one is saved, and the saved value is
		/// CurrentSchema, which may come from the current object rather than the field. A null
		/// rootReference, meaning an empty name and nothing saved, leaves the current schema
		/// unchanged.
		/// </summary>
		private void ChangeCurrentSchema(string name, bool changeTemporary)
		{
			IDbObjectReference rootReference = null;
			if (!string.IsNullOrEmpty(name))
			{
				rootReference = GetRootReference(new List<string> { name }, DbObjectType.Schema);
			}
			else if (savedCurrentSchema != null)
			{
				rootReference = savedCurrentSchema;
				savedCurrentSchema = null;
			}
			if (changeTemporary)
			{
				savedCurrentSchema = CurrentSchema;
			}
			if (rootReference != null)
			{
				currentSchema = rootReference;
			}
		}

		/// <summary>
		/// Returns the database and schema names that qualify a name list. When isSchemaNames is
		/// false, the last item is an object name and is dropped. Example: ["s", "t"] gives
		/// [currentDatabase, "s"], and ["db", "s", "t"] gives ["db", "s"]. With no qualifier left,
		/// the current schema's full name is used.
		/// </summary>
		private List<string> GetSchemaNames(IList<string> names, bool isSchemaNames)
		{
			int num = names.Count - (isSchemaNames ? 0 : 1);
			List<string> list = new List<string>(2);
			if (num <= 0)
			{
				list.AddRange(CurrentSchema.GetFullName());
			}
			else
			{
				if (num == 1)
				{
					list.Add(base.CurrentDatabase.Name);
				}
				list.AddRange(names.Take(num));
			}
			return list;
		}

		private void SetStatisticProperty(string propertyName, params object[] parameters)
		{
			SqlStatisticsModel GetCurrentObject = base.GetCurrentObject<SqlStatisticsModel>();
			// Flag options such as Fullscan carry no value, so a missing parameters[1] yields null
			// instead of throwing.
			object value = ((parameters.Length > 1) ? parameters[1] : null);
			switch (propertyName)
			{
			case "StatisticColumns":
				// Expects a List<string> of column names, each unquoted and added as a
				// "TargetColumns" reference.
				foreach (string item in (List<string>)value)
				{
					string name = base.NameConverter.ClearQuotes(item);
					((DbObjectModel)GetCurrentObject).AddReference(CreateReference(name, null, DbObjectType.Column, "TargetColumns"));
				}
				break;
			case "Fullscan":
				GetCurrentObject.Fullscan = true;
				break;
			case "StatisticsNorecompute":
				GetCurrentObject.IsNorecompute = true;
				break;
			case "Sample":
				// The sample size is parsed as a long, and parameters[2] gives its unit. An
				// unrecognized unit leaves SampleValueType unchanged.
				GetCurrentObject.SampleValue = long.Parse((string)value);
				ParseSampleType(GetCurrentObject, (string)parameters[2]);
				break;
			case "StatsStrim":
				GetCurrentObject.StatsStream = (string)value;
				break;
			case "Incremental":
				GetCurrentObject.IsIncremental = (bool)value;
				break;
			case "SetExpression":
				GetCurrentObject.FilterPredicate = (string)value;
				break;
			}
		}

		private void ParseSampleType(SqlStatisticsModel currentStatistic, string sampleType)
		{
			// Units are compared case-insensitively, so "PERCENT" and "Rows" both match.
			if (string.Equals(sampleType, "percent", StringComparison.InvariantCultureIgnoreCase))
			{
				currentStatistic.SampleValueType = SampleMeasurementUnit.Percent;
			}
			else if (string.Equals(sampleType, "rows", StringComparison.InvariantCultureIgnoreCase))
			{
				currentStatistic.SampleValueType = SampleMeasurementUnit.Rows;
			}
		}

		/// <summary>
		/// Adds a system-named statistics object that shadows an index and is named by the index
		/// parent's full name plus the index name. XML, spatial and full-text indexes are skipped.
		/// So are indexes whose parent is not schema-level and indexes under a table type.
		/// </summary>
		private void CreateIndexStatistic(IDbObjectModel index, IDbObjectModel uniqueKey)
		{
			if (index is SqlXmlIndexModel || index is SqlSpatialIndexModel || index is SqlFullTextIndexModel)
			{
				return;
			}
			TableModel table = FindFirst<TableModel>();
			if (!DbObjectType.SchemaLevelObjects.Contains(index.Parent.Type) || (table != null && table is TableTypeModel))
			{
				return;
			}
			List<string> list = new List<string>();
			list.AddRange(index.Parent.GetFullName());
			list.Add(index.Name);
			CreateDbObject(new object[] { "Statistics", new List<string>(list), TextSpan.Empty });
			// The statistics object just created is read back as the current object so it can be
			// marked system-named and system.
			SqlStatisticsModel currentObject = GetCurrentObject<SqlStatisticsModel>();
			currentObject.IsSystemNamed = true;
			((DbObjectModel)currentObject).IsSystem = true;
		}
		/// <summary>
		/// The array holds rows for levels 0 to 2, with the name in column 0 and the type in column
		/// 1. num counts how many level names were supplied. Parameters may arrive in any order,
		/// since levels are resolved only after all are collected.
		/// </summary>
		private void CloseExtendedProperty(SqlExtendedPropertyModel extendedProperty)
		{
			int num = 0;
			string[,] array = new string[3, 2];
			for (int i = 0; i < currentParameters.Count; i++)
			{
				KeyValuePair<string, string> parameter = currentParameters[i];
				switch (parameter.Key)
				{
				case "@name":
					SetName(parameter.Value, (IDbObjectModel)extendedProperty);
					break;
				case "@value":
					DetectValueType(extendedProperty, parameter.Value);
					break;
				case "@level0name":
					array[0, 0] = parameter.Value;
					num++;
					break;
				case "@level1name":
					array[1, 0] = parameter.Value;
					num++;
					break;
				case "@level2name":
					array[2, 0] = parameter.Value;
					num++;
					break;
				case "@level0type":
					array[0, 1] = parameter.Value;
					break;
				case "@level1type":
					array[1, 1] = parameter.Value;
					break;
				case "@level2type":
					array[2, 1] = parameter.Value;
					break;
				}
			}
			AddExtendedPropertyLevels(extendedProperty, array, num);
			AllocateObject((IDbObjectModel)extendedProperty, false);
		}

		/// <summary>
		/// Walks the levels until the first empty name, and the last supplied level gets the
		/// "TargetObject" role. A TABLE or VIEW level directly followed by TRIGGER is skipped, so
		/// the trigger hangs from the level before it. Example: SCHEMA dbo, TABLE t, TRIGGER tr
		/// produces tr with parent dbo. A TRIGGER at level 0 gets the current database as parent.
		/// With no levels, the property's parent is the current database.
		/// </summary>
		private void AddExtendedPropertyLevels(SqlExtendedPropertyModel extendedProperty, string[,] levels, int levelsNumber)
		{
			IDbObjectReference reference = null;
			for (int i = 0; i < 3; i++)
			{
				string text = levels[i, 0];
				if (string.IsNullOrEmpty(text))
				{
					break;
				}
				string text2 = levels[i, 1];
				// The TABLE, VIEW and TRIGGER comparisons are exact upper-case matches, while the
				// type lookup below is lower-cased.
				if ((!(text2 == "TABLE") && !(text2 == "VIEW")) || i >= levelsNumber - 1 || !(levels[i + 1, 1] == "TRIGGER"))
				{
					DbObjectType levelType;
					if (!SqlExtendedPropertyModel.SupportedLevelTypes.TryGetValue(text2.ToLowerInvariant(), out levelType))
					{
						// An unsupported level type reports an error and returns before Parent is
						// assigned.
						ProcessBuilderError(string.Format(SqlScriptSupportSR.ErrorMessage_ExtendedPropertyInvalidType, extendedProperty.Name, text2), (IDbObjectModel)extendedProperty);
						return;
					}
					IDbObjectReference parent = reference;
					if (text2 == "TRIGGER" && reference == null)
					{
						parent = base.CurrentDatabase;
					}
					reference = CreateReference(text, null, levelType, ((i < levelsNumber - 1) ? null : "TargetObject"));
					if (parent != null)
					{
						reference.Parent = parent;
					}
				}
			}
			((DbObjectModel)extendedProperty).Parent = reference ?? ((IDbObjectReference)base.CurrentDatabase);
		}

		/// <summary>
		/// Any parse failure is swallowed. The finally block falls back to the raw text whenever no
		/// value was detected, so Value is set on every path that reaches it.
		/// </summary>
		private void DetectValueType(SqlExtendedPropertyModel property, string value)
		{
			try
			{
				IDbLanguageService service = IocContainerExtensions.ResolveDbLanguage(base.Container);
				IExpression expression = service.GetExpression(value, StartParseRule.Expression, null) as IExpression;
				if (expression != null)
				{
					DetectValueType(property, expression);
				}
			}
			catch
			{
			}
			finally
			{
				if (property.Value == null)
				{
					property.Value = value;
				}
			}
		}

		private void DetectValueType(SqlExtendedPropertyModel property, IExpression expression)
		{
			if (expression.ExpressionType == ExpressionType.Constant)
			{
				DetectConstantValue(property, expression);
			}
			else
			{
				AnalyzeExpression(expression, property);
			}
		}

		private void AnalyzeExpression(IExpression expression, SqlExtendedPropertyModel property)
		{
			// The detectors are tried in the order CAST, COLLATE, unary, and the first that
			// recognizes the shape stops the chain.
			bool flag = DetectValueFromFunction(expression as IFunctionExpression, property) || DetectValueWithCollation(expression as IMultiOperationExpression, property) || DetectValueWithUnaryOperation(expression as IUnaryOperation, property);
			// When no detector produced a value, the expression is regenerated as text.
			if (property.Value == null)
			{
				IExpressionTextGenerator generator = IocContainerExtentions.Resolve<IExpressionTextGenerator>(base.Container, new object[0]);
				property.Value = generator.Generate(expression, false);
			}
		}

		/// <summary>
		/// Prefixes the operator symbol to the constant operand. Example: -5 yields operand value
		/// "5" and then Value "-5". It returns true even when the operand gives no value, and
		/// AnalyzeExpression then regenerates the text.
		/// </summary>
		private bool DetectValueWithUnaryOperation(IUnaryOperation expression, SqlExtendedPropertyModel property)
		{
			if (expression == null)
			{
				return false;
			}
			StringBuilder stringBuilder = new StringBuilder();
			string @operator = expression.Operator;
			if (!(@operator == "Minus"))
			{
				if (@operator == "Plus")
				{
					stringBuilder.Append("+");
				}
				else
				{
					if (!(@operator == "BitwiseInversion"))
					{
						return false;
					}
					stringBuilder.Append("~");
				}
			}
			else
			{
				stringBuilder.Append("-");
			}
			DetectConstantValue(property, expression.Operand);
			if (property.Value != null)
			{
				stringBuilder.Append(property.Value);
				property.Value = stringBuilder.ToString();
			}
			return true;
		}

		/// <summary>
		/// A quoted string gives nvarchar when it starts with N or n, and varchar otherwise. The
		/// type is set only when none is set yet, so a CAST type is kept. A variable lends its type
		/// if none is set, and its value expression is evaluated recursively, while an unknown
		/// variable leaves Value null. Hex text starting with lower-case "0x" is converted and
		/// always typed varbinary. Any other text is kept as is.
		/// </summary>
		private void DetectConstantValue(SqlExtendedPropertyModel property, IExpression expression)
		{
			string originalSQL = expression.Text;
			if (base.NameConverter.IsStringQuoted(originalSQL))
			{
				char c = originalSQL[0];
				if (property.DataType == null)
				{
					string name = ((c == 'N' || c == 'n') ? "nvarchar" : "varchar");
					property.DataType = base.TypeHelper.CreateTypeReference(name, null, null);
				}
				property.Value = base.NameConverter.NormalizeStringValue(originalSQL);
			}
			else if (originalSQL[0] == '@')
			{
				VariableModel variable = GetVariable(originalSQL);
				if (variable == null)
				{
					return;
				}
				if (property.DataType == null)
				{
					property.DataType = variable.DataType;
				}
				DetectValueType(property, variable.Value);
			}
			else if (originalSQL.StartsWith("0x"))
			{
				property.Value = MiscUtils.FromHex(originalSQL.ToUpperInvariant());
				property.DataType = base.TypeHelper.CreateTypeReference("varbinary", null, null);
			}
			else
			{
				property.Value = originalSQL;
			}
		}

		/// <summary>
		/// Only the exact names CAST and TRY_CAST are recognized.
		/// </summary>
		private bool DetectValueFromFunction(IFunctionExpression function, SqlExtendedPropertyModel property)
		{
			if (function == null)
			{
				return false;
			}
			string function2 = function.Function;
			if (!(function2 == "CAST") && !(function2 == "TRY_CAST"))
			{
				return false;
			}
			DetectCastFunctionValue(function, property);
			return true;
		}

		/// <summary>
		/// Only an expression with exactly one "Collate" operator qualifies. The collation text
		/// comes from item 1, and the value is detected from item 0. An already set collation is
		/// kept. Example: N'abc' COLLATE Latin1_General_CI_AS gives value abc, type nvarchar and
		/// that collation.
		/// </summary>
		private bool DetectValueWithCollation(IMultiOperationExpression expression, SqlExtendedPropertyModel property)
		{
			if (expression == null || expression.Operators.Count != 1 || expression.Operators[0] != "Collate")
			{
				return false;
			}
			if (property.Collation == null)
			{
				property.Collation = ((IExpressionCollection)expression)[1].Text;
			}
			DetectValueType(property, ((IExpressionCollection)expression)[0]);
			return true;
		}

		private void DetectCastFunctionValue(IFunctionExpression function, SqlExtendedPropertyModel property)
		{
			IExpressionCollection arguments = function.Arguments as IExpressionCollection;
			// Expects a single argument that is itself a three-item collection, with the value at
			// index 0 and the type at index 2. Any other shape sets nothing.
			IExpressionCollection castArguments = ((arguments != null && ((ICollection)arguments).Count == 1) ? (arguments[0] as IExpressionCollection) : null);
			if (castArguments != null && ((ICollection)castArguments).Count == 3)
			{
				// The type is assigned before the value is detected, so a quoted string inside the
				// CAST keeps this type instead of getting varchar.
				property.DataType = GetTypeFromExpression(castArguments[2]);
				DetectValueType(property, castArguments[0]);
			}
		}

		/// <summary>
		/// A two-item collection is read as a type name plus an argument list. Example:
		/// decimal(10,2) gives "decimal" with ["10", "2"]. Otherwise the whole text is the name
		/// with no arguments.
		/// </summary>
		private IDbObjectReference GetTypeFromExpression(IExpression expression)
		{
			IExpressionCollection collection = expression as IExpressionCollection;
			string name;
			List<string> list = null;
			if (collection != null && ((ICollection)collection).Count == 2)
			{
				name = collection[0].Text;
				IExpressionCollection typeArguments = collection[1] as IExpressionCollection;
				if (typeArguments != null)
				{
					list = new List<string>(((ICollection)typeArguments).Count);
					foreach (IExpression item in (IEnumerable)typeArguments)
					{
						list.Add(item.Text);
					}
				}
			}
			else
			{
				name = expression.Text;
			}
			return base.TypeHelper.CreateTypeReference(name, list, null);
		}

		/// <summary>
		/// The base class gets the first chance, and true means handled. Options shared by all
		/// index kinds come next, and then the remaining names go to the setter for the index kind.
		/// It returns false only when no kind matches, and numeric options are parsed from strings
		/// with int.Parse.
		/// </summary>
		protected override bool SetIndexProperty(string propertyName, object[] parameters)
		{
			if (base.SetIndexProperty(propertyName, parameters))
			{
				return true;
			}
			SqlIndexModel GetCurrentObject = base.GetCurrentObject<SqlIndexModel>();
			switch (propertyName)
			{
			case "SetFilegroup":
				SetStorageOption((IDbObjectModel)GetCurrentObject, (string)parameters[1], "Storage", DbObjectType.FileGroup);
				break;
			case "SetFillFactor":
				GetCurrentObject.Fillfactor = int.Parse((string)parameters[1]);
				break;
			case "MaxDop":
				GetCurrentObject.MaxDop = int.Parse((string)parameters[1]);
				break;
			case "DropExisting":
				GetCurrentObject.DropExisting = (bool)parameters[1];
				break;
			case "PadIndex":
				GetCurrentObject.PadIndex = (bool)parameters[1];
				break;
			case "IgnoreDupKey":
				GetCurrentObject.IgnoreDupKey = (bool)parameters[1];
				break;
			case "StatisticsNorecompute":
				GetCurrentObject.StatisticsNoRecompute = (bool)parameters[1];
				break;
			case "AllowRowLocks":
				GetCurrentObject.AllowRowLocks = (bool)parameters[1];
				break;
			case "AllowPageLocks":
				GetCurrentObject.AllowPageLocks = (bool)parameters[1];
				break;
			case "BucketCount":
				GetCurrentObject.BucketCount = int.Parse((string)parameters[1]);
				break;
			case "SortInTempDb":
				GetCurrentObject.SortInTempDb = (bool)parameters[1];
				break;
			case "Online":
				GetCurrentObject.IsOnline = (bool)parameters[1];
				break;
			case "StorageOption":
				SetStorageOption((IDbObjectModel)GetCurrentObject, (string)parameters[1], (string)parameters[2], "Storage");
				break;
			case "FileStreamOption":
				SetStorageOption((IDbObjectModel)GetCurrentObject, (string)parameters[1], "FileStream", DbObjectType.FileGroup | DbObjectType.PartitionScheme);
				break;
			default:
				if (GetCurrentObject is SqlRelationalIndexModel)
				{
					SetRelationalIndexProperty(propertyName, parameters);
				}
				else if (GetCurrentObject is SqlXmlIndexModel)
				{
					SetXmlIndexProperty(propertyName, parameters);
				}
				else if (GetCurrentObject is SqlSpatialIndexModel)
				{
					SetSpatialIndexProperty(propertyName, parameters);
				}
				else if (GetCurrentObject is SqlColumnstoreIndexModel)
				{
					SetColumnstoreIndexProperty(propertyName, parameters);
				}
				else if (base.CurrentObject is SqlFullTextIndexModel)
				{
					SetFullTextIndexProperty(propertyName, parameters);
				}
				else
				{
					return false;
				}
				break;
			}
			return true;
		}

		private void SetRelationalIndexProperty(string propertyName, object[] parameters)
		{
			SqlRelationalIndexModel GetCurrentObject = base.GetCurrentObject<SqlRelationalIndexModel>();
			switch (propertyName)
			{
			case "IsClustered":
				GetCurrentObject.IsClustered = (bool)parameters[1];
				break;
			case "IsUnique":
				((IndexModel)GetCurrentObject).IsUnique = true;
				break;
			case "DataCompressionType":
				SetDataCompression(GetCurrentObject, parameters);
				break;
			case "IndexColumns":
				// Key columns and included columns go through the same helper and differ only in
				// reference role.
				AddIndexColumns(GetCurrentObject, "TargetColumns", parameters);
				break;
			case "IncludeColumns":
				AddIndexColumns(GetCurrentObject, "IncludedColumns", parameters);
				break;
			case "FilterPredicate":
				GetCurrentObject.FilterPredicate = (string)parameters[1];
				break;
			case "MemoryOptimization":
				GetCurrentObject.MemoryOptimization = (bool)parameters[1];
				break;
			}
		}

		private void SetXmlIndexProperty(string propertyName, object[] parameters)
		{
			SqlXmlIndexModel GetCurrentObject = base.GetCurrentObject<SqlXmlIndexModel>();
			if (!(propertyName == "PrimaryIndex"))
			{
				if (!(propertyName == "XmlIndexType"))
				{
					if (propertyName == "XmlNamespace")
					{
						// Namespaces are keyed by parameters[2], so a repeated key overwrites the
						// earlier entry.
						GetCurrentObject.XmlNamespaces[(string)parameters[2]] = (string)parameters[1];
					}
					else if (propertyName == "XmlNodePathItem")
					{
						PromotedNodePathItem item = new PromotedNodePathItem
						{
							Type = ParsePromotedNodePathItem((string)parameters[1]),
							PathName = (string)parameters[2],
							NodePath = (string)parameters[3],
							XsdType = (string)parameters[4],
							IsSingleton = (bool)parameters[5],
							Maxlenght = ((parameters[6] != null) ? int.Parse((string)parameters[6]) : 0)
						};
						GetCurrentObject.PromotedNodesPath.Add(item);
					}
					return;
				}
				// The XML index type is stored upper-cased.
				GetCurrentObject.XmlIndexType = ((string)parameters[1]).ToUpperInvariant();
			}
			else
			{
				CreatePrimaryIndexReference(GetCurrentObject, (string)parameters[1], (TextSpan)parameters[2]);
			}
		}

		/// <summary>
		/// Matching is case-insensitive. Any other value throws ArgumentException, which aborts the
		/// XmlNodePathItem being built.
		/// </summary>
		private PathType ParsePromotedNodePathItem(string value)
		{
			switch (value.ToLower())
			{
			case "sql":
				return PathType.SQL;
			case "xquery":
				return PathType.XQUERY;
			default:
				throw new ArgumentException();
			}
		}

		private void SetSpatialIndexProperty(string propertyName, object[] parameters)
		{
			SqlSpatialIndexModel GetCurrentObject = base.GetCurrentObject<SqlSpatialIndexModel>();
			switch (propertyName)
			{
			case "BoundingBox":
				SetBoundingBox(GetCurrentObject, parameters[1]);
				break;
			case "TesselationGridSchema":
			{
				// The scheme is stored lower-case. The two grid schemes get a default tesselation
				// grid right away.
				string text = parameters[1].ToString().ToLower();
				GetCurrentObject.TesselationScheme = text;
				if (text == "geography_grid" || text == "geometry_grid")
				{
					SetTesselationGrid(GetCurrentObject, null);
				}
				break;
			}
			case "CellsPerObject":
				GetCurrentObject.CellsPerObject = int.Parse((string)parameters[1]);
				break;
			case "DataCompressionType":
				SetDataCompression(GetCurrentObject, parameters);
				break;
			case "TesselationGrid":
				// A default grid is created first when none exists, so the given grid values are
				// applied on top of defaults.
				if (GetCurrentObject.TesselationGrid == null)
				{
					SetTesselationGrid(GetCurrentObject, null);
				}
				SetTesselationGrid(GetCurrentObject, parameters);
				break;
			}
		}
	}
}
