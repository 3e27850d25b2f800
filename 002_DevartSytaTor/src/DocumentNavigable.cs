/*
 * Opens a database object's editor from a navigation path and passes the rest of the path on to
 * that editor. A script path is the root, then a moniker node, then a caret Point node. A server
 * path is the root, then a connection node, then alternating type and name nodes. ServerNavigation
 * folds the type/name pairs into one object name, builds a moniker and returns the unused tail.
 * The static Navigate then opens the editor and either sets the caret or delegates to the opened
 * document.
 */
using System;
using System.Collections;
using Devart.Shell;

namespace Devart.SytaTor
{
	internal class DocumentNavigable : INavigable
	{
		public bool IsPathSupported(NavigationPath path)
		{
			string pathValue = path.PathValue.ToString();
			return (pathValue == "NavigationRoot.ScriptDbObject"
				|| pathValue == "NavigationRoot.ServerDbObject");
		}
		bool IsNotSupportedEditors(string pathValue)
		{
			return pathValue == "Database" || pathValue == "Schema" || pathValue == "User" || pathValue == "ApplicationRole" || pathValue == "DatabaseRole";
		}
		/// <summary>
		/// A Column node, or any node whose parent is a package or package body, ends the folding;
		/// the object folded so far is opened and the remaining nodes are left for its editor.
		/// </summary>
		bool StopProcessing(string objectType, string parentType)
		{
			return objectType == "Column" || parentType == "Package" || parentType == "PackageBody";
		}
		public NavigationResult Navigate(NavigationPath path, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback)
		{
			string moniker = string.Empty;
			bool scriptNavigation = path.PathValue.ToString() == "NavigationRoot.ScriptDbObject";
			Guid editorFactoryId = Guid.Empty;

			if (!scriptNavigation)
			{
				path = ServerNavigation(path, ref moniker, ref editorFactoryId);
                // ServerNavigation returns an "Unknown" path on failure and null when every node
                // was consumed, so null is tested first; the comparison is by reference and
                // matches the interned literal that the helper returns.
                if (path != null && path.PathValue == (object)"Unknown")
				{
					return new NavigationResult(NavigationStatus.Failure);
				}					
			}
			else
			{
				// The node after the root holds the moniker; the node after that, the caret
				// position, is read later by the static Navigate.
				path = path.NextPath;
				moniker = path.PathValue.ToString();
			}
			
			return Navigate(path, navigationCompletedAsyncCallback, moniker, scriptNavigation, editorFactoryId);
		}

		private NavigationPath ServerNavigation(NavigationPath initialPath, ref string moniker, ref Guid editorFactoryId)
		{
			NavigationPath path = initialPath;
			// The connection node holds either the connection support object itself or a
			// connection string, which GetConnectionSupport matches against the open connections.
			IDataConnectionSupport connectionSupport = path.NextPath.PathValue as IDataConnectionSupport;
			if (connectionSupport == null)
				connectionSupport = GetConnectionSupport(path);
			if (connectionSupport == null)
				return new NavigationPath("Unknown");

			path = path.NextPath.NextPath;
			if (path.PathValue == (object)"Unknown")
				return new NavigationPath("Unknown");
			
			string objectName = string.Empty;
			string prevType = string.Empty;
			ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(connectionSupport.Provider).Resolve<ISchemaObjectNameConverter>();

			// Example with Table, dbo.T, Column, C1 after the connection: the first pass sets
			// objectName to the validated dbo.T, advances to Column and records Table. The second
			// pass stops on Column, so the moniker names a Table dbo.T and the returned path
			// starts at Column.
			while (path != null)
			{
				string type = path.PathValue.ToString();
				if (StopProcessing(type, prevType))
				{
					break;
				}
				
                if (string.IsNullOrEmpty(objectName))
                {
                    objectName =
                        nameConverter.Validate(path.NextPath.PathValue.ToString(), ValidateOptions.DefaultFull);
					
				}					
				else
				{
					objectName =
						nameConverter.Build(objectName,
						                       nameConverter.Validate(path.NextPath.PathValue.ToString(),
						                                              ValidateOptions.DefaultFull));
				}
					
				path = path.NextPath.NextPath;
				// A database, schema, user or role as the last pair fails the navigation.
				if (path == null && IsNotSupportedEditors(type))
				{
					return new NavigationPath("Unknown");
				}					
                prevType = type;
			}

			editorFactoryId = connectionSupport.Factory.ObjectEditorFactoryId;
			moniker =
				DocumentUtils.GenerateObjectMoniker(objectName, prevType, 
									   connectionSupport.DataConnection);

			IDbObject obj = GetDbObject(moniker, connectionSupport, nameConverter);
			if (obj == null)
			{
				return new NavigationPath("Unknown");
			}

			// When the found object has an owner, the owner is opened instead, and the moniker is
			// rebuilt from the owner's full name and type.
			if (obj.OwnerObject != null)
			{
				obj = obj.OwnerObject;
				moniker =
				DocumentUtils.GenerateObjectMoniker(obj.FullName, obj.ObjectType, 
									   connectionSupport.DataConnection);
			}
			
			return path;
		}

