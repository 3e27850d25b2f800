/*
 * Navigates to database objects from a path whose root names either a script or a server object. A
 * script path carries a document moniker, which is opened in its Code view, followed by a caret
 * position. A server path carries an XML-serialized connection model followed by alternating type
 * and name segments. These are folded into a qualified name and moniker, the object is looked up
 * and replaced by its owner if it has one, its editor is opened, and the editor's document is
 * asked to navigate.
 */
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common.Document;
using System;
using System.Threading.Tasks;

namespace Devart.SytaTor.Provider
{
	internal class DbObjectNavigator : INavigable
	{
		private const ValidateOptions NameValidateOptions = (ValidateOptions)40;

		private readonly IConnectionModelComparer connectionModelComparer;

		private readonly IIocContainer container;

		public DbObjectNavigator(IIocContainer iocContainer)
		{
			container = iocContainer;
			connectionModelComparer = iocContainer.Resolve<IConnectionModelComparer>();
		}

		public bool IsPathSupported(NavigationPath path)
		{
			string pathValue = path.PathValue.ToString();
			return pathValue == "NavigationRoot.ScriptDbObject" || pathValue == "NavigationRoot.ServerDbObject";
		}

		/// <summary>
		/// ResolveObjectPath rejects a path that ends right after one of these segments.
		/// </summary>
		private bool IsContainerSegment(string segment)
		{
			if (segment != "Database" && segment != "Schema" && segment != "User" && segment != "ApplicationRole")
			{
				return segment == "DatabaseRole";
			}
			return true;
		}

		/// <summary>
		/// True when the segment is Column, or when the previous type segment was Package or
		/// PackageBody. The walk therefore stops at a column or at any member of a package, and the
		/// table or package itself is opened.
		/// </summary>
		private bool IsStopSegment(string segment, string previousSegment)
		{
			if (segment != "Column" && previousSegment != "Package")
			{
				return previousSegment == "PackageBody";
			}
			return true;
		}

		public Task<NavigationResult> Navigate(NavigationPath path, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback)
		{
			string moniker = string.Empty;
			bool scriptNavigation = path.PathValue.ToString() == "NavigationRoot.ScriptDbObject";
			Guid editorFactoryId = Guid.Empty;
			if (scriptNavigation)
			{
				path = path.NextPath;
				moniker = path.PathValue.ToString();
			}
			else
			{
				NavigationPath objectPath = ResolveObjectPath(path, ref moniker, ref editorFactoryId);
				// A null result means object segments consumed the whole path, which is not a
				// failure. The original full path, not the remainder, is what gets passed on.
				if (objectPath != null && objectPath.PathValue as string == "Unknown")
				{
					return Task.FromResult(new NavigationResult(NavigationStatus.SomethingWentWrong));
				}
			}
			return NavigateInEditorAsync(path, navigationCompletedAsyncCallback, moniker, scriptNavigation, editorFactoryId);
		}

		private NavigationPath ResolveObjectPath(NavigationPath path, ref string moniker, ref Guid editorFactoryId)
		{
			NavigationPath p = path;
			IDataConnectionSupport connection = CreateConnectionSupport(p);
			if (connection == null)
			{
				return new NavigationPath("Unknown");
			}
			// Skips the root and the serialized connection segment, leaving p at the first type
			// segment.
			p = p.NextPath.NextPath;
			if (p.PathValue as string == "Unknown")
			{
				return new NavigationPath("Unknown");
			}
			string objectName = string.Empty;
			string objectType = string.Empty;
			ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(connection.Provider).Resolve<ISchemaObjectNameConverter>();
			// Example: for Schema, dbo, Table, Orders, Column, Id, the first pass sets the name to
			// the validated dbo and the type to Schema. The second pass builds the qualified name
			// from dbo and Orders with the type Table. Column then stops the loop, and p is left
			// at Column, Id. Each pass consumes a type segment and the name segment after it.
			while (p != null)
			{
				string segment = p.PathValue.ToString();
				if (IsStopSegment(segment, objectType))
				{
					break;
				}
				objectName = (string.IsNullOrEmpty(objectName)
					? nameConverter.Validate(p.NextPath.PathValue.ToString(), NameValidateOptions, null)
					: nameConverter.Build(new string[2]
					{
						objectName,
						nameConverter.Validate(p.NextPath.PathValue.ToString(), NameValidateOptions, null)
					}));
				p = p.NextPath.NextPath;
				if (p == null && IsContainerSegment(segment))
				{
					return new NavigationPath("Unknown");
				}
				objectType = segment;
			}
			IDatabaseProvider databaseProvider = ServiceManager.GetContainer(connection.Provider).Resolve<IDatabaseProvider>();
			editorFactoryId = databaseProvider.ObjectEditorFactoryId;
			moniker = DocumentUtils.GenerateObjectMoniker(objectName, objectType, connection.DataConnection);
			// FindDbObject swallows lookup errors and returns null, which is treated the same as
			// an unknown object.
			IDbObject dbObject = FindDbObject(moniker, connection);
			if (dbObject == null || dbObject.ObjectType == "Unknown")
			{
				return new NavigationPath("Unknown");
			}
			// An object with an owner is opened through the owner's editor, so the moniker is
			// rebuilt from the owner's full name and type.
			if (dbObject.OwnerObject != null)
			{
				dbObject = dbObject.OwnerObject;
				moniker = DocumentUtils.GenerateObjectMoniker(dbObject.FullName, dbObject.ObjectType, connection.DataConnection);
			}
			return p;
		}

