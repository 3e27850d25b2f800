/*
 * Resolves a navigation path to an open editor, either at a caret position in a script or at a
 * database object on a server connection. IsPathSupported accepts only the two root values that
 * Navigate branches on. Navigate walks the rest of the path, builds an object moniker and opens
 * the editor through the UI shell. For server objects, it hands any unused tail of the path to the
 * opened document when that document is itself navigable. Most lookup failures return
 * ObjectNotFound instead of throwing.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.SytaTor;

namespace App.Navigation
{
    // Navigates to database objects and script locations
    internal class DbObjectNavigator : INavigable
    {
        /// <summary>
        /// Only the root segment's text is compared, so Navigate still relies on the rest of the
        /// path having the shape that root implies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean IsPathSupported(NavigationPath path)
        {
            String str1 = path.PathValue.ToString();
            return (str1 == "NavigationRoot.ScriptDbObject" || str1 == "NavigationRoot.ServerDbObject");
        }

        /// <summary>
        /// These types cannot be opened on their own: Navigate rejects a path whose last type
        /// segment is one of them, for example a path ending in Schema, dbo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean IsNonNavigableObjectType(String objectType)
        {
            return objectType == "Database" || objectType == "Schema" || objectType == "User" || objectType == "ApplicationRole" || objectType == "DatabaseRole";
        }

        /// <summary>
        /// Name building stops at a Column, or at any segment that follows a Package or
        /// PackageBody, and that segment is left for the opened document to navigate within.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Boolean IsObjectPathEnd(String objectType, String previousObjectType)
        {
            return objectType == "Column" || previousObjectType == "Package" || previousObjectType == "PackageBody";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NavigationResult Navigate(NavigationPath path, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback)
        {
            String moniker = String.Empty;
            Boolean flag1 = path.PathValue.ToString() == "NavigationRoot.ScriptDbObject";
            Guid editorId = Guid.Empty;
            if (flag1)
            {
                // A script path is laid out as root, moniker, caret Point: after this step path
                // sits on the moniker, and path.NextPath holds the Point that is read at the end.
                path = path.NextPath;
                moniker = path.PathValue.ToString();
            }
            else
            {
                // The connection segment may carry the connection support object itself or only
                // its connection string. A string is matched against each registered connection,
                // and the first equal one wins.
                IDataConnectionSupport support1 = path.NextPath.PathValue as IDataConnectionSupport;
                if (support1 == null)
                {
                    IDataConnection connection1 = null;
                    IDataConnectionService service1 = ServiceManager.GetService<IDataConnectionService>();
                    foreach (IDataConnection connection2 in service1)
                    {
                        if (connection2.ConnectionSupport.ConnectionString == path.NextPath.PathValue.ToString())
                        {
                            connection1 = connection2;
                            break;
                        }
                    }
                    if (connection1 != null)
                    {
                        support1 = connection1.ConnectionSupport;
                    }
                }
                if (support1 == null)
                {
                    return new NavigationResult(NavigationStatus.ObjectNotFound);
                }
                // Skipping the root and connection segments leaves path on the first type segment;
                // from here segments come in type/name pairs.
                path = path.NextPath.NextPath;
                // string.Equals(object) is true only when PathValue is the string itself, so an
                // Unknown marker ends the lookup.
                if ("Unknown".Equals(path.PathValue))
                {
                    return new NavigationResult(NavigationStatus.ObjectNotFound);
                }
                editorId = support1.Factory.EditorFactoryId;
                String str2 = String.Empty;
                String str3 = String.Empty;
                var s1 = ServiceManager.GetContainer(support1.Provider).Resolve<ISchemaObjectNameConverter>();
                // Each pass reads a type and its name, validates the name and appends it to str2.
                // Example: Schema, dbo, Table, Orders, Column, Id builds dbo then Orders, sets
                // str3 to Table, and breaks at Column with path left on the Column segment.
                while (path != null)
                {
                    String str4 = path.PathValue.ToString();
                    if (IsObjectPathEnd(str4, str3))
                    {
                        break;
                    }
                    if (String.IsNullOrEmpty(str2))
                    {
                        str2 = s1.Validate(path.NextPath.PathValue.ToString(), ValidateOptions.Name | ValidateOptions.ValidateKeywords);
                    }
                    else
                    {
                        str2 = s1.Build(
                            str2,
                            s1.Validate(path.NextPath.PathValue.ToString(), ValidateOptions.Name | ValidateOptions.ValidateKeywords)
                        );
                    }
                    path = path.NextPath.NextPath;
                    // A path that runs out on a container type such as Schema names nothing that
                    // can be opened.
                    if (path == null && this.IsNonNavigableObjectType(str4))
                    {
                        return new NavigationResult(NavigationStatus.ObjectNotFound);
                    }
                    str3 = str4;
                }
                // The moniker comes from the accumulated name and the last type consumed. It is
                // split with the provider's identifier quote characters, and the second part goes
                // in as the first argument and the first part as the last.
                moniker = DocumentUtils.GenerateObjectMoniker(str2, str3, support1.DataConnection);
                string[] monikerParts = DocumentUtils.SplitMoniker(moniker, s1.IdentQuoteBegin, s1.IdentQuoteEnd);
                IDbObject object1 = null;
                // Any exception while creating the object is swallowed and handled like a missing
                // object.
                try
                {
                    object1 = support1.CreateObjectByType(
                        monikerParts[1],
                        true,
                        true,
                        false,
                        null,
                        monikerParts[0]
                    );
                }
                catch (Exception)
                {
                }
                if (object1 == null)
                {
                    return new NavigationResult(NavigationStatus.ObjectNotFound);
                }
                // A child object is opened through its owner's editor, so the moniker is rebuilt
                // from the owner.
                if (object1.OwnerObject != null)
                {
                    object1 = object1.OwnerObject;
                    moniker = DocumentUtils.GenerateObjectMoniker(
                        object1.FullName,
                        object1.ObjectType,
                        support1.DataConnection
                    );
                }
            }
            // Scripts open in their Code view with Guid.Empty as editor id; server objects use the
            // default view and their connection's editor factory id.
            var viewName = flag1 ? "Code" : String.Empty;
            IDocumentWindow document1 = null;
            try
            {
                document1 = ServiceManager.UIShell.OpenEditor(
                    moniker,
                    viewName,
                    editorId, null, null, null
                );
            }
            catch (NotImplementedException)
            {
                return new NavigationResult(NavigationStatus.ObjectNotFound);
            }
            if (document1 == null)
            {
                return new NavigationResult(NavigationStatus.ObjectNotFound);
            }
            if (flag1)
            {
                ITextEditor editor1 = document1.Document.Views["Code"].Control as ITextEditor;
                if (editor1 != null)
                {
                    // This reads the Point segment that follows the moniker; the cast throws if
                    // that segment holds anything else.
                    editor1.CaretPosition = (Point)path.NextPath.PathValue;
                    return new NavigationResult(NavigationStatus.Success);
                }
                return new NavigationResult(NavigationStatus.ObjectNotFound);
            }
            // Here path is either null or the segment where the walk broke off. The document tries
            // that tail first, then a General page, then a Code view. A document that is not
            // navigable counts as success once it is open.
            INavigable navigable1 = document1.Document as INavigable;
            if (navigable1 != null)
            {
                if (path != null && navigable1.IsPathSupported(path))
                {
                    return navigable1.Navigate(path, navigationCompletedAsyncCallback);
                }
                NavigationPath path1 = new NavigationPath("General");
                if (navigable1.IsPathSupported(path1))
                {
                    return navigable1.Navigate(path1, navigationCompletedAsyncCallback);
                }
                // Success in this case leaves the caret wherever the editor placed it.
                ITextEditor editor2 = document1.Document.Views["Code"].Control as ITextEditor;
                if (editor2 != null)
                {
                    return new NavigationResult(NavigationStatus.Success);
                }
                return new NavigationResult(NavigationStatus.ObjectNotFound);
            }
            else
            {
                return new NavigationResult(NavigationStatus.Success);
            }
        }
    }
}
