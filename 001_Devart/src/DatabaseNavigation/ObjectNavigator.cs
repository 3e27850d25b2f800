/*
 * Resolves a navigation path to a script position or a database object and opens an editor for it.
 * A script path carries a moniker and a caret point. A server path carries a connection, given as
 * an object or as a connection string, and then pairs of node type and node name that are folded
 * into one qualified name. Navigate builds a moniker from that name and moves up to the owning
 * object when there is one. It opens the editor through the shell and then either places the caret
 * or passes the rest of the path to the opened document when that document can navigate.
 */
namespace DatabaseNavigation
{
	using System;
	using System.Drawing;

	using Devart.SytaTor;
	using Devart.Shell;
	using Devart.Shell.Utils;

	internal class ObjectNavigator : INavigable
	{
		#region INavigable Members
		/// <summary>
		/// Accepts a path only when its first value is one of the two roots that Navigate handles.
		/// </summary>
		public bool IsPathSupported(NavigationPath path)
		{
			return path.PathValue.ToString() == "NavigationRoot.ScriptDbObject" ||
				   path.PathValue.ToString() == "NavigationRoot.ServerDbObject";
		}

		bool IsCommandType(string objectType)
		{
			return (objectType == "Database" || objectType == "Schema" || objectType == "User" || objectType == "ApplicationRole" || objectType == "DatabaseRole");
		}
		/// <summary>
		/// Tested against the previous node's type as parentType: a column, or any child of a
		/// package or package body, ends name building in Navigate, so the editor opens on the
		/// enclosing object and the rest of the path is left for it.
		/// </summary>
		bool IsOwnedType(string objectType, string parentType)
		{
			return objectType == "Column" || parentType == "Package" || parentType == "PackageBody";
		}
		public NavigationResult Navigate(NavigationPath path, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback)
		{
			string monicker = string.Empty;
			bool isScriptEditor = path.PathValue.ToString() == "NavigationRoot.ScriptDbObject";
			Guid editorFactoryId = Guid.Empty;

			if (isScriptEditor)
			{
				path = path.NextPath;
				monicker = path.PathValue.ToString();
			}
			else
			{
				// The second path value is either a connection object or a connection string; a
				// string is matched against the open connections of the connection service.
				IDataConnectionSupport connection = path.NextPath.PathValue as IDataConnectionSupport;
				if (connection == null)
				{
					IDataConnection connection2 = null;
					foreach (IDataConnection contextConnection in ServiceManager.GetService<IDataConnectionService>())
					{
						if (contextConnection.ConnectionSupport.ConnectionString == path.NextPath.PathValue.ToString())
						{
							connection2 = contextConnection;
							break;
						}
					}
					if (connection2 != null)
						connection = connection2.ConnectionSupport;
				}
				if (connection == null)
					return new NavigationResult(NavigationStatus.Failed);

				// Skip the root and the connection; from here the path alternates node type and
				// node name.
				path = path.NextPath.NextPath;

				if ("Unknown".Equals(path.PathValue))
					return new NavigationResult(NavigationStatus.Failed);
				editorFactoryId = connection.Factory.EditorFactoryId;

				string fullName = string.Empty;
				string objectType = string.Empty;
				ISchemaObjectNameConverter converter = ServiceManager.GetContainer(connection.Provider).Resolve<ISchemaObjectNameConverter>();
				while (path != null)
				{
					string nodeType = path.PathValue.ToString();
					if (IsOwnedType(nodeType, objectType))
					{
						break;
					}
					// Example: Schema/dbo then Table/Orders gives fullName dbo, then
					// converter.Build of dbo and Orders, with objectType ending as Table.
					if (string.IsNullOrEmpty(fullName))
						fullName = converter.Validate(path.NextPath.PathValue.ToString(), ValidateOptions.Strict | ValidateOptions.NoSchemaOnWarn | ValidateOptions.NoSchemaOnError);
					else
						fullName = converter.Build(fullName, converter.Validate(path.NextPath.PathValue.ToString(), ValidateOptions.Strict | ValidateOptions.NoSchemaOnWarn | ValidateOptions.NoSchemaOnError));
					path = path.NextPath.NextPath;
					// A path that ends on a database, schema, user or role node fails here instead
					// of opening an editor.
					if (path == null && IsCommandType(nodeType))
						return new NavigationResult(NavigationStatus.Failed);
					objectType = nodeType;
				}
				monicker = DocumentUtils.GenerateObjectMoniker(fullName, objectType, connection.DataConnection);
				string[] complexName = DocumentUtils.SplitMoniker(monicker, converter.IdentQuoteBegin, converter.IdentQuoteEnd);

				IDbObject dbParent = null;
				// Lookup errors are traced and then handled like a missing object, which returns
				// Failed.
				try
				{
					dbParent = connection.CreateObjectByType(complexName[1], true, true, false, null, complexName[0]);
				}
				catch (Exception ex)
				{
					Tracer.WriteException(ex);
				}
				if (dbParent == null)
					return new NavigationResult(NavigationStatus.Failed);
				// An object that has an owner is opened in its owner's editor, so the moniker is
				// rebuilt from the owner.
				if (dbParent.OwnerObject != null)
				{
					dbParent = dbParent.OwnerObject;
					monicker = DocumentUtils.GenerateObjectMoniker(dbParent.FullName, dbParent.ObjectType, connection.DataConnection);
				}
			}

			// Script paths ask for the code editor and keep an empty factory id; object paths pass
			// the connection's editor factory id.
			string editorCreator = isScriptEditor ? "Code" : String.Empty;
			IDocumentWindow window = null;
			try
			{
				window = ServiceManager.UIShell.OpenEditor(monicker, editorCreator, editorFactoryId, null, null, null, true);
			}
			catch (NotImplementedException)
			{
				return new NavigationResult(NavigationStatus.Failed);
			}
			// A null window with no exception is reported as Canceled, not Failed.
			if (window == null)
				return new NavigationResult(NavigationStatus.Canceled);
			if (isScriptEditor)
			{
				ITextEditor editor = window.Document.Views["Code"].Control as ITextEditor;
				if (editor != null)
				{

					// For scripts, the value after the moniker is unboxed as a Point for the
					// caret; any other value makes this cast throw.
					editor.CaretPosition = (Point)path.NextPath.PathValue;
					return new NavigationResult(NavigationStatus.Ok);
				}
				return new NavigationResult(NavigationStatus.Failed);
			}
			else
			{
				INavigable navigable = window.Document as INavigable;
				if (navigable != null)
				{
					// path is what the name loop left: null when every node was used, or the owned
					// node where it stopped.
					if (path != null && navigable.IsPathSupported(path))
						return navigable.Navigate(path, navigationCompletedAsyncCallback);

					// Otherwise try the document's General section, then accept a code view
					// without further positioning.
					NavigationPath generalSectionPath = new NavigationPath("General");
					if (navigable.IsPathSupported(generalSectionPath))
						return navigable.Navigate(generalSectionPath, navigationCompletedAsyncCallback);
					ITextEditor editor = window.Document.Views["Code"].Control as ITextEditor;
					if (editor != null)
						return new NavigationResult(NavigationStatus.Ok);
					return new NavigationResult(NavigationStatus.Failed);
				}
				// A document that cannot navigate still counts as success once its window is open.
				return new NavigationResult(NavigationStatus.Ok);
			}
		}
		#endregion
	}
}
