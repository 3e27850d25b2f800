/*
 * Keeps a thread-shared list of IError items, lets callers add, remove, sort, update and navigate
 * to them, and tells listeners about each change through events. Every change happens under the
 * list's SyncRoot lock. The event arguments are built from a snapshot taken inside that lock. The
 * event itself is not raised inline: EnqueueCall posts it through ServiceManager.SyncInvoke with
 * BeginInvoke, so handlers run later on that object's thread and see the list as it was when the
 * change was made. A subscription to IDocumentService.DocumentSaved keeps error monikers current
 * when a document is saved under a new name.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Media;
using Devart.Shell.Common;

namespace Devart.Shell
{
    internal partial class ErrorListService : IErrorListService
    {
        #region fields

        /// <summary>
        /// Error List tool window found at construction; stays null when no IWindowService exists,
        /// and SelectError then does nothing.
        /// </summary>
        private IToolWindow window;
        /// <summary>
        /// Shared state behind every public member; guarded by its own ICollection.SyncRoot, which
        /// the SyncRoot property exposes.
        /// </summary>
        private List<IError> errorList = new List<IError>();
        /// <summary>
        /// Target of every BeginInvoke in EnqueueCall, so all events and navigation run
        /// asynchronously on its thread.
        /// </summary>
        private ISynchronizeInvoke synchronizingObject;
        /// <summary>
        /// Handle from DoWhenServiceCreated; Unload disposes it.
        /// </summary>
        private IDisposable documentServiceHandler;

        #endregion

        public ErrorListService()
        {
            // TryGetService is used here rather than a required lookup, so construction still
            // succeeds without a window service.
            IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
            if (windowService != null)
                window = windowService.FindToolWindow(ShellToolWindows.ErrorList);
            // The first delegate attaches DocumentSaved once the document service exists. The
            // second delegate detaches the same handler.
            documentServiceHandler = ServiceManager.DoWhenServiceCreated<IDocumentService>(
                delegate(IDocumentService service) { service.DocumentSaved += new DocumentSavedEventHandler(DocumentSaved); },
                delegate(IDocumentService service) { service.DocumentSaved -= new DocumentSavedEventHandler(DocumentSaved); });
            synchronizingObject = ServiceManager.SyncInvoke;
        }

        public event EventHandler<ErrorListEventArgs> ErrorsAdded;
        public event EventHandler<ErrorListEventArgs> InitialSynchronize;
        public event EventHandler<ErrorListEventArgs> ErrorsChanged;
        public event EventHandler<ErrorListEventArgs> ErrorsRemoved;
        internal event EventHandler<ErrorListEventArgs> ErrorsSelected;

        #region properties

        /// <summary>
        /// Lock object for callers that read the indexer and Count together and need the list to
        /// stay unchanged between the two reads.
        /// </summary>
        public object SyncRoot
        {
            get { return ((ICollection) errorList).SyncRoot; }
        }

        public IError this[int index]
        {
            get 
            {
                lock (SyncRoot)
                {
                    return errorList[index];
                }
            }
        }

        public int Count
        {
            get
            {
                lock (SyncRoot)
                {
                    return errorList.Count;
                }
            }
        }

        public IWindow Window
        {
            get { return window; }
        }
        #endregion

        public void RequestInitialSynchronization()
        {
            lock (SyncRoot)
            {
                // The array is copied inside the lock, so a subscriber doing its first fill gets a
                // consistent set even if errors change before the queued call runs.
                IError[] currentErrors = errorList.ToArray();
                EnqueueCall(OnInitialSynchronize, new ErrorListEventArgs(currentErrors));
            }        
        }

        #region maintaining error list

        public void Add(IError error)
        {
            lock (SyncRoot)
            {
                errorList.Add(error);
                // A one-element array is built so that listeners always receive a collection,
                // whether one error or many were added.
                EnqueueCall(this.OnErrorsAdded, new ErrorListEventArgs(new IError[] { error }));
            }
        }

        public void Add(IList<IError> error)
        {
            lock (SyncRoot)
            {
                errorList.AddRange(error);
                // The incoming list is copied, so later changes to the caller's list do not alter
                // what listeners receive.
                EnqueueCall(this.OnErrorsAdded, new ErrorListEventArgs(new List<IError>(error)));
            }
        }

        public void Clear()
        {
            IList<IError> removed = new List<IError>();

            lock (SyncRoot)
            {
                // NotifyProviderOfErrorRemoval is called for each error while the lock is held and
                // before the list is emptied.
                foreach (IError error in errorList)
                    NotifyProviderOfErrorRemoval(error);

                // The snapshot is taken before Clear. If the list was already empty, no
                // ErrorsRemoved event is queued.
                removed = errorList.ToArray();
                errorList.Clear();
                if (removed.Count > 0)
                    EnqueueCall(OnErrorsRemoved, new ErrorListEventArgs(removed));
            }
        }

        public void RemoveError(IError error)
        {
            List<IError> removed = new List<IError>(1);

            lock (SyncRoot)
            {
                // The provider is notified even when the error is absent from the list. The event
                // is raised only if the error was actually removed.
                NotifyProviderOfErrorRemoval(error);

                if (errorList.IndexOf(error) >= 0)
                {
                    errorList.Remove(error);
                    removed.Add(error);
                }
                if (removed.Count > 0)
                    EnqueueCall(OnErrorsRemoved, new ErrorListEventArgs(removed));
            }
        }

        public void RemoveErrors(IErrorProvider errorProvider)
        {
            if (errorProvider == null)
                throw new ArgumentNullException("errorProvider");

            // Matches by reference identity, so a different provider instance that compares equal
            // does not match.
            RemoveErrors(delegate (IError error) { return ReferenceEquals(error.ErrorProvider, errorProvider); });
        }

        public void RemoveErrors(string moniker)
        {
            // Uses ordinal string equality, so a null moniker matches only errors whose Moniker is
            // also null.
            RemoveErrors(delegate(IError error) { return error.Moniker == moniker; });
        }

        public void RemoveErrors(Predicate<IError> criteria)
        {
            int i = 0;
            IError error;
            List<IError> removed = new List<IError>();

            lock (SyncRoot)
            {
                // i advances only when an item is kept, because RemoveAt shifts the next item into
                // slot i. Example: for [A,B,C] where A and B match, A is removed at i=0, B is
                // removed at i=0, C is kept and i becomes 1, and the loop ends. Count locks
                // SyncRoot again, which is allowed because Monitor locks are reentrant.
                while (i < Count)
                {
                    error = errorList[i];
                    if (criteria(error))
                    {
                        NotifyProviderOfErrorRemoval(error);
                        errorList.RemoveAt(i);
                        removed.Add(error);
                    }
                    else
                        i++;
                }

                if (removed.Count > 0)
                    EnqueueCall(OnErrorsRemoved, new ErrorListEventArgs(removed));
            }
        }        

        public void SortErrors(Comparison<IError> comparison)
        {
            if (errorList.Count == 0)
                return;
            lock (((ICollection)errorList).SyncRoot)
            {
                errorList.Sort(comparison);
                IList<IError> currentErrors = errorList.ToArray();
                // Listeners get no reorder event. They are sent ErrorsRemoved and then ErrorsAdded
                // with the same sorted snapshot, so they rebuild in the new order.
                EnqueueCall(OnErrorsRemoved, new ErrorListEventArgs(currentErrors));
                EnqueueCall(OnErrorsAdded, new ErrorListEventArgs(currentErrors));
            }
        }

        public void ForEach(Predicate<IError> action)
        {
            if (errorList.Count == 0)
                return;

            List<IError> updated = new List<IError>();

            lock (SyncRoot)
            {
                foreach (IError error in errorList)
                {
                    // The predicate both applies a change and reports it: returning true marks the
                    // error as changed for the ErrorsChanged event.
                    if (action(error))
                        updated.Add(error);
                }

                if (updated.Count > 0)
                    EnqueueCall(OnErrorsChanged, new ErrorListEventArgs(updated));
            }
        }

        #endregion

        public void NavigateToError(IError error)
        {
            // Navigation is queued like the events, so it runs on the synchronizing thread and may
            // open editors there.
            EnqueueCall<IError>(NavigateToErrorInternal, error);
        }

        private void NavigateToErrorInternal(IError error)
        {
            IErrorProvider errorProvider = error.ErrorProvider;
            bool hasOpenedEditor = false;
            // With no provider but a moniker, the file is opened as a text editor. If its document
            // is an IErrorProvider, that provider is attached to every error with the same
            // moniker, so later navigation skips reopening.
            if (errorProvider == null && !string.IsNullOrEmpty(error.Moniker))
            {
                IDocumentWindow window = ServiceManager.UIShell.OpenEditor(error.Moniker, "Text", error.EditorFactoryId, null, null, null, true);
                if (window != null)
                {
                    hasOpenedEditor = true;
                    errorProvider = window.Document as IErrorProvider;
                    if (errorProvider != null)
                    lock (SyncRoot)
                    {
                        for (int i = 0; i < errorList.Count; i++)
                        {
                            IError cur = errorList[i];
                            if (cur.Moniker == error.Moniker)
                                cur.ErrorProvider = errorProvider;
                        }
                    }
                }
            }

            // The message is shown only when an editor opened but no provider was found and the
            // error points at a non-empty span; otherwise nothing happens.
            if (errorProvider != null)
            {
                errorProvider.NavigateToError(error);
            }
            else if (hasOpenedEditor && !error.Span.IsEmpty)
            {
                ServiceManager.Messages.ShowError(null, ShellSR.ErrorNavigationFailed);
            }
        }

        public void SelectError(IError error)
        {
            // Selection is skipped while the tool window or its hosted control is missing, because
            // there is no view to select in.
            if (window == null || window.HostedControl == null)
                return;
            EnqueueCall(OnErrorsSelected, new ErrorListEventArgs(new IError[] { error }));
        }

        private void OnInitialSynchronize(ErrorListEventArgs e)
        {
            if (InitialSynchronize != null)
                InitialSynchronize(this, e);
        }

        private void OnErrorsAdded(ErrorListEventArgs e)
        {
            if (ErrorsAdded != null)
                ErrorsAdded(this, e);
        }

        private void OnErrorsChanged(ErrorListEventArgs e)
        {
            if (ErrorsChanged != null)
                ErrorsChanged(this, e);
        }

        private void OnErrorsRemoved(ErrorListEventArgs e)
        {
            if (ErrorsRemoved != null)
                ErrorsRemoved(this, e);
        }

        private void OnErrorsSelected(ErrorListEventArgs e)
        {
            if (ErrorsSelected != null)
                ErrorsSelected(this, e);
        }

        /// <summary>
        /// Runs only when a save changed the moniker. Errors under oldMoniker take the new moniker,
        /// and Location is updated only when it equalled the old moniker.
        /// </summary>
        private void DocumentSaved(IDocument document, string oldMoniker)
        {
            // Change errors
            if (document.Moniker != oldMoniker)
            {
                List<IError> updated = new List<IError>();

                lock (SyncRoot)
                {
                    IError current;
                    for (int i = 0; i < this.Count; ++i)
                    {
                        current = errorList[i];
                        if (current.Moniker == oldMoniker)
                        {
                            current.Moniker = document.Moniker;

                            if (current.Location == oldMoniker)
                                current.Location = document.Moniker;

                            updated.Add(current);
                        }
                    }

                    if (updated.Count > 0)
                        EnqueueCall(OnErrorsChanged, new ErrorListEventArgs(updated));
                }
            }
        }

        public void Unload()
        {
            lock (SyncRoot)
            {
                this.errorList.Clear();
                // After this the list is null, so the service is not usable again.
                this.errorList = null;
                this.window = null;
                if (documentServiceHandler != null)
                {
                    documentServiceHandler.Dispose();
                }
            }
        }

        /// <summary>
        /// The class constraint matches the reference-type parameters passed here. The callback
        /// calls caller.Call() when the synchronizing object runs the posted delegate.
        /// </summary>
        private void EnqueueCall<T>(Action<T> method, T parameter) where T : class
        {
            ActionCaller<T> caller = new ActionCaller<T>(method, parameter);
            Action<ActionCaller<T>> callback = delegate(ActionCaller<T> o) { o.Call(); };
            synchronizingObject.BeginInvoke(callback, new object[] { caller });
        }
    }
}
