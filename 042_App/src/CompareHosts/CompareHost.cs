/*
 * Hosts a lazily created code editor inside a parent control and republishes its painting as
 * Render events. GetEditor builds the editor once with a fixed set of properties, an optional
 * language source and the compare popup menu. SetParent attaches or detaches the editor and hooks
 * TextPainted, so each paint reaches Render subscribers wrapped in a GDI+ renderer. Dispose
 * disposes the editor and clears the field, so a later GetEditor builds a new one.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.Shell.TextCompare;
using System.Drawing;

namespace CompareHosts
{

    internal class CompareHost : IComparableHost, IDisposable
    {
        /// <summary>
        /// Optional; when it is null the editor gets no source.
        /// </summary>
        private ILanguageService    languageService;
        private ICodeEditor         editor;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public                      CompareHost(ILanguageService service)
        {
            languageService = service;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ITextEditorEx        GetEditor()
        {
            // Built only on the first call. Later calls return the same editor until Dispose
            // clears it.
            if (editor == null)
            {
                editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.CodeEditor);
                ((IPropertyProvider)editor).SetProperty("GutterVisible", false);
                ((IPropertyProvider)editor).SetProperty("AllowOutlining", false);
                ((IPropertyProvider)editor).SetProperty("DrawLineModifiers", false);
                ((IPropertyProvider)editor).SetProperty("DrawStatementContours", false);
                ((IPropertyProvider)editor).SetProperty("Inplaced", true);
                ((IPropertyProvider)editor).SetProperty("AllowSplit", false);
                ((IPropertyProvider)editor).SetProperty("BorderVisible", false);
                ((IPropertyProvider)editor).SetProperty("EolSymbol", 'n');
                if(languageService != null)
                {
                    // A new source from the language service, set once when the editor is created.
                    editor.EditorSource = languageService.CreateSource();
                }
                // Popup menu looked up by its command-bar name and handed to the editor.
                ICommandBar popupBar = ServiceManager.CommandBars["TextComparePopup"];
                ((IPropertyProvider)editor).SetProperty("PopupMenuBar", popupBar);
            }
            return (ITextEditorEx)editor;
        }
        private RenderEventHandler  render;
        public event RenderEventHandler    Render
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            add
            {
                // Compare-and-swap loop: combine into a snapshot and retry until the field still
                // holds that snapshot, so concurrent subscriptions are not lost.
                RenderEventHandler current, original, combined;
                current = render;
                do
                {
                    original = current;
                    combined = (RenderEventHandler)System.Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref render, combined, original);
                }
                while (current != original);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            remove
            {
                // Removal uses the same retry loop with Delegate.Remove.
                RenderEventHandler current, original, combined;
                current = render;
                do
                {
                    original = current;
                    combined = (RenderEventHandler)System.Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref render, combined, original);
                }
                while (current != original);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void                 SetParent(System.IServiceProvider serviceProvider, System.Windows.Forms.Control parent)
        {
            // Going through GetEditor means SetParent works even before the editor has been
            // requested anywhere else.
            Control                 editorControl = GetEditor() as Control;

            // A null parent detaches the editor from its current parent, if any, but keeps the
            // editor for a later attach.
            if (parent == null)
            {
                if(editorControl.Parent != null)
                {
                    editorControl.Parent.Controls.Remove(editorControl);
                }
            }
            else
            {
                // parent must itself have a parent, because its container gets a 1-pixel padding
                // as a frame. TextPainted is subscribed at most once, however often the editor
                // is attached.
                parent.Parent.Padding = new Padding(1);
                // Fill docking sizes the editor to the parent's client area.
                editorControl.Dock = DockStyle.Fill;
                editorControl.Parent = parent;
                ((ITextEditor)editor).TextPainted -= OnTextPainted;
                ((ITextEditor)editor).TextPainted += OnTextPainted;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void                OnTextPainted(object sender, TextPaintEventArgs e)
        {
            // A new renderer wraps the Graphics of each paint. Nothing is created when there are
            // no subscribers.
            if (render != null)
                render(this, new RenderEventArgs(new GdiPlusEditorRenderer((ITextEditor)editor, e.Graphics)));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void                OnRender(object sender, RenderEventArgs e)
        {
            if (render != null)
                render(this, e);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public  void                Dispose()
        {
            // The null check and reset make a second Dispose a no-op.
            if (editor != null)
            {
                ((IDisposable)editor).Dispose();
                editor = null;
            }
        }
    }

}
