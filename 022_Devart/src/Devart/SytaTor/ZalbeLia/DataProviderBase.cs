using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Drawing;

using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Provides data and description info for completion list declarations.
	/// </summary>
	public class DataProviderBase
	{
		// Public

		// Constructors

		/// <summary>
		/// Instantiates the <see cref="DataProviderBase"/> class.
		/// </summary>
		/// <param name="container">Contains IoS components to resolve.</param>
		public DataProviderBase(IIocContainer container)
		{
			Container = container;
		}


		// Properties

		/// <summary>
		/// Gets a container in which descriptor services are defined.
		/// </summary>
		protected IIocContainer Container { get; private set; }


		// Events

		/// <summary>
		/// Occurs when data provider is changed.
		/// </summary>
		/// <remarks>
		/// This event is called when new scope is created and some declarations of this scope are registered.
		/// </remarks>
		public event EventHandler<ProviderChangedEventArgs> Changed;


		// Protected

		/// <summary>
		/// Gets a declaration repository.
		/// </summary>
		protected IDeclarationRepository Repository
		{
			get
			{
				// The repository is fetched from the service manager on every access rather than
				// cached, so callers always see the currently registered instance.
				return ServiceManager.GetService<IDeclarationRepository>();
			}
		}


		/// <summary>
		/// Resolves declaration.
		/// </summary>
		/// <param name="declaration">Declaration to resolve.</param>
		/// <param name="environment"><see cref="IZalbeLiaEnvironmentDescriptor"/> instance.</param>
		/// <param name="position"><see cref="Point"/> position in source file.</param>
		public void ResolveDeclaration(IDeclaration declaration, IZalbeLiaEnvironmentDescriptor environment, Point position)
		{
			var typedDeclaration = declaration as TypedDeclaration;
			// A declaration that is not a TypedDeclaration is always passed to the resolver; a
			// typed one only when it reports that it still needs resolving.
			if (typedDeclaration == null || typedDeclaration.NeedResolve)
			{
				// Default owners depend on the caret position, so the same declaration may resolve
				// differently at different points in the file.
				Container.Resolve<IDeclarationResolver>(environment).Resolve(declaration, environment.GetDefaultOwners(position), false, null);
			}
		}

		/// <summary>
		/// Updates declaration members.
		/// </summary>
		/// <param name="declaration">Declaration members to update.</param>
		/// <param name="environment"><see cref="IZalbeLiaEnvironmentDescriptor"/> instance.</param>
		/// <param name="position"><see cref="Point"/> position in source file.</param>
		public bool UpdateDeclarationMembers(IDeclaration declaration, IZalbeLiaEnvironmentDescriptor environment, Point position)
		{
			var needUpdateIncompletes = false;

			// A resolved synonym is replaced by its target, so the members loaded are those of the
			// referenced object and not of the synonym itself.
			if(declaration.Type == DeclarationType.Synonym)
			{
				var reference = declaration as IDeclarationReference;
				if(reference != null && reference.State == ReferenceState.Resolved && reference.ReferencedDeclaration != null)
				{
					declaration = reference.ReferencedDeclaration;
				}
			}

			// Mapped objects hold no members of their own; the call recurses into the referenced
			// declaration and returns its result.
			if((declaration.Type & DeclarationType.MappedObjects) != DeclarationType.None)
			{
				var declarationRef = declaration as IDeclarationReference;
				if (declarationRef != null && declarationRef.ReferencedDeclaration != null)
				{
					needUpdateIncompletes = UpdateDeclarationMembers(declarationRef.ReferencedDeclaration, environment, position);
				}
			}
			else if(declaration.NeedLoadMembers())
			{
				var defaultOwners = environment.GetDefaultOwners(position);
				var strategy = new UpdateDeclarationSearchStrategy(declaration, defaultOwners);
				var result = Repository.GetDeclarations<IDeclaration>(strategy, environment.LegalScopes);
				// The task is started but not awaited, so loading continues in the background; the
				// method only reports whether the storage was incomplete.
				needUpdateIncompletes = (UpdateIncomplete(result.IncompleteInfo) != null) && result.IncompleteInfo.IsIncomplete;
			}
			return needUpdateIncompletes;
		}
		
		/// <summary>
		/// Called when provider is changed.
		/// </summary>
		/// <param name="scope">Added scope.</param>
		/// <param name="declarations">Updated declarations.</param>
		protected virtual void OnChanged(IScope scope, IList<DeclarationUpdateInfo> declarations)
		{
			// Listeners are notified asynchronously, so handlers may run after this method returns
			// and on another thread.
			Devart.SytaTor.EventUtils.FireAsync(Changed, this, new ProviderChangedEventArgs(scope, declarations));
		}

		/// <summary>
		/// Updates declaration incompletes in background.
		/// </summary>
		/// <param name="storage"><see cref="IIncompletesStorage"/> instance.</param>
		protected async Task UpdateIncomplete(IIncompletesStorage storage)
		{
			// A null storage means nothing is pending; the returned task completes immediately.
			if(storage == null)
			{
				return;
			}

			if(storage.IsIncomplete)
			{
				// Updated declarations are reported once, followed by one event per new scope,
				// each with a null list of declarations.
				var result = await Repository.LoadUp(storage);
				OnChanged(null, result.Declarations);
				foreach (var scope in result.Scopes)
				{
					OnChanged(scope, null);
				}
			}
		}
	}
}
