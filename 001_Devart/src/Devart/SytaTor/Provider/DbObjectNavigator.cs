/*
 * Resolves navigation paths under two roots. A script path opens a file in its Code view and
 * places the caret at the point stored in the next path element. A server path carries a
 * serialized connection model, followed by alternating type and name elements. The navigator
 * builds a quoted name from these and creates a connection. It then loads the object on a separate
 * task and opens its editor. Once the editor has finished loading, it is asked to handle the whole
 * path, or "General" if it can't, and editor or feature absence maps to Error or ModuleNotSupport
 * results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Devart.Shell;
using Devart.SytaTor;
using Devart.Shell.Common.Document;

namespace Devart.SytaTor.Provider
{
	internal class DbObjectNavigator : INavigable
	{
		private readonly IIocContainer container;

		public DbObjectNavigator(IIocContainer container)
		{
			this.container = container;
		}

		public bool IsPathSupported(NavigationPath path)
		{
			string pathValue = path.PathValue.ToString();
			return pathValue == "NavigationRoot.ScriptDbObject" || pathValue == "NavigationRoot.ServerDbObject";
		}

		public async Task<NavigationResult> Navigate(NavigationPath path, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback)
		{
			if (path.PathValue.ToString() == "NavigationRoot.ScriptDbObject")
			{
				// Here the next element holds the file path, and the element after it holds the
				// caret Point.
				return NavigateToScript(path.NextPath);
			}
			string qualifiedName;
			string objectType;
			// path.NextPath is the connection element; name building starts from the element after
			// it.
			if (!TryBuildObjectName(path.NextPath, out qualifiedName, out objectType))
			{
				return new NavigationResult(NavigationStatus.Error);
			}
			try
			{
				IDataConnectionSupport connectionSupport = CreateConnectionSupport(path.NextPath);
				IDbObject dbObject = await FindDbObjectAsync(qualifiedName, objectType, connectionSupport);
				NavigationResult result;
				if (dbObject != null)
				{
					result = await NavigateToDbObjectAsync(path, dbObject, navigationCompletedAsyncCallback);
				}
				else
				{
					result = new NavigationResult(NavigationStatus.Error);
				}
				return result;
			}
			catch (Exception exception)
			{
				return new NavigationResult(NavigationStatus.Error, exception.Message);
			}
		}

		private bool TryBuildObjectName(NavigationPath path, out string fullName, out string objectType)
		{
			fullName = (objectType = null);
			List<string> nameParts = new List<string>();
			// Each pass reads a type element and then its name element. For example, Schema, dbo,
			// Table, Orders, Column, Id gives the parts [dbo, Orders] with type Table, and the
			// loop stops at Column.
			for (path = path.NextPath; path != null; path = path.NextPath)
			{
				string text = path.PathValue.ToString();
				// A Column or Unknown type ends the name, and so does any element that follows a
				// Package or PackageBody pair.
				if (IsNameTerminator(text, objectType))
				{
					break;
				}
				path = path.NextPath;
				nameParts.Add(path.PathValue.ToString());
				objectType = text;
			}
			// This fails when the path ends on a container type, as in Database, Sales with
			// nothing after it, or when no name part was read.
			if ((path == null && IsContainerObjectType(objectType)) || nameParts.Count == 0)
			{
				return false;
			}
			ISchemaObjectNameConverter converter = container.Resolve<ISchemaObjectNameConverter>(Array.Empty<object>());
			fullName = converter.Build(SchemaObjectNameFormat.SingleQuote, ValidateOptions.Name | ValidateOptions.QuotedIdentifier, nameParts);
			return true;
		}

		private async Task<IDbObject> FindDbObjectAsync(string fullName, string objectType, IDataConnectionSupport connectionSupport)
		{
			IDbObjectManager dbm = container.Resolve<IDbObjectCache>(Array.Empty<object>()).GetManager(connectionSupport);
			// The catalog lookup, with children and properties loaded, runs as a separate task and
			// is awaited.
			IDbObject dbObject = await Task.Factory.StartNew(delegate
			{
				return dbm.CreateObjectByType(fullName, fillChildren: true, createCacheIfNotExists: true, loadProperties: true, objectType);
			});
			IDbObject result;
			if (dbObject != null && dbObject.ObjectType != "Unknown")
			{
				// An Unknown type counts as not found, and an object with an owner is replaced by
				// that owner, so the owner's editor opens.
				result = dbObject.OwnerObject ?? dbObject;
			}
			else
			{
				result = null;
			}
			return result;
		}

		private IDataConnectionSupport CreateConnectionSupport(NavigationPath path)
		{
			// The path value is the XML form of the connection model, and the password is not
			// remembered.
			IDataConnectionModel model = IocContainerExtentions.Resolve<IDataConnectionModelSerializer>(container, Array.Empty<object>()).DeserializeFromXmlString(path.PathValue.ToString());
			return ServiceManager.GetService<IDataConnectionService>().CreateConnection(model, acquireConnection: true, null, rememberPassword: false).ConnectionSupport;
		}

		private NavigationResult NavigateToScript(NavigationPath path)
		{
			IDocumentWindow editorWindow;
			try
			{
				editorWindow = ServiceManager.UIShell.OpenEditor(path.PathValue.ToString(), Guid.Empty, new DocumentData
				{
					View = "Code"
				}, true);
			}
			catch (NotImplementedException)
			{
				return new NavigationResult(NavigationStatus.Error);
			}
			if (editorWindow == null)
			{
				// A null window is an Error when the DbObjectEditors feature is available and
				// ModuleNotSupport otherwise.
				return ServiceManager.Features.IsAvailable("DbObjectEditors") ? new NavigationResult(NavigationStatus.Error) : new NavigationResult(NavigationStatus.ModuleNotSupport);
			}
			ITextEditor textEditor = editorWindow.Views.Find("Code")?.Control as ITextEditor;
			if (textEditor != null)
			{
				// The next element's value must be a Point; it gives the caret position.
				textEditor.CaretPosition = (System.Drawing.Point)path.NextPath.PathValue;
				return new NavigationResult(NavigationStatus.Success);
			}
			return new NavigationResult(NavigationStatus.Error);
		}

		private async Task<NavigationResult> NavigateToDbObjectAsync(NavigationPath path, IDbObject dbObject, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback)
		{
			IDocument window;
			try
			{
				window = DocumentUtils.EditObject(null, dbObject, false);
			}
			catch (NotImplementedException)
			{
				return new NavigationResult(NavigationStatus.Error);
			}
			if (window != null && window.Window != null)
			{
				if (window is IDbObjectDocument dbObjectDocument)
				{
					// Loading has to finish before the document is asked to navigate.
					await dbObjectDocument.GetLoadingTask();
				}
				if (window is INavigable navigable)
				{
					if (navigable.IsPathSupported(path))
					{
						// The full path, including the root and connection elements, is forwarded
						// to the editor.
						return await navigable.Navigate(path, navigationCompletedAsyncCallback);
					}
					NavigationPath generalPath = new NavigationPath("General");
					if (navigable.IsPathSupported(generalPath))
					{
						return await navigable.Navigate(generalPath, navigationCompletedAsyncCallback);
					}
					// If neither path is supported, navigation succeeds only when the document has
					// a Code view text editor.
					return (window.Window.Views.Find("Code")?.Control is ITextEditor) ? new NavigationResult(NavigationStatus.Success) : new NavigationResult(NavigationStatus.Error);
				}
				// A non-navigable document counts as success once it has opened.
				return new NavigationResult(NavigationStatus.Success);
			}
			return ServiceManager.Features.IsAvailable("DbObjectEditors") ? new NavigationResult(NavigationStatus.Error) : new NavigationResult(NavigationStatus.ModuleNotSupport);
		}

		private bool IsContainerObjectType(string objectType)
		{
			return objectType == "Database" || objectType == "Schema" || objectType == "User" || objectType == "ApplicationRole" || objectType == "DatabaseRole";
		}

		private bool IsNameTerminator(string objectType, string previousObjectType)
		{
			return objectType == "Column" || objectType == "Unknown" || previousObjectType == "Package" || previousObjectType == "PackageBody";
		}
	}
}