		private static IDbObject FindDbObject(string moniker, IDataConnectionSupport connection)
		{
			// The first part is passed as the object name and the second as its type.
			string[] parts = DocumentUtils.SplitMoniker(moniker);
			IDbObject dbObject = null;
			try
			{
				dbObject = ServiceManager.GetContainer(connection.Provider).Resolve<IDbObjectCache>().GetManager(connection)
					.CreateObjectByType(parts[1], true, true, false, null, new string[1] { parts[0] });
			}
			catch (Exception)
			{
			}
			return dbObject;
		}

		private IDataConnectionSupport CreateConnectionSupport(NavigationPath path)
		{
			IDataConnectionService service = ServiceManager.GetService<IDataConnectionService>();
			// The segment after the root holds the connection model as an XML string. Each call
			// creates a new connection from it.
			IDataConnectionModel dataConnectionModel = container.Resolve<IDataConnectionModelSerializer>().DeserializeFromXmlString(path.NextPath.PathValue.ToString());
			return service.CreateConnection(dataConnectionModel, true, null, false).ConnectionSupport;
		}

		private async Task<NavigationResult> NavigateInEditorAsync(NavigationPath path, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback, string moniker, bool scriptNavigation, Guid editorFactoryId)
		{
			NavigationResult result2;
			string View = scriptNavigation ? "Code" : string.Empty;
			IDocumentWindow window;
			try
			{
				if (scriptNavigation)
				{
					DocumentData documentData = new DocumentData
					{
						View = View
					};
					window = ServiceManager.UIShell.OpenEditor(moniker, editorFactoryId, documentData, true);
				}
				else
				{
					// For server navigation this builds a second connection from the same path,
					// because the one made in ResolveObjectPath is not kept.
					IDocument document = DocumentUtils.OpenEditor(moniker, editorFactoryId, CreateConnectionSupport(path), "Code");
					window = document.Window;
				}
			}
			catch (NotImplementedException)
			{
				return new NavigationResult(NavigationStatus.SomethingWentWrong);
			}
			if (window == null)
			{
				// A missing window is reported as FeatureNotAvailable when the DbObjectEditors
				// feature is off, and as a generic failure otherwise.
				result2 = new NavigationResult(ServiceManager.Features.IsAvailable("DbObjectEditors") ? NavigationStatus.SomethingWentWrong : NavigationStatus.FeatureNotAvailable);
			}
			else
			{
				if (!scriptNavigation)
				{
					INavigable navigable = window.Document as INavigable;
					if (window.Document is IDbObjectDocument dbObjectDocument)
					{
						// Waits for the document to finish loading so that the sub-path is applied
						// to loaded content.
						await dbObjectDocument.GetLoadingTask();
					}
					if (navigable != null)
					{
						// Fallback order: the full path, then a General path, then success only if
						// the Code view hosts a text editor.
						if (path != null && navigable.IsPathSupported(path))
						{
							result2 = await navigable.Navigate(path, navigationCompletedAsyncCallback);
						}
						else
						{
							NavigationPath path2 = new NavigationPath("General");
							if (navigable.IsPathSupported(path2))
							{
								result2 = await navigable.Navigate(path2, navigationCompletedAsyncCallback);
							}
							else
							{
								result2 = ((window.Document.Window.Views.Find("Code")?.Control is ITextEditor) ? new NavigationResult(NavigationStatus.OK) : new NavigationResult(NavigationStatus.SomethingWentWrong));
							}
						}
					}
					else
					{
						result2 = new NavigationResult(NavigationStatus.OK);
					}
					return result2;
				}
				if (!(window.Document.Window.Views.Find("Code").Control is ITextEditor textEditor))
				{
					result2 = new NavigationResult(NavigationStatus.SomethingWentWrong);
					return result2;
				}
				// Navigate advanced path to the moniker segment, so the next segment holds the
				// caret as a System.Drawing.Point. editorFactoryId stays empty in this branch.
				textEditor.CaretPosition = (System.Drawing.Point)path.NextPath.PathValue;
				result2 = new NavigationResult(NavigationStatus.OK);
			}
			return result2;
		}
	}
}
