/*
 * Expands a routine call in a given text span into the routine's own body, preceded by a DECLARE
 * of its arguments. InvokeCommand passes the span to ProcessExecStatement, whose parse drives
 * DoAction callbacks that fill a RoutineCallDescriptor with name, overload number and arguments.
 * ExpandRoutineInternal then finds the routine and its source in the declaration repository and
 * replaces the span. While this runs the host is read-only and ScopeUpdated is subscribed; if a
 * search is incomplete, loading is requested and the lookup reruns from the event. The shared
 * flags operationSucceed and updating decide whether an error is shown and when the operation
 * ends.
 */
using Devart.SytaTor.Data.Formatting;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using System.Collections.Generic;
#pragma warning disable 618
namespace Devart.SytaTor.ZalbeLia {
	using System;
	using System.Globalization;
	using System.Text;
	using System.Windows;

	using Devart.Shell.Utils;
	using Devart.Shell.Utils.Continuation;
	using Devart.Shell.Common.Notify;

	using Devart.SytaTor.Resources;
	using Devart.SytaTor.Data;
	using Devart.SytaTor.Utils.Controls.Notifications;

	// Expander part of extension
	public abstract class StatementExpander : ISyntaxActionTarget, ILocation, ICommandTarget {
		#region Fields

		/// <summary>
		/// Filled by DoAction during ProcessExecStatement and kept so repository_ScopeUpdated can
		/// rerun the lookup for the same call.
		/// </summary>
		private RoutineCallDescriptor routineCallDescriptor;
		/// <summary>
		/// Set only when replacement text is written; InvokeCommand clears it, and
		/// ProcessOperationResult shows the error while it is still false.
		/// </summary>
		private bool operationSucceed;
		/// <summary>
		/// True while a lookup waits for scopes to load; it keeps the finally block in
		/// ExpandRoutineInternal from ending the operation and from reporting failure.
		/// </summary>
		private bool updating;
		private IZalbeLiaWindowHost host;
		private IZalbeLiaEnvironmentDescriptor environment;
		protected IDbLanguageService languageService;
		protected ICodeFormatter formatter;
		private IIocContainer container;

		#endregion

		#region Methods

		protected StatementExpander(IIocContainer container, IZalbeLiaWindowHost host
			, IZalbeLiaEnvironmentDescriptor environment, IDbLanguageService languageService) {
			this.container = container;
			this.host = host;
			this.environment = environment;
			this.languageService = languageService;

			formatter = languageService.CreateFormatter();
		}

		/// <summary>
		/// Receives the declaration type, the source of the chosen overload and the offsets
		/// ISourceHelper found in it; a null or empty result stops the expansion and leads to the
		/// error message.
		/// </summary>
		protected abstract string GetBodyText(BitSet declarationType, string definition, int[] offsets);

		#region Expand routine methods

		/// <summary>
		/// Returns true only when the span's text is non-empty and parsing set a non-empty routine
		/// name; a fresh descriptor replaces the previous one before parsing.
		/// </summary>
		private bool ProcessExecStatement(TextSpan span) {
			string text = host.GetTextInRange(span.Start, span.End);
			if (!String.IsNullOrEmpty(text) == true) {
				routineCallDescriptor = CreateRoutineCallDescriptor(languageService.NameConverter, span);
				using (IDbSource source = languageService.CreateSource() as IDbSource) {
					source.TextBuffer = new SytaTor.Utils.StringTextBuffer(text);
					// Routes the parser's action callbacks to this instance, so DoAction fills
					// routineCallDescriptor while Parse runs.
					source.RegisterTargetProvider(new SyntaxTargetProvider(this));
					source.Parse();
				}
				return routineCallDescriptor.Name != null && routineCallDescriptor.Name.Count > 0;
			}
			return false;
		}

		private SqlScriptState CreateScriptState() {
			SqlScriptState state = new SqlScriptState(
				environment.GetScriptState(host.CaretPosition));

			return state;
		}

		#endregion

		#region Expand routine by provided info

		// Template methods. They can be overriden
		protected Shell.IIocContainer Container {
			get { return container; }
		}

