/*
 * Handles the GoToDefinition and GoToDeclaration events. The host gets the first try at
 * navigating. When it cannot, GoToObject refreshes the context at the caret and asks the
 * quick-info data provider for declarations. It then builds a NavigationPath chain from the first
 * declaration and passes it to the navigables that the navigation service returns. A path is a
 * linked list of NavigationPath nodes joined by NextPath. Script locations become root, moniker
 * and offset. Server locations become root and connection string, then one type-and-name segment
 * per declaration from the outermost parent inward. Subclasses can change the segments through
 * GetPathToDefinition, GetPathToDeclaration and GetDeclarationParent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
	public class NavigationController : ControllerBase
	{
		#region Nested classes

		/// <summary>
		/// Carries either the built path or, when no declaration was found, whether the provider
		/// reported incomplete metadata. A new instance holds null and false.
		/// </summary>
		private struct GetNavigationPathResult
		{
			public bool SearchIncomplete;
			public NavigationPath Path;
		}

		#endregion

		#region Fields

		/// <summary>
		/// Key handed to the restricted-functionality warning window when navigation reports
		/// LimitReached.
		/// </summary>
		private const string NavigationLimitKey = "NavigationLimit";

		private QuickInfoDataProvider dataProvider;
		private QuickInfoContextHelper helper;
		/// <summary>
		/// Set through an `as` cast, so it is null if the resolved implementation is not a
		/// DeclarationResolver. GetSubqueryColumn calls it.
		/// </summary>
		protected DeclarationResolver resolver;

		#endregion

		#region Constructor

		public NavigationController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment,
			IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
			this.dataProvider = new QuickInfoDataProvider(container);
			this.helper = new QuickInfoContextHelper(this, NameConverter);
			resolver = container.Resolve<IDeclarationResolver>(environment) as DeclarationResolver;
		}

		#endregion
		#region Public Properties

		public override IContextHelper ContextHelper
		{
			get { return helper; }
		}

		public override ZalbeLiaFeature Feature
		{
			get { return ZalbeLiaFeature.Navigation; }
		}

		protected override ILayoutWindow Window
		{
			get { return null; }
		}

		#endregion
		#region Protected Methods

		/// <summary>
		/// Claims only the two navigation events, answering 500 for them and 0 for every other
		/// event.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			if (eventArgs.EventId == "GoToDefinition" || eventArgs.EventId == "GoToDeclaration")
				return 500;
			return 0;
		}

		#endregion
		#region Public Methods

		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter Navigation): process event {0}", eventArgs.EventId));
			try
			{
				switch (eventArgs.EventId)
				{
				case "GoToDefinition":
				case "GoToDeclaration":
					// Handled is set and true is returned whether or not navigation later
					// succeeds. GoToObject runs asynchronously and reports its own failures.
					eventArgs.Handled = true;
					INavigable navigable = host as INavigable;
					// Short-circuiting means Navigate(null, null) is only called on a host that
					// supports a null path. GoToObject runs when the host is not INavigable, does
					// not support a null path, or its navigation reports Error.
					if (navigable == null || !navigable.IsPathSupported(null) || navigable.Navigate(null, null).Status == NavigationStatus.Error)
						GoToObject(eventArgs);
					return true;
				default:
					return false;
				}
			}
			finally
			{
				Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave Navigation): process event {0}", eventArgs.EventId));
			}
		}

		#endregion
		#region Private/Protected Methods

		/// <summary>
		/// ProcessEvent does not wait for this method, so it returns before the path is built. An
		/// UnableToParseException ends navigation silently, and no message is shown.
		/// </summary>
		private async void GoToObject(ZalbeLiaEventArgs eventArgs)
		{
			bool toDeclaration = eventArgs.EventId == "GoToDeclaration";
			try
			{
				GetNavigationPathResult result = await GetNavigationPath(toDeclaration);
				Navigate(result.Path, result.SearchIncomplete, toDeclaration);
			}
			catch (UnableToParseException)
			{
			}
		}

		private void Navigate(NavigationPath path, bool searchIncomplete, bool toDeclaration)
		{
			INavigationService navigationService = ServiceManager.GetService<INavigationService>();
			// Starts as InProgress. If no navigable returns a status the loop keeps, for example
			// when GetNavigables yields nothing, the busy error is shown.
			NavigationResult navigationResult = new NavigationResult(NavigationStatus.InProgress);

			if (path != null)
			{
				foreach (INavigable navigable in navigationService.GetNavigables(path))
				{
					// The callback sends a result that arrives later through the same reporting as
					// the immediate result.
					NavigationResult result = navigable.Navigate(path, (sender, e)=>
					{
						ProcessNavigationResult(e.Result, toDeclaration);
					});

					NavigationStatus status = result.Status;

					// Success or NotSupported ends the search. Error, NoData and LimitReached are
					// remembered but the next navigables are still tried, so the last such failure
					// is the one reported. Any other status leaves the earlier value.
					if (status.IsOneOf(NavigationStatus.Success, NavigationStatus.NotSupported))
					{
						navigationResult = result;
						break;
					}
					if (status.IsOneOf(NavigationStatus.Error, NavigationStatus.NoData, NavigationStatus.LimitReached))
					{
						navigationResult = result;
					}
				}
				// Success, NotSupported and NoData show nothing in ProcessNavigationResult.
				ProcessNavigationResult(navigationResult, toDeclaration);
				return;
			}
			// No path was built. The message depends on whether the data provider flagged its
			// metadata as incomplete.
			if (searchIncomplete)
			{
				ServiceManager.Messages.ShowError((System.Windows.Forms.IWin32Window)host,
					toDeclaration ? ZalbeLiaSR.NavigateDeclarationIncompleteMetadata : ZalbeLiaSR.NavigateDefinitionIncompleteMetadata);
				return;
			}
			ServiceManager.Messages.ShowError((System.Windows.Forms.IWin32Window)host,
				toDeclaration ? ZalbeLiaSR.CannotNavigateToDeclaration : ZalbeLiaSR.CannotNavigateToDefinition);
		}

		private void ProcessNavigationResult(NavigationResult result, bool toDeclaration)
		{
			// Only Error, InProgress and LimitReached produce UI. Every other status is silent.
			switch (result.Status)
			{
				case NavigationStatus.Error:
					// The error detail is appended on a new line only when the result carries a
					// non-empty message.
					ServiceManager.Messages.ShowError((System.Windows.Forms.IWin32Window)host, string.Format(ZalbeLiaSR.CannotNavigateError, !string.IsNullOrEmpty(result.Message) ? "\r\n" + result.Message : string.Empty));
					break;
				case NavigationStatus.InProgress:
					ServiceManager.Messages.ShowError((System.Windows.Forms.IWin32Window)host, ZalbeLiaSR.NavigationBusyError);
					break;
				case NavigationStatus.LimitReached:
					// The warning form opens as a modal dialog centred on the host and titled with
					// the matching command tooltip.
					Devart.SytaTor.Utils.RestrictedFunctionalityWarningWindow.Show(ServiceManager.Shell.ProductInfo, NavigationLimitKey, result.Message,
						form =>
						{
							form.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
							form.Text = toDeclaration ? ZalbeLiaSR.GotoDeclarationCmdToolTip : ZalbeLiaSR.GotoDefinitionCmdToolTip;
							return form.ShowDialog((System.Windows.Forms.IWin32Window)host);
						});
					break;
			}
		}

		/// <summary>
		/// Builds a two-node segment: an object-type node, then a name node. BuildNavigationPath
		/// attaches the next segment after the name node.
		/// </summary>
		protected NavigationPath GetPathToObject(string name, string dbObjectType)
		{
			return new NavigationPath(dbObjectType)
			{
				NextPath = new NavigationPath(name),
				PathType = "PathObjectType"
			};
		}

		protected NavigationPath GetPathToObject(IDeclaration declaration)
		{
			return GetPathToObject(declaration.Name, DeclarationType.ToDbObjectConstant(declaration.Type));
		}

		/// <summary>
		/// Both hooks return the same object path by default. Overrides may return null to leave
		/// that declaration out of the chain.
		/// </summary>
		protected virtual NavigationPath GetPathToDefinition(IDeclaration declaration)
		{
			return GetPathToObject(declaration);
		}

		protected virtual NavigationPath GetPathToDeclaration(IDeclaration declaration)
		{
			return GetPathToObject(declaration);
		}

		/// <summary>
		/// Returns null for a null declaration, for a script location without a span, and for
		/// locations that are neither script nor server.
		/// </summary>
		private NavigationPath BuildNavigationPath(IDeclaration declaration, System.Drawing.Point position, bool toDeclaration)
		{
			if (declaration == null)
				return null;

			NavigationPath path = null;

			// A script declaration yields three nodes: "NavigationRoot.ScriptDbObject", then the
			// script moniker, then the span's start offset.
			if ((declaration.Location.Type == LocationType.Script || declaration.Location.Type == LocationType.FirstSearchScript) && declaration.Location is IScriptLocation)
			{
				path = new NavigationPath("NavigationRoot.ScriptDbObject");
				path.NextPath = new NavigationPath(declaration.Location.Moniker);

				TextSpan span = (declaration.Location as IScriptLocation).Span;
				if (span == null)
					return null;
				path.NextPath.NextPath = new NavigationPath(span.Start);
			}
			else if (declaration.Location.Type == LocationType.Server)
			{
				// A column reached through a subquery alias is swapped for the matching column
				// inside the subquery, and the path is built for that column.
				SubqueryReferenceDeclaration subqueryReference = declaration.Parent as SubqueryReferenceDeclaration;
				if (subqueryReference != null)
				{
					return BuildNavigationPath(GetSubqueryColumn(subqueryReference, declaration.Name, environment.GetDefaultOwners(position)), position, toDeclaration);
				}
				IServerLocation serverLocation = declaration.Location as IServerLocation;
				IDataConnectionSupport connection = serverLocation != null ? serverLocation.Connection : null;
				if (connection != null)
				{
					// Walks from the declaration up through its parents and pushes one segment for
					// each. For a column of a table in a schema, the pushes are column, table,
					// schema, and the pops come out schema, table, column.
					Stack<NavigationPath> paths = new Stack<NavigationPath>();
					bool resolvePrivateSynonymDeclaration = false;
					while (true)
					{
						IDeclarationReference reference = declaration as IDeclarationReference;
						// References are replaced by the declarations they finally point to.
						// Synonyms are kept as they are unless a synonym was met as a parent on an
						// earlier step.
						if (reference != null && (declaration.Type != DeclarationType.Synonym || resolvePrivateSynonymDeclaration))
							declaration = GetRealDeclaration(reference);

						NavigationPath fullPath = toDeclaration ? GetPathToDeclaration(declaration) : GetPathToDefinition(declaration);
						if (fullPath != null)
							paths.Push(fullPath);

						IDeclaration parent = GetDeclarationParent(declaration, position);

						if (parent == null)
							break;
						// Once set, this flag stays true for the rest of the walk, so the synonym
						// parent is resolved on the next pass.
						if (declaration.Parent != null && declaration.Parent.Type == DeclarationType.Synonym)
							resolvePrivateSynonymDeclaration = true;
						declaration = parent;
					}

					if (path == null)
					{
						path = new NavigationPath("NavigationRoot.ServerDbObject");
						path.NextPath = new NavigationPath(connection.ConnectionString);
						NavigationPath pathPointer = path.NextPath;
						while (paths.Count > 0)
						{
							pathPointer.NextPath = paths.Pop();
							// The pointer moves two nodes, to the name node of the segment just
							// attached. This relies on each segment having at least the two nodes
							// that GetPathToObject builds.
							pathPointer = pathPointer.NextPath.NextPath;
						}
					}
				}
			}
			return path;
		}

		private async Task<GetNavigationPathResult> GetNavigationPath(bool toDeclaration)
		{
			// The caret position is read before the await and used for both the context update and
			// the parent lookups.
			System.Drawing.Point position = host.CaretPosition;
			GetNavigationPathResult result = new GetNavigationPathResult();

			UpdateContextResult contextResult = await hostManager.UpdateContextAsync(this, position);

			// Stores the refreshed context in the currentContext field inherited from
			// ControllerBase, which the helper and later calls can see.
			this.currentContext = contextResult.Context;
			IQuickInfoContext prompt = currentContext != null ? currentContext.SyntaxContext as IQuickInfoContext : null;
			// Only object-name prompts lead to a path. In every other case the result stays empty,
			// and Navigate shows the generic cannot-navigate error.
			if (prompt != null && prompt.Type == QuickInfoPromptType.ObjectNames)
			{
				DataProviderResult data = dataProvider.GetList(environment, prompt, currentContext.CodeContext);
				var declarations = data.Declarations;
				if (declarations != null && declarations.Count > 0)
				{
					// Only the first declaration is used, even when the provider returns several.
					result.Path = BuildNavigationPath(declarations[0], position, toDeclaration);
				}
				else
					result.SearchIncomplete = data != null && data.IsIncomplete;

			}
			return result;
		}

		/// <summary>
		/// The default is the declaration's own parent. The caret position is there for overrides.
		/// </summary>
		protected virtual IDeclaration GetDeclarationParent(IDeclaration declaration, System.Drawing.Point position)
		{
			return declaration.Parent;
		}

		/// <summary>
		/// First asks the resolver for the subquery's columns. If that fails, it searches column
		/// aliases, then references. A column reference matches when the last part of its name is
		/// right and it supports TextSpan. A multi-column reference leads to its owner: another
		/// subquery is searched recursively, and a composite declaration has its Column members
		/// searched. Returns null when nothing matches.
		/// </summary>
		private IDeclaration GetSubqueryColumn(SubqueryReferenceDeclaration alias, string columnName, IDefaultNameMap defaultOwners)
		{
			IDeclaration declaration = null;
			var subqueryScope = (ScriptScope)alias.ReferencedScope;
			IList<IDeclaration> columns = null;
			if (!resolver.ExtractColumns(subqueryScope, defaultOwners, null, out columns))
			{
				// search among column aliaces
				foreach (var decl in subqueryScope.GetDeclarations(DeclarationType.ColumnAlias))
				{
					if (decl.Name == columnName)
					{
						declaration = decl;
						break;
					}
				}
				// search among all references
				if (declaration == null)
				{
					foreach(IDeclarationReference reference in subqueryScope.DeclarationReferences)
					{
						if (!string.IsNullOrEmpty(reference.ReferenceText))
						{
							// Only the last part of the split reference text is compared with the
							// column name.
							string[] parts = NameConverter.Split(reference.ReferenceText, true);
							string name = parts[parts.Length - 1];
							if (reference.ReferencedType == DeclarationType.Column && name == columnName && reference.Properties != null && reference.Properties.IsPropertySupported("TextSpan"))
							{
								declaration = reference;
								break;
							}
							if (reference.Type == DeclarationType.MultiColumn)
							{
								IDeclaration owner = resolver.FindColumnOwner(subqueryScope, name, defaultOwners, null, true);
								if (owner != null)
								{
									var nextSubqueryReference = owner as SubqueryReferenceDeclaration;
									if (nextSubqueryReference != null)
									{
										declaration = GetSubqueryColumn(nextSubqueryReference, columnName, defaultOwners);
										if (declaration != null)
											break;
									}
									else
									{
										var ownerReference = owner as IDeclarationReference;
										if (ownerReference != null)
											owner = GetRealDeclaration(ownerReference);
										var composite = owner as CompositeDeclaration;
										if (composite != null)
										{
											// This overwrites columns, so the fallback below
											// searches the last composite examined.
											columns = composite.Members.GetMembersOfType(DeclarationType.Column);
										}
										if (columns != null)
										foreach (var decl in columns)
										{
											if (decl.Name == columnName)
											{
												declaration = decl;
												break;
											}
										}
										if (declaration != null)
											break;
									}
								}
							}
						}
					}
				}
			}
			// When ExtractColumns succeeded, this is the only search. Names are compared with ==,
			// which is case-sensitive.
			if (declaration == null && columns != null)
			{
				foreach (var decl in columns)
				{
					if (decl.Name == columnName)
					{
						declaration = decl;
						break;
					}
				}
			}
			return declaration;
		}

		/// <summary>
		/// Follows a chain of references to the first declaration that is not a reference. A chain
		/// A→B→table returns the table. A reference whose target is null returns itself.
		/// </summary>
		private static IDeclaration GetRealDeclaration(IDeclarationReference reference)
		{
			IDeclarationReference parentRef = reference.ReferencedDeclaration as IDeclarationReference;
			if (parentRef != null)
				return GetRealDeclaration(parentRef);
			return reference.ReferencedDeclaration ?? reference;
		}

		#endregion
	}
}
