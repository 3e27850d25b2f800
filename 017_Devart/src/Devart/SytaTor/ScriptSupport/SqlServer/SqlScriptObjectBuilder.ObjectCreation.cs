/*
 * Builds SQL Server object models from the object-type strings and parameter arrays the script
 * parser supplies. CreateDbObjectInstance first tries the schema-level, database-level and
 * table-level factories, and takes the first non-null model. Only if none matches does its own
 * switch cover server-level objects, columns, constraints, permissions and similar members.
 * SetProperty then routes later property calls by property name and by the type of CurrentObject,
 * and GetParentReference and CreateTypeReference adjust the base behaviour for SQL Server cases.
 * The builder carries state between calls in waitUpdateLocation, currentParameters, permissions
 * and isAnsiNulls, and ResetInternal clears most of it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.SqlServer;
using Devart.SytaTor.ScriptSupport;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ScriptSupport.SqlServer {
  /// <summary>
  /// Class helps to build SqlScript objects models.
  /// </summary>
  public sealed partial class SqlScriptObjectBuilder : ScriptObjectBuilder {

    #region protected virtual

    /// <summary>
    /// Creates an instance of a <see cref="IDbObjectModel"/>.
    /// </summary>
    /// <typeparam name="T">
    /// The type of object to be created.
    /// </typeparam>
    /// <param name="type">The type of object.</param>
    /// <param name="location">
    /// The location of an object in the source file.
    /// </param>
    /// <param name="names">
    /// The list of object name splitted by dots.
    /// </param>
    /// <param name="parameters">The array of additional parameters.</param>
    /// <returns>
    /// A new instance of the <see cref="IDbObjectModel" />.
    /// </returns>
    protected override T CreateDbObjectInstance<T>(string type,
      ILocation location, IList<string> names,
      params object[] parameters) {

      // The schema-level factory returns default(T), which is null here because T is a model
      // class, when it does not know the type string; the "as" cast leaves result null and control
      // falls through to the next factory.
      DbObjectModel result = CreateSchemaLevelObject<T>(type, location, names) as DbObjectModel;
      if(result != null) {
        return (T)(object)result;
      }

      // Database-level objects get their parent from the name parts, just as schema-level ones do;
      // an unmatched type string leaves result null.
      result = CreateDatabaseLevelObject<T>(type, location, names) as DbObjectModel;
      if(result != null) {
        return (T)(object)result;
      }

      // Table-level objects receive the raw parameter array rather than the name parts, because
      // their table link is set from those parameters.
      result = CreateTableLevelObject<T>(type, location, parameters) as DbObjectModel;
      if(result != null) {
        return (T)(object)result;
      }

      // The name converter is resolved from the container on each call and passed to every
      // ObjectModelName built below.
      ISchemaObjectNameConverter nameConverter =
          Container.Resolve<ISchemaObjectNameConverter>();
      switch(type) {
        // Database, Session and Login models get an unnamed parent reference of type Server, which
        // places them directly under the server.
        case "Database":
          result = new SqlDatabaseModel(new ObjectModelName(nameConverter), location) {
            Parent = new DbObjectReference {
              Type = DbObjectType.Server
            }
          };
          break;
        // Session reads parameters[2] as its SessionModelType and parameters[3] as its value. A
        // shorter array throws IndexOutOfRangeException, and a wrong type at index 2 throws
        // InvalidCastException.
        case "Session":
          result = new SessionModel(new ObjectModelName(nameConverter), location) {
            Parent = new DbObjectReference {
              Type = DbObjectType.Server
            },
            SessionType =
            (SessionModelType)parameters[2],
            Value = parameters[3]
          };
          break;
        case "Login":
          result = new SqlLoginModel(new ObjectModelName(nameConverter), location) {
            Parent = new DbObjectReference {
              Type = DbObjectType.Server
            }
          };
          break;
        case "Server":
          // The server model is built with a null argument and no location, unlike the other
          // cases.
          result = new ServerModel(null);
          break;
        case "Trigger":
          result = new SqlTriggerModel(new ObjectModelName(nameConverter), location);
          // The trigger is stored in waitUpdateLocation, as views, functions, procedures, rules
          // and defaults are elsewhere in this class; ResetInternal sets the field back to null.
          this.waitUpdateLocation = (ISourceObject)result;
          break;
        case "EventNotification":
          result = new SqlEventNotificationModel(new ObjectModelName(nameConverter), location);
          break;
        case "Parameter":
          result = new SqlParameterModel(location);
          break;
        case "Column":
          result = new SqlColumnModel(new ObjectModelName(nameConverter), location);
          break;
        case "UniqueKey":
          result = new SqlUniqueKeyModel(new ObjectModelName(nameConverter), location);
          break;
        case "ForeignKey":
          result = new SqlForeignKeyModel(new ObjectModelName(nameConverter), location);
          break;
        case "CheckConstraint":
          result = new SqlCheckConstraintModel(new ObjectModelName(nameConverter), location);
          break;
        case "DefaultConstraint":
          result = new SqlDefaultConstraintModel(new ObjectModelName(nameConverter), location);
          // A default constraint built inside a column definition (CurrentObject is not an alter
          // model) gets a Column reference named after the current object, with the current
          // object's parent, so the constraint is tied to that column. This path requires
          // CurrentObject to be non-null.
          if (!(this.CurrentObject is IAlterObjectModel)) {
            IDbObjectReference reference = CreateReference(CurrentObject.Name,
              null,
              DbObjectType.Column, "DefaultConstraint_Column");
            reference.Parent = CurrentObject.Parent;
            result.AddReference(reference);
          }
          break;
        case "ExtendedProperty":
          result = new SqlExtendedPropertyModel(new ObjectModelName(nameConverter), location);
          // Replaces currentParameters with a fresh extended-property collector, which
          // AddParameter then fills from later "AddParameter" property calls.
          this.currentParameters = new ExtendedPropertyBuildParameters(nameConverter);
          break;
        case "Filegroup":
          SqlDbFileGroupModel filegroup = new SqlDbFileGroupModel(new ObjectModelName(nameConverter), location);
          // A filegroup with no name parts is named PRIMARY and marked as the default, for example
          // when the script refers to the primary filegroup without naming one.
          if (names.Count == 0) {
            filegroup.Name = "PRIMARY";
            filegroup.IsDefault = true;
          }
          result = filegroup;
          break;
        case "DatabaseFile":
          result = new SqlDbFileModel(new ObjectModelName(nameConverter), location);
          break;
        case "Signature":
          result = new SqlSignatureModel(new ObjectModelName(nameConverter), location);
          break;
        case "Permission":
          result = new SqlPermissionModel(new ObjectModelName(nameConverter), location);
          // The permission descriptor is created on the first Permission object only, and later
          // permissions reuse the same instance.
          if (permissions == null)
            permissions = new PermissionStatementDescriptor();
          break;
        case "Variable":
          result = new VariableModel(new ObjectModelName(nameConverter), location);
          break;
      }

      // When no factory and no case matched, result is still null and the caller gets null.
      return (T)(object)result;
    }

    /// <summary>
    /// Creates database-scoped models (schemas, users, roles, catalogs, keys, Service Broker
    /// objects and similar), returning null for any other type string.
    /// </summary>
    private T CreateDatabaseLevelObject<T>(string type,
      ILocation location, IList<string> names) where T : DbObjectModel {

      DbObjectModel result = null;
      ISchemaObjectNameConverter nameConverter =
          Container.Resolve<ISchemaObjectNameConverter>();
      switch(type) {
        case "Schema":
          result = new SqlSchemaModel(location);
          break;
        case "User":
          result = new SqlUserModel(new ObjectModelName(nameConverter), location);
          break;
        case "DatabaseRole":
          result = new SqlDatabaseRoleModel(new ObjectModelName(nameConverter), location);
          break;
        case "ApplicationRole":
          result = new SqlApplicationRoleModel(new ObjectModelName(nameConverter), location);
          break;
        case "FullTextCatalog":
          result = new SqlFullTextCatalogModel(new ObjectModelName(nameConverter), location);
          break;
        case "FullTextStoplist":
          result = new SqlFullTextStoplistModel(new ObjectModelName(nameConverter), location);
          break;
        case "Assembly":
          result = new SqlAssemblyModel(new ObjectModelName(nameConverter), location);
          break;
        case "PartitionFunction":
          result = new SqlPartitionFunctionModel(new ObjectModelName(nameConverter), location);
          break;
        case "PartitionScheme":
          result = new SqlPartitionSchemeModel(new ObjectModelName(nameConverter), location);
          break;
        case "MessageType":
          result = new SqlMessageTypeModel(new ObjectModelName(nameConverter), location);
          break;
        case "SearchPropertyList":
          result = new SqlSearchPropertyListModel(new ObjectModelName(nameConverter), location);
          break;
        case "Certificate":
          result = new SqlCertificateModel(new ObjectModelName(nameConverter), location);
          break;
        case "AsymmetricKey":
          result = new SqlAsymmetricKeyModel(new ObjectModelName(nameConverter), location);
          break;
        case "SymmetricKey":
          result = new SqlSymmetricKeyModel(new ObjectModelName(nameConverter), location);
          break;
        case "Contract":
          result = new SqlContractModel(new ObjectModelName(nameConverter), location);
          break;
        case "Service":
          result = new SqlServiceModel(new ObjectModelName(nameConverter), location);
          break;
        case "Route":
          result = new SqlRouteModel(new ObjectModelName(nameConverter), location);
          break;
        case "RemoteServiceBinding":
          result = new SqlRemoteServiceBindingModel(new ObjectModelName(nameConverter), location);
          break;
        case "BrokerPriority":
          result = new SqlBrokerPriorityModel(new ObjectModelName(nameConverter), location);
          break;
      }

      if(result != null) {
        // The parent comes from the name parts and the new model's type through
        // GetRootReferenceByMember. For Schema, this class passes no name wrapper, only the
        // location.
        result.Parent = this.GetRootReferenceByMember(names, result.Type);
      }

      return (T)(object)result;
    }

    /// <summary>
    /// Creates schema-scoped models such as tables, views, routines and types. Unknown type strings
    /// return default(T) at once, so no parent lookup happens for them.
    /// </summary>
    private T CreateSchemaLevelObject<T>(string type,
      ILocation location, IList<string> names) where T : DbObjectModel {

      DbObjectModel result = null;
      ISchemaObjectNameConverter nameConverter =
          Container.Resolve<ISchemaObjectNameConverter>();

      switch(type) {
        case "View":
          result = new SqlViewModel(new ObjectModelName(nameConverter), location);
          this.waitUpdateLocation = (ISourceObject)result;
          break;
        case "Table":
          result = new SqlTableModel(new ObjectModelName(nameConverter), location);
          break;
        case "Synonym":
          result = new SqlSynonymModel(new ObjectModelName(nameConverter), location);
          break;
        case "Sequence":
          // A new sequence starts with a bigint data type reference, built through
          // CreateReference.
          result = new SqlSequenceModel(new ObjectModelName(nameConverter), location) {
            DataType = TypeHelper.CreateTypeReference("bigint", null, CreateReference)
          };
          break;
        case "Aggregate":
        case "Function":
          // Aggregate and Function share one model class and differ only in the DbObjectType
          // passed in.
          result = new SqlFunctionModel(new ObjectModelName(nameConverter),
            type == "Aggregate" ? DbObjectType.Aggregate : DbObjectType.Function, location);
          this.waitUpdateLocation = (ISourceObject)result;
          break;
        case "Procedure":
          result = new SqlProcedureModel(new ObjectModelName(nameConverter), location);
          this.waitUpdateLocation = (ISourceObject)result;
          break;
        case "UserTableType":
          result = new SqlTableTypeModel(new ObjectModelName(nameConverter), location);
          break;
        case "UserDefinedType":
          result = new SqlAliasDataTypeModel(new ObjectModelName(nameConverter), location);
          break;
        case "ClrType":
          result = new SqlClrTypeModel(new ObjectModelName(nameConverter), location);
          break;
        case "Rule":
          result = new SqlRuleModel(new ObjectModelName(nameConverter), location);
          this.waitUpdateLocation = (ISourceObject)result;
          break;
        case "Default":
          result = new SqlDefaultModel(new ObjectModelName(nameConverter), location);
          this.waitUpdateLocation = (ISourceObject)result;
          break;
        case "XmlSchemaCollection":
          result = new SqlXmlSchemaCollectionModel(new ObjectModelName(nameConverter), location);
          break;
        case "Queue":
          result = new SqlQueueModel(new ObjectModelName(nameConverter), location);
          break;
        default:
          // Returning here skips the parent assignment below, which only applies to models this
          // switch created.
          return default(T);
      }

      if(result != null) {
        result.Parent = this.GetRootReferenceByMember(names, result.Type);
      }

      return (T)(object)result;
    }

    /// <summary>
    /// Creates index and statistics models, whose parent link is set from the parameter array
    /// rather than from name parts; unknown type strings return null.
    /// </summary>
    private T CreateTableLevelObject<T>(string type,
      ILocation location, params object[] parameters)
      where T : DbObjectModel {
 
      DbObjectModel result = null;
      ISchemaObjectNameConverter nameConverter = 
        Container.Resolve<ISchemaObjectNameConverter>();
      switch(type) {
        case "SpatialIndex":
          result = new SqlSpatialIndexModel(new ObjectModelName(nameConverter), location);
          SetTableReference(result, parameters);
          break;
        case "XmlIndex":
          result = new SqlXmlIndexModel(new ObjectModelName(nameConverter), location);
          SetTableReference(result, parameters);
          break;
        case "ColumnstoreIndex":
          result = new SqlColumnstoreIndexModel(new ObjectModelName(nameConverter), location);
          // Unlike the other index kinds, a columnstore index passes a Table bit set to
          // SetTableReference along with the parameters.
          SetTableReference(result, (BitSet)DbObjectType.Table, parameters);
          break;
        case "Statistics":
          result = new SqlStatisticsModel(new ObjectModelName(nameConverter), location);
          SetTableReference(result, parameters);
          break;
        case "FullTextIndex":
          result = new SqlFullTextIndexModel(new ObjectModelName(nameConverter), location);
          SetTableReference(result, parameters);
          break;
        case "IndexConstraint":
          // An index created as part of a constraint gets no table reference here.
          result = new SqlRelationalIndexModel(new ObjectModelName(nameConverter), location);
          break;
        case "Index":
          SqlRelationalIndexModel index = new SqlRelationalIndexModel(new ObjectModelName(nameConverter), location);
          result = index;
          // With two or more parameters the index is linked to a table through them; with fewer,
          // for example a one-element array, SetRelatedKey links it instead.
          if (parameters.Length >= 2)
            SetTableReference(index, parameters);
          else
            SetRelatedKey(index);
          break;
      }

      return (T)(object)result;
    }
    #endregion

    #region protected override

    /// <summary>
    /// Creates reference to simple type.
    /// </summary>
    /// <param name="parameters">
    /// The array of parameters.
    /// </param>
    /// <returns>
    /// The instance of the <see cref="IDbObjectReference"/> class.
    /// </returns>
    protected override IDbObjectReference CreateTypeReference(object[] parameters) {
      // The base class resolves the type reference; a null result is passed straight back without
      // any SQL Server adjustments.
      IDbObjectReference result = base.CreateTypeReference(parameters);
      if(result == null)
        return null;
      // For the xml type, a non-empty name list in parameters[1] is turned into an
      // XmlSchemaCollection reference on the type object. The quotes are cleared from the name
      // first, so a typed xml column depends on its schema collection.
      if(IsNameEquals(result.Name, "xml") && parameters.Length > 1) {
        IList<string> collectionName = parameters[1] as IList<string>;
        if(collectionName != null && collectionName.Count > 0)
          result.Object.AddReference(CreateReference(NameConverter.ClearQuotes(collectionName),
            TextSpan.Empty, DbObjectType.XmlSchemaCollection, "XmlType_XmlSchemaCollection"));
      }
      else if(result.Object != null) {
        // This branch runs only when the xml branch did not, including xml with fewer than two
        // parameters. A timestamp or sysname type forces the current column to be non-nullable,
        // and it has no effect when CurrentObject is not a ColumnModel.
        if(IsNameEquals(result.Object.Name, "timestamp") ||
          IsNameEquals(result.Object.Name, "sysname")) {
          ColumnModel column = CurrentObject as ColumnModel;
          if(column != null)
            column.Nullable = false;
        }
      }
      return result;
    }

    /// <summary>
    /// Perform building objects operations such as reference replace action.
    /// </summary>
    /// <param name="actionId">
    /// The action ID.
    /// </param>
    /// <param name="parameters">
    /// The action parameters.
    /// </param>
    protected override void DoBuildObjectsAction(uint actionId, object[] parameters) {
      // One specific action id is handled here by building a table type reference; every other id
      // is passed to the base implementation.
      if(actionId == 524297u) {
        CreateTableTypeReference(parameters);
      }
      else
        base.DoBuildObjectsAction(actionId, parameters);
    }

    /// <summary>
    /// Changes some settings of ANSI options.
    /// </summary>
    /// <param name="parameters">
    /// The options parameters.
    /// </param>
    protected override void ChangeAnsiSetting(object[] parameters) {
      // parameters[0] names the setting. Only AnsiNulls is stored locally, and parameters[1] must
      // be a boxed bool or the cast throws.
      string name = (string)parameters[0];
      if(name == "AnsiNulls")
        isAnsiNulls = (bool)parameters[1];
      else
        base.ChangeAnsiSetting(parameters);
    }

    /// <summary>
    /// Returns the instance of the <see cref="IDbObjectReference"/>
    /// as a parent object. The result is based on the <see cref="DbObjectType"/>
    /// and the array of parameters.
    /// </summary>
    /// <param name="type">
    /// The object type.
    /// </param>
    /// <param name="parameters">
    /// The array of parameters.
    /// </param>
    /// <returns>
    /// The instance of the <see cref="IDbObjectReference"/> class.
    /// </returns>
    protected override IDbObjectReference GetParentReference(DbObjectType type, object[] parameters) {
      // Extended properties, event notifications, permissions and variables get no parent
      // reference from this method.
      if(type == DbObjectType.ExtendedProperty || type == DbObjectType.EventNotification
        || type == DbObjectType.Permission || type == DbObjectType.Variable)
        return null;
      if(type == DbObjectType.Trigger) {
        // A trigger gets no parent when parameters[1] is missing, is not a List<string>, or holds
        // a single name part. For example, a two-part name falls through to the base lookup.
        List<string> nameCollection = parameters.Length > 1 ? parameters[1] as List<string> : null;
        if(nameCollection == null || nameCollection.Count == 1)
          return null;
      }
      else if(type == DbObjectType.Parameter) {
        // A parameter of a numbered procedure (Number above 1) gets a parent reference to that
        // procedure with the number stored in Data. For Number 2 the reference carries Data = 2,
        // which keeps it apart from the parameters of number 1.
        IDbObjectModel parentObj = GetParentObject();
        if(parentObj != null && parentObj.Type == DbObjectType.Procedure) {
          SqlProcedureModel procedure = (SqlProcedureModel)parentObj;
          if(procedure.Number > 1) {
            IDbObjectReference parent = CreateReference(procedure);
            parent.Data = procedure.Number;
            return parent;
          }
        }
      }
      return base.GetParentReference(type, parameters);
    }

    /// <overloads>
    /// <summary>
    /// Returns predefined objects.
    /// </summary>
    /// </overloads>
    /// <summary>
    /// Returns predefined objects.
    /// </summary>
    /// <returns>
    /// A list of the <see cref="IDbObjectReference"/>.
    /// </returns>
    protected override List<IDbObjectReference> GetPredefinedObjects() {
      // Returns the SQL Server built-in principals: the dbo and guest users and the nine fixed
      // database roles, eleven entries to match the initial capacity.
      List<IDbObjectReference> result = new List<IDbObjectReference>(11);
      result.Add(CreateReference("dbo", null, DbObjectType.User, null));
      result.Add(CreateReference("guest", null, DbObjectType.User, null));
      result.Add(CreateReference("db_owner", null, DbObjectType.DatabaseRole, null));
      result.Add(CreateReference("db_accessadmin", null, DbObjectType.DatabaseRole, null));
      result.Add(CreateReference("db_securityadmin", null, DbObjectType.DatabaseRole, null));
      result.Add(CreateReference("db_ddladmin", null, DbObjectType.DatabaseRole, null));
      result.Add(CreateReference("db_backupoperator", null, DbObjectType.DatabaseRole, null));
      result.Add(CreateReference("db_datareader", null, DbObjectType.DatabaseRole, null));
      result.Add(CreateReference("db_datawriter", null, DbObjectType.DatabaseRole, null));
      result.Add(CreateReference("db_denydatareader", null, DbObjectType.DatabaseRole, null));
      result.Add(CreateReference("db_denydatawriter", null, DbObjectType.DatabaseRole, null));
      return result;
    }
    #endregion
    #region protected override

    /// <summary>
    /// Resets the builder state.
    /// </summary>
    protected override void ResetInternal()
    {
      // Clears the builder-specific state before the base class resets its own, so no object or
      // ANSI_NULLS setting carries over to the next build.
      waitUpdateLocation = null;
      savedCurrentSchema = null;
      currentSchema = null;
      isAnsiNulls = null;
      base.ResetInternal();
    }
    #endregion

    #region protected override

    #region SetProperty

    /// <summary>
    /// Changes the property of the current object.
    /// </summary>
    /// <param name="parameters">
    /// The array of parameters.
    /// </param>
    protected override void SetProperty(params object[] parameters) {
      // parameters[0] is the property name, and CurrentObject must already be set, since its Type
      // is read before any dispatch.
      string name = (string)parameters[0];
      DbObjectType currentType = CurrentObject.Type;
      // Owner and external-name properties are handled first whenever DoIfModel reports that the
      // current model implements the needed interface. If it does not, the call falls through to
      // the name and type dispatch below.
      if((name == "SetOwnerName" && DoIfModel<ISqlAuthorizableModel>(
        delegate(ISqlAuthorizableModel authModel) {
          authModel.AddReference(GetOwner(authModel.Type, parameters[1]));
        })) ||
        (name == "ExternalName" && DoIfModel<IClrObjectModel>(
        delegate(IClrObjectModel extendenNameModel) {
          SetExternalName(extendenNameModel, parameters[1]);
        })))
        return;

      // AddParameter and ProcNumber are matched by property name regardless of object type. Every
      // other property is routed by the current object's type, and any type not listed goes to the
      // base class.
      if(name == "AddParameter")
        this.AddParameter(parameters);
      else if(name == "ProcNumber")
        this.SetProcNumber(parameters);
      else if(currentType == DbObjectType.Synonym)
        SetSynonymProperty(name, parameters);
      else if(currentType == DbObjectType.Sequence)
        SetSequenceProperty(name, parameters);
      else if(currentType == DbObjectType.Statistic)
        SetStatisticProperty(name, parameters);
      else if(currentType == DbObjectType.DefaultConstraint)
        SetDefaultConstraintProperty(name, parameters);
      else if(currentType == DbObjectType.User)
        SetUserProperty(name, parameters);
      else if(currentType == DbObjectType.ApplicationRole)
        SetApplicationRoleProperty(name, parameters);
      else if(currentType == DbObjectType.FulltextCatalog)
        SetFulltextCatalogProperty(name, parameters);
      else if(currentType == DbObjectType.FulltextStoplist)
        SetFulltextStoplistProperty(name, parameters);
      else if(currentType == DbObjectType.UserDataType)
        SetAliasDataTypeProperty(name, parameters);
      else if(currentType == DbObjectType.UserTableType)
        SetTableTypeProperty(name, parameters);
      else if(currentType == DbObjectType.Rule)
        SetRuleProperty(name, parameters);
      else if(currentType == DbObjectType.Default)
        SetDefaultProperty(name, parameters);
      else if(currentType == DbObjectType.XmlSchemaCollection)
        SetXmlSchemaCollectionProperty(name, parameters);
      else if(currentType == DbObjectType.Assembly)
        SetAssemblyProperty(name, parameters);
      else if(currentType == DbObjectType.PartitionFunction)
        SetPartitionFunctionProperty(name, parameters);
      else if(currentType == DbObjectType.PartitionScheme)
        SetPartitionSchemeProperty(name, parameters);
      else if(currentType == DbObjectType.MessageType)
        SetMessageTypeProperty(name, parameters);
      else if(currentType == DbObjectType.SearchPropertyList)
        SetSearchPropertyListProperty(name, parameters);
      else if(currentType == DbObjectType.Certificate)
        SetCertificateProperty(name, parameters);
      else if(currentType == DbObjectType.AsymmetricKey || currentType == DbObjectType.SymmetricKey)
        SetCryptographicKeyProperty(name, parameters);
      else if(currentType == DbObjectType.Contract)
        SetContractProperty(name, parameters);
      else if(currentType == DbObjectType.Queue)
        SetQueueProperty(name, parameters);
      else if(currentType == DbObjectType.Service)
        SetServiceProperty(name, parameters);
      else if(currentType == DbObjectType.Route)
        SetRouteProperty(name, parameters);
      else if(currentType == DbObjectType.RemoteServiceBinding)
        SetRemoteServiceBindingProperty(name, parameters);
      else if(currentType == DbObjectType.BrokerPriority)
        SetRemoteBrokerPriorityProperty(name, parameters);
      else if(currentType == DbObjectType.EventNotification)
        SetEventNotificationProperty(name, parameters);
      else if(currentType == DbObjectType.Database)
        SetDatabaseProperty(name, parameters);
      else if(currentType == DbObjectType.FileGroup)
        SetFilegroupProperty(name, parameters);
      else if(currentType == DbObjectType.DatabaseFile)
        SetDbFileProperty(name, parameters);
      else if(currentType == DbObjectType.Login)
        SetLoginProperty(name, parameters);
      else if(currentType == DbObjectType.Signature)
        SetSignatureProperty(name, parameters);
      else if(currentType == DbObjectType.Permission)
        SetPermissionProperty(name, parameters);
      else
        base.SetProperty(parameters);
    }

    /// <summary>
    /// Adds a key/value pair to the active parameter collector, with the key lowercased. The call
    /// is ignored when no collector has been set by CreateDbObjectInstance or CreateAlterObject.
    /// </summary>
    private void AddParameter(object[] parameters) {
      if (currentParameters != null) {
        currentParameters.AddParameter(parameters[1].ToString().ToLower(), parameters[2].ToString());
      }
    }

    /// <summary>
    /// Text that is not an integer, or a current object that is not a procedure, leaves the
    /// procedure unchanged.
    /// </summary>
    private void SetProcNumber(object[] parameters) {
      SqlProcedureModel procedure = GetCurrentObject<SqlProcedureModel>();
      int number = 0;
      if(procedure != null && Int32.TryParse(parameters[1].ToString(), out number)) {
        procedure.Number = number;
        // For a numbered procedure such as "name;2", number is 2 and the procedure's parent
        // becomes a reference to itself. This is the case GetParentReference relies on when it
        // attaches parameters.
        if(number > 1)
          procedure.Parent = CreateReference(procedure);
      }
    }
    #endregion
    #region SetProperty objects

    /// <summary>
    /// Creates the instance of the <see cref="IAlterObjectModel"/>.
    /// </summary>
    /// <param name="type">The type of the object.</param>
    /// <param name="name">The name of the object.</param>
    /// <param name="location">The location of the object.</param>
    /// <param name="parameters">The parameters for the object creation.</param>
    /// <returns>
    /// The instance of the <see cref="IAlterObjectModel"/>.
    /// </returns>
    /// <remarks>
    /// <para>
    /// The name can be <b>null</b>. In this case the name must be
    /// builded later.
    /// </para>
    /// <para>
    /// Also the location can be <b>null</b>. In this case the location
    /// is unknown.
    /// </para>
    /// </remarks>
    protected override IAlterObjectModel CreateAlterObject(DbObjectType type, object name, ILocation location,
      object[] parameters) {
      // Procedures and indexes get SQL Server specific alter models; every other type uses the
      // base model, possibly with a parameter collector.
      IAlterObjectModel result;
      if (type == DbObjectType.Procedure) {
        result = new SqlAlterProcedureModel(new ObjectModelName(NameConverter), location);
        // The altered procedure is stored in waitUpdateLocation in the same way as a created one.
        this.waitUpdateLocation = (ISourceObject)result;
        this.SetAlterObjectName(name, result);
      }
      else if (type == DbObjectType.Index) {
        result = new AlterObjectModel(new ObjectModelName(NameConverter), type, location);
        // An altered index is linked to its table from the parameter array, as a created index is.
        SetTableReference((IDbObjectModel)result, parameters);
      }
      else {
        result = base.CreateAlterObject(type, name, location, parameters);
        // parameters[2], when present, must be a boxed bool marking a statement that names several
        // objects; it is false when absent.
        bool multiple = parameters.Length > 2 ? (bool)parameters[2] : false;
        // A collector is set up only for a single, unnamed alter target. The collector type
        // depends on the object type, and other types leave currentParameters unchanged.
        if (!multiple && name == null) {
          if (type == DbObjectType.DatabaseRole) {
            this.currentParameters = new DatabaseRoleBuildParameters(base.NameConverter);
          } else if (type == DbObjectType.Default) {
            this.currentParameters = new DefaultBindParameters(base.NameConverter);
          } else if (type == DbObjectType.Trigger) {
            this.currentParameters = new TriggerOrderBuildParameters(base.NameConverter);
          } else if (type == DbObjectType.Rule) {
            this.currentParameters = new RuleBindParameters(base.NameConverter);
          } else if (type == DbObjectType.Database) {
            this.currentParameters = new FulltextDatabaseParameters(base.NameConverter);
          }
        }
      }

      return result;
    }
    #endregion
    #endregion
  }
}