		protected virtual string StatementName {
			get {
				return "CALL";
			}
		}

		private void ExpandRoutine(RoutineCallDescriptor routineDesc) {
			// The host becomes read-only and ScopeUpdated is subscribed before the first lookup,
			// so a LoadUp started by that lookup can call back into ExpandRoutineInternal.
			PrepareExpanOperation(true);
			ExpandRoutineInternal(routineDesc);
		}

		private void PrepareExpanOperation(bool start) {
			IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
			host.ReadOnly = start;

			if (start)
				repository.ScopeUpdated += repository_ScopeUpdated;
			else
				repository.ScopeUpdated -= repository_ScopeUpdated;
		}

		// Expands paticular routine.
		// After finishing this method is either "expand operation" ends or we wait until needing scope is updated   
		private void ExpandRoutineInternal(RoutineCallDescriptor routineDesc) {
			try {
				IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
				SyntaxContext context = new SyntaxContext(routineDesc.TextSpan.Start, routineDesc.Name);

				DeclarationsByNameSearchStrategy searchStrategy = new DeclarationsByNameSearchStrategy(container
					, CreateRoutineSearchParams(routineDesc));

				var res = repository.GetDeclarations(searchStrategy, environment.LegalScopes);
				IDeclaration routine = null;
				// IsValidSearchResult runs first; on an incomplete result it requests loading and
				// the branch is skipped, leaving updating set for the rerun.
				if (IsValidSearchResult(res.IncompleteInfo) && res.Result.Count > 0) {
					routine = GetRoutineDeclaration(res);

					if (routine != null) {
						IDefaultNameMap defaultOwners = environment.GetDefaultOwners(routineDesc.TextSpan.Start);
						OriginalDeclarationSearchStrategy substituteSearch = new OriginalDeclarationSearchStrategy(routine, defaultOwners);

						var substitution = repository.GetDeclarations(substituteSearch, environment.LegalScopes);
						string substitutionText = null;

						if (IsValidSearchResult(substitution.IncompleteInfo) && substitution.Result != null && substitution.Result.Properties.IsPropertySupported("SourceText")) {
							substitutionText = GetRoutineSubstitutionText(substitution.Result, routineDesc);
							if (!String.IsNullOrEmpty(substitutionText)) {
								operationSucceed = true;
								// PrepareExpanOperation(true) left the host read-only, so that is
								// lifted just before the span is replaced.
								host.ReadOnly = false;
								host.ReplaceText(routineDesc.TextSpan.Start, routineDesc.TextSpan.End, substitutionText);
							}
						}
					}
				}
			}
			catch (Exception) {
				// Clearing updating makes the finally block report the failure and end the
				// operation before the exception propagates.
				updating = false;
				throw;
			}
			finally {
				// The message appears only when nothing is pending and nothing was replaced, for
				// example a routine missing from a complete result, or an empty body.
				ProcessOperationResult(ZalbeLiaSR.CannotFindExpandExecStoredRoutine);
				// If we wait until scopes are updated, then exiting from method don't meen finishing of the expand operation
				// we will restart ExpandRoutineInternal when scopes are updated
				if (!updating)
					PrepareExpanOperation(false);
			}
		}

		private void ProcessOperationResult(string errorMessage) {
			if (!updating && !operationSucceed) {
				// The resource string is a format with StatementName as its only argument, so by
				// default a {0} in it becomes CALL.
				errorMessage = string.Format(CultureInfo.CurrentCulture, errorMessage, StatementName);
				ServiceManager.Messages.ShowError(ServiceManager.MainWindow, errorMessage);
			}
		}

