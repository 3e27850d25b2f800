/*
 * Drives an alias rename. RenameAlias resolves the declaration at a caret position through the
 * declaration repository and rejects anything that is not an alias, a CTE table or a CTE column
 * alias. It then collects the declaration and its references as refactor items with text
 * addresses, and passes them to the view for options, preview and replacement. View does all user
 * interaction and must be assigned before RenameAlias or Dispose, because the constructor never
 * sets it.
 */
using System;
using System.Windows.Forms;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Search;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
    public class Refactoring : IDisposable
    {
        private IDeclarationResolver _declarationResolver;
        private bool _disposed;
        private IZalbeLiaWindowHost _host;
        private IZalbeLiaEnvironmentDescriptor _environment;
        private IRefactoringView _view;
        private IIocContainer _container;
        private IDeclaration _declaration;
        private IReference _reference;

        public Refactoring (IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment)
        {
            Guard.ArgumentNotNull (host, "host");
            Guard.ArgumentNotNull (environment, "environment");
            Host = host;
            Environment = environment;
            // The container is chosen by the environment's factory id, and the resolver taken from
            // it is kept for position searches.
            Container = ServiceManager.GetContainer (environment.FactoryId);
            _declarationResolver = Container.Resolve<IDeclarationResolver>(environment);
        }

        public IZalbeLiaWindowHost Host
        {
            get { return _host; }
            private set { _host = value; }
        }

        public IZalbeLiaEnvironmentDescriptor Environment
        {
            get { return _environment; }
            private set { _environment = value; }
        }

        public IRefactoringView View
        {
            get { return _view; }
            set { _view = value; }
        }

        public IIocContainer Container
        {
            get { return _container; }
            private set { _container = value; }
        }

        public IDeclaration Declaration
        {
            get { return _declaration; }
            private set { _declaration = value; }
        }

        public IReference Reference
        {
            get { return _reference; }
            private set { _reference = value; }
        }

        /// <summary>
        /// Searches only the active scope. Because the method is static, it resolves its own
        /// resolver from the passed container.
        /// </summary>
        private static System.Collections.Generic.IList<IReference> GetDeclarationLocations (IIocContainer container, IZalbeLiaEnvironmentDescriptor environment, IDeclaration declaration)
        {
            IDeclarationResolver declarationResolver = container.Resolve<IDeclarationResolver>(environment);
            ReferenceSearchStrategy searchStrategy = new ReferenceSearchStrategy (declaration, declarationResolver);
            IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
            var searchResult = repository.GetDeclarations (searchStrategy, new System.Collections.Generic.List<string>(){environment.ActiveScope});
            return searchResult.Result;
        }

        /// <summary>
        /// Returns true once a declaration result is ready, and false if the object is disposed or
        /// the progress dialog closes without OK. With incomplete info it asks the repository to
        /// load more and to rerun this search at the same position, then waits in the modal
        /// progress dialog. When a later run finds complete info, it stores Declaration and calls
        /// HideProgress, which closes the dialog with OK.
        /// </summary>
        private bool ResolveReferences (System.Drawing.Point position)
        {
            if (_disposed)
                return false;
            IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
            IDefaultNameMap defaultOwners = Environment.GetDefaultOwners (position);
            DeclarationByPositionSearchStrategy searchStrategy = new DeclarationByPositionSearchStrategy (position, _declarationResolver, defaultOwners);
            System.Collections.Generic.List<string> monikers = new System.Collections.Generic.List<string>{Environment.ActiveScope};
            var searchResult = repository.GetDeclarations (searchStrategy, monikers);
            bool showProgress = true;

            if (searchResult.IncompleteInfo.IsIncomplete)
            {
                repository.LoadUp(searchResult, list => ResolveReferences (position));
                showProgress = View.ShowProgress();
            }
            else
            {
                Declaration = searchResult.Result;
                View.HideProgress();
            }
            return showProgress;
        }

        private static RefactorAddress GetTextAddress (IScriptLocation location)
        {
            RefactorAddress address = new RefactorAddress (location.Moniker, location.Span);
            IDocument refDoc = ServiceManager.Documents.FindDocument (location.Moniker);

            if (refDoc != null)
            {
                address.EditorFactoryId = refDoc.EditorFactoryId;
                address.DocumentView = refDoc.Window.ActiveView.Name;

                ITextEditor editor = refDoc.Window.ActiveView.Control as ITextEditor;

                if (editor == null)
                {
                    ITextEditSupport textEditSupport = refDoc.Window.ActiveView.Control as ITextEditSupport;
                    if (textEditSupport != null)
                        editor = textEditSupport.Editor;
                }

                if (editor != null)
                {
                    System.Drawing.Point start = location.Span.Start;
                    address.StartOffset = editor.LineColumnToOffset (start.Y, start.X);
                    System.Drawing.Point end = location.Span.End;
                    address.EndOffset = editor.LineColumnToOffset (end.Y, end.X);
                }
            }
            return address;
        }

        private static void AddRefactoringItem (System.Collections.Generic.IList<CodeRefactorItem> refactorItems, IDeclaration declaration)
        {
            // A declaration that does not live in a script gets no item and is left out of the
            // rename.
            if (declaration.Location.Type == LocationType.Script)
            {
                RefactorAddress address = GetTextAddress ((IScriptLocation)declaration.Location);
                CodeRefactorItem codeRefactorItem = new CodeRefactorItem (declaration, address);
                refactorItems.Add (codeRefactorItem);
            }
        }

        private static void AddRefactoringItems (IIocContainer container, IZalbeLiaEnvironmentDescriptor environment, System.Collections.Generic.IList<CodeRefactorItem> refactorItems, IDeclaration declaration)
        {
            var references = GetDeclarationLocations (container, environment, declaration);

            // Each reference location is cast to IScriptLocation with no type check, so every
            // found reference must be a script location.
            foreach (IReference reference in references)
            {
                RefactorAddress address = GetTextAddress ((IScriptLocation)reference.Location);
                CodeRefactorItem codeRefactorItem = new CodeRefactorItem (reference, address);
                refactorItems.Add (codeRefactorItem);
            }
        }

        /// <summary>
        /// Builds two parallel lists, one address and one copy of the new name for each item still
        /// marked for renaming. Entry i in each list describes one replacement.
        /// </summary>
        private static void ReplaceNames (System.Collections.Generic.IList<CodeRefactorItem> items, string newName)
        {
            System.Collections.Generic.List<ITextAddress> candidates = new System.Collections.Generic.List<ITextAddress>(items.Count);
            System.Collections.Generic.List<string> searchTexts = new System.Collections.Generic.List<string>(items.Count);
            System.Collections.Generic.HashSet<string> documentBuffers = new System.Collections.Generic.HashSet<string>();

            foreach (CodeRefactorItem item in items)
            {
                if (item.PerformRenaming)
                {
                    candidates.Add (item.Address);
                    searchTexts.Add (newName);
                    documentBuffers.Add (item.Address.Moniker);
                }
            }
            FindReplaceUtils.ReplaceInFiles (candidates, searchTexts, false, false);
        }

        /// <summary>
        /// Null options mean the rename form was not confirmed, and nothing changes. The
        /// declaration goes in before its references, so it is the first item in the preview.
        /// </summary>
        private void PerformRenaming ()
        {
            RenameOptions options = View.GetRenameOptions();

            if (options != null)
            {
                System.Collections.Generic.List<CodeRefactorItem> refactorItems = new System.Collections.Generic.List<CodeRefactorItem>();
                AddRefactoringItem (refactorItems, Declaration);
                AddRefactoringItems (Container, Environment, refactorItems, Declaration);

                if (View.PreviewRenamings (options, refactorItems))
                    ReplaceNames (refactorItems, options.NewName);
            }
        }

        private bool IsCteRenameSymbol (IDeclaration symbol)
        {
            // Walks the reference chain until one points at a column alias. For A to B to column
            // alias C: at A, B is no alias; at B, C is, so symbol becomes C and the result is
            // true.
            for (IDeclarationReference reference = symbol as IDeclarationReference; reference != null; reference = reference.ReferencedDeclaration as IDeclarationReference)
            {
                if (reference.ReferencedDeclaration != null && reference.ReferencedDeclaration.Type == DeclarationType.ColumnAlias)
                {
                    symbol = reference.ReferencedDeclaration;
                    break;
                }
            }
            return symbol != null && symbol.Type == DeclarationType.ColumnAlias;
        }

        /// <summary>
        /// True for every symbol except an alias, a CTE table or a CTE column alias.
        /// </summary>
        private bool NotSupportedSymbol(IDeclaration symbol)
        {
            return symbol.Type != DeclarationType.Alias && symbol.Type != DeclarationType.CteTable && !IsCteRenameSymbol (symbol);
        }

        /// <summary>
        /// The checks run in order: a cancelled or disposed resolve gives Canceled, an unsupported
        /// symbol gives NoSymbol, a missing declaration gives NoDefinition. Only otherwise does the
        /// rename run. The final message call runs in every case.
        /// </summary>
        public void RenameAlias (System.Drawing.Point position)
        {
            RefactoringResult refactoringResult = RefactoringResult.Successful;

            if (!ResolveReferences (position))
                refactoringResult = RefactoringResult.Canceled;
            else if ((Reference == null && Declaration == null) || NotSupportedSymbol (Declaration))
                refactoringResult = RefactoringResult.NoSymbol;
            else if (Declaration == null)
                refactoringResult = RefactoringResult.NoDefinition;
            else
                PerformRenaming ();

            View.ShowFinalMessage (refactoringResult);
        }

        public static IDeclaration FindDeclaration (string newName, IDeclaration declaration)
        {
            NameSearchStrategy searchStrategy = new NameSearchStrategy (newName, declaration);
            IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
            // The name is searched only in the document holding the passed declaration.
            var searchResult = repository.GetDeclarations (searchStrategy, new System.Collections.Generic.List<string>{declaration.Location.Moniker});
            return searchResult.Result;
        }

        /// <summary>
        /// A name the converter reports as quoted is returned unchanged. Otherwise it is validated
        /// with forced quoting when QuoteIdentifiers is Allways, and with the generic mask in every
        /// other case.
        /// </summary>
        public string ValidateAlias (string alias, ISchemaObjectNameConverter nameConverter)
        {
            string validName = alias;

            if (!nameConverter.IsQuoted (alias))
            {
                ZalbeLiaOptionGroup options = this.Container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
                ValidateOptions validateOptions = options.QuoteIdentifiers == QuoteCondition.Allways ? ValidateOptions.Quote : ValidateOptions.GenericMask;
                validName = nameConverter.Validate (alias, validateOptions);
            }
            return validName;
        }

        /// <summary>
        /// The disposed flag is set before the view goes, so a repository callback that reenters
        /// ResolveReferences stops at its first check.
        /// </summary>
        public void Dispose ()
        {
            _disposed = true;
            View.Dispose ();
        }
    }
}
