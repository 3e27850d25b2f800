/*
 * Tracks which text editor is active and serves it as a search provider, dropping it when its
 * control is disposed or loses focus. Every change goes through the ActiveEditor setter, which
 * moves a disposed handler from the old editor control to the new one and raises
 * ActiveEditorChanged. Search queries pass on to the active editor when it is itself a search
 * provider. Dispose and Unload clear the editor, and they and the finalizer dispose the focus
 * watcher once.
 */
using EnvDTE;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Devart.Shell
{
    [Guid("AA296E15-3DF0-454a-B6D0-15A68DEBDCF0")]
    public partial class TextEditorService : ITextEditorService, ITextSearchProvider, IDisposable
    {
        private ITextEditor activeEditor;

        /// <summary>
        /// Created once in the constructor and kept, so the very same delegate instance can be
        /// removed from the old control's Disposed event and added to the new one's.
        /// </summary>
        private EventHandler editorDisposedHandler;

        private FocusWatcher focusWatcher;

        /// <summary>
        /// Set after the first Dispose call, so later calls, including the finalizer's, do nothing.
        /// </summary>
        private bool disposed;

        public event EventHandler ActiveEditorChanged;

        public ITextEditor ActiveEditor
        {
            get
            {
                return this.activeEditor;
            }
            set
            {
                // Reference comparison: assigning the editor that is already active neither moves
                // the handler nor raises the event.
                if (this.activeEditor != value)
                {
                    // Only editors that are WinForms controls are watched for disposal; other
                    // editors stay active until replaced.
                    if (this.activeEditor is Control)
                    {
                        ((Control)this.activeEditor).Disposed -= this.editorDisposedHandler;
                    }
                    this.activeEditor = value;
                    if (this.activeEditor is Control)
                    {
                        ((Control)this.activeEditor).Disposed += this.editorDisposedHandler;
                    }
                    this.RaiseActiveEditorChanged();
                }
            }
        }

        public int ItemCount
        {
            get
            {
                // Zero when there is no search target; otherwise the count that the active
                // editor's target reports.
                if (this.SearchTarget == null)
                {
                    return 0;
                }
                return this.SearchTarget.ItemCount;
            }
        }

        public ITextSearchProvider NextTarget
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null if there is no active editor or the active editor does not implement
        /// ITextSearchProvider.
        /// </summary>
        public ITextSearchProvider SearchTarget
        {
            get
            {
                // Returns whatever the editor reports as its own target, which need not be the
                // editor itself.
                if (this.activeEditor is ITextSearchProvider)
                {
                    return (this.activeEditor as ITextSearchProvider).SearchTarget;
                }
                return null;
            }
        }

        public TextEditorService()
        {
            this.focusWatcher = new FocusWatcher();
            this.focusWatcher.b(new EventHandler(this.OnFocusWatcherChanged));
            this.editorDisposedHandler = new EventHandler(this.OnEditorDisposed);
        }

        ~TextEditorService()
        {
            this.Dispose(false);
        }

        public virtual object CreateEditor(TextEditorType editorType)
        {
            // OutputWindow gets a StandardEditor and CommandWindow an AltEditor; every other value
            // throws NotSupportedException.
            switch (editorType)
            {
            case TextEditorType.OutputWindow:
                return new StandardEditor();
            case TextEditorType.CommandWindow:
                return new AltEditor();
            default:
                throw new NotSupportedException("Specified editorType is not supported");
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Only an explicit Dispose clears the editor, which detaches the handler and
                // raises ActiveEditorChanged; the finalizer path skips this but still disposes the
                // focus watcher.
                if (disposing)
                {
                    this.ActiveEditor = null;
                }
                this.focusWatcher.Dispose();
                this.disposed = true;
            }
        }

        protected virtual void OnFocusChanged()
        {
            Control control = this.activeEditor as Control;
            // An editor that is not a control, or a control that still holds focus in itself or a
            // child, is kept; only a control that has lost focus is dropped.
            if (control != null && !control.ContainsFocus)
            {
                this.ActiveEditor = null;
            }
        }

        public ITextSearchProvider GetSearchTargetByName(string targetName)
        {
            return null;
        }

        public void SetSearchFilter(string filter)
        {
        }

        public virtual void Unload()
        {
            this.Dispose();
        }

        private void RaiseActiveEditorChanged()
        {
            // With no subscribers the event field is null, so it is checked before raising.
            if (this.ActiveEditorChanged != null)
            {
                this.ActiveEditorChanged(this, EventArgs.Empty);
            }
        }

        private void OnEditorDisposed(object sender, EventArgs e)
        {
            // Runs when the active control is disposed; clearing through the property detaches
            // this handler and notifies listeners.
            this.ActiveEditor = null;
        }

        private void OnFocusWatcherChanged(object sender, EventArgs e)
        {
            this.OnFocusChanged();
        }
    }
}
