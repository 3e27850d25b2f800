/*
 * Resolves navigation paths that point at a database object, opens that object's editor through
 * the shell, and then moves inside it. There are two path forms. In the script form, the element
 * after the root is an object moniker and the next one is a caret Point. In the server form, the
 * element after the root is a connection object or connection string, followed by alternating type
 * and name elements. ProcessPath turns the server form into a moniker and an editor factory id,
 * and NavigateInternal opens the editor and hands the leftover path to it.
 */
using System;
using System.Drawing;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.SytaTor.DbObjects;

namespace DbObjectNavigation {
	internal class DbObjectNavigator : INavigable {
		#region INavigable Members

		public bool IsPathSupported(NavigationPath e) {
			string value = e.PathValue.ToString();
			return value == "NavigationRoot.ScriptDbObject" || value == "NavigationRoot.ServerDbObject";
		}


		/// <summary>
		/// In script mode the factory id stays Guid.Empty and the path is moved to the moniker
		/// element, so NavigateInternal later reads the caret Point from the element after it.
		/// </summary>
		public NavigationResult Navigate(NavigationPath e, EventHandler<NavigationResultEventArgs> x) {
			string objectType = string.Empty;
			bool codeMode = e.PathValue.ToString() == "NavigationRoot.ScriptDbObject";
			Guid factoryId = Guid.Empty;
			if (codeMode) {
				e = e.NextPath;
				objectType = e.PathValue.ToString();
			}
			else {
				e = ProcessPath(e, ref objectType, ref factoryId);
				// ReferenceEquals works because ProcessPath builds its failure path from the same
				// interned literal. A null path means every element was consumed, and it is passed
				// on unchanged.
				if (e != null && ReferenceEquals(e.PathValue, "Unknown")) {
					return new NavigationResult(NavigationStatus.Undefined);
				}
			}
			return NavigateInternal(e, x, objectType, codeMode, factoryId);
		}

		#endregion

		/// <summary>
		/// ProcessPath rejects a path that ends right after one of these types, so a container
		/// alone never opens an editor.
		/// </summary>
		private bool IsContainerObjectType(string type) {
			return type == "Database" || type == "Schema" || type == "User" || type == "ApplicationRole" || type == "DatabaseRole";
		}

		/// <summary>
		/// A column, or anything whose parent is a package or package body, stops name building and
		/// is left for the opened editor to navigate to.
		/// </summary>
		private bool IsSubObjectType(string type, string parentType) {
			return type == "Column" || parentType == "Package" || parentType == "PackageBody";
		}

		/// <summary>
		/// Used when the path carries a connection string instead of a connection object; returns
		/// the first registered connection whose string matches exactly, or null.
		/// </summary>
		private static IDataConnectionSupport FindDataConnection(NavigationPath path) {
			IDataConnectionSupport connectionSupport = null;
			IDataConnectionService dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
			foreach (IDataConnection dataConnection in dataConnectionService) {
				if (dataConnection.ConnectionSupport.ConnectionString == path.NextPath.PathValue.ToString()) {
					connectionSupport = dataConnection.ConnectionSupport;
					break;
				}
			}
			return connectionSupport;
		}

