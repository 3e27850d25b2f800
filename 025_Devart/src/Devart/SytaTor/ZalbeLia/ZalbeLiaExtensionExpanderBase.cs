/*
 * Models a parsed routine call and maps its arguments onto the routine's real parameters, and
 * provides a base that waits for the declaration repository to finish loading scopes.
 * RoutineCallDescriptor collects name, overload number and arguments, IsValid checks them, and
 * MapParameters fills each argument's real name and type. DataProviderBase records the scope
 * monikers still pending after an incomplete search, listens to repository events until all have
 * arrived, then unsubscribes and raises Changed once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.Data;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia {
	// Describes one parameter
	public class ParameterDescriptor {
		bool? isNamed;
		public string Name;
		public string Value;
		public string Type;

		/// <summary>
		/// Computed on first read and cached, so a Name assigned later, as MapParameters does for
		/// positional arguments, leaves a positional argument positional.
		/// </summary>
		public bool IsNamed {
			get {
				if (!isNamed.HasValue)
					isNamed = !String.IsNullOrEmpty(Name);
				return isNamed.Value;
			}
		}
	}

	// Describes EXEC SP call
	// Handles <N> parameter in EXEC SP [N](...) text
	public class RoutineCallDescriptor {
		ISchemaObjectNameConverter nameConverter;

		public RoutineCallDescriptor(ISchemaObjectNameConverter nameConverter, TextSpan span) {
			this.nameConverter = nameConverter;
			TextSpan = span;
			Parameters = new List<ParameterDescriptor>();
		}

		public TextSpan TextSpan { get; private set; }
		public List<string> Name { get; private set; }
		public int OverloadNumber { get; private set; }
		public string RoutineDefinition { get; set; }
		public int[] Offsets { get; set; }
		public string Body { get; set; }
		public bool IsValid {
			get {
				// A parser that never reports an overload leaves OverloadNumber at 0, the first
				// overload; a missing or unsplittable name makes the call invalid.
				return Name != null && Name.Count > 0 && OverloadNumber >= 0 && CheckParams();
			}
		}
		public List<ParameterDescriptor> Parameters { get; private set; }

		public void UpdateName(string name) {
			try {
				// Any exception from the converter leaves Name null, which makes IsValid false.
				Name = new List<string>(nameConverter.Split(name, true));
			}
			catch {
				Name = null;
			}
		}

		public void UpdateOverloadNumber(string numberString) {
			int number;
			// Converts one-based text to a zero-based index: "1" gives 0, "3" gives 2, and text
			// that is not an integer gives -1.
			OverloadNumber = Int32.TryParse(numberString, out number) ? number - 1 : -1;
		}

		public void AddParameter(string name, string value) {
			Parameters.Add(new ParameterDescriptor { Name = name, Value = value });
		}

		public void AddParameter(string name, string value, string type) {
			Parameters.Add(new ParameterDescriptor { Name = name, Value = value, Type = type });
		}

		public bool MapParameters(IList<IDeclaration> realParams) {
			List<IDeclaration> restParams = new List<IDeclaration>(realParams);
			for (int i = 0; i < Parameters.Count; ++i) {
				ParameterDescriptor paramDesc = Parameters[i];
				IDeclaration realParam = null; // if paramDesc.IsNamed, holds found parameter, otherwise i-th parameter.

				if (paramDesc.IsNamed == true) {
					realParam = GetParameter(restParams, paramDesc.Name);
					if (realParam != null)
						restParams.Remove(realParam);
					else return false;
				}
				else if (i < realParams.Count) {
					// Positional arguments index the full list; CheckParams keeps them before any
					// named one, so the index equals their position.
					realParam = realParams[i];
					if (restParams.Remove(realParam)) {
						paramDesc.Name = realParam.Name;
					} else {
						return false;
					}
				}
				else return false;

				// Every mapped argument gets the formatted type of its real parameter, which must
				// implement ITypedDeclaration.
				paramDesc.Type = ExtractParameterType(realParam);
			}
			return restParams.Count > 0 ? MapRestParameters(realParams, restParams) : true;
		}

		protected string ExtractParameterType(IDeclaration parameter) {
			return (parameter as ITypedDeclaration).GetFormattedTypeString(null);
		}

		protected virtual bool MapRestParameters(IList<IDeclaration> realParams, IList<IDeclaration> restParams) {
			return false;
		}

		private bool CheckParams() {
			bool hasNamedParam = false;
			foreach (ParameterDescriptor paramDesc in Parameters) {
				if (hasNamedParam && paramDesc.IsNamed == false) {
					return false;
				}
				hasNamedParam = paramDesc.IsNamed;
			}
			return true;
		}

		protected IDeclaration GetParameter(List<IDeclaration> paramsList, string parameterName) {
			return paramsList.Find(p => String.Compare(parameterName, p.Name, true) == 0);
		}
	}

	// Finish update declaration scope event argument
	public class ProviderChangedEventArgs : EventArgs {
		/// <summary>
		/// The handlers below pass either an added scope with null declarations, or updated
		/// declarations with a null scope.
		/// </summary>
		public ProviderChangedEventArgs(IScope scope, IList<DeclarationUpdateInfo> declarations) {
			AddedScope = scope;
			UpdatedDeclarations = declarations;
		}

		public IScope AddedScope { get; private set; }
		public IList<DeclarationUpdateInfo> UpdatedDeclarations { get; private set; }
	}

	#region DataProviderBase

	public class DataProviderBase {
		private List<string> incompleteScopes;
		private List<string> unloadedScopes;

		public DataProviderBase(IIocContainer container) {
			this.Container = container;
		}

		protected IIocContainer Container { get; private set; }

		public event EventHandler<ProviderChangedEventArgs> Changed;

		// Need wait until all scopes are updated
		private bool LoadupFinished {
			get {
				// Null and empty lists both count as finished.
				return ((incompleteScopes == null || incompleteScopes.Count == 0) && (unloadedScopes == null || unloadedScopes.Count == 0));
			}
		}

		protected IDeclarationRepository Repository {
			get { return ServiceManager.GetService<IDeclarationRepository>(); }
		}

		public void ResolveDeclaration(IDeclaration declaration, IZalbeLiaEnvironmentDescriptor environment, Point position) {
			TypedDeclaration type = declaration as TypedDeclaration;
			// Declarations that are not TypedDeclaration always go to the resolver; typed ones
			// only when NeedResolve is set.
			if (type == null || type.NeedResolve) {
				Container.Resolve<IDeclarationResolver>(environment).Resolve(declaration, environment.GetDefaultOwners(position), false, null);
			}
		}

		public bool UpdateDeclarationMembers(IDeclaration declaration, IZalbeLiaEnvironmentDescriptor environment, Point position) {
			bool updated = false;
			// A resolved synonym is replaced by its target before the checks below.
			if (declaration.Type == DeclarationType.Synonym) {
				IDeclarationReference reference = declaration as IDeclarationReference;
				if ((reference.State == ReferenceState.Resolved) && reference.ReferencedDeclaration != null)
					declaration = reference.ReferencedDeclaration;
			}
			// Mapped objects delegate to their referenced declaration; others load members only
			// when NeedLoadMembers says so, and the result is true only when a load was started
			// and Changed is awaited.
			if ((declaration.Type & DeclarationType.MappedObjects) != DeclarationType.None) {
				IDeclarationReference reference = declaration as IDeclarationReference;
				if (reference != null && reference.ReferencedDeclaration != null)
					updated = UpdateDeclarationMembers(reference.ReferencedDeclaration, environment, position);
			}
			else if (declaration.NeedLoadMembers()) {
				IDefaultNameMap defaultOwners = environment.GetDefaultOwners(position);

				UpdateDeclarationSearchStrategy searchStrategy = new UpdateDeclarationSearchStrategy(declaration, defaultOwners);
				var searchResult = Repository.GetDeclarations(searchStrategy, environment.LegalScopes);
				updated = UpdateIncomplete(searchResult.IncompleteInfo);
			}
			return updated;
		}

		protected virtual void OnChanged(IScope scope, IList<DeclarationUpdateInfo> declarations) {
			if (Changed != null)
				Changed(this, new ProviderChangedEventArgs(scope, declarations));
		}

		private void SubscribeRepositoryEvents(bool subscribe) {
			IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
			if (subscribe) {
				repository.ScopeUpdated += ScopeUpdatedHandler;
				repository.ScopeAdded += ScopeAddedHandler;
			} else {
				repository.ScopeUpdated -= ScopeUpdatedHandler;
				repository.ScopeAdded -= ScopeAddedHandler;
			}
		}

		protected void Reset() {
			SubscribeRepositoryEvents(false);
			incompleteScopes = null;
			unloadedScopes = null;
		}

		private void ScopeUpdatedHandler(string moniker, IList<DeclarationUpdateInfo> updatedDeclarations) {
			// Monikers not in the pending list are ignored, so unrelated scope events do nothing.
			if (incompleteScopes != null && incompleteScopes.Remove(moniker)) {
				if (LoadupFinished) {
					Reset();
					OnChanged(null, updatedDeclarations);
				}
			}
		}

		private void ScopeAddedHandler(string moniker, IScope addedScope) {
			// Example: pending updates [A] and loads [B]; the update of A alone raises nothing,
			// and the later addition of B resets the state and raises Changed with that scope.
			if (unloadedScopes != null && unloadedScopes.Remove(moniker)) {
				if (LoadupFinished) {
					Reset();
					OnChanged(addedScope, null);
				}
			}
		}

		protected bool UpdateIncomplete(IIncompletesStorage storage) {
			if (storage == null)
				return false;

			bool result = false;
			if (storage.IsIncomplete) {
				if (storage.IncompleteScopes != null)
					incompleteScopes = new List<string>(storage.IncompleteScopes);

				if (storage.UnloadedScopes != null)
					unloadedScopes = new List<string>(storage.UnloadedScopes);

				// Unsubscribing first keeps the handlers attached only once when UpdateIncomplete
				// runs again before loading finishes.
				SubscribeRepositoryEvents(false);
				SubscribeRepositoryEvents(true);

				this.Repository.LoadUp(storage, null);
				result = true;
			}
			return result;
		}
	}
	#endregion
}