		private static IDbObject GetDbObject(string moniker, IDataConnectionSupport connectionSupport, ISchemaObjectNameConverter nameConverter)
		{

			string[] arr =
				DocumentUtils.SplitMoniker(moniker, nameConverter.IdentQuoteBegin, nameConverter.IdentQuoteEnd);
				
			IDbObject obj = null;
			// Any failure while creating the object is swallowed and yields null, which the caller
			// turns into a failed navigation.
			try
			{
				obj = connectionSupport.CreateObjectByType(arr[1], true, true, false, null, new string[] {arr[0]});
			}
			catch (Exception)
			{
			}

			return obj;
		}

		private static IDataConnectionSupport GetConnectionSupport(NavigationPath path)
		{	
			IDataConnectionService connectionService = ServiceManager.GetService<IDataConnectionService>();
			IEnumerable e = (IEnumerable)connectionService;
			foreach (IDataConnection connection in e)
			{
				if (connection.ConnectionSupport.ConnectionString == path.NextPath.PathValue.ToString())
				{
					return connection.ConnectionSupport;
				}
			}
			return null;			
		}
		
		private static NavigationResult Navigate(NavigationPath path, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback, 
			string moniker, bool scriptNavigation, Guid editorFactoryId)
		{
            string editorGuid = scriptNavigation ? "Code" : string.Empty;
			IDocumentWindow window = null;
			try
			{
				window = ServiceManager.UIShell.OpenEditor(moniker, editorGuid, editorFactoryId, null, null, null, true);
			}
			catch (NotImplementedException)
			{
				return new NavigationResult(NavigationStatus.Failure);
			}

			// With no window, the result is Failure when the ObjectEditors feature is registered
			// and Cancel otherwise.
			if (window == null)
			{
				if (((IIocContainerBuilder)ServiceManager.Container).IsRegistered<IFeature>("ObjectEditors"))
				{
					return new NavigationResult(NavigationStatus.Failure);
				}
				
				return new NavigationResult(NavigationStatus.Cancel);
			}

			if (scriptNavigation)
			{
				ITextEditor editor = window.Document.Views["Code"].Control as ITextEditor;
				if (editor != null)
				{
					editor.CaretPosition = (System.Drawing.Point)path.NextPath.PathValue;						
					return new NavigationResult(NavigationStatus.Success);
				}
	        	return new NavigationResult(NavigationStatus.Failure);
			}

			INavigable iNavigable = window.Document as INavigable;
			if (iNavigable != null)
			{
				// A supported tail, such as a Column node, is forwarded to the document. Otherwise
				// a General path is tried, and failing that, success depends on whether the Code
				// view is a text editor.
				if (path != null && iNavigable.IsPathSupported(path))
				{
					return iNavigable.Navigate(path, navigationCompletedAsyncCallback);
				}
				else
				{
					NavigationPath generalPath = new NavigationPath("General");
					if (iNavigable.IsPathSupported(generalPath))
					{
						return iNavigable.Navigate(generalPath, navigationCompletedAsyncCallback);
					}

					if (window.Document.Views["Code"].Control is ITextEditor)
						return new NavigationResult(NavigationStatus.Success);
					else
						return new NavigationResult(NavigationStatus.Failure);
				}
			}

			return new NavigationResult(NavigationStatus.Success);
		}
	}
}