		// Constructs text we want to show instead of EXEC statement
		// Build+Formats declared active variant and procedure calling
		private string GetRoutineSubstitutionText(IDeclaration routine, RoutineCallDescriptor routineDesc) {
			string message = null;
			if (null != routine && routine.Properties.IsPropertySupported("SourceText")) {
				string[] sources = routine.Properties.GetProperty<string[]>("SourceText");
				// OverloadNumber is zero-based: with two sources, overload 2 selects sources[1],
				// while overload 3 gives index 2 and fails this check; a call with no overload
				// reported uses index 0.
				if (routineDesc.IsValid && sources != null && routineDesc.OverloadNumber < sources.Length) {
					// Now convert DeclarationType to DbObjectType
					string type = DeclarationTypeToDbObjectType(routine.Type);
					ISourceHelper helper = container.Resolve<ISourceHelper>();
					routineDesc.RoutineDefinition = sources[routineDesc.OverloadNumber];
					routineDesc.Offsets = helper.GetSourceOffsets(type, routineDesc.RoutineDefinition);
					routineDesc.Body = GetBodyText(routine.Type, routineDesc.RoutineDefinition, routineDesc.Offsets);

					if (!String.IsNullOrEmpty(routineDesc.Body)) {
						ICompositeDeclaration compVar = routine as ICompositeDeclaration;
						IList<IDeclaration> realParams = compVar != null ? compVar.GetParameters() : null;

						// MapParameters also fills each argument's Name and Type, which
						// BuildSubstitutionText needs; a failed mapping leaves the result null.
						if (realParams != null && routineDesc.MapParameters(realParams))
							message = BuildSubstitutionText(routineDesc);
					}
				}
			}
			return message;
		}

		// Builds routine expanding text
		protected virtual string BuildSubstitutionText(RoutineCallDescriptor routineDesc) {
			// For arguments @a = 1 and @b = 'x' mapped to INT and VARCHAR(10), the first line is
			// the formatted DECLARE @a INT = 1,@b VARCHAR(10) = 'x'; then the formatted body
			// follows; with no arguments only the body is returned.
			StringBuilder sb = new StringBuilder();
			if (routineDesc.Parameters.Count > 0) {
				StringBuilder initParams = new StringBuilder();
				initParams.Append("DECLARE ");
				for (int i = 0; i < routineDesc.Parameters.Count; ++i) {
					ParameterDescriptor p = routineDesc.Parameters[i];
					if (i > 0) {
						initParams.Append(",");
					}
					initParams.AppendFormat("{0} {1} = {2}", p.Name, p.Type, p.Value);
				}
				initParams.Append(";");
				sb.AppendLine(formatter.FormatText(initParams.ToString()));
			}
			sb.Append(formatter.FormatText(routineDesc.Body));
			return sb.ToString();
		}

		#endregion

		#region Utility methods

		// Wait until needed scopes are udated
		// if info is not complete, UpdateIncomplete() sets flag "updating".
		// "updating" tells that method shouldn't exit until scopes are updated
		private bool IsValidSearchResult(IIncompletesStorage storage) {
			// Resets updating on every call, so only the latest search decides whether a wait is
			// pending; an incomplete storage starts LoadUp and returns false.
			updating = false;
			if (storage.IsIncomplete) {
				updating = true;
				ServiceManager.GetService<IDeclarationRepository>().LoadUp(storage, null);
				return false;
			}
			return true;
		}

		// Convert DeclarationType to DbObjectType
		private string DeclarationTypeToDbObjectType(BitSet declarationType) {
			// Only exact Function or Procedure values are kept; any other value, including
			// combinations, becomes None before conversion.
			if (declarationType == DeclarationType.Function || declarationType == DeclarationType.Procedure) {
			}
			else {
				declarationType = DeclarationType.None;
			}
			return DeclarationType.ToDbObjectConstant(declarationType);
		}

		// Template methods
		protected virtual SearchStrategyParameters CreateRoutineSearchParams(RoutineCallDescriptor routineDesc) {
			return new SearchStrategyParameters {
				Environment = environment,
				SyntaxContext = new SyntaxContext(routineDesc.TextSpan.Start, routineDesc.Name),
				CodeContext = new ExpandRoutineContext()
			};
		}

		protected virtual RoutineCallDescriptor CreateRoutineCallDescriptor(ISchemaObjectNameConverter nameConverter
			, TextSpan span) {
			return new RoutineCallDescriptor(nameConverter, span);
		}

		// Template method. 
		protected virtual IDeclaration GetRoutineDeclaration(IRepositorySearchResult<IList<IDeclaration>> searchResult) {
			// Takes the first match; it is called only when Result holds at least one item.
			return searchResult.Result[0];
		}

