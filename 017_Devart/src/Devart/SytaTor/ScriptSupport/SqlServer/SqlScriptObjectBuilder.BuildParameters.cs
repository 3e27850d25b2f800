/*
 * Extends the generic script object builder with SQL Server handling while parsed statements open
 * and close objects on a stack. Peek(n) reads the stack n levels below the current object, so
 * naming, parent lookup and closing can consult enclosing unique keys, columns and databases.
 * Procedure calls such as rule or default binding are gathered into an ObjectBuildParameters
 * subclass held in currentParameters. EndObject validates and applies them, then clears them.
 * Alter statements send owner changes and type-specific actions through SetAlterAction, and the
 * property setters fill sequence, view, alias type, default constraint and XML schema collection
 * models.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.ScriptSupport.SqlServer
{
    public sealed partial class SqlScriptObjectBuilder : ScriptObjectBuilder
    {
        private static readonly DbObjectType ServerPermissionTargetType =
            DbObjectType.AvailabilityGroup | DbObjectType.Login | DbObjectType.ServerRole;

        protected override void SetName(string newName, IDbObjectModel dbObject)
        {
            base.SetName(newName, dbObject);
            // When the object is declared inside a unique key one level up, the key takes the same
            // name as well.
            var uk = Peek<UniqueKeyModel>(1);
            if (uk != null)
                base.SetName(newName, uk);
        }

        /// <summary>
        /// A unique key resolves to the object two levels up, or three levels up when that object
        /// is a column. A file group resolves to the nearest database model on the stack. Every
        /// other case, including an empty stack, defers to the base lookup.
        /// </summary>
        protected override IDbObjectModel GetParentObject()
        {
            IDbObjectModel o = null;
            var parentObject = Peek<DbObjectModel>(1);
            if (parentObject == null)
                return base.GetParentObject();

            if (parentObject.Type == DbObjectType.UniqueKey)
            {
                o = Peek(2).Object;
                if (o.Type == DbObjectType.Column)
                {
                    o = Peek(3).Object;
                }
            }
            else if (parentObject.Type == DbObjectType.FileGroup)
                o = FindFirst<SqlDatabaseModel>();
            else
            {
                return base.GetParentObject();
            }

            return o;
        }

        /// <summary>
        /// The branch order matters: application roles close first, and any pending procedure
        /// parameters are applied whatever the object type, before the index, file and permission
        /// cases. The base call comes last so Peek still sees the object being closed.
        /// </summary>
        protected override void EndObject(params object[] values)
        {
            var so = Peek(0);
            var objectType = so != null && so.Object != null ? so.Object.Type : DbObjectType.Unknown;

            if (so != null)
                SetAnsiSettings(so.Object);

            // When the stack is empty, objectType is Unknown. Then only a pending parameter set
            // can reach a branch, and that branch uses so.Object.
            if (objectType == DbObjectType.ApplicationRole)
            {
                CloseApplicationRole(so.Object as SqlApplicationRoleModel);
            }
            else if (currentParameters != null)
            {
                ProcessParameters(so.Object);
            }
            else if (objectType == DbObjectType.Index)
            {
                // Statistics are created only for index definitions, not for alter-index models.
                // The enclosing unique key, if any, is passed along.
                if (!(so.Object is IAlterObjectModel))
                {
                    IDbObjectModel unique = Peek<UniqueKeyModel>(1);
                    CreateIndexStatistic(so.Object, unique);
                }
            }
            else if (objectType == DbObjectType.DatabaseFile)
            {
                CloseDbFile(so.Object);
            }
            else if (objectType == DbObjectType.FileGroup)
            {
                CloseFileGroup(so.Object);
            }
            else if (objectType == DbObjectType.Permission)
            {
                // For permissions, the first value must be a Point with the statement location.
                var location = (Point)values[0];
                ClosePermissions(location);
            }
            base.EndObject(values);
        }

        protected override void SetAnsiSettings(IDbObjectModel model)
        {
            base.SetAnsiSettings(model);
            // The ANSI_NULLS value is copied only after a SET statement has given it, and only to
            // models that can carry it.
            if (isAnsiNulls != null)
            {
                var provider = model as ISqlAnsiSettingsProvider;
                if (provider != null)
                    provider.AnsiNulls = isAnsiNulls.Value;
            }
            return;
        }

        protected override void SetAlterAction(params object[] parameters)
        {
            // An owner change is handled first and ends the dispatch, even when the owner name is
            // empty and nothing was registered.
            if (SetAlterObjectOwner(parameters))
                return;
            var type = CurrentObject.Type;
            if (type == DbObjectType.DatabaseRole)
            {
                SetDatabaseRoleAlterAction(parameters);
            }
            else if (type == DbObjectType.FulltextStoplist)
            {
                SetFulltextStoplistAlterAction(parameters);
            }
            else if (type == DbObjectType.SearchPropertyList)
            {
                SetSearchPropertyListAlterAction(parameters);
            }
            else
            {
                base.SetAlterAction(parameters);
            }
        }

        private bool SetAlterObjectOwner(object[] parameters)
        {
            // Expects at least two parameters: an action name, then a value. For example,
            // ("ObjectOwner", "dbo") adds an alter action that references dbo as owner.
            bool isOwner = parameters[0].ToString() == "ObjectOwner";
            var owner = parameters[1].ToString();
            if (isOwner && !string.IsNullOrEmpty(owner))
            {
                var ownerRef = GetOwner(CurrentObject.Type, owner);
                var alterableModel = (IAlterObjectModel) CurrentObject;
                // The delegate runs later when the alter action is evaluated, so the owner
                // reference is captured now and added to the model then.
                alterableModel.AlterAction += m =>
                {
                    m.AddReference(ownerRef);
                    return AlterActionType.Alter;
                };
            }
            return isOwner;
        }


        /// <summary>
        /// Runs the action only when the current object is of type T, and reports whether it ran.
        /// </summary>
        private bool DoIfModel<T>(Action<T> action) where T : class, IDbObjectModel
        {
            var model = CurrentObject as T;
            if (model == null)
                return false;
            action(model);
            return true;
        }

        /// <summary>
        /// The type decides which closer applies the validated parameters. Types with no closer are
        /// left unchanged.
        /// </summary>
        private void ProcessParameters(IDbObjectModel model)
        {
            try
            {
                if (currentParameters.Validate())
                {
                    if (model.Type == DbObjectType.DatabaseRole)
                        CloseDatabaseRole(model as IAlterObjectModel);
                    else if (model.Type == DbObjectType.Default)
                        CloseDefault(model as IAlterObjectModel);
                    else if (model.Type == DbObjectType.Trigger)
                        CloseTrigger(model as IAlterObjectModel);
                    else if (model.Type == DbObjectType.Rule)
                        CloseRule(model as IAlterObjectModel);
                    else if (model.Type == DbObjectType.ExtendedProperty)
                        CloseExtendedProperty(model as SqlExtendedPropertyModel);
                    else if (model.Type == DbObjectType.Database)
                        CloseDatabase(model as IAlterObjectModel);
                }
                else
                {
                    // Invalid parameters become a builder error naming the procedure the call was
                    // meant for.
                    ProcessBuilderError(GetParametersErrorMessage(model), model);
                }
            }
            finally
            {
                // Clearing in finally keeps a failed or rejected call from leaking its parameters
                // into the next object.
                currentParameters = null;
            }
        }

        private string GetParametersErrorMessage(IDbObjectModel model)
        {
            // Types with no mapping give an empty procedure name in the message.
            string procedureName = string.Empty;
            if (model.Type == DbObjectType.DatabaseRole)
                procedureName = "sp_addrolemember";
            else if (model.Type == DbObjectType.Default)
                procedureName = "sp_binddefault";
            else if (model.Type == DbObjectType.Trigger)
                procedureName = "sp_settriggerorder";
            else if (model.Type == DbObjectType.ExtendedProperty)
                procedureName = "sp_addextendedproperty";
            else if (model.Type == DbObjectType.Rule)
                procedureName = "sp_bindrule";
            else if (model.Type == DbObjectType.Database)
                procedureName = "sp_fulltext_database";

            return string.Format(SqlScriptSupportSR.ErrorMessage_InvalidProcedureParameters, procedureName);
        }

        /// <summary>
        /// The value is either a plain string or a list of name parts. For a list such as [asm,
        /// cls, method], the assembly reference comes from asm. The list is changed in place so
        /// that [cls, method] becomes the entity name.
        /// </summary>
        private void SetExternalName(IClrObjectModel model, object value)
        {
            var nameList = value as IList<string>;
            string assemblyName = NameConverter.ClearQuotes((nameList != null) ? nameList[0] : (string)value);
            model.Assembly = CreateReference(assemblyName, null, DbObjectType.Assembly, null);
            if (nameList != null)
            {
                nameList.RemoveAt(0);
                model.EntityName = NameConverter.ClearQuotes(nameList);
            }
        }

        private IDbObjectReference GetOwner(DbObjectType type, object value)
        {
            // A database owner is looked up among server principals, and any other object's owner
            // among database principals.
            var ownerType = type == DbObjectType.Database ? DbObjectType.ServerPrincipals : DbObjectType.DatabasePrincipals;
            return CreateReference((string)value, null, ownerType, "ObjectOwner");
        }

        protected override void SetAlterObjectName(object name, IAlterObjectModel alterObject)
        {
            // Server-level objects hang off the server. Everything else gets a root reference
            // built from the quote-stripped name parts, and a single string counts as one part.
            if (DbObjectType.ServerLevelObjects.Contains(alterObject.Type))
                alterObject.Parent = new DbObjectReference() { Type = DbObjectType.Server };
            else
                alterObject.Parent = GetRootReferenceByMember(NameConverter.ClearQuotes(name as IList<string> ?? new List<string>() { (string)name }), alterObject.Type);
            // ALTER DATABASE with no name targets the current database. This is applied after the
            // parent is set.
            if (alterObject.Type == DbObjectType.Database && name == null)
                name = CurrentDatabase.Name;
            base.SetAlterObjectName(name, alterObject);
        }


        protected override DbObjectType GetAlterObjectType(params object[] parameters)
        {
            var predefinedType = base.GetAlterObjectType(parameters);
            if (predefinedType != DbObjectType.Unknown)
                return predefinedType;

            // When the base gives no type, the first word of the type list chooses. A missing list
            // or "Object" gives the union of tables, views, routines, aggregates, queues and
            // sequences. "Type" gives user data types, and any other word returns Unknown.
            var objectTypes = parameters[0] as IList<string>;
            var objectType = (objectTypes != null && objectTypes.Count > 0) ? objectTypes[0] : "Object";

            if ("Object".Equals(objectType, StringComparison.InvariantCultureIgnoreCase))
                return DbObjectType.Table | DbObjectType.View | DbObjectType.Routine | DbObjectType.Aggregate | DbObjectType.Queue | DbObjectType.Sequence;
            if ("Type".Equals(objectType, StringComparison.InvariantCultureIgnoreCase))
                return DbObjectType.UserDataTypes;
            return predefinedType;
        }

        #region Ordinary methods.

        /// <summary>
        /// One permission name with the columns it is limited to, if any.
        /// </summary>
        class PermissionDescriptor
        {
            public PermissionDescriptor(string name, IList<string> columns)
            {
                Name = name;
                Columns = columns;
            }

            public string Name
            {
                get;
                private set;
            }

            public IList<string> Columns
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Gathers the grantees, permissions, target and state of one permission statement.
        /// </summary>
        class PermissionStatementDescriptor
        {
            public PermissionStatementDescriptor()
            {
                Grantees = new List<string>(1);
                Permissions = new List<PermissionDescriptor>(1);
            }

            public IList<string> Grantees
            {
                get;
                private set;
            }

            public IList<PermissionDescriptor> Permissions
            {
                get;
                private set;
            }

            public IList<string> TargetNames
            {
                get;
                set;
            }

            public IList<string> TargetColumns
            {
                get;
                set;
            }

            public string TargetType
            {
                get;
                set;
            }

            public PermissionState State
            {
                get;
                set;
            }

            public void Add(string permission, IList<string> columns)
            {
                Permissions.Add(new PermissionDescriptor(permission, columns));
            }
        }

        /// <summary>
        /// Parameters of a rule binding call, taken by name or by position in the order rule name,
        /// object name, future-only flag.
        /// </summary>
        class RuleBindParameters : ObjectBuildParameters
        {
            public const string RuleNameParameter = "@rulename";
            public const string ObjectNameParameter = "@objname";
            public const string FutureOnlyParameter = "@futureonly";
            private static readonly List<string> ParametersSequence = new List<string> { RuleNameParameter, ObjectNameParameter, FutureOnlyParameter };

            public RuleBindParameters(ISchemaObjectNameConverter nameConverter)
                : base(ParametersSequence, nameConverter)
            {
            }

            /// <summary>
            /// Needs two or three parameters, and each one given must be non-empty.
            /// </summary>
            public override bool Validate()
            {
                bool isInvalid = true;
                if (base.Validate() && parameters.Count >= 2 && parameters.Count <= 3)
                {
                    isInvalid = string.IsNullOrEmpty(parameters[0].Value) || string.IsNullOrEmpty(parameters[1].Value) ||
                               (parameters.Count > 2 && string.IsNullOrEmpty(parameters[2].Value));
                }
                return !isInvalid;
            }

            protected override string GetParameterValue(string parameterName, string parameterValue)
            {
                return nameConverter.ClearStringQuotes(parameterValue);
            }
        }

        class FulltextDatabaseParameters : ObjectBuildParameters
        {
            private static readonly List<string> ParametersSequence = new List<string> { "@action" };

            public FulltextDatabaseParameters(ISchemaObjectNameConverter nameConverter)
                : base(ParametersSequence, nameConverter)
            {
            }

            public override bool Validate()
            {
                return base.Validate() && parameters.Count == 1;
            }

            protected override string GetParameterValue(string parameterName, string parameterValue)
            {
                return nameConverter.ClearStringQuotes(parameterValue);
            }
        }

        /// <summary>
        /// Both the default name and the object name are required and must be non-empty. Values
        /// have their string quotes stripped.
        /// </summary>
        class DefaultBindParameters : ObjectBuildParameters
        {
            private static readonly List<string> ParametersSequence = new List<string> { DefaultNameParameter, ObjectNameParameter };

            public DefaultBindParameters(ISchemaObjectNameConverter nameConverter)
                : base(ParametersSequence, nameConverter)
            {
            }

            public const string DefaultNameParameter = "@defname";

            public const string ObjectNameParameter = "@objname";

            public override bool Validate()
            {
                if (!base.Validate())
                    return false;

                isInvalid = !(parameters.Count == 2 && !string.IsNullOrEmpty(parameters[0].Value) && !string.IsNullOrEmpty(parameters[1].Value));
                return !isInvalid;
            }

            protected override string GetParameterValue(string parameterName, string parameterValue)
            {
                return nameConverter.ClearStringQuotes(parameterValue);
            }
        }

        /// <summary>
        /// Needs exactly a role name and a member name, both non-empty.
        /// </summary>
        class DatabaseRoleBuildParameters : ObjectBuildParameters
        {
            private static readonly List<string> ParametersSequence = new List<string> { OwnerRoleNameParameter, MemberRoleNameParameter };

            public DatabaseRoleBuildParameters(ISchemaObjectNameConverter nameConverter)
                : base(ParametersSequence, nameConverter)
            {
            }

            public const string OwnerRoleNameParameter = "@rolename";

            public const string MemberRoleNameParameter = "@membername";

            public override bool Validate()
            {
                if (!base.Validate())
                    return false;

                isInvalid = !(parameters.Count == 2 && !string.IsNullOrEmpty(parameters[0].Value) && !string.IsNullOrEmpty(parameters[1].Value));
                return !isInvalid;
            }

            protected override string GetParameterValue(string parameterName, string parameterValue)
            {
                return nameConverter.ClearStringQuotes(parameterValue);
            }
        }

        class ExtendedPropertyBuildParameters : SqlScriptObjectBuilder.ObjectBuildParameters
        {
            public const string Parameter_Name = "@name";

            public const string Parameter_Value = "@value";

            public const string Parameter_Level0Type = "@level0type";

            public const string Parameter_Level0Name = "@level0name";

            public const string Parameter_Level1Type = "@level1type";

            public const string Parameter_Level1Name = "@level1name";

            public const string Parameter_Level2Type = "@level2type";

            public const string Parameter_Level2Name = "@level2name";

            public ExtendedPropertyBuildParameters(Devart.SytaTor.ISchemaObjectNameConverter nameConverter)
                : base(SqlScriptObjectBuilder.ExtendedPropertyBuildParameters.ParametersSequence, nameConverter)
            {
            }

            public override bool Validate()
            {
                if (this.isInvalid)
                {
                    return false;
                }
                byte levelNames = 0;
                byte levelTypes = 0;
                bool hasName = false;
                foreach (KeyValuePair<string, string> parameter in this.parameters)
                {
                    switch (parameter.Key)
                    {
                        case Parameter_Name:
                            hasName = !string.IsNullOrEmpty(parameter.Value);
                            break;
                        case Parameter_Level0Name:
                            levelNames |= 1;
                            break;
                        case Parameter_Level1Name:
                            levelNames |= 2;
                            break;
                        case Parameter_Level2Name:
                            levelNames |= 4;
                            break;
                        case Parameter_Level0Type:
                            levelTypes |= 1;
                            break;
                        case Parameter_Level1Type:
                            levelTypes |= 2;
                            break;
                        case Parameter_Level2Type:
                            levelTypes |= 4;
                            break;
                    }
                }
                this.isInvalid = (!hasName || levelNames != levelTypes || levelNames == 2 || levelNames == 4 || levelNames == 5 || levelNames == 6);
                return base.Validate();
            }

            protected override string GetParameterValue(string parameterName, string parameterValue)
            {
                // @value is kept exactly as written. Other values lose their string quotes, and a
                // @name of NULL in any case becomes null, which then fails the name check.
                string text = (parameterName == Parameter_Value) ? parameterValue : this.nameConverter.ClearStringQuotes(parameterValue);
                if (parameterName == Parameter_Name && text.ToUpperInvariant().Equals("NULL"))
                {
                    return null;
                }
                return text;
            }

            private static readonly List<string> ParametersSequence = new List<string>
			{
				Parameter_Name,
				Parameter_Value,
				Parameter_Level0Type,
				Parameter_Level0Name,
				Parameter_Level1Type,
				Parameter_Level1Name,
				Parameter_Level2Type,
				Parameter_Level2Name
			};
        }

        class TriggerOrderBuildParameters : ObjectBuildParameters
        {
            public const string TriggerNameParameter = "@triggername";

            public const string OrderParameter = "@order";

            public const string StatementTypeParameter = "@stmttype";

            public const string NamespaceParameter = "@namespace";

            private static readonly List<string> ParametersSequence = new List<string> { TriggerNameParameter, OrderParameter, StatementTypeParameter, NamespaceParameter };

            public TriggerOrderBuildParameters(ISchemaObjectNameConverter nameConverter)
                : base(ParametersSequence, nameConverter)
            {
            }

            /// <summary>
            /// Needs three or four parameters, and any empty value marks the whole set invalid.
            /// </summary>
            public override bool Validate()
            {
                if (!base.Validate())
                {
                    return false;
                }
                int count = this.parameters.Count;
                this.isInvalid = (count < 3 || count > 4);
                if (!this.isInvalid)
                {
                    this.parameters.ForEach(delegate(KeyValuePair<string, string> p)
                    {
                        this.isInvalid |= string.IsNullOrEmpty(p.Value);
                    });
                }
                return !this.isInvalid;
            }

            protected override string GetParameterValue(string parameterName, string parameterValue)
            {
                // Values are also trimmed after the quotes are stripped.
                return nameConverter.ClearStringQuotes(parameterValue).Trim();
            }
        }

        /// <summary>
        /// Holds either an action code with its arguments or a delegate to run. Each constructor
        /// fills only its own properties.
        /// </summary>
        class BuilderActionInfo
        {
            public uint Action
            {
                get;
                private set;
            }

            public object[] Parameters
            {
                get;
                private set;
            }

            public Action<ISyntaxActionTarget, object> ExecuteAction
            {
                get;
                private set;
            }

            public BuilderActionInfo(uint action, params object[] parameters)
            {
                Action = action;
                Parameters = parameters;
            }

            public BuilderActionInfo(Action<ISyntaxActionTarget, object> executeAction)
            {
                ExecuteAction = executeAction;
            }
        }

        /// <summary>
        /// Collects procedure-call arguments as name/value pairs. Unnamed arguments take their name
        /// from parameterSequence by position. Subclasses clean values and add the required-count
        /// checks.
        /// </summary>
        class ObjectBuildParameters : IEnumerable<KeyValuePair<string, string>>, System.Collections.IEnumerable
        {
            protected ISchemaObjectNameConverter nameConverter;
            /// <summary>
            /// Once set, this stays set: later AddParameter calls are ignored and Validate fails.
            /// </summary>
            protected bool isInvalid;
            private List<string> parameterSequence;
            private int nextParameterIndex;
            private bool namedParametersOnly;
            private bool checkSequence;
            protected List<KeyValuePair<string, string>> parameters;

            public KeyValuePair<string, string> this[int index]
            {
                get
                {
                    return this.parameters[index];
                }
            }

            public KeyValuePair<string, string> this[string key]
            {
                get
                {
                    // When the key is absent, List.Find gives a default pair with a null key and
                    // value.
                    return this.parameters.Find((KeyValuePair<string, string> p) => p.Key == key);
                }
            }

            public int Count
            {
                get
                {
                    return this.parameters.Count;
                }
            }

            public ObjectBuildParameters(List<string> parameterSequence, ISchemaObjectNameConverter nameConverter)
            {
                this.nameConverter = nameConverter;
                this.parameterSequence = parameterSequence;
                this.parameters = new List<KeyValuePair<string, string>>(parameterSequence.Count);
            }

            public void AddParameter(string parameterName, string parameterValue)
            {
                if (this.isInvalid)
                {
                    return;
                }
                if (this.GetParameterName(ref parameterName))
                {
                    this.parameters.Add(new KeyValuePair<string, string>(parameterName, this.GetParameterValue(parameterName, parameterValue)));
                }
            }

            public virtual bool Validate()
            {
                return !this.isInvalid;
            }

            protected virtual string GetParameterValue(string parameterName, string parameterValue)
            {
                return parameterValue;
            }

            private bool GetParameterName(ref string parameterName)
            {
                int num = this.nextParameterIndex++;
                bool flag = string.IsNullOrEmpty(parameterName);
                if (this.namedParametersOnly & flag)
                {
                    this.isInvalid = true;
                }
                else
                {
                    this.namedParametersOnly |= !flag;
                    if (flag)
                    {
                        parameterName = this.parameterSequence[num];
                    }
                    else if (this.checkSequence && parameterName != this.parameterSequence[num])
                    {
                        this.isInvalid = true;
                    }
                }
                this.checkSequence |= flag;
                return !this.isInvalid;
            }

            public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
            {
                return this.parameters.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.parameters.GetEnumerator();
            }
        }

        #endregion

        #region Alter methods

        /// <summary>
        /// Numeric options arrive as strings in the second parameter and are parsed with the
        /// current culture. IsCycle is set to true whatever that parameter holds.
        /// </summary>
        private void SetSequenceProperty(string propertyName, params object[] parameters)
        {
            var sequence = GetCurrentObject<SqlSequenceModel>();
            var current = parameters.Length > 1 ? parameters[1] : null;
            switch (propertyName)
            {
                case "StartWith":
                    sequence.StartWith = decimal.Parse(current as string);
                    break;
                case "IncrementBy":
                    sequence.IncrementBy = decimal.Parse(current as string);
                    break;
                case "MaxValue":
                    sequence.MaxValue = decimal.Parse(current as string);
                    break;
                case "MinValue":
                    sequence.MinValue = decimal.Parse(current as string);
                    break;
                case "Cache":
                    sequence.Cache = int.Parse(current as string);
                    break;
                case "IsCached":
                    sequence.IsCached = (bool)current;
                    break;
                case "IsCycle":
                    sequence.IsCycle = true;
                    break;
            }
        }

        private void SetAliasDataTypeProperty(string propertyName, object[] parameters)
        {
            switch (propertyName)
            {
                case "IsNotNull":
                    // The parsed flag says NOT NULL, so the model stores its inverse.
                    GetCurrentObject<SqlAliasDataTypeModel>().Nullable = !(bool)parameters[1];
                    break;
            }
        }

        private void SetTableTypeProperty(string propertyName, object[] parameters)
        {
            switch (propertyName)
            {
                case "MemoryOptimization":
                    GetCurrentObject<SqlTableTypeModel>().MemoryOptimization = (bool)parameters[1];
                    break;
            }
        }
        /// <summary>
        /// Each listed view option only switches its flag on. Unknown options go to the base.
        /// </summary>
        protected override void SetViewProperty(string propertyName, params object[] parameters)
        {
            var currentView = (SqlViewModel)CurrentObject;
            switch (propertyName)
            {
                case "Encryption":
                    currentView.IsEncrypted = true;
                    break;
                case "Schemabinding":
                    currentView.IsSchemaBound = true;
                    break;
                case "ViewMetadata":
                    currentView.ViewMetadata = true;
                    break;
                default:
                    base.SetViewProperty(propertyName, parameters);
                    break;
            }
        }

        protected override void SetViewColumnsProperties(IDbObjectModel columnModel, SelectItem column)
        {
            // Only computed select items on SQL Server column models take the expression. Anything
            // else is handled by the base.
            var sqlColumn = columnModel as SqlColumnModel;
            if (column.IsComputed && sqlColumn != null)
            {
                sqlColumn.IsComputed = true;
                sqlColumn.ComputeExpression = column.ExpressionValue;
            }
            else
                base.SetViewColumnsProperties(columnModel, column);
        }

        private void SetDefaultConstraintProperty(string propertyName, object[] parameters)
        {
            switch (propertyName)
            {
                case "SetExpression":
                    ((SqlDefaultModel)GetCurrentObject<SqlDefaultConstraintModel>()).Expression = (string)parameters[1];
                    break;
                case "WithValues":
                    GetCurrentObject<SqlDefaultConstraintModel>().WithValues = true;
                    break;
                case "Column":
                    // The column reference shares the constraint's parent, so it resolves against
                    // the same owning object.
                    var reference = CreateReference((string)parameters[1], null, DbObjectType.Column, "DefaultConstraint_Column");
                    reference.Parent = CurrentObject.Parent;
                    CurrentObject.AddReference(reference);
                    break;
            }
        }

        public void SetXmlSchemaCollectionProperty(string propertyName, object[] parameters)
        {
            var currentCollection = GetCurrentObject<SqlXmlSchemaCollectionModel>();
            switch (propertyName)
            {
                case "XmlData":
                    // The XML schema text is stored with its string quotes removed.
                    currentCollection.XmlData = NameConverter.ClearStringQuotes((string)parameters[1]);
                    break;
            }
        }

        #endregion
    }
}
