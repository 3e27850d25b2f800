/*
 * Builds database object models from a parsed SQL script. Build registers the builder as a syntax
 * action target, runs the parser over the connection's source and returns the accumulated result
 * list. The parser calls DoAction with action ids: start and end actions push and pop ScriptObject
 * entries on the currentObjects stack, create actions attach a new model to the top entry and add
 * it to the results, and property actions dispatch on the current model's type to type-specific
 * setters, which derived builders can override. Inside a routine body, actions go first to the
 * optional reference detector, whose Detected event turns name sequences into references on the
 * current model. Root references and root models are kept in dictionaries keyed by a generated id;
 * ResetInternal leaves them in place and only Reset clears them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.DbObjectModels;
using Devart.SytaTor.DbObjectModels.Data;
using Devart.SytaTor.Repository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ScriptSupport
{
	/// <summary>
	/// The base class for database models builder.
	/// </summary>
	public abstract partial class ScriptObjectBuilder : ISyntaxActionTargetDispatcher, ISyntaxActionTarget
	{
		/// <summary>
		/// Every action id carries the ActionPrefix bits, and Prefix reports that value. DoAction
		/// tests EnableAction before anything else, so it takes effect even while the builder is
		/// disabled.
		/// </summary>
		private const uint ActionPrefix = 0x80000;
		private const uint EnableAction = 0x80001;
		private const uint AlterObjectAction = 0x80002;
		private const uint StartObjectAction = 0x80003;
		private const uint EndObjectAction = 0x80004;
		private const uint AddReferenceAction = 0x80005;
		private const uint SetPropertyAction = 0x80006;
		private const uint CreateModelAction = 0x80007;
		private const uint CreateTypeReferenceAction = 0x80008;
		private const uint ChangeOwnerAction = 0x8000A;
		private const uint SetAnsiOptionsAction = 0x8000B;
		private const uint UpdateLocationAction = 0x8000C;
		private const uint SetAlterActionAction = 0x8000D;
		private const uint StartBodyAction = 0x80010;
		private const uint EndBodyAction = 0x80011;
		private const uint ClearVariablesAction = 0x80012;

		/// <summary>
		/// Root references keyed by GenerateId (dotted full name, colon, type) and compared
		/// case-insensitively, so 'Sales' and 'SALES' share one entry; ResetInternal keeps them.
		/// </summary>
		private readonly Dictionary<string, IDbObjectReference> rootReferences = new Dictionary<string, IDbObjectReference>(StringComparer.InvariantCultureIgnoreCase);
		/// <summary>
		/// Models made by CreateRootModel, and root-type models registered by AddScriptObject,
		/// keyed like rootReferences; an existing id stops CreateRootModel from emitting a second
		/// model.
		/// </summary>
		private readonly Dictionary<string, IDbObjectModel> rootModels = new Dictionary<string, IDbObjectModel>(StringComparer.InvariantCultureIgnoreCase);
		/// <summary>
		/// Toggled by EnableAction; while false, DoAction ignores every other action and returns
		/// null.
		/// </summary>
		private bool enabled = true;
		/// <summary>
		/// Build result in creation order; variables never enter it and go to validVariables
		/// instead.
		/// </summary>
		private readonly List<IDbObjectModel> totalDbObjects = new List<IDbObjectModel>();
		/// <summary>
		/// Stack of open script objects with Peek(0) as the top; StartObject pushes,
		/// AddScriptObject may push auto-close entries, RemoveCurrentObject pops.
		/// </summary>
		private readonly List<ScriptObject> currentObjects = new List<ScriptObject>();
		/// <summary>
		/// Declared variables searched by GetVariable; ClearVariablesAction and ResetInternal empty
		/// it.
		/// </summary>
		private List<VariableModel> validVariables = new List<VariableModel>();
		/// <summary>
		/// Filled once by InitPredefinedObjects and keyed by name; it is never cleared, so later
		/// Build calls reuse the first list.
		/// </summary>
		private SortedList<string, IDbObjectReference> predefinedObjects = new SortedList<string, IDbObjectReference>();
		/// <summary>
		/// Bitwise union of all predefined object types, checked by CheckPredefined before the name
		/// lookup.
		/// </summary>
		private DbObjectType predefinedTypes = DbObjectType.Unknown;
		/// <summary>
		/// True between StartBodyAction and EndBodyAction; while set, object-building actions are
		/// skipped and actions can go to the reference detector.
		/// </summary>
		private bool routineBodyStarted;
		/// <summary>
		/// Resolved only when RepositoryOptions.DetectDependencies is set; while null,
		/// DoDispatchAction returns false and GetTargetPrefixes returns an empty array.
		/// </summary>
		private IReferenceDetector referenceDetector;
		/// <summary>
		/// Fallback database set by InitOwners or ChangeCurrentOwner; CurrentDatabase prefers a
		/// database found in the top script object's root chain.
		/// </summary>
		private IDbObjectReference currentDatabase;
		private ScriptSourceConnection connection;
		private IPropertiesCache propertiesCache;
		private Devart.SytaTor.Repository.IErrorHandler errorTarget;
		/// <summary>
		/// Set by UpdateLocation once it has fixed the end of the current span, so
		/// RemoveCurrentObject does not move that end again; StartObject clears it.
		/// </summary>
		protected bool isLocationDefined;
		/// <summary>
		/// Object awaiting an UpdateLocationAction; UpdateLocation does nothing while this is null
		/// and sets it back to null after use.
		/// </summary>
		protected ISourceObject waitUpdateLocation;
		/// <summary>
		/// Last entry popped by EndObject; PreviousObject exposes its model.
		/// </summary>
		private ScriptObject previousObject;
		/// <summary>
		/// Null until a QuotedIdentifier option arrives; while null, SetAnsiSettings leaves models
		/// untouched.
		/// </summary>
		protected bool? isQuotedIdentifier;

		//abstract methods
		protected abstract void SetFunctionProperty(string propertyName, params object[] parameters);
		protected abstract void SetProcedureProperty(string propertyName, params object[] parameters);
		protected abstract void SetTableProperty(string propertyName, params object[] parameters);
		protected abstract TDbObject CreateDbObjectInstance<TDbObject>(string type, ILocation location, IList<string> names, params object[] parameters) where TDbObject : DbObjectModel;

		/// <summary>
		/// TypeHelper is cast to the concrete DataTypeHelper, so the container must resolve
		/// IDataTypeHelper to that class or the constructor throws.
		/// </summary>
		protected ScriptObjectBuilder(IIocContainer container)
		{
			this.Container = container;
			this.NameConverter = container.Resolve<ISchemaObjectNameConverter>();
			this.TypeHelper = (DataTypeHelper)(object)container.Resolve<IDataTypeHelper>();
		}

		/// <summary>
		/// ResetInternal runs first because it sets referenceDetector and currentDatabase to null,
		/// and both are assigned again afterwards. The default database and the predefined objects
		/// are seeded before parsing so that the references created during the parse can use them.
		/// The provider is unregistered in finally, so a parse that throws, for example through
		/// ProcessBuilderError, leaves the source without this target. The returned list is the
		/// builder's own list, and the next Build or Reset clears it.
		/// </summary>
		public IList<IDbObjectModel> Build(IDbObjectSourceConnection connection, IPropertiesCache cache, RepositoryOptions options)
		{
			this.connection = connection as ScriptSourceConnection;
			this.propertiesCache = cache;
			this.errorTarget = options.ErrorHandler;
			this.ResetInternal();

			if (options.DetectDependencies)
			{
				referenceDetector = Container.Resolve<IReferenceDetector>();
				referenceDetector.Detected += CreateReference;
			}
			InitOwners(connection.DefaultOwners);
			InitPredefinedObjects();

			SyntaxTargetProvider provider = new SyntaxTargetProvider(this, ParseRequest.Syntax);
			this.connection.Source.RegisterTargetProvider(provider);
			try
			{
				this.connection.Source.Parse(new ParseOptions(ParseRequest.Syntax), this.connection.ScriptState);
			}
			finally
			{
				this.connection.Source.UnregisterTargetProvider(provider);
			}
			return this.totalDbObjects;
		}

		/// <summary>
		/// Full reset: besides the per-build state, it drops the registered root references and
		/// root models, so the next build creates new ones.
		/// </summary>
		public void Reset()
		{
			rootReferences.Clear();
			rootModels.Clear();
			ResetInternal();
		}

		/// <summary>
		/// Clears only per-build state. Root dictionaries and predefined objects persist, so
		/// consecutive Build calls reuse the same root reference instances. Overrides should call
		/// the base method.
		/// </summary>
		protected virtual void ResetInternal()
		{
			currentObjects.Clear();
			totalDbObjects.Clear();
			validVariables.Clear();
			previousObject = null;
			currentDatabase = null;
			routineBodyStarted = false;
			referenceDetector = null;
			isQuotedIdentifier = null;
		}

		/// <summary>
		/// Loads only while the list is empty, so GetPredefinedObjects runs until it first yields
		/// objects; a duplicate name in its result makes SortedList.Add throw.
		/// </summary>
		private void InitPredefinedObjects()
		{
			if (predefinedObjects.Count > 0)
				return;

			List<IDbObjectReference> objects = GetPredefinedObjects();
			if (objects != null)
			{
				foreach (IDbObjectReference reference in objects)
				{
					predefinedObjects.Add(reference.Name, reference);
					predefinedTypes |= reference.Type;
				}
			}
		}

		/// <summary>
		/// The base builder has no predefined objects; a null return leaves predefinedTypes at
		/// Unknown, and CheckPredefined then returns at once.
		/// </summary>
		protected virtual List<IDbObjectReference> GetPredefinedObjects()
		{
			return null;
		}

		/// <summary>
		/// Counts down from the stack top and returns null when the stack is empty or the offset
		/// goes below the bottom; with 3 entries, Peek(1) returns index 1 and Peek(3) returns null.
		/// </summary>
		protected ScriptObject Peek(int offsetFromTop = 0)
		{
			if (currentObjects.Count == 0)
				return null;

			int index = currentObjects.Count - 1 - offsetFromTop;
			if (index < 0)
				return null;

			return currentObjects[index];
		}

		/// <summary>
		/// Gets the last object that was built using syntax action source.
		/// </summary>
		protected IDbObjectModel PreviousObject
		{
			get { return previousObject == null ? null : previousObject.Object; }
		}

		protected IDbObjectModel CurrentObject
		{
			get { return FindFirst<DbObjectModel>(); }
		}

		protected IIocContainer Container { get; private set; }

		protected ISchemaObjectNameConverter NameConverter { get; private set; }

		protected DataTypeHelper TypeHelper { get; private set; }

		/// <summary>
		/// Gets a parent model for current object.
		/// </summary>
		/// <returns>A parent model.</returns>
		protected virtual IDbObjectModel GetParentObject()
		{
			// Takes the model one entry below the top; when that model is a column, it uses the
			// model one entry further down instead.
			IDbObjectModel parent = Peek<DbObjectModel>(1);
			if (parent != null && parent.Type == DbObjectType.Column)
				parent = Peek(2).Object;
			return parent;
		}

		/// <summary>
		/// True when there is no parent or when the current object is of a schema-level type.
		/// </summary>
		protected virtual bool IsParentInvalid(IDbObjectModel parent)
		{
			return (parent == null || DbObjectType.SchemaLevelObjects.Contains(CurrentObject.Type));
		}

		/// <summary>
		/// Body, location, reference and variable actions always run; all other ids reach
		/// DoBuildObjectsAction only outside a routine body, so objects declared inside a body
		/// produce no models. Always returns null.
		/// </summary>
		private object DoActionInternal(uint actionId, object[] parameters)
		{
			switch (actionId)
			{
				case StartBodyAction:
					routineBodyStarted = true;
					break;
				case UpdateLocationAction:
					UpdateLocation((Point)parameters[0], parameters[1] as Func<Point, Point, string>);
					break;
				case AddReferenceAction:
					AddReference(parameters);
					break;
				case EndBodyAction:
					routineBodyStarted = false;
					// Leaving the body also resets the detector, so detection state does not carry
					// over into the next routine.
					if (referenceDetector != null)
						referenceDetector.Reset();
					break;
				case ClearVariablesAction:
					validVariables.Clear();
					break;
				default:
					if (!routineBodyStarted)
						DoBuildObjectsAction(actionId, parameters);
					break;
			}
			return null;
		}

		/// <summary>
		/// Maps building action ids to their handlers and ignores unknown ids. SetPropertyAction
		/// first tries the common properties (name, type, or a variable default when no model is
		/// open) and falls back to the type-specific SetProperty only if they decline.
		/// </summary>
		protected virtual void DoBuildObjectsAction(uint actionId, object[] parameters)
		{
			switch (actionId)
			{
				case StartObjectAction:
					StartObject(parameters);
					break;
				case EndObjectAction:
					EndObject(parameters);
					break;
				case CreateModelAction:
					CreateDbObject(parameters);
					break;
				case CreateTypeReferenceAction:
					CreateTypeReference(parameters);
					break;
				case ChangeOwnerAction:
					ChangeCurrentOwner(parameters);
					break;
				case SetAnsiOptionsAction:
					ChangeAnsiSetting(parameters);
					break;
				case AlterObjectAction:
					AlterObject(parameters);
					break;
				case SetAlterActionAction:
					SetAlterAction(parameters);
					break;
				case SetPropertyAction:
					if (!SetCommonProperty(parameters))
						SetProperty(parameters);
					break;
			}
		}

		/// <summary>
		/// Only QuotedIdentifier is recorded, and parameters[1] must be a boxed Boolean; other
		/// option names are ignored.
		/// </summary>
		protected virtual void ChangeAnsiSetting(Object[] parameters)
		{
			String name = (String)parameters[0];
			if (name == "QuotedIdentifier")
				this.isQuotedIdentifier = (Boolean)parameters[1];
		}

		/// <summary>
		/// Handles <see cref="AddReferenceAction"/> action.
		/// </summary>
		/// <param name="parameters">An array of parameters.</param>
		protected void AddReference(object[] parameters)
		{
			// Parameters are the name parts, the name span, the reference type and an optional
			// fourth description; the reference is attached to the current model, which must
			// exist.
			string description = parameters.Length > 3 ? parameters[3].ToString() : null;
			var reference = CreateReference(NameConverter.ClearQuotes(parameters[0] as List<string>), parameters[1] as TextSpan,
												  parameters[2] as DbObjectType, description);
			CurrentObject.AddReference(reference);
		}

		/// <summary>
		/// Creates a database object reference.
		/// </summary>
		/// <param name="name">Object name.</param>
		/// <param name="span">Object name span.</param>
		/// <param name="type">Reference type.</param>
		/// <param name="description">Human readable description of the reference</param>
		/// <returns>Created reference.</returns>
		protected IDbObjectReference CreateReference(string name, TextSpan span, DbObjectType type, string description = null)
		{
			// A single unqualified name: GetRootReferenceByMember then gets an empty prefix, and
			// for schema-level types ExactRootNames fills in the current database's name as the
			// parent.
			var names = new List<string> { NameConverter.ClearQuotes(name) };
			return CreateReference(names, span, type, description);
		}

		/// <summary>
		/// Creates a database object reference.
		/// </summary>
		/// <param name="names"></param>
		/// <param name="span">Object name span.</param>
		/// <param name="type">Reference type.</param>
		/// <param name="description">Human readable description of the reference</param>
		/// <returns>Created reference.</returns>
		protected IDbObjectReference CreateReference(IList<string> names, TextSpan span, DbObjectType type, string description = null)
		{
			// Places the reference in the connection's document, with the language service id as
			// provider.
			var location = new ScriptLocation(connection.Location.Moniker, span, connection.Source.LanguageService.Id);
			return CreateReference(names, type, location, description);
		}

		/// <summary>
		/// Creates a database object reference.
		/// </summary>
		/// <param name="names"></param>
		/// <param name="type">Reference type.</param>
		/// <param name="location"></param>
		/// <param name="description"></param>
		/// <returns>Created reference.</returns>
		protected IDbObjectReference CreateReference(IList<string> names, DbObjectType type, IScriptLocation location, string description)
		{
			// The last name part becomes Name and the leading parts form the parent root. For
			// example, names [Sales, Orders] with a schema-level type give Name 'Orders', with the
			// Database reference for [Sales] as parent, shared through rootReferences.
			// CheckPredefined may then bind the reference to a predefined object.
			var reference = new DbObjectReference
			{
				Description = description,
				Name = names != null && names.Count > 0 ? names.Last() : string.Empty,
				Location = location,
				Parent = GetRootReferenceByMember(names, type),
				Type = type
			};
			CheckPredefined(reference);
			return reference;
		}

		/// <summary>
		/// Creates a predefined model on first use. The reference's type must overlap
		/// predefinedTypes and contain the predefined entry's type. The first matching reference
		/// creates the model, adds it to the results and stores it on the predefined reference, so
		/// later matches return early. The name lookup uses the SortedList's default string
		/// comparer, which is case-sensitive.
		/// </summary>
		private void CheckPredefined(IDbObjectReference reference)
		{
			if ((reference.Type & predefinedTypes) == DbObjectType.Unknown)
				return;

			IDbObjectReference predefinedReference;
			if (!predefinedObjects.TryGetValue(reference.Name, out predefinedReference))
				return;

			if (predefinedReference.Object != null)
				return;
			if (!reference.Type.Contains(predefinedReference.Type))
				return;

			var dbObject = CreateDbObjectInstance<DbObjectModel>(predefinedReference.Type.ToString(), null,
																new List<string> { predefinedReference.Name });
			if (dbObject != null)
			{
				dbObject.Name = predefinedReference.Name;
				AddResultObject(dbObject);
				predefinedReference.Object = dbObject;
			}
		}

		/// <summary>
		/// Creates a database object reference using the database object model.
		/// </summary>
		/// <param name="model"></param>
		/// <returns>Created reference.</returns>
		protected IDbObjectReference CreateReference(IDbObjectModel model)
		{
			// Refers back to an existing model by name, parent and type, with no location; an
			// unnamed Server parent is dropped, so the reference is not qualified by an empty
			// server name.
			var parent = model.Parent;
			if (parent != null && parent.Type == DbObjectType.Server && String.IsNullOrEmpty(parent.Name))
				parent = null;

			return new DbObjectReference { Name = model.Name, Parent = parent, Type = model.Type };
		}

		/// <summary>
		/// Creates reference to data type.
		/// </summary>
		/// <param name="parameters"></param>
		protected virtual IDbObjectReference CreateTypeReference(object[] parameters)
		{
			// parameters[0] and [1] are lists handed to TypeHelper together with a CreateReference
			// overload. The result becomes DataType of a typed model or BaseType of a data type
			// model; for other models it is only returned. An OverflowException is reported
			// through ProcessBuilderError, and null is returned if the handler absorbs it.
			try
			{
				var type = TypeHelper.CreateTypeReference((List<string>)parameters[0], (List<string>)parameters[1],
					CreateReference);

				IDataTypeModel dataTypeModel = null;
				ITypedObjectModel typedObjectModel = null;

				if ((typedObjectModel = this.CurrentObject as ITypedObjectModel) != null)
					typedObjectModel.DataType = type;
				else if ((dataTypeModel = this.CurrentObject as IDataTypeModel) != null)
					dataTypeModel.BaseType = type;

				return type;
			}
			catch (OverflowException e)
			{
				ProcessBuilderError(e.Message, CurrentObject);
			}
			return null;
		}

		#region IScriptActionTarget Members
		public uint Prefix
		{
			get { return ActionPrefix; }
		}

		/// <summary>
		/// Handles a syntax action; <see cref="EnableAction"/> switches the builder on or off.
		/// </summary>
		/// <param name="actionId">The action identifier.</param>
		/// <param name="parameters">An array of parameters.</param>
		/// <returns>The result of the action.</returns>
		public object DoAction(uint actionId, object[] parameters)
		{
			// EnableAction is tested first, so the builder can be switched back on while disabled.
			// When disabled, other actions return null without effect; otherwise the reference
			// detector gets the action first, and only unhandled actions reach DoActionInternal.
			object result = null;
			if (actionId == EnableAction)
			{
				enabled = (Boolean)parameters[0];
				return null;
			}
			if (!enabled || DoDispatchAction(actionId, parameters, out result))
				return result;

			return DoActionInternal(actionId, parameters);
		}

		/// <summary>
		/// Stamps the error with the script's moniker and handles it like a builder error: absorbed
		/// if the error handler accepts it, otherwise thrown out of this callback.
		/// </summary>
		public void OnSyntaxError(IError error)
		{
			error.Moniker = connection.Location.Moniker;
			ProcessBuilderError(error, CurrentObject);
		}
		#endregion

		/// <summary>
		/// Returns all target reference prefixes of the detector.
		/// </summary>
		/// <returns>An array of target reference prefixes of the detector.</returns>
		public uint[] GetTargetPrefixes()
		{
			// An empty array when dependency detection is off; otherwise the detector's own
			// prefixes.
			return referenceDetector == null ? new uint[] { } : referenceDetector.TargetPrefixes;
		}

		/// <summary>
		/// Receives the "Detected" event. Creates reference to currently parsed object using the result of detection.
		/// </summary>
		/// <param name="sender">The object which raised the event.</param>
		/// <param name="e">A certain specified event arguments.</param>
		private void CreateReference(object sender, EventArgs<IList<ReferenceNameEntry>> e)
		{
			// Ignored when no model is open. The entry list must be non-empty: the span runs from
			// the first part's start to the last part's end, and the last part's context id
			// selects the IZalbeLiaFactory context whose TypeFilter becomes the reference type.
			// When that filter contains the Function | TableValuedFunction flags, Aggregate is
			// added. Names lose their quotes, and the reference is tagged 'BodyReference'.
			IList<ReferenceNameEntry> referenceEntries = e.Value;
			if (CurrentObject == null)
				return;
			var serviceProvider = this.Container.Resolve<IZalbeLiaFactory>().CreateContext(referenceEntries.Last().ContextId);
			var span = new TextSpan(referenceEntries.First().Span.Start, referenceEntries.Last().Span.End);
			var typeFilter = serviceProvider.TypeFilter.Contains(DeclarationRepository.DeclarationType.Function | DeclarationRepository.DeclarationType.TableValuedFunction)
					? (DbObjectType)serviceProvider.TypeFilter | DbObjectType.Aggregate
					: (DbObjectType)serviceProvider.TypeFilter;
			var reference = CreateReference(referenceEntries.Select(name => NameConverter.ClearQuotes(name.NamePart)).ToList(),
				span, typeFilter, "BodyReference");
			CurrentObject.AddReference(reference);
		}

		/// <summary>
		/// Forwards to the detector only inside a routine body with detection enabled; otherwise it
		/// returns false, so DoAction continues with DoActionInternal.
		/// </summary>
		public bool DoDispatchAction(uint actionId, object[] parameters, out object result)
		{
			result = null;
			return routineBodyStarted && referenceDetector != null && referenceDetector.DoAction(actionId, parameters, out result);
		}
		#region Server/Database/Schema

		/// <summary>
		/// Prefers the first Database in the top script object's root chain; falls back to the
		/// default or ChangeOwner database when there is none or AllowChangeSchema refuses.
		/// </summary>
		protected IDbObjectReference CurrentDatabase
		{
			get { return GetCurrentObjectRoot(DbObjectType.Database) ?? currentDatabase; }
		}

		/// <summary>
		/// Parent given by GetParentReference when no enclosing model exists; overridable.
		/// </summary>
		protected virtual IDbObjectReference CurrentRoot
		{
			get { return CurrentDatabase; }
		}

		/// <summary>
		/// Adds referencer the root of the given model.
		/// </summary>
		/// <param name="dbObject"> A database model.</param>
		/// <param name="firstTime"> Defines if a model is being allocated the first time.</param>
		protected void AllocateObject(IDbObjectModel dbObject, bool firstTime)
		{
			// Makes the model's parent the root of the top script object and ensures that a root
			// model exists. On the first allocation this happens only for a top-level object, with
			// stack depth 1. A later call, such as from SetTriggerTarget, always does it. A
			// Database model does not create a root model for its own parent.
			if (dbObject.Parent != null)
			{
				if (!firstTime || currentObjects.Count == 1)
				{
					var root = dbObject.Parent;
					if (root != null && IsRoot(root.Type) && dbObject.Type != DbObjectType.Database)
						this.CreateRootModel(root, firstTime);

					ScriptObject currentObject = Peek(0);
					if (currentObject != null)
						currentObject.Root = root;
				}
			}
		}

		/// <summary>
		/// Defines whether the schema may be changed for the current object.
		/// </summary>
		/// <param name="current">The current script object.</param>
		/// <returns>True if the schema may be changed for the object.</returns>
		protected virtual bool AllowChangeSchema(ScriptObject current)
		{
			// Overrides must return false for a null argument, because GetCurrentObjectRoot
			// dereferences the script object right after this check.
			return current != null;
		}

		/// <summary>
		/// parameters[1] holds the new database name, which becomes the fallback CurrentDatabase
		/// and is registered in rootReferences; parameters[0] is not read.
		/// </summary>
		protected virtual void ChangeCurrentOwner(object[] parameters)
		{
			currentDatabase = GetRootReference(new List<string>(1) { NameConverter.ClearQuotes((string)parameters[1]) }, DbObjectType.Database);
		}

		/// <summary>
		/// Creates a model for the given root reference.
		/// </summary>
		/// <param name="root">A root object reference.</param>
		/// <param name="addToEnd">Specifies whether to add model to the end of total list or not.</param>
		protected void CreateRootModel(IDbObjectReference root, bool addToEnd)
		{
			// Creates one model per generated id, and creates the parents first: a parent that is
			// not a Server gets its own root model before this one. Later calls with the same root
			// return early through rootModels.
			IList<string> rootName = root.GetFullName();
			if (rootName == null || rootName.Count == 0)
				return; // no additional action is required for database

			string id = GenerateId(rootName, root.Type);

			IDbObjectModel dbObject;
			if (rootModels.TryGetValue(id, out dbObject))
				return;

			dbObject = CreateDbObjectInstance<DbObjectModel>(DbObjectType.ToString(root.Type, true), null, rootName);
			if (dbObject.Parent != null && dbObject.Parent.Type != DbObjectType.Server)
				this.CreateRootModel(dbObject.Parent, addToEnd);

			dbObject.Name = root.Name;
			if (addToEnd)
				totalDbObjects.Add(dbObject);
			else
				totalDbObjects.Insert(totalDbObjects.Count - 1, dbObject);

			rootModels.Add(id, dbObject);
		}

		/// <summary>
		/// Gets an owner corresponding to owner type of given statement.
		/// </summary>
		/// <param name="type">Type of the owner.</param>
		/// <returns>Owner corresponding to given statement.</returns>
		protected IDbObjectReference GetCurrentObjectRoot(DbObjectType type)
		{
			// Walks from the top script object's Root up the parent chain to the first reference
			// of the requested type; null when nothing matches or no script object is open.
			ScriptObject current = this.Peek(0);
			if (!AllowChangeSchema(current))
				return null;

			IDbObjectReference root = current.Root;
			while (root != null && root.Type != type)
				root = root.Parent;
			return root;
		}

		/// <summary>
		/// All name parts but the last form the root's name. A one-part name gives Take(0), an
		/// empty list that ExactRootNames may complete; an empty name list gives Take(-1), which is
		/// also empty. Member types without a root type return null.
		/// </summary>
		protected IDbObjectReference GetRootReferenceByMember(IList<string> memberNames, DbObjectType memberType)
		{
			DbObjectType rootType = GetRootType(memberType);
			if (rootType == DbObjectType.Unknown)
				return null;

			int firstPartCount = memberNames.Count - 1;
			var rootNames = new List<string>(memberNames.Take(firstPartCount));
			return GetRootReference(rootNames, rootType);
		}

		/// <summary>
		/// Schema-level objects sit directly under a database; in the base builder, every other
		/// type has no root.
		/// </summary>
		protected virtual DbObjectType GetRootType(DbObjectType memberType)
		{
			if (DbObjectType.SchemaLevelObjects.Contains(memberType))
				return DbObjectType.Database;

			return DbObjectType.Unknown;
		}

		/// <summary>
		/// ExactRootNames may add to the caller's list before the id is built. A Server with no
		/// name yields null. Otherwise the reference already registered under the generated id is
		/// returned, or the new one is registered and returned. Because matching is
		/// case-insensitive, 'Sales' and 'SALES' resolve to whichever was registered first.
		/// </summary>
		protected IDbObjectReference GetRootReference(IList<string> names, DbObjectType type)
		{
			this.ExactRootNames(names, type);
			if (type == DbObjectType.Server && (names == null || names.Count == 0 || string.IsNullOrEmpty(names[0])))
				return null;

			var reference = CreateReference(names, type, null, null);
			string id = GenerateId(reference.GetFullName(), type);

			IDbObjectReference registeredReference;
			if (!rootReferences.TryGetValue(id, out registeredReference))
				rootReferences.Add(id, reference);

			return registeredReference ?? reference;
		}

		/// <summary>
		/// An empty Database name list is filled with the current database's name, which changes
		/// the caller's list; CurrentDatabase must be non-null at that point.
		/// </summary>
		protected virtual void ExactRootNames(IList<string> names, DbObjectType type)
		{
			if (type == DbObjectType.Database && names.Count == 0)
				names.Add(CurrentDatabase.Name);
		}

		/// <summary>
		/// The base builder reads only the Database owner and ignores other owner types.
		/// </summary>
		protected virtual void InitOwners(Dictionary<DbObjectType, string> ownersNames)
		{
			string name;
			if (ownersNames.TryGetValue(DbObjectType.Database, out name))
				currentDatabase = GetRootReference(new List<string>(1) { name }, DbObjectType.Database);
		}

		/// <summary>
		/// Root types are the ones CreateRootModel creates models for and AddScriptObject records
		/// in rootModels.
		/// </summary>
		protected virtual bool IsRoot(DbObjectType type)
		{
			return type == DbObjectType.Server || type == DbObjectType.Database;
		}

		#endregion

		#region Alter
		/// <summary>
		/// Creates an Alter object that depends on <see cref="parameters"/> type.
		/// </summary>
		/// <param name="type">The type of necessary alter object.</param>
		/// <param name="name">The name of altered object.</param>
		/// <param name="location">The location of the alter object in the script.</param>
		/// <param name="parameters">The database object parameters.</param>
		/// <returns>The created alter object.</returns>
		protected virtual IAlterObjectModel CreateAlterObject(DbObjectType type, object name, ILocation location, object[] parameters)
		{
			// The base builder ignores parameters and returns a generic AlterObjectModel;
			// overrides can build specialized alter models from them.
			var alterObject = new AlterObjectModel(new ObjectModelName(NameConverter), type, location);
			SetAlterObjectName(name, alterObject);
			return alterObject;
		}

		/// <summary>
		/// parameters[0] names the altered type and parameters[1] the optional object name. The top
		/// script object's location is used, so a StartObjectAction must come first. The alter
		/// model then goes through the same initialization and registration as a created object.
		/// </summary>
		private void AlterObject(params object[] parameters)
		{
			var model = CreateAlterObject(this.GetAlterObjectType(parameters),
				parameters.Length > 1 ? parameters[1] : null, Peek(0).Location, parameters);
			InitObject(model, parameters);
			AddScriptObject(model);
		}

		/// <summary>
		/// Gets a type of alter object that consists of CREATE OR ALTER statement.
		/// </summary>
		/// <param name="parameters">The database object parameters.</param>
		/// <returns>A type of alter object.</returns>
		protected virtual DbObjectType GetAlterObjectType(params object[] parameters)
		{
			// A word list is lower-cased, title-cased with the ServiceManager culture and
			// concatenated before parsing, so ['STORED', 'PROCEDURE'] becomes 'StoredProcedure'; a
			// plain string is parsed as it is.
			string strTypeResult = null;
			var typeParts = parameters[0] as IEnumerable<string>;
			if (typeParts != null)
				strTypeResult = string.Join("", typeParts.Select(
					typeNamePart => ServiceManager.CultureInfo.TextInfo.ToTitleCase(typeNamePart.ToLowerInvariant())));
			else
				strTypeResult = parameters[0] as string;

			return DbObjectType.FromString(strTypeResult);
		}

		/// <summary>
		/// Dispatches on the current model's type and ignores other types; in the base builder the
		/// table and index handlers do nothing.
		/// </summary>
		protected virtual void SetAlterAction(params object[] parameters)
		{
			var type = CurrentObject.Type;
			if (type == DbObjectType.Trigger)
			{
				SetTriggerAlterAction(parameters);
				return;
			}
			if (type == DbObjectType.Index)
			{
				SetIndexAlterAction(parameters);
				return;
			}
			if (type == DbObjectType.Table)
			{
				SetTableAlterAction(parameters);
				return;
			}
		}

		/// <summary>
		/// Sets a name for the altered database object.
		/// </summary>
		/// <param name="name">The name of altered object.</param>
		/// <param name="alterObject">The alter object.</param>
		protected virtual void SetAlterObjectName(object name, IAlterObjectModel alterObject)
		{
			// Attaches the name as an 'AlteredObjectName' reference with no span, typed like the
			// alter model; a null name adds nothing.
			if (name == null)
				return;

			var list = name as IList<string>;
			if (list != null)
				alterObject.AddReference(CreateReference(NameConverter.ClearQuotes(list), null, alterObject.Type, "AlteredObjectName"));
			else
				alterObject.AddReference(CreateReference(NameConverter.ClearQuotes((string)name), null, alterObject.Type, "AlteredObjectName"));
		}
		#endregion

		#region Index
		/// <summary>
		/// Handles only 'AddColumn' and returns false for any other property name.
		/// </summary>
		protected virtual bool SetIndexProperty(string propertyName, object[] parameters)
		{
			if (propertyName == "AddColumn")
			{
				AddColumn(CurrentObject, parameters);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Adds a column to index.
		/// </summary>
		/// <param name="index">Index model.</param>
		/// <param name="parameters">An array of parameters.</param>
		protected virtual void AddColumn(IDbObjectModel index, object[] parameters)
		{
			// Only ISortableObject models record the column; others ignore it.
			var sortableIndex = index as ISortableObject;
			if (sortableIndex != null)
				AddColumnOrder(sortableIndex, parameters);
		}

		/// <summary>
		/// With extra parameters, [1] is the column name, [2] the direction (null, empty or 'asc'
		/// mean ascending, anything else descending) and [3] an optional span. Without them, the
		/// name comes from the nearest open ColumnModel, and nothing is added if there is none. A
		/// repeated column overwrites its direction through the indexer but still gets another
		/// reference.
		/// </summary>
		private void AddColumnOrder(ISortableObject sortable, object[] parameters)
		{
			string name = null;
			var direction = SortDirection.Ascending;
			TextSpan span = null;

			if (parameters.Length > 1)
			{
				name = NameConverter.ClearQuotes((string)parameters[1]);
				direction = string.IsNullOrEmpty((string)parameters[2]) || ((string)parameters[2]).ToLower() == "asc"
									? SortDirection.Ascending
									: SortDirection.Descending;
				span = parameters.Length > 3 ? parameters[3] as TextSpan : null;
			}
			else
			{
				var columnModel = this.FindFirst<ColumnModel>();
				if (columnModel == null)
					return;
				name = columnModel.Name;
			}
			sortable.SortOrders[name] = direction;
			sortable.AddReference(CreateReference(name, span, DbObjectType.Column, "TargetColumns"));
		}

		/// <summary>
		/// A hook for index alter actions; the base builder does nothing.
		/// </summary>
		protected virtual void SetIndexAlterAction(object[] parameters)
		{
		}
		#endregion

		#region CheckConstraint
		/// <summary>
		/// Only 'SetExpression' is handled, with parameters[1] as the expression text.
		/// </summary>
		protected virtual void SetCheckConstraintProperty(string propertyName, params object[] parameters)
		{
			switch (propertyName)
			{
				case "SetExpression":
					var check = GetCurrentObject<CheckConstraintModel>();
					check.LogicalExpression = (string)parameters[1];
					return;
			}
		}
		#endregion
		#region ForeignKey
		/// <summary>
		/// 'FK_OwnColumn' parents the referenced columns to the key's own parent; without a column
		/// list, it uses the name of the model one entry below the stack top. 'FK_ReferencesColumn'
		/// parents the columns to the key's 'TargetObject' reference.
		/// </summary>
		protected virtual void SetForeignKeyProperty(string propertyName, params object[] parameters)
		{
			switch (propertyName)
			{
				case "ForeignKeyAction":
					{
						SetForeignKeyAction(GetCurrentObject<ForeignKeyModel>(), (string)parameters[1], (string)parameters[2]);
						return;
					}
				case "FK_OwnColumn":
					{
						if (parameters.Length > 1)
							SetColumnReferences((List<string>)parameters[1], "FK_OwnColumn", CurrentObject.Parent);
						else
							SetColumnReferences("FK_OwnColumn", CurrentObject.Parent);
						return;
					}
				case "FK_ReferencesColumn":
					{
						SetColumnReferences((List<string>)parameters[1], "FK_ReferencesColumn", CurrentObject.GetReference("TargetObject"));
						return;
					}
			}
		}

		/// <summary>
		/// Keyed by action type, so a repeated type overwrites the earlier value.
		/// </summary>
		private void SetForeignKeyAction(ForeignKeyModel fkey, string value, string type)
		{
			fkey.Actions[type] = value;
		}

		/// <summary>
		/// Replaces the parent derived from the name with the given reference, so the column
		/// resolves against that object.
		/// </summary>
		private void SetColumnReferences(string columnName, string description, IDbObjectReference parentReference)
		{
			var columnReference = CreateReference(NameConverter.ClearQuotes(columnName), null, DbObjectType.Column, description);
			columnReference.Parent = parentReference;
			CurrentObject.AddReference(columnReference);
		}

		/// <summary>
		/// Adds one reference per name, all with the same description and parent.
		/// </summary>
		private void SetColumnReferences(List<string> columnNames, string description, IDbObjectReference parentReferences)
		{
			foreach (var columnName in columnNames)
			{
				SetColumnReferences(columnName, description, parentReferences);
			}
		}

		/// <summary>
		/// Uses the name of the model one entry below the stack top and does nothing when that
		/// entry is missing.
		/// </summary>
		private void SetColumnReferences(string description, IDbObjectReference parentReference)
		{
			var parent = Peek(1);
			if (parent != null)
				SetColumnReferences(parent.Object.Name, description, parentReference);
		}
		#endregion

		#region Parameter
		/// <summary>
		/// parameters[1] must be a boxed System.Data.ParameterDirection.
		/// </summary>
		protected virtual void SetParameterProperty(string propertyName, params object[] parameters)
		{
			switch (propertyName)
			{
				case "ParameterDirection":
					GetCurrentObject<ParameterModel>().Direction = (ParameterDirection)parameters[1];
					return;
			}
		}
		#endregion

		#region StoredRoutine
		/// <summary>
		/// Routes to the abstract function and procedure setters or to the trigger setter;
		/// Aggregate, which SetProperty sends here, matches none of them and is ignored.
		/// </summary>
		protected virtual void SetStoredRoutineProperty(string propertyName, params object[] parameters)
		{
			DbObjectType dbObjectType = CurrentObject.Type;
			if (dbObjectType == DbObjectType.Function)
			{
				SetFunctionProperty(propertyName, parameters);
				return;
			}
			if (dbObjectType == DbObjectType.Procedure)
			{
				SetProcedureProperty(propertyName, parameters);
				return;
			}
			if (dbObjectType == DbObjectType.Trigger)
			{
				SetTriggerProperty(propertyName, parameters);
				return;
			}
		}
		#endregion

		#region Trigger
		/// <summary>
		/// 'Target' runs a name list through ClearQuotes before SetTriggerTarget, and 'TriggerTime'
		/// stores the text as it is.
		/// </summary>
		protected virtual void SetTriggerProperty(string propertyName, object[] parameters)
		{
			var trigger = GetCurrentObject<TriggerModel>();
			switch (propertyName)
			{
				case "Target":
					{
						var names = parameters[1] as List<string>;
						if (names != null)
							NameConverter.ClearQuotes(names);

						SetTriggerTarget(parameters[1]);
						break;
					}
				case "TriggerTime":
					{
						trigger.ExecutionTime = (string)parameters[1];
						break;
					}
			}
		}

		/// <summary>
		/// Replaces the trigger's parent with a reference that may resolve to a table or a view,
		/// then allocates it again with firstTime false, so the new root is recorded even when the
		/// trigger is nested.
		/// </summary>
		protected virtual void SetTriggerTarget(object target)
		{
			var names = target as List<string>;
			if (names != null && names.Count > 0)
			{
				CurrentObject.Parent = CreateReference(names, null, DbObjectType.Table | DbObjectType.View);
				this.AllocateObject(CurrentObject, false);
			}
		}

		/// <summary>
		/// Only 'EnableTrigger' is handled: the alter model gets a delegate that later sets Enabled
		/// on the target trigger from the captured parameters[1] and reports AlterActionType.None.
		/// </summary>
		protected void SetTriggerAlterAction(params object[] parameters)
		{
			var alterTrigger = this.CurrentObject as IAlterObjectModel;
			var alterActionName = parameters[0].ToString();
			if (alterActionName == "EnableTrigger")
				alterTrigger.AlterAction = trigger =>
											{
												(trigger as TriggerModel).Enabled = (bool)parameters[1];
												return AlterActionType.None;
											};
		}

		#endregion

		#region Table
		/// <summary>
		/// A hook for table alter actions; the base builder does nothing.
		/// </summary>
		protected virtual void SetTableAlterAction(object[] parameters)
		{
		}
		#endregion

		#region Column

		/// <summary>
		/// 'IsNotNull' is stored inverted as Nullable; the default value and the collation are
		/// stored as text.
		/// </summary>
		protected virtual void SetColumnProperty(string propertyName, params object[] parameters)
		{
			var column = this.GetCurrentObject<ColumnModel>();
			switch (propertyName)
			{
				case "IsNotNull":
					column.Nullable = !(bool)parameters[1];
					return;
				case "DefaultValue":
					column.DefaultValue = (string)parameters[1];
					return;
				case "Collate":
					column.Collation = (string)parameters[1];
					return;
			}
		}
		#endregion

		/// <summary>
		/// Gets a reference to the parent of a new object.
		/// </summary>
		/// <param name="type">The type of the new object.</param>
		/// <param name="parameters">A database object description.</param>
		/// <returns>A parent reference.</returns>
		protected virtual IDbObjectReference GetParentReference(DbObjectType type, object[] parameters)
		{
			// Variables get no parent; otherwise the enclosing model becomes the parent through a
			// reference, and a top-level object falls back to CurrentRoot.
			if (type == DbObjectType.Variable)
				return null;

			var parent = GetParentObject();
			if (parent == null)
				return CurrentRoot;

			return CreateReference(parent);
		}

		/// <summary>
		/// Adds a model to the build result.
		/// </summary>
		/// <param name="model">A database model.</param>
		protected void AddResultObject(IDbObjectModel model)
		{
			// Variables are kept only for name lookup and are not returned by Build; every other
			// model is appended in order.
			if (model.Type == DbObjectType.Variable)
			{
				validVariables.Add(model as VariableModel);
				return;
			}
			totalDbObjects.Add(model);
		}

		/// <summary>
		/// The stack must be non-empty. If the top entry already holds a model, as when two objects
		/// are created inside one start and end pair, a new auto-close entry with a copy of its
		/// span is pushed, so the first model is not replaced. RemoveCurrentObject pops that entry
		/// together with the next regular one. Root-type models also overwrite any rootModels entry
		/// with the same id.
		/// </summary>
		private void AddScriptObject(IDbObjectModel dbObject)
		{
			ScriptObject current = Peek(0);
			if (current.Object != null)
			{
				var span = new TextSpan(current.Location.Span.Start, current.Location.Span.End);
				current = new ScriptObject(new ScriptLocation(current.Location.Moniker, span, current.Location.ProviderId), Peek(0))
				{
					IsAutoClose = true
				};
				currentObjects.Add(current);
			}
			current.Object = dbObject;
			AddResultObject(dbObject);

			if (IsRoot(dbObject.Type))
				rootModels[GenerateId(dbObject)] = dbObject;
		}

		/// <summary>
		/// Handles a declaration of some database object.
		/// </summary>
		/// <param name="parameters">A database object description.</param>
		protected void CreateDbObject(params object[] parameters)
		{
			// parameters[0] is the type name and [1] the optional name or name parts, and the
			// whole array goes to the factory; an open script object must supply the location.
			var dbObject = CreateDbObjectInstance<DbObjectModel>((string)parameters[0],
				Peek(0).Location, GetNames(parameters, 1), parameters);

			InitObject(dbObject, parameters);
			AddScriptObject(dbObject);
		}

		/// <summary>
		/// A parent is filled in only when the factory left none. AllocateObject runs last because
		/// it reads the parent.
		/// </summary>
		private void InitObject(IDbObjectModel dbObject, params object[] parameters)
		{
			if (dbObject.Parent == null)
				dbObject.Parent = GetParentReference(dbObject.Type, parameters);

			SetNames(dbObject, parameters);
			AllocateObject(dbObject, true);
		}

		/// <summary>
		/// Generates unique identifier for the given object model.
		/// </summary>
		/// <param name="model"> A database object description.</param>
		/// <returns>Unique identifier.</returns>
		protected string GenerateId(IDbObjectModel model)
		{
			// Joins the parent's full name with the model's own name and skips the whole prefix of
			// a Server parent whose first part is empty; parent [Sales] and name 'Orders' give
			// 'Sales.Orders:' followed by the type's string form.
			var rootName = new List<string>();
			if (model.Parent != null)
			{
				var rootPart = model.Parent.GetFullName();
				if (rootPart.Count > 0)
				{
					if (model.Parent.Type != DbObjectType.Server || !string.IsNullOrEmpty(rootPart[0]))
						rootName.AddRange(rootPart);
				}
			}
			rootName.Add(model.Name);
			return GenerateId(rootName, model.Type);
		}

		/// <summary>
		/// Names are joined with dots and followed by a colon and the type, so ['Sales', 'dbo']
		/// gives 'Sales.dbo:' plus the type's string form.
		/// </summary>
		protected string GenerateId(IList<string> names, DbObjectType type)
		{
			return string.Format("{0}:{1}", string.Join(".", names), type);
		}

		/// <summary>
		/// parameters[0] is the property name. The current model's type selects the setter, and
		/// types without a branch ignore the property.
		/// </summary>
		protected virtual void SetProperty(params object[] parameters)
		{
			var name = (string)parameters[0];
			var type = CurrentObject.Type;
			if (type == DbObjectType.Column)
			{
				SetColumnProperty(name, parameters);
				return;
			}
			if (type == DbObjectType.Table)
			{
				SetTableProperty(name, parameters);
				return;
			}
			if (type == DbObjectType.Parameter)
			{
				SetParameterProperty(name, parameters);
				return;
			}
			if (type == DbObjectType.Procedure || type == DbObjectType.Function || type == DbObjectType.Trigger
				 || type == DbObjectType.Aggregate)
			{
				SetStoredRoutineProperty(name, parameters);
				return;
			}
			if (type == DbObjectType.View)
			{
				SetViewProperty(name, parameters);
				return;
			}
			// Constraints and indexes.
			if (type == DbObjectType.CheckConstraint)
			{
				SetCheckConstraintProperty(name, parameters);
				return;
			}
			if (type == DbObjectType.UniqueKey)
			{
				SetUniqueKeyProperty(name, parameters);
				return;
			}
			if (type == DbObjectType.ForeignKey)
			{
				SetForeignKeyProperty(name, parameters);
				return;
			}
			if (type == DbObjectType.Index)
			{
				SetIndexProperty(name, parameters);
				return;
			}
			if (type == DbObjectType.Variable)
			{
				this.SetVariableProperty(name, parameters);
				return;
			}
		}

		/// <summary>
		/// Gets object names.
		/// </summary>
		/// <param name="parameters">A database object parameters.</param>
		/// <param name="index">The array index.</param>
		/// <returns>An object names list.</returns>
		protected IList<string> GetNames(object[] parameters, int index)
		{
			// Accepts either a List of parts or a single string at the index; an index past the
			// end yields an empty list. The result is whatever ClearQuotes returns.
			List<string> names;
			if (index >= parameters.Length)
				names = new List<string>(0);
			else
			{
				var currentParam = parameters[index];
				if ((names = currentParam as List<string>) == null)
					names = new List<string>(1) { (string)currentParam };
			}

			return NameConverter.ClearQuotes(names);
		}

		/// <summary>
		/// The last name part names the model. With no name, an IDbSystemNamedObject that has no
		/// name yet gets a new GUID and is flagged IsSystemNamed, so unnamed models still get
		/// distinct names; a later SetName clears the flag.
		/// </summary>
		private void SetNames(IDbObjectModel dbObject, params object[] parameters)
		{
			var names = GetNames(parameters, 1);
			if (names.Count == 0)
			{
				var systemDboNamedObject = dbObject as IDbSystemNamedObject;
				if (string.IsNullOrEmpty(dbObject.Name) && systemDboNamedObject != null)
				{
					dbObject.Name = Guid.NewGuid().ToString();
					systemDboNamedObject.IsSystemNamed = true;
				}
				return;
			}
			dbObject.Name = names[names.Count - 1];
		}

		#region Common props
		/// <summary>
		/// Sets the common properties of the database object.
		/// </summary>
		/// <param name="parameters">A database object parameters.</param>
		/// <returns> True if the common properties has been set.</returns>
		private bool SetCommonProperty(params object[] parameters)
		{
			// With no open model, every property goes to SetVariableProperty and true is returned.
			// 'SetName' and 'SetType' apply to any model; other names return false, so SetProperty
			// runs next.
			var propertyName = (String)parameters[0];

			if (CurrentObject == null)
			{
				SetVariableProperty(propertyName, parameters);
				return true;
			}
			switch (propertyName)
			{
				case "SetName":
					SetName(parameters);
					break;
				case "SetType":
					((DbObjectModel)this.CurrentObject).Type = (DbObjectType)parameters[1];
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Alter models record the name as an 'AlteredObjectName' reference instead of renaming
		/// themselves.
		/// </summary>
		private void SetName(params object[] parameters)
		{
			var dbObject = CurrentObject;
			var alterStoredRoutine = dbObject as IAlterObjectModel;
			if (alterStoredRoutine != null)
				SetAlterObjectName(parameters[1], alterStoredRoutine);
			else
				this.SetName(NameConverter.ClearQuotes(parameters[1].ToString()), dbObject);
		}

		/// <summary>
		/// An explicit name replaces any generated one, so the system-named flag is cleared.
		/// </summary>
		protected virtual void SetName(string name, IDbObjectModel dbObject)
		{
			var systemNamedObject = dbObject as IDbSystemNamedObject;
			dbObject.Name = name;
			if (systemNamedObject != null)
				systemNamedObject.IsSystemNamed = false;
		}
		#endregion

		/// <summary>
		/// Handles <see cref="StartObjectAction"/> action.
		/// </summary>
		/// <param name="values">Parameters of the script object which begins to be constructed.</param>
		protected void StartObject(params object[] values)
		{
			// The span starts and ends at values[0] until EndObject or UpdateLocation moves its
			// end; the previous top becomes this entry's outer entry, and isLocationDefined is
			// reset for the new object.
			var startPoint = (Point)values[0];
			var location = new ScriptLocation(connection.Location.Moniker, new TextSpan(startPoint, startPoint), connection.Location.ProviderId);
			this.currentObjects.Add(new ScriptObject(location, Peek(0)));
			this.isLocationDefined = false;
		}

		/// <summary>
		/// Handles <see cref="EndObjectAction"/> action.
		/// </summary>
		/// <param name="values">Parameters of the script object which is constructed.</param>
		protected virtual void EndObject(params object[] values)
		{
			// Pops through any auto-close entries and keeps the last one popped as previousObject.
			previousObject = RemoveCurrentObject((Point)values[0]);
		}

		/// <summary>
		/// Removes the current model of database object.
		/// </summary>
		/// <param name="position"> Position of the parser cursor.</param>
		protected ScriptObject RemoveCurrentObject(Point position)
		{
			// Pops auto-close entries until a regular one is popped or the stack runs empty, and
			// returns the last entry popped, or null for an empty stack. Unless UpdateLocation
			// already fixed the end, each popped span ends at position. With stack [A, B,
			// B'(auto)], it pops B' and B and returns B.
			ScriptObject removed = null;
			while (currentObjects.Count > 0)
			{
				removed = Peek(0);
				currentObjects.RemoveAt(currentObjects.Count - 1);
				if (!isLocationDefined)
					removed.Location.Span.End = position; // end point will be defined
				if (!removed.IsAutoClose)
					break;
			}
			return removed;
		}

		/// <summary>
		/// Copies the last QuotedIdentifier setting to models that implement
		/// IAnsiQuotesSettingProvider.
		/// </summary>
		protected virtual void SetAnsiSettings(IDbObjectModel model)
		{
			if (this.isQuotedIdentifier.HasValue)
			{
				var ansiSettingsProvider = model as IAnsiQuotesSettingProvider;
				if (ansiSettingsProvider != null)
					ansiSettingsProvider.AnsiQuotes = this.isQuotedIdentifier.Value;
			}
		}

		#region Variable
		/// <summary>
		/// A null name means the variable currently being built; otherwise it returns the first
		/// declared variable that matches by IsNameEquals, or null.
		/// </summary>
		protected VariableModel GetVariable(string name)
		{
			if (name == null)
				return this.GetCurrentObject<VariableModel>();
			foreach (var variable in validVariables)
			{
				if (this.IsNameEquals(variable.Name, name))
					return variable;
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Applies only while an object is waiting. It moves the end of the current model's
		/// location, or of the last closed object's when none is open, to endPos. Source object
		/// models also get their source text for that span cached through the callback. Setting
		/// isLocationDefined stops RemoveCurrentObject from overwriting this end.
		/// </summary>
		private void UpdateLocation(Point endPos, Func<Point, Point, string> getSourceTextMethod = null)
		{
			if (waitUpdateLocation == null)
				return;

			var location = CurrentObject != null ? (ScriptLocation)CurrentObject.Location : previousObject.Location;
			location.Span.End = endPos;

			if (waitUpdateLocation is SourceObjectModel)
				((IDbObjectModel)waitUpdateLocation).SetCachedString((byte)ObjectProperty.SourceText,
					getSourceTextMethod.Invoke(location.Span.Start, location.Span.End), propertiesCache);

			this.isLocationDefined = true;
			waitUpdateLocation = null;
		}

		/// <summary>
		/// Wraps the message as a parsing error located at the model's span.
		/// </summary>
		protected void ProcessBuilderError(string message, IDbObjectModel model)
		{
			ProcessBuilderError(new Error(null, ErrorCategory.ParsingError, message, this.connection.Source.Moniker,
										  ((ScriptLocation)model.Location).Span), model);
		}

		/// <summary>
		/// The error handler may absorb the exception; without a handler, or when the handler
		/// declines, it is thrown to the caller, which stops the current Build.
		/// </summary>
		protected void ProcessBuilderError(IError error, IDbObjectModel model)
		{
			var ex = new ScriptObjectBuilderException(error, model);
			if (errorTarget != null && errorTarget.ProcessException(ex, ErrorCategory.ParsingError))
				return;
			throw ex;
		}

		/// <summary>
		/// Name equality follows the name converter's comparison rules.
		/// </summary>
		protected virtual bool IsNameEquals(string name1, string name2)
		{
			return this.NameConverter.Compare(name1, name2) == 0;
		}

		/// <summary>
		/// Handles only 'DefaultValue': [1] is the value, and the optional [2] is the variable
		/// name; without a name, the current variable is used.
		/// </summary>
		private void SetVariableProperty(string propertyName, params object[] parameters)
		{
			switch (propertyName)
			{
				case "DefaultValue":
					{
						var variableName = parameters.Length > 2 ? (string)parameters[2] : null;
						var variable = this.GetVariable(variableName);
						variable.Value = (string)parameters[1];
						return;
					}
			}
		}

		/// <summary>
		/// Only 'IsPrimary' has an effect, and this code only ever sets the flag to true.
		/// </summary>
		protected virtual void SetUniqueKeyProperty(string propertyName, params object[] parameters)
		{
			var description = (UniqueKeyModel)GetCurrentObject<UniqueKeyModel>();
			if (propertyName == "IsPrimary")
				description.IsPrimary = true;
		}

		/// <summary>
		/// For 'ViewQuery', a column as the last closed object means the view's columns were
		/// declared explicitly, so the target references are set without creating column models.
		/// </summary>
		protected virtual void SetViewProperty(string propertyName, params object[] parameters)
		{
			switch (propertyName)
			{
				case "CheckOption":
					this.GetCurrentObject<ViewModel>().CheckOption = true;
					return;
				case "ViewQuery":
					{
						var isColumnDefined = PreviousObject != null && PreviousObject.Type == DbObjectType.Column;
						CreateViewColumns((string)parameters[1], isColumnDefined);
						return;
					}
			}
		}

		/// <summary>
		/// Resolves the select list against the top script object's root name. Each item that is
		/// not a multi-identifier either becomes a new Column model under the view or, when the
		/// columns were predeclared, adds its target references to the current model. A
		/// ParsingFailException ends the analysis silently and returns the columns made so far.
		/// </summary>
		protected List<IDbObjectModel> CreateViewColumns(string query, bool isColumnDefined = false)
		{
			var columns = new List<IDbObjectModel>();

			try
			{
				var selectAnalyzer = Container.Resolve<SelectQueryAnalyzer>();

				foreach (var column in selectAnalyzer.Analyze(query, this.connection.ScriptState, Peek(0).Root.GetFullName()))
				{
					if (!column.IsMultiIdentifier)
					{
						IDbObjectModel model = CurrentObject;

						if (!isColumnDefined)
						{
							model = CreateViewColumns(column);
							columns.Add(model);
						}

						SetViewColumnsProperties(model, column);
					}
				}
			}
			catch (ParsingFailException)
			{ }

			return columns;
		}

		/// <summary>
		/// Wraps creation in its own start and end pair at Point.Empty, so the column's parent is
		/// the view and the column is closed at once. The name is the alias, else the last part of
		/// the full name, and may be null. previousObject is left pointing at the new column.
		/// </summary>
		private IDbObjectModel CreateViewColumns(SelectItem column)
		{
			IDbObjectModel model = null;
			var name = !String.IsNullOrEmpty(column.Alias) ? column.Alias : (column.FullName == null ? null : column.FullName.LastOrDefault());
			StartObject(Point.Empty);
			CreateDbObject("Column", name);
			model = CurrentObject;
			EndObject(Point.Empty);

			return model;
		}

		/// <summary>
		/// For each non-computed source, adds a reference named by the item's last name part that
		/// may match a column, aggregate, function, synonym or variable, with the source as its
		/// TableSource parent. All candidates are grouped into one DbObjectInaccurateReference, and
		/// nothing is added when every source is computed.
		/// </summary>
		protected virtual void SetViewColumnsProperties(IDbObjectModel columnModel, SelectItem column)
		{
			if (column.Parents == null || column.Parents.Count == 0)
				return;

			var targetReferences = new List<IDbObjectReference>();
			foreach (var parent in column.Parents)
			{
				if (parent.IsComputed)
					continue;
				var targetReference = CreateReference(column.FullName.Last(), TextSpan.Empty,
					DbObjectType.Column | DbObjectType.Aggregate | DbObjectType.Function | DbObjectType.Synonym | DbObjectType.Variable,
					"TargetColumns");

				targetReference.Parent = CreateReference(parent.FullName, TextSpan.Empty, DbObjectType.TableSource);
				targetReferences.Add(targetReference);
			}
			if (targetReferences.Count > 0)
				columnModel.AddReference(new DbObjectInaccurateReference(targetReferences));
		}
	}
}