		// Repository asynchronously finished update declaration scopes
		private void repository_ScopeUpdated(string moniker, IList<DeclarationUpdateInfo> updatedDeclarations) {
			// Reruns the whole lookup with the stored descriptor each time an updated scope is
			// reported while subscribed.
			ExpandRoutineInternal(routineCallDescriptor);
		}

		#endregion

		#endregion

		#region ISyntaxActionTarget Members

		public uint Prefix {
			// Equals 524288; the action ids handled in DoAction are this prefix plus 14, 15 and 6.
			get { return 8u << 16; }
		}

		/// <summary>
		/// Parser callbacks that build the descriptor: one id sets the name, one the overload
		/// number, and one adds a name and value when the first parameter is AddParameter; other
		/// ids or parameter counts are ignored, and null is always returned.
		/// </summary>
		public object DoAction(uint actionId, object[] parameters) {
			switch (actionId) {
				case 524302:
					if (parameters.Length == 1) {
						routineCallDescriptor.UpdateName(parameters[0] as string);
					}
					break;
				case 524303:
					if (parameters.Length == 1) {
						routineCallDescriptor.UpdateOverloadNumber(parameters[0] as string);
					}
					break;
				case 524294:
					if (parameters.Length == 3 && parameters[0].ToString() == "AddParameter") {
						routineCallDescriptor.AddParameter(parameters[1].ToString(),
							parameters[2].ToString());
					}
					break;
			}
			return null;
		}

		public void OnSyntaxError(IError error) {
		}

		#endregion

		#region ILocation Members

		public LocationType Type {
			get { return LocationType.Source; }
		}

		public string Moniker {
			get { return "1E13E95F-578C-450C-A4B9-31F1F6DA324E"; }
		}

		public Guid ProviderId {
			get { return languageService.Id; }
		}

		#endregion

		#region Private class member

		// This class is need to handling ActionProcs in ParseWithCallbacks method.
		// If we don't use this class ActionProc methods will be called by default target(StatementExpander).
		private class SyntaxTargetProvider : ISyntaxTargetProvider {
			/// <summary>
			/// BeforeParse hands this stored target to the parser on every parse; AfterParse does
			/// nothing.
			/// </summary>
			ISyntaxActionTarget target;

			public SyntaxTargetProvider(ISyntaxActionTarget target) {
				this.target = target;
			}

			#region ISyntaxTargetProvider Members

			public IDbSource Source { get; set; }

			public ISyntaxActionTarget BeforeParse(ParseOptions options) {
				return target;
			}

			public void AfterParse(ISyntaxActionTarget target) {
			}

			#endregion
		}

		#region ICommandTarget Members

		/// <summary>
		/// Handles only ExpandRoutine, whose instance must be the TextSpan to expand; once the
		/// expansion returns it reports Normal even if nothing was replaced, and other commands get
		/// NotSupported.
		/// </summary>
		public CommandStatus InvokeCommand(ICommand command, object instance) {
			operationSucceed = false;
			CommandStatus result = CommandStatus.NotSupported;

			if (command.Name == "ExpandRoutine") {
				Tracer.WriteInfoLine("ZalbeLia (Enter ExpandStatement)");
				try {
					if (ProcessExecStatement((TextSpan)instance))
						ExpandRoutine(routineCallDescriptor);
					result = CommandStatus.Normal;
				}
				finally {
					Tracer.WriteInfoLine("ZalbeLia (Leave ExpandStatement)");
				}
			}
			return result;
		}

		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update) {
			throw new NotImplementedException();
		}

		public string ShortcutContext {
			get { throw new NotImplementedException(); }
		}

		public CommandStatus UpdateCommand(ICommand command, object instance) {
			CommandStatus result = CommandStatus.NotSupported;

			if (command.Name == "ExpandRoutine") {
				// Disabled while the host is read-only, which includes the time an expansion waits
				// for scopes to load.
				command.Enabled = !host.ReadOnly;
				result = CommandStatus.Normal;
			}
			return result;
		}

		#endregion
		#endregion
	}
}