		/// <summary>
		/// For Schema HR, Table EMP, Column ID, the loop validates HR, builds HR with EMP, then
		/// stops at Column with currentObjectType Table and returns the path at Column. Each
		/// failure returns a new Unknown path, because null already means nothing is left over.
		/// </summary>
		private NavigationPath ProcessPath(NavigationPath navigationPath, ref string objectType, ref Guid factoryId) {
			NavigationPath path = navigationPath;
			IDataConnectionSupport dataConnection = path.NextPath.PathValue as IDataConnectionSupport;
			if (dataConnection == null) {
				dataConnection = FindDataConnection(path);
			}
			if (dataConnection == null) {
				return new NavigationPath("Unknown");
			}
			path = path.NextPath.NextPath;
			if (ReferenceEquals(path.PathValue, "Unknown")) {
				return new NavigationPath("Unknown");
			}
			string fullName = string.Empty;
			string currentObjectType = string.Empty;
			ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(dataConnection.Provider).Resolve<ISchemaObjectNameConverter>();
			do {
				string newObjectType = path.PathValue.ToString();
				if (IsSubObjectType(newObjectType, currentObjectType)) {
					break;
				}
				if (string.IsNullOrEmpty(fullName)) {
					fullName = nameConverter.Validate(path.NextPath.PathValue.ToString(), ValidateOptions.PartialQualifiedName | ValidateOptions.QuoteIfNeeded);
				}
				else {
					fullName = nameConverter.Build(fullName, nameConverter.Validate(path.NextPath.PathValue.ToString(), ValidateOptions.PartialQualifiedName | ValidateOptions.QuoteIfNeeded));
				}

				path = path.NextPath.NextPath;
				if (path == null && IsContainerObjectType(newObjectType))
				{
					return new NavigationPath("Unknown");
				}
				currentObjectType = newObjectType;
			}
			while (path != null);

			factoryId = dataConnection.Factory.ObjectEditorFactoryId;
			objectType = DocumentUtils.GenerateObjectMoniker(fullName, currentObjectType, dataConnection.DataConnection);
			IDbObject dbObject = CreateDbObject(objectType, dataConnection, nameConverter);
			if (dbObject == null || dbObject.ObjectType == "Unknown") {
				return new NavigationPath("Unknown");
			}
			// For an owned object, the moniker is replaced with the owner's so the owner's editor
			// opens, while the returned path still points at the nested element.
			if (dbObject.OwnerObject != null) {
				dbObject = dbObject.OwnerObject;
				objectType = DocumentUtils.GenerateObjectMoniker(dbObject.FullName, dbObject.ObjectType, dataConnection.DataConnection);
			}
			return path;
		}

		/// <summary>
		/// Splits the moniker using the provider's identifier quotes, then uses part 1 as the type
		/// and part 0 as the only name. Any exception from creation yields null, which ProcessPath
		/// reports as Unknown.
		/// </summary>
		static IDbObject CreateDbObject(string moniker, IDataConnectionSupport connectionSupport, ISchemaObjectNameConverter nameConverter) {
			string[] monikerParts = DocumentUtils.SplitMoniker(moniker, nameConverter.IdentQuoteBegin, nameConverter.IdentQuoteEnd);
			IDbObject dbObject = null;
			try {
				dbObject = connectionSupport.CreateObjectByType(monikerParts[1], true, true, false, null, new string[] { monikerParts[0] });
			}
			catch (Exception) {
			}

			return dbObject;
		}

		/// <summary>
		/// If no editor opens, the result is Undefined, or NavigationBlocked when the
		/// DbObjectEditors feature is unavailable. Script mode only places the caret. Otherwise a
		/// navigable document is offered the leftover path, then a General path; failing both, the
		/// result is OK only when the Code view is a text editor.
		/// </summary>
		private static NavigationResult NavigateInternal(NavigationPath path, EventHandler<NavigationResultEventArgs> callback, string objectType, bool codeMode, Guid factoryId) {
			string viewName = codeMode ? "Code" : string.Empty;
			IDocumentWindow navigateWindow = null;
			try {
				navigateWindow = ServiceManager.UIShell.OpenEditor(objectType, viewName, factoryId, null, null, null, true);
			}
			catch (NotImplementedException) {
				return new NavigationResult(NavigationStatus.Undefined);
			}
			if (navigateWindow == null) {
				if (ServiceManager.Features.IsAvailable("DbObjectEditors")) {
					return new NavigationResult(NavigationStatus.Undefined);
				}
				else {
					return new NavigationResult(NavigationStatus.NavigationBlocked);
				}
			}
			if (codeMode) {
				ITextEditor textEditor = navigateWindow.Document.Views["Code"].Control as ITextEditor;
				if (textEditor != null) {
					textEditor.CaretPosition = (Point)path.NextPath.PathValue;
					return new NavigationResult(NavigationStatus.OK);
				}
				else {
					return new NavigationResult(NavigationStatus.Undefined);
				}
			}
			INavigable navigable = navigateWindow.Document as INavigable;
			if (navigable != null) {
				if (path != null && navigable.IsPathSupported(path)) {
					return navigable.Navigate(path, callback);
				}
				NavigationPath generalPath = new NavigationPath("General");
				if (navigable.IsPathSupported(generalPath)) {
					return navigable.Navigate(generalPath, callback);
				}
				if (navigateWindow.Document.Views["Code"].Control is ITextEditor) {
					return new NavigationResult(NavigationStatus.OK);
				}
				else {
					return new NavigationResult(NavigationStatus.Undefined);
				}
			}
			return new NavigationResult(NavigationStatus.OK);
		}
	}
}
