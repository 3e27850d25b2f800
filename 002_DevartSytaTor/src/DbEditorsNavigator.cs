using System;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor
{
    /// <summary>
    /// Represents navigator for navigate to subitem at Object Tree (Script Source Code)
    /// </summary>
    internal class DbEditorsNavigator : INavigable
    {
        public bool IsPathSupported(NavigationPath path)
        {
            var pathValue = path.PathValue.ToString();
            // Only these two roots are handled. ScriptDbObject leads to a position in source code,
            // and ServerDbObject leads to an object on a server.
            return pathValue == "NavigationRoot.ScriptDbObject" || pathValue == "NavigationRoot.ServerDbObject";
        }

        /// <summary>
        /// Method to check if type is simple type
        /// </summary>
        /// <param name="type">type name</param>
        /// <returns>true if type is simple type</returns>
        private bool IsSimpleType(string type)
        {
            // These object types are valid only as containers. A path that ends on one of them has
            // no editor to open.
            return (type == "Database" || type == "Schema" || type == "User"
                || type == "ApplicationRole" || type == "DatabaseRole");
        }

        /// <summary>
        /// Method to check if types requires editor with tabs
        /// </summary>
        /// <param name="type">type for navigate</param>
        /// <param name="parentType">parent object type to navigate</param>
        /// <returns>true if editor with tabs required for type and parenttype</returns>
        private bool IsSpecifiedType(string type, string parentType)
        {
            // A Column, or any child of a package, is opened through the owning object's tabbed
            // editor. The walk stops here and the rest of the path goes to that editor.
            return (type == "Column" || parentType == "Package" || parentType == "PackageBody");
        }

        public NavigationResult Navigate(NavigationPath path, EventHandler<NavigationResultEventArgs> handler)
        {
            var subitem = string.Empty;
            // A script path is the root, then the moniker, then a Point caret position.
            bool isSourceOnly = path.PathValue.ToString() == "NavigationRoot.ScriptDbObject";
            Guid factoryId = Guid.Empty;
            if (isSourceOnly)
            {
                path = path.NextPath;
                subitem = path.PathValue.ToString();
            }
            else
            {
                path = TryFindServerDbObject(path, ref subitem, ref factoryId);
                // The "Unknown" sentinel path signals an object that cannot be resolved.
                if((path != null) && ((path.PathValue as string) == "Unknown"))
                {
                    return new NavigationResult(NavigationStatus.Error);
                }
            }
            return TryOpenEditor(path, handler, subitem, isSourceOnly, factoryId);
        }

        /// <summary>
        /// Method to find IDbObject using path and gets navigation path to navigate to it
        /// </summary>
        /// <param name="path">navigation path pointed to object</param>
        /// <param name="subitem">name of object</param>
        /// <param name="factoryId">object factory id</param>
        /// <returns>navigation path to navigate to object</returns>
        private NavigationPath TryFindServerDbObject(NavigationPath path, ref string subitem, ref Guid factoryId)
        {
            NavigationPath newpath = path;
            // The item after the root is either a connection support object or a connection string
            // that is looked up in the open connections.
            IDataConnectionSupport dataSupport = newpath.NextPath.PathValue as IDataConnectionSupport;
            if (dataSupport == null)
                dataSupport = FindConnectionSupport(newpath);
            if (dataSupport == null)
            {
                return new NavigationPath("Unknown");
            }
            // The path then alternates type and name nodes. Each loop pass consumes one pair and
            // builds a qualified name, for example schema then table.
            newpath = newpath.NextPath.NextPath;
            if ((newpath.PathValue as string) == "Unknown")
            {
                return new NavigationPath("Unknown");
            }
            string itemname = string.Empty;
            string lasttype = string.Empty;
            var nameConverter = ServiceManager.GetContainer(dataSupport.Provider)
                .Resolve<ISchemaObjectNameConverter>();
            while (newpath != null)
            {
                string currentType = newpath.PathValue.ToString();
                if (IsSpecifiedType(currentType, lasttype))
                    break;
                if (String.IsNullOrEmpty(itemname))
                {
                    itemname = nameConverter.Validate(newpath.NextPath.PathValue.ToString(), ValidateOptions.Default);
                }
                else
                {
                    itemname = nameConverter.Build(new[]
                        {
                            itemname,
                            nameConverter.Validate(newpath.NextPath.PathValue.ToString(), ValidateOptions.Default)
                        });
                }
                newpath = newpath.NextPath.NextPath;
                if (newpath == null && IsSimpleType(currentType))
                {
                    return new NavigationPath("Unknown");
                }
                lasttype = currentType;
            }
            factoryId = dataSupport.Factory.ObjectEditorFactoryId;
            subitem = DocumentUtils.GenerateObjectMoniker(itemname, lasttype, dataSupport.DataConnection);
            var dbObject = CreateDbObject(subitem, dataSupport, nameConverter);
            if (dbObject == null || dbObject.ObjectType == "Unknown")
                    return new NavigationPath("Unknown");

            // Child objects are opened in their owner's editor, so the moniker is rebuilt for the
            // owner.
            var owner = dbObject.OwnerObject;
            if (owner != null)
            {
                dbObject = owner;
                subitem = DocumentUtils.GenerateObjectMoniker(dbObject.FullName, dbObject.ObjectType, dataSupport.DataConnection);
            }
            // Returns the remainder of the path after the stopping type, or null. The opened
            // editor uses it to go to the subitem.
            return newpath;
        }

        /// <summary>
        /// Method to create IDbObject by object moniker
        /// </summary>
        /// <param name="subitem">object moniker</param>
        /// <param name="dataSupport">connection support</param>
        /// <param name="nameConverter">ISchemaObjectNameConverter</param>
        /// <returns>IDbObject if he in connection support</returns>
        private static IDbObject CreateDbObject(string subitem, IDataConnectionSupport dataSupport, ISchemaObjectNameConverter nameConverter)
        {
            // Element 0 of the split moniker is the object name and element 1 is its type.
            string[] splittedMoniker = DocumentUtils.SplitMoniker(subitem, nameConverter.IdentQuoteBegin, nameConverter.IdentQuoteEnd);
            IDbObject dbObject = null;
            try
            {
                dbObject = dataSupport.CreateObjectByType(splittedMoniker[1],
                            true,
                            true,
                            false,
                            null, new[] { splittedMoniker[0] });
            }
            catch (Exception)
            {
            }
            return dbObject;
        }

        /// <summary>
        /// Method to find IDataConnectionSupport from navigation path which contains connection string
        /// </summary>
        /// <param name="path">navigation path</param>
        /// <returns>IDataConnectionSupport</returns>
        private static IDataConnectionSupport FindConnectionSupport(NavigationPath path)
        {
            var connectionService = ServiceManager.GetService<IDataConnectionService>();
            foreach (IDataConnection connection in connectionService)
            {
                // Matching requires an exact, case-sensitive connection string comparison.
                if (connection.ConnectionSupport.ConnectionString == path.NextPath.PathValue.ToString())
                {
                    return connection.ConnectionSupport;
                }
            }
            return null;
        }

        /// <summary>
        /// Method try to open editor and return navigation result
        /// </summary>
        /// <param name="subitem">subitem name at editor</param>
        /// <param name="path">navigate path</param>
        /// <param name="handler">event handler for navigate</param>
        /// <param name="isSourceOnly">is ref to source or messages</param>
        /// <param name="factoryId">factory id for editor</param>
        /// <returns>navigation result</returns>
        private static NavigationResult TryOpenEditor(NavigationPath path, EventHandler<NavigationResultEventArgs> handler, string subitem, bool isSourceOnly, Guid factoryId)
        {
            string viewName = isSourceOnly ? "Code" : string.Empty;
            IDocumentWindow editor = null;
            NavigationResult result;
            try
            {
                // open editor
                editor = ServiceManager.UIShell.OpenEditor(subitem, viewName, factoryId, null, null, null, true);
            }
            catch (NotImplementedException)
            {
                result = new NavigationResult(NavigationStatus.Error);
                NavigationResult argsResult = result;
                return argsResult;
            }
            if (editor == null)
            {
                // A null editor means an error when object editors are available. Otherwise it
                // means the feature is not licensed.
                result = ServiceManager.Features.IsAvailable("DbObjectEditors")
                    ? new NavigationResult(NavigationStatus.Error)
                    : new NavigationResult(NavigationStatus.FeatureNotAvailable);
                NavigationResult argsResult = result;
                return argsResult;
            }
            // navigate to subitem at current active view, can be for next document
            if (isSourceOnly)
            {
                var view = editor.Document.Views["Code"].Control as ITextEditor;
                if (view != null)
                {
                    // The node after the moniker must hold a boxed Point, or the unboxing throws.
                    view.CaretPosition = (Point)path.NextPath.PathValue;
                    return new NavigationResult(NavigationStatus.Success);
                }
                else
                    return new NavigationResult(NavigationStatus.Error);
            }
            var nextNavigable = editor.Document as INavigable;
            if (nextNavigable != null)
            {
                if(path != null && nextNavigable.IsPathSupported(path))
                    return nextNavigable.Navigate(path, handler);
                else
                {
                    // When the remaining path is not understood, the editor falls back to its
                    // "General" view. Failing that, success is reported if a code view exists.
                    var newpath = new NavigationPath("General");
                    if (nextNavigable.IsPathSupported(newpath))
                    {
                        return nextNavigable.Navigate(newpath, handler);
                    }
                    else
                    {
                        var view = editor.Document.Views["Code"].Control as ITextEditor;
                        if (view != null)
                            return new NavigationResult(NavigationStatus.Success);
                        else
                            return new NavigationResult(NavigationStatus.Error);
                    }
                }
            }
            else
                return new NavigationResult(NavigationStatus.Success);
        }
    }
}
