/*
 * Expands a stored-routine call in the host editor into that routine's body text. InvokeCommand
 * parses the selected span through a language-service source whose target provider hands the
 * parser this expander, so DoAction callbacks fill a RoutineCallDescriptor with name, overload and
 * parameters. ExpandRoutine then makes the host read-only and subscribes to repository scope
 * updates. It finds the declaration by name, then its original declaration, takes the chosen
 * overload's source text, maps parameters, and replaces the span with a DECLARE line plus
 * formatted body. An incomplete search result triggers a repository load and leaves the
 * subscription in place, so OnScopeUpdated retries; otherwise read-only mode ends and an error
 * shows if nothing was replaced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Devart.SytaTor;
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Utils;
using Antlr.Runtime;
using Devart.SytaTor.Data;
using TreeTableHitTesting;
namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Property queries answer null or false and ServerVersionNumber answers 0; every other member
	/// throws NotSupportedException.
	/// </summary>
	public class ServerInformationStub : IServerInformation, IPropertyProvider
	{
		public string ServerVersion
		{
			get { throw new NotSupportedException(); }
		}
		public int ServerVersionNumber
		{
			get { return 0; }
		}
		public Guid Provider
		{
			get { throw new NotSupportedException(); }
		}
		public void Refresh(IDbConnectionExtension connection)
		{
			throw new NotSupportedException();
		}
		public object GetProperty(string propertyName, params object[] args)
		{
			return null;
		}
		public int GetServerVersionNumber(string serverVersion)
		{
			throw new NotSupportedException();
		}
		public object GetProperty(string propertyName)
		{
			return null;
		}
		public bool IsPropertySupported(string propertyName)
		{
			return false;
		}
		public void SetProperty(string propertyName, object value)
		{
			throw new NotSupportedException();
		}
	}
	/// <summary>
	/// Both child lists stay null until a caller assigns them.
	/// </summary>
	public class TreeTableRow
	{
		private object item;
		private TreeTableRow parentRow;
		private bool isExpanded;
		private bool filterChildren;
		private int index;
		private TreeTable table;
		private List<TreeTableRow> allChildren;
		private List<TreeTableRow> filteredChildren;
		/// <summary>
		/// Per-row tag store keyed by string, separate from the row's item.
		/// </summary>
		private Dictionary<string, object> allEntries = new Dictionary<string, object>();
		/// <summary>
		/// Creates a root row with no parent.
		/// </summary>
		public TreeTableRow(object item) : this(item, null)
		{
		}
		public TreeTableRow(object item, TreeTableRow parentRow)
		{
			this.item = item;
			this.parentRow = parentRow;
		}
		public object Item
		{
			get { return item; }
		}
		public TreeTableRow ParentRow
		{
			get { return parentRow; }
		}
		public bool IsExpanded
		{
			get { return isExpanded; }
			set { isExpanded = value; }
		}
		public bool FilterChildren
		{
			get { return filterChildren; }
			set { filterChildren = value; }
		}
		public int Index
		{
			get { return index; }
			set { index = value; }
		}
		public TreeTable Table
		{
			get { return table; }
			set { table = value; }
		}
		public List<TreeTableRow> AllChildren
		{
			get { return allChildren; }
			set { allChildren = value; }
		}
		public List<TreeTableRow> FilteredChildren
		{
			get { return filteredChildren; }
			set { filteredChildren = value; }
		}
		internal bool TryGetTag(string key, out object result)
		{
			return allEntries.TryGetValue(key, out result);
		}
		/// <summary>
		/// Indexer assignment overwrites an existing key instead of throwing on duplicates.
		/// </summary>
		internal void SetTag(string key, object target)
		{
			allEntries[key] = target;
		}
	}
	internal class ResizeTableInfo : TreeTableHitInfo
	{
		private int widthBeforeResize;
		public ResizeTableInfo(Point point, TreeTableRow row, TreeTableColumn column, int rowIndex, int columnIndex) :
			base(point, row, column, rowIndex, columnIndex)
		{
			// Read once here, so later changes to the column do not change WidthBeforeResize.
			widthBeforeResize = column.GetSortIndex();
		}
		public int WidthBeforeResize
		{
			get { return widthBeforeResize; }
		}
	}
	public class ParameterDescriptor
	{
		private bool? isNamed;
		public string Name;
		public string Value;
		public string Type;
		/// <summary>
		/// Computed on first read and then cached: if Name is empty at that read, IsNamed stays
		/// false even after Name is later set.
		/// </summary>
		public bool IsNamed
		{
			get
			{
				if (!isNamed.HasValue)
				{
					isNamed = !string.IsNullOrEmpty(Name);
				}
				return isNamed.Value;
			}
		}
	}
	public abstract class StatementExpander :	ISyntaxActionTarget,
												ILocation,
												ICommandTarget
	{
		/// <summary>
		/// DoAction matches only the three ids below; any other id is ignored.
		/// </summary>
		private const uint ExpanderPrefix = 0x80000;
		private const uint RoutineNameActionId = 0x8000E;
		private const uint RoutineOverloadActionId = 0x8000F;
		private const uint AppendParameterActionId = 0x80006;
		/// <summary>
		/// Created anew for each parse and kept afterwards, so OnScopeUpdated can retry with the
		/// same call data.
		/// </summary>
		private RoutineCallDescriptor callDescriptor;
		/// <summary>
		/// Reset per command and set only after the text is replaced; it suppresses the not-found
		/// error.
		/// </summary>
		private bool isRoutineExpanded;
		/// <summary>
		/// True while a repository load is pending, which keeps the editor read-only and the scope
		/// handler attached.
		/// </summary>
		private bool isOperationFailed;
		private IZalbeLiaWindowHost textSource;
		private IZalbeLiaEnvironmentDescriptor environment;
		protected IDbLanguageService languageService;
		protected ICodeFormatter formatter;
		private IIocContainer container;
		/// <summary>
		/// Subclasses extract the executable body from a routine definition using the source
		/// offsets.
		/// </summary>
		protected abstract string GetBodyText(BitSet declarationType, string definition, int[] offsets);
		/// <summary>
		/// Returns true only if parsing collected at least one name part; empty span text returns
		/// false without parsing.
		/// </summary>
		private bool GetRoutineCallDescriptor(TextSpan textSpan)
		{
			string queryText = textSource.GetTextInRange(textSpan.Start, textSpan.End);
			if (!string.IsNullOrEmpty(queryText))
			{
				// The descriptor must exist before Parse, because DoAction writes into it during
				// parsing.
				callDescriptor = CreateRoutineCallDescriptor(languageService.NameConverter, textSpan);
				using (IDbSource source = languageService.CreateSource() as IDbSource)
				{
					source.TextBuffer = new StringTextBuffer(queryText);
					source.RegisterTargetProvider(new ExpandTargetProvider(this));
					source.Parse();
				}
				return callDescriptor.Name != null && callDescriptor.Name.Count > 0;
			}
			return false;
		}
		public uint Prefix
		{
			get { return ExpanderPrefix; }
		}
		/// <summary>
		/// Calls with the wrong argument count are ignored, and the result is always null.
		/// </summary>
		public object DoAction(uint actionId, object[] parameters)
		{
			switch (actionId)
			{
				case RoutineNameActionId:
					if (parameters.Length == 1)
					{
						callDescriptor.UpdateName(parameters[0] as string);
					}
					break;
				case RoutineOverloadActionId:
 					if (parameters.Length == 1)
					{
						callDescriptor.UpdateOverloadNumber(parameters[0] as string);
					}
					break;
				case AppendParameterActionId:
					// Needs exactly three items, the first being "AddParameter"; the other two are
					// passed on as strings.
					if (parameters.Length == 3 && parameters[0].ToString() == "AddParameter")
					{
						callDescriptor.AddParameter(parameters[1].ToString(), parameters[2].ToString());
					}
					break;
			}
			return null;
		}
		/// <summary>
		/// Syntax errors are ignored; success depends only on whether a name was collected.
		/// </summary>
		public void OnSyntaxError(IError error)
		{
		}
		public LocationType Type
		{
			get { return LocationType.ExpressionList; }
		}
		public string Moniker
		{
			get { return "1E13E95F-578C-450C-A4B9-31F1F6DA324E"; }
		}
		public Guid ProviderId
		{
			get { return languageService.Id; }
		}
		public StatementExpander(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IDbLanguageService languageService)
		{
			this.container = container;
			textSource = host;
			this.environment = environment;
			this.languageService = languageService;
			formatter = languageService.CreateFormatter();
		}
		protected IIocContainer Container
		{
			get { return container; }
		}
		/// <summary>
		/// Inserted into the not-found message; subclasses may override it.
		/// </summary>
		protected virtual string StatementName
		{
			get { return "CALL"; }
		}
		protected virtual SearchStrategyParameters CreateRoutineSearchParams(RoutineCallDescriptor routineDesc)
		{
			return new SearchStrategyParameters()
			{
				Environment = environment,
				SyntaxContext = new SyntaxContext(routineDesc.TextSpan.Start, routineDesc.Name),
				CodeContext = new ExpandRoutineContext()
			};
		}
		protected virtual RoutineCallDescriptor CreateRoutineCallDescriptor(ISchemaObjectNameConverter nameConverter, TextSpan span)
		{
			return new RoutineCallDescriptor(nameConverter, span);
		}
		/// <summary>
		/// The caller has already checked that the result holds at least one declaration.
		/// </summary>
		protected virtual IDeclaration GetRoutineDeclaration(IRepositorySearchResult<IList<IDeclaration>> searchResult)
		{
			return searchResult.Result[0];
		}
		/// <summary>
		/// Read-only mode and the subscription come first, so a scope update during loading
		/// triggers a retry.
		/// </summary>
		private void ExpandRoutine(RoutineCallDescriptor routineDesc)
		{
			SetReadOnlyMode(true);
			ExpandRoutineDefinition(routineDesc);
		}
		private void SetReadOnlyMode(bool readOnly)
		{
			IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
			textSource.ReadOnly = readOnly;
			if (readOnly)
			{
				repository.ScopeUpdated += OnScopeUpdated;
			}
			else
			{
				repository.ScopeUpdated -= OnScopeUpdated;
			}
		}
		private void ExpandRoutineDefinition(RoutineCallDescriptor routineDesc)
		{
			try
			{
				IDeclarationRepository declRepository = ServiceManager.GetService<IDeclarationRepository>();
				SyntaxContext syntaxContext = new SyntaxContext(routineDesc.TextSpan.Start, routineDesc.Name);
				DeclarationsByNameSearchStrategy strategy = new DeclarationsByNameSearchStrategy(this.container, CreateRoutineSearchParams(routineDesc));
				IRepositorySearchResult<IList<IDeclaration>> searchResult = declRepository.GetDeclarations(strategy, this.environment.LegalScopes);
				IDeclaration originalDeclaration = null;
				// When the result is incomplete, the check requests loading and the short-circuit
				// skips the rest.
				if (IsValidSearchResult(searchResult.IncompleteInfo) && searchResult.Result.Count > 0)
				{
					originalDeclaration = GetRoutineDeclaration(searchResult);
					if (originalDeclaration != null)
					{
						// Default owners at the call's start position help resolve the original
						// declaration.
						IDefaultNameMap defaultNameMap = this.environment.GetDefaultOwners(routineDesc.TextSpan.Start);
						OriginalDeclarationSearchStrategy declStrategy = new OriginalDeclarationSearchStrategy(originalDeclaration, defaultNameMap);
						IRepositorySearchResult<IDeclaration> declSearchResult =
							declRepository.GetDeclarations(declStrategy, this.environment.LegalScopes);
						string replaceString = null;
						if (IsValidSearchResult(declSearchResult.IncompleteInfo) && declSearchResult.Result != null && declSearchResult.Result.Properties.IsPropertySupported("SourceText"))
						{
							if (!string.IsNullOrEmpty(replaceString = CreateBodyText(declSearchResult.Result, routineDesc)))
							{
								isRoutineExpanded = true;
								// Read-only mode is lifted before ReplaceText so the host accepts
								// the edit.
								textSource.ReadOnly = false;
								textSource.ReplaceText(routineDesc.TextSpan.Start, routineDesc.TextSpan.End, replaceString);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				isOperationFailed = false;
				throw;
			}
			finally
			{
				// Shows the error only when no load is pending and nothing was replaced; an empty
				// but complete search ends here.
				ProcessOperationResult(ZalbeLiaSR.CannotFindExpandExecStoredRoutine);
				// While a load is pending, the editor stays read-only and subscribed until
				// OnScopeUpdated runs again.
				if (!isOperationFailed)
				{
					SetReadOnlyMode(false);
				}
			}
		}
		private void ProcessOperationResult(string errorMessage)
		{
			if (!isOperationFailed && !isRoutineExpanded)
			{
				// With the default StatementName, "CALL" fills the format's placeholder.
				errorMessage = string.Format(System.Globalization.CultureInfo.CurrentCulture, errorMessage, StatementName);
				ServiceManager.Messages.ShowError(ServiceManager.MainWindow, errorMessage);
			}
		}
		/// <summary>
		/// Returns null if the overload is out of range, the body is empty, or parameters cannot be
		/// mapped; for example, overload 1 with only one definition yields null.
		/// </summary>
		private string CreateBodyText(IDeclaration storedRoutine, RoutineCallDescriptor routineDesc)
		{
			string replaceString = null;
			if (storedRoutine != null && storedRoutine.Properties.IsPropertySupported("SourceText"))
			{
				string[] routineDefinitions = storedRoutine.Properties.GetProperty<string[]>("SourceText");
				if (routineDesc.IsValid && routineDefinitions != null && routineDesc.OverloadNumber < routineDefinitions.Length)
				{
					string internalType = GetInternalType(storedRoutine.Type);
					ISourceHelper sourceHelper = container.Resolve<ISourceHelper>();
					routineDesc.RoutineDefinition = routineDefinitions[routineDesc.OverloadNumber];
					routineDesc.Offsets = sourceHelper.GetSourceOffsets(internalType, routineDesc.RoutineDefinition);
					routineDesc.Body = GetBodyText(storedRoutine.Type, routineDesc.RoutineDefinition, routineDesc.Offsets);
					if (!string.IsNullOrEmpty(routineDesc.Body))
					{
						ICompositeDeclaration routine = storedRoutine as ICompositeDeclaration;
						IList<IDeclaration> parameters = routine != null ? routine.GetParameters() : null;
						if (parameters != null && routineDesc.MapParameters(parameters))
						{
							replaceString = BuildSubstitutionText(routineDesc);
						}
					}
				}
			}
			return replaceString;
		}
		/// <summary>
		/// Example: parameters a INT 1 and b VARCHAR 'x' give "DECLARE a INT = 1,b VARCHAR = 'x';",
		/// formatted, then a line break and the formatted body; with no parameters only the body is
		/// returned.
		/// </summary>
		protected virtual string BuildSubstitutionText(RoutineCallDescriptor routineDesc)
		{
			StringBuilder body = new StringBuilder();
			if (routineDesc.Parameters.Count > 0)
			{
				StringBuilder declareStm = new StringBuilder();
				declareStm.Append("DECLARE ");
				for (int i = 0; i < routineDesc.Parameters.Count; i++)
				{
					ParameterDescriptor param = routineDesc.Parameters[i];
					if (i > 0)
					{
						declareStm.Append(",");
					}
					declareStm.AppendFormat("{0} {1} = {2}", param.Name, param.Type, param.Value);
				}
				declareStm.Append(";");
				body.AppendLine(formatter.FormatText(declareStm.ToString()));
			}
			body.Append(formatter.FormatText(routineDesc.Body));
			return body.ToString();
		}
		/// <summary>
		/// Each call resets isOperationFailed first, so the second repository search decides the
		/// final flag.
		/// </summary>
		private bool IsValidSearchResult(IIncompletesStorage storage)
		{
			isOperationFailed = false;
			if (storage.IsIncomplete)
			{
				isOperationFailed = true;
				IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
				repository.LoadUp(storage, null);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Any type other than function or procedure is mapped to None before conversion.
		/// </summary>
		private string GetInternalType(BitSet type)
		{
			if (!(type == DeclarationType.Function ||
				type == DeclarationType.Procedure))
			{
				type = DeclarationType.None;
			}
			return DeclarationType.ToDbObjectConstant(type);
		}
		/// <summary>
		/// Ignores its arguments and retries the whole lookup with the stored descriptor for every
		/// scope update.
		/// </summary>
		private void OnScopeUpdated(string scopeName, IList<DeclarationUpdateInfo> updatedDeclarations)
		{
			ExpandRoutineDefinition(callDescriptor);
		}
		/// <summary>
		/// For this command, instance is cast to TextSpan, and Handled is returned even when no
		/// routine is found.
		/// </summary>
		public CommandStatus InvokeCommand(global::Devart.Shell.ICommand command, object instance)
		{
			isRoutineExpanded = false;
			if (command.Name == "ExpandRoutine")
			{
				Tracer.WriteInfoLine(@"ZalbeLia (Enter ExpandStatement)");
				try
				{
					if (GetRoutineCallDescriptor((TextSpan)instance))
					{
						ExpandRoutine(callDescriptor);
					}
					return CommandStatus.Handled;
				}
				finally
				{
					Tracer.WriteInfoLine(@"ZalbeLia (Leave ExpandStatement)");
				}
			}
			else
			{
				return CommandStatus.NotHandled;
			}
		}
		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
			throw new NotSupportedException();
		}
		public string ShortcutContext
		{
			get { throw new NotSupportedException(); }
		}
		/// <summary>
		/// Disables the command while the editor is read-only, so no second expansion starts while
		/// one waits for loading.
		/// </summary>
		public CommandStatus UpdateCommand(global::Devart.Shell.ICommand command, object instance)
		{
			CommandStatus result = CommandStatus.NotHandled;
			if (command.Name == "ExpandRoutine")
			{
				command.Enabled = !textSource.ReadOnly;
				result = CommandStatus.Handled;
			}
			return result;
		}
		/// <summary>
		/// Makes each parse deliver its actions to the expander passed in; AfterParse does nothing.
		/// </summary>
		private class ExpandTargetProvider : ISyntaxTargetProvider
		{
			private ISyntaxActionTarget environment;
			private IDbSource source;
			public ExpandTargetProvider(ISyntaxActionTarget environment)
			{
				this.environment = environment;
			}
			public IDbSource Source
			{
				get { return source; }
				set { source = value; }
			}
			public ISyntaxActionTarget BeforeParse(ParseOptions options)
			{
				return environment;
			}
			public void AfterParse(ISyntaxActionTarget target)
			{
			}
		}
	}
}
