/*
 * Handles the go-to-definition and go-to-declaration editor events. ProcessEvent claims both
 * events and first lets the host navigate on its own; if that is not possible or fails, it starts
 * DoElementNavigation without waiting for it. That path refreshes the context at the caret, asks
 * the QuickInfo provider for the declaration under an identifier, and builds a NavigationPath
 * chain from it. It then hands the chain to the navigation service's navigables and turns the
 * outcome into error, busy or limit messages. Derived controllers can change how each object's
 * path and parent are found.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using IDataConnectionSupport=Devart.SytaTor.IDataConnectionSupport;
using IScriptLocation=Devart.SytaTor.IScriptLocation;
using IServerLocation=Devart.SytaTor.IServerLocation;
using LocationType=Devart.SytaTor.LocationType;
using ShellAPIs=Devart.Shell.ServiceManager;
using SubqueryReferenceDeclaration=Devart.SytaTor.DeclarationRepository.SubqueryReferenceDeclaration;
using ScriptScope=Devart.SytaTor.DeclarationRepository.ScriptScope;

namespace Devart.SytaTor.ZalbeLia
{
	public class NavigationController : ControllerBase
	{
		#region Fields

		/// <summary>
		/// Used only by FindColumnInSubquerySubreferences, to extract a subquery's columns and to
		/// find a column's owner.
		/// </summary>
		protected DeclarationResolver resolver;

		#region Context

		/// <summary>
		/// Supplies the declarations under the caret in GetNavigationPath.
		/// </summary>
		private QuickInfoDataProvider provider = null;
		private QuickInfoContextHelper contextHelper = null;

		#endregion

		#endregion

		#region Init/Dispose

		public NavigationController(Devart.Shell.IIocContainer container, Devart.SytaTor.IZalbeLiaWindowHost host, Devart.SytaTor.IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
			// QuickInfo data provider
			provider = new QuickInfoDataProvider(container);
			contextHelper = new QuickInfoContextHelper(this, NameConverter);
			resolver = container.Resolve<IDeclarationResolver>(environment) as DeclarationResolver;
		}

		#endregion

		#region Properties

		public override IContextHelper ContextHelper
		{
			get
			{
				return contextHelper;
			}
		}

		public override ZalbeLiaFeature Feature => ZalbeLiaFeature.Navigation;

		protected override ILayoutWindow Window => null;

		#endregion

		#region Methods

		/// <summary>
		/// Gives 500 only for the two navigation event ids and 0 for every other event.
		/// </summary>
		protected override int InnerPreviewEvent(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
		{
			if (eventArgs.EventId == "GoToDefinition" || eventArgs.EventId == "GoToDeclaration")
				return 500;
			else
				return 0;
		}

		public override bool ProcessEvent(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
		{
			Tracer.WriteInfoLine(string.Format("ZalbeLia (Enter Navigation): process event {0}", eventArgs.EventId));
			try
			{
				if (eventArgs.EventId == "GoToDefinition" || eventArgs.EventId == "GoToDeclaration")
				{
					// Set before any navigation attempt, so the event counts as handled even when
					// navigation later fails.
					eventArgs.Handled = true;

					INavigable navigable = host as INavigable;
					// Navigate is probed only when the host supports the null path. Any status
					// other than Failed, including Pending or Locked, counts as the host having
					// handled it.
					if (navigable == null || !navigable.IsPathSupported(null) || navigable.Navigate(null, null).Status == NavigationStatus.Failed)
						DoElementNavigation(eventArgs);
					// DoElementNavigation is async void, so this returns before the path is
					// resolved; the result only surfaces later as messages.
					return true;
				}
				else
					return false;
			}
			finally
			{
				// Runs for handled and ignored events alike, and also when navigation throws.
				Tracer.WriteInfoLine(string.Format("ZalbeLia (Leave Navigation): process event {0}", eventArgs.EventId));
			}
		}

		/// <summary>
		/// Only UnableToParseException is caught, so unparsable text ends navigation without any
		/// message.
		/// </summary>
		private async void DoElementNavigation(Devart.SytaTor.ZalbeLiaEventArgs eventArgs)
		{
			var toDeclaration = eventArgs.EventId == "GoToDeclaration";
			try
			{
				var result = await GetNavigationPath(toDeclaration);
				ProcessNavigationResult(result.Path, result.SearchIncomplete, toDeclaration);
			}
			catch (UnableToParseException)
			{
				// IMPORTANT: do not complain about invalid syntax of batch
			}
		}

		/// <summary>
		/// A null path means no declaration was found; searchIncomplete picks the
		/// incomplete-metadata message over the plain one.
		/// </summary>
		private void ProcessNavigationResult(NavigationPath path, bool searchIncomplete, bool toDeclaration)
		{
			INavigationService navService = ShellAPIs.GetService<INavigationService>();
			// Starts as Locked, so if there are no navigables, or none reports a listed status,
			// the busy message is shown.
			var usedResult = new NavigationResult(NavigationStatus.Locked);

			// Given to every Navigate call, so results that navigables report later go through the
			// same status handling.
			var handler = new EventHandler<NavigationResultEventArgs>((sender, e) =>
				{
					ProcessNavigationResult(e.Result, toDeclaration);
				});

			if (path != null)
			{
				IEnumerable<INavigable> navigables = navService.GetNavigables(path);
				foreach (INavigable dbObj in navigables)
				{
					var result = dbObj.Navigate(path, handler);
					var navigationStatus = result.Status;
					// The first Ok or Pending result wins and ends the search.
					if (EnumExtensions.IsOneOf(navigationStatus, new Enum[] { NavigationStatus.Ok, NavigationStatus.Pending }))
					{
						usedResult = result;
						break;
					}

					// These statuses are kept but the search goes on, so the last one is used
					// unless a later navigable gives Ok or Pending. For example, Failed then Ok
					// gives Ok, and Failed then Locked keeps Failed.
					if (EnumExtensions.IsOneOf(navigationStatus, new Enum[] { NavigationStatus.Failed, NavigationStatus.UnsupportedObjectType, NavigationStatus.LimitReached }))
						usedResult = result;
				}
				ProcessNavigationResult(usedResult, toDeclaration);
			}
			else if (searchIncomplete)
			{
				ShellAPIs.Messages.ShowError(host,
					toDeclaration ? ZalbeLiaSR.NavigateDeclarationIncompleteMetadata : ZalbeLiaSR.NavigateDefinitionIncompleteMetadata);
			}
			else
			{
				ShellAPIs.Messages.ShowError(host, 
					toDeclaration ? ZalbeLiaSR.CannotNavigateToDeclaration : ZalbeLiaSR.CannotNavigateToDefinition);
			}
		}

		/// <summary>
		/// Only Failed, Locked and LimitReached show anything; Ok, Pending and
		/// UnsupportedObjectType pass silently.
		/// </summary>
		private void ProcessNavigationResult(NavigationResult result, bool toDeclaration)
		{
			Func<Form, DialogResult> action;

			switch (result.Status)
			{
				case NavigationStatus.Failed:
				{
					// The navigable's own message goes on a new line, and only when it is not
					// empty.
					var message = string.Format(ZalbeLiaSR.CannotNavigateError, string.IsNullOrEmpty(result.Message) ? string.Empty : "\r\n" + result.Message);
					ShellAPIs.Messages.ShowError(host, message);
					break;
				}

				case NavigationStatus.Locked:
				{
					ShellAPIs.Messages.ShowError(host, ZalbeLiaSR.NavigationBusyError);
					break;
				}

				case NavigationStatus.LimitReached:
				{
					// Handed to the warning window: it centres the form on the host, titles it
					// with the go-to command's tooltip and shows it modally.
					action = (form) =>
						{
							form.StartPosition = FormStartPosition.CenterParent;
							form.Text =
								toDeclaration
									? ZalbeLiaSR.GotoDeclarationCmdToolTip
									: ZalbeLiaSR.GotoDefinitionCmdToolTip;
							return form.ShowDialog(this.host);
						};

					RestrictedFunctionalityWarningWindow.Show(ShellAPIs.Shell.ProductInfo, "NavigationLimit",
						result.Message, action);
					break;
				}
			}
		}

		#region protected NavigationPath GetPathToObject(string name, string dbObjectType)

		/// <summary>
		/// Builds a two-node chain, an object-type node followed by a name node.
		/// GetNavigationPathForDeclaration relies on that length when it links the chains.
		/// </summary>
		protected NavigationPath GetPathToObject(string name, string dbObjectType)
		{
			return new NavigationPath(dbObjectType)
			{
				NextPath = new NavigationPath(name),
				PathType = "PathObjectType"
			};
		}

		#endregion

		protected NavigationPath GetPathToObject(IDeclaration declaration)
		{
			return
				GetPathToObject(declaration.Name,
									 DeclarationType.ToDbObjectConstant(declaration.Type));
		}

		#region protected virtual NavigationPath GetPathToDefinition(IDeclaration declaration)

		/// <summary>
		/// Hook for derived controllers; by default definition and declaration both resolve to the
		/// object path.
		/// </summary>
		protected virtual NavigationPath GetPathToDefinition(IDeclaration declaration)
		{
			return GetPathToObject(declaration);
		}

		#endregion

		#region protected virtual NavigationPath GetPathToDeclaration(IDeclaration declaration)

		protected virtual NavigationPath GetPathToDeclaration(IDeclaration declaration)
		{
			return GetPathToObject(declaration);
		}

		#endregion

		#region private NavigationPath GetNavigationPathForDeclaration(IDeclaration declaration, Point position, bool toDeclaration)

		/// <summary>
		/// Script objects whose location is an IScriptLocation get a three-node path: root, script
		/// moniker, span start. Metadata objects with a server connection get the root, then the
		/// connection string, then type/name pairs from the outermost parent inward. Every other
		/// case returns null.
		/// </summary>
		private NavigationPath GetNavigationPathForDeclaration(IDeclaration declaration, Point position,
			bool toDeclaration)
		{
			if (declaration == null)
				return null;

			NavigationPath path = null;
			if (declaration.Location.Type == LocationType.ServerObject
				|| declaration.Location.Type == LocationType.ScriptObject)
			{
				if (declaration.Location is IScriptLocation)
				{
					path = new NavigationPath("NavigationRoot.ScriptDbObject");
					path.NextPath = new NavigationPath(declaration.Location.Moniker);
					path.NextPath.NextPath =
						new NavigationPath(((IScriptLocation)declaration.Location).Span.Start);
					return path;
				}
			}
			if (declaration.Location.Type == LocationType.MetadataObject)
			{
				// A column seen through a subquery reference is first matched to the column inside
				// the subquery, and that column's path is used. If no match is found, the
				// recursion returns null.
				SubqueryReferenceDeclaration srd = declaration.Parent as SubqueryReferenceDeclaration;
				if (srd != null)
				{
					var subSrd = FindColumnInSubquerySubreferences(srd, declaration.Name,
						environment.GetDefaultOwners(position));
					return GetNavigationPathForDeclaration(subSrd, position, toDeclaration);
				}

				var serverLocation = declaration.Location as IServerLocation;
				IDataConnectionSupport connectionInfo = serverLocation != null
					? serverLocation.Connection
					: null;

				if (connectionInfo != null)
				{
					// Parents are walked innermost first, so a stack puts them back outermost
					// first. For column C of table T in schema S, it pushes C, T and S and pops S,
					// T and C.
					Stack<NavigationPath> paths = new Stack<NavigationPath>();
					var isSynonymReachedOnce = false;
					while (true)
					{
						var reference = declaration as IDeclarationReference;
						// References are replaced by their final target, except a synonym met
						// directly. Once the walk climbs out of a synonym's member, the synonym
						// itself is resolved, so the path runs through the real object.
						if (reference != null
							&& (declaration.Type != DeclarationType.Synonym
							|| isSynonymReachedOnce))
							declaration = GetLastReference(reference);

						var nextPath = toDeclaration
							? GetPathToDeclaration(declaration)
							: GetPathToDefinition(declaration);
						// Overrides may return null, and such levels are left out of the path.
						if (nextPath != null)
							paths.Push(nextPath);

						// The walk ends at the first declaration without a parent.
						IDeclaration parent = GetDeclarationParent(declaration, position);
						if (parent == null)
							break;

						if (declaration.Parent != null && declaration.Parent.Type == DeclarationType.Synonym)
							isSynonymReachedOnce = true;

						declaration = parent;
					}

					if (path == null)
					{
						// Fixed root and connection-string nodes come first; the popped type/name
						// pairs are linked after them.
						path = new NavigationPath("NavigationRoot.ServerDbObject");
						path.NextPath = new NavigationPath(connectionInfo.ConnectionString);
						var subPath = path.NextPath;
						while (paths.Count > 0)
						{
							subPath.NextPath = paths.Pop();
							// Moves two nodes on, past the type and name nodes from
							// GetPathToObject, so the next pair hangs off the name node.
							subPath = subPath.NextPath.NextPath;
						}
					}
				}
			}
			return path;
		}

		#endregion

		/// <summary>
		/// Returns the default result, with no path and SearchIncomplete false, unless the caret is
		/// on an identifier. In that case the generic cannot-navigate message follows.
		/// </summary>
		private async Task<GetNavigationPathResult> GetNavigationPath(bool toDeclaration)
		{
			GetNavigationPathResult result = new GetNavigationPathResult();

			var position = this.host.CaretPosition;

			var updateResult = await hostManager.UpdateContextAsync(this, position);

			// Stored in the controller's shared context field as well as used here.
			currentContext = updateResult.Context;

			var quickInfoContext = currentContext != null ? currentContext.SyntaxContext as IQuickInfoContext : null;
			if (quickInfoContext != null && quickInfoContext.Type == QuickInfoPromptType.Identifier)
			{
				DataProviderResult data = provider.GetList(environment, quickInfoContext, currentContext.CodeContext);
				var declarations = data.Declarations;

				if (declarations != null && declarations.Count > 0)
				{
					// When several declarations match, only the first is used.
					result.Path = GetNavigationPathForDeclaration(declarations[0], position, toDeclaration);
				}
				else
				{
					// The incomplete flag only matters when no declaration was found.
					result.SearchIncomplete = data != null && data.IsIncomplete;
				}
			}

			return result;
		}

		/// <summary>
		/// The position is not used here but is passed on for overrides.
		/// </summary>
		protected virtual IDeclaration GetDeclarationParent(IDeclaration declaration, Point position)
		{
			return declaration.Parent;
		}

		#region private IDeclaration FindColumnInSubquerySubreferences(SubqueryReferenceDeclaration queryRef, string colName, IDefaultNameMap defaultNamePosition)

		/// <summary>
		/// When ExtractColumns succeeds, only its column list is searched. Otherwise the search
		/// tries column aliases, then column references whose last name part matches and that
		/// support TextSpan, then the columns of multi-column owners, descending into nested
		/// subqueries. Names are compared with ==, which is case-sensitive.
		/// </summary>
		private IDeclaration FindColumnInSubquerySubreferences(SubqueryReferenceDeclaration queryRef,
			string colName,
			IDefaultNameMap defaultNamePosition)
		{
			IDeclaration result = null;
			ScriptScope subqueryScope = (ScriptScope)queryRef.ReferencedScope;
			IList<IDeclaration> columns = null;
			// Whatever columns ExtractColumns leaves behind is kept for the final name search even
			// when it returns false.
			if (!resolver.ExtractColumns(subqueryScope, defaultNamePosition, null, out columns))
			{
				foreach (ReferenceDeclaration reference in subqueryScope.GetDeclarations(DeclarationType.ColumnAlias))
				{
					if (reference.Name == colName)
					{
						result = reference;
						break;
					}
				}

				if (result == null)
				{
					foreach (IDeclarationReference reference in subqueryScope.DeclarationReferences)
					{
						if (!string.IsNullOrEmpty(reference.ReferenceText))
						{
							string[] parts = NameConverter.Split(reference.ReferenceText, true);
							// Only the last element that Split returns is compared with the column
							// name or used as the owner name.
							string part = parts[parts.Length - 1];
							if (reference.ReferencedType == DeclarationType.Column
								&& part == colName
								&& reference.Properties != null
								&& reference.Properties.IsPropertySupported("TextSpan"))
							{
								result = reference;
								break;
							}
							if (reference.Type == DeclarationType.MultiColumn)
							{
								var owner = resolver.FindColumnOwner(subqueryScope, part, defaultNamePosition, null, true);
								if (owner != null)
								{
									var subquery = owner as SubqueryReferenceDeclaration;
									if (subquery != null)
									{
										// A miss in a nested subquery does not stop the search;
										// the next reference is tried.
										result = FindColumnInSubquerySubreferences(subquery, colName, defaultNamePosition);
										if (result != null)
											break;
									}
									else
									{
										var subReference = owner as IDeclarationReference;
										if (subReference != null)
											owner = GetLastReference(subReference);

										var compositeDeclaration = owner as CompositeDeclaration;
										// Replaces the list from ExtractColumns, so the final
										// search uses the last composite owner's columns.
										if (compositeDeclaration != null)
											columns = compositeDeclaration.Members.GetMembersOfType(DeclarationType.Column);

										// If the owner is not composite, this loop walks the list
										// left by ExtractColumns, when there is one.
										if (columns != null)
										foreach (IDeclaration column in columns)
										{
											if (column.Name == colName)
											{
												result = column;
												break;
											}
										}

										if (result != null)
											break;
									}
								}
							}
						}
					}
				}
			}

			if (result == null && columns != null)
			{
				foreach (IDeclaration column in columns)
				{
					if (column.Name == colName)
					{
						result = column;
						break;
					}
				}
			}

			return result;
		}

		#endregion

		/// <summary>
		/// Follows ReferencedDeclaration through references until it reaches a non-reference and
		/// returns that. A reference with no target is returned itself. For example, A pointing to
		/// B pointing to table T gives T.
		/// </summary>
		private static IDeclaration GetLastReference(IDeclarationReference reference)
		{
			var nextReference = reference.ReferencedDeclaration as IDeclarationReference;
			if (nextReference != null)
				return GetLastReference(nextReference);

			if (reference.ReferencedDeclaration == null)
				return reference;

			return reference.ReferencedDeclaration;
		}

		#endregion

		/// <summary>
		/// Defaults to no path and SearchIncomplete false.
		/// </summary>
		private struct GetNavigationPathResult
		{
			public bool SearchIncomplete;
			public NavigationPath Path;
		}
	}
}
