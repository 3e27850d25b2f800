/*
 * Wraps a lazily created code editor for one side of a text compare. GetEditor builds and
 * configures it, SetParent docks it into a host and relays its paints as Render events, and
 * changes to the Text option group update its font size. Dispose releases the editor and the
 * option-service subscription.
 */
namespace ksqU
{
    using Devart.SytaTor;
    using Devart.SytaTor.TextComparer;
    using Devart.Shell;
    using System;
    using System.Windows.Forms;

    using PointF = System.Drawing.PointF;
    using Color = System.Drawing.Color;
    using Font = System.Drawing.Font;
    using Point = System.Drawing.Point;

    internal class TextComparerEditor : IComparableHost, IDisposable
    {
        private readonly ILanguageService m_languageService;
        /// <summary>
        /// Subscription token from DoWhenServiceCreated, released in Dispose.
        /// </summary>
        private readonly IDisposable m_ownerToken;

        /// <summary>
        /// Null before the first GetEditor call and after Dispose.
        /// </summary>
        private ICodeEditor m_editor;
        private RenderEventHandler m_render;

        public TextComparerEditor(ILanguageService languageService)
        {
            m_languageService = languageService;
            m_ownerToken = ServiceManager.DoWhenServiceCreated<IOptionService>(
                OnServiceCreated, OnServiceDestroying);
        }

        /// <summary>
        /// Creates and configures the editor on the first call only; later calls return the same
        /// instance until Dispose clears it. The language service, when present, attaches its
        /// editor source after the display properties are set.
        /// </summary>
        public ITextEditorEx GetEditor()
        {
            if (m_editor == null)
            {
                m_editor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Control, null);
                m_editor.SetProperty("GutterVisible", false);
                m_editor.SetProperty("AllowOutlining", false);
                m_editor.SetProperty("DrawLineModifiers", false);
                m_editor.SetProperty("DrawStatementContours", false);
                m_editor.SetProperty("Inplaced", true);
                m_editor.SetProperty("BorderVisible", false);
                m_editor.SetProperty("EolSymbol", 'n');
                m_editor.SetProperty("HighlightCurrentLine", true);
                
                if (m_languageService != null)
                {
                    m_languageService.CreateEditorSource(m_editor);
                }

                m_editor.SetProperty("PopupMenuId", "TextComparePopup");
            }

            return m_editor;
        }

        public event RenderEventHandler Render
        {
            add { m_render += value; }
            remove { m_render -= value; }
        }

        /// <summary>
        /// Calls GetEditor so the editor exists, and needs it to be a Control. A null parentControl
        /// detaches it from any current parent; otherwise parentControl must itself have a parent,
        /// whose Padding becomes 1.
        /// </summary>
        public void SetParent(IServiceProvider parent, Control parentControl)
        {
            var editor = GetEditor() as Control;

            if (parentControl == null)
            {
                if (editor.Parent != null)
                {
                    editor.Parent.Controls.Remove(editor);
                }
            }
            else
            {
                parentControl.Parent.Padding = new Padding(1);
                editor.Dock = DockStyle.Fill;
                editor.Parent = parentControl;

                // The handler is removed before it is added, so attaching more than once still raises
                // Render once per paint.
                m_editor.TextPainted -= OnTextPainted;
                m_editor.TextPainted += OnTextPainted;
            }
        }

        /// <summary>
        /// Copies server settings into the script state when the editor source is a database
        /// source. GetEditor must have run first, and the AnsiQuotes property must hold a bool.
        /// </summary>
        public void UpdateEditorSourse(IServerInformation editor)
        {
            if (editor == null)
            {
                return;
            }

            var dbSource = m_editor.EditorSource as IDbEditorSource;

            if (dbSource != null)
            {
                dbSource.ScriptState.AnsiQuotes = (bool)editor.GetProperty("AnsiQuotes");

                dbSource.ScriptState.AssignServerInformation(editor);
            }
        }

        /// <summary>
        /// Each paint raises Render with a new renderer over the editor and the paint Graphics. The
        /// delegate is copied first, so a handler removed between the check and the call cannot
        /// leave it null.
        /// </summary>
        private void OnTextPainted(object sender, TextPaintEventArgs e)
        {
            var ev = m_render;

            if (ev != null)
            {
                ev(this, new RenderEventArgs(new GdiPlusEditorRenderer(m_editor, e.Graphics)));
            }
        }

        private void OnRender(object sender, RenderEventArgs e)
        {
            var ev = m_render;

            if (ev != null)
            {
                ev(this, e);
            }
        }

        /// <summary>
        /// Clearing m_editor lets a later GetEditor create a new editor.
        /// </summary>
        public void Dispose()
        {
            if (m_editor != null)
            {
                m_editor.Dispose();
                m_editor = null;
            }

            m_ownerToken.TryDispose();
        }

        void OnOptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            if (e.OptionGroupId == "Text")
            {
                UpdateTextEditorOptions();
            }
        }

        /// <summary>
        /// Keeps the current font's family and style and takes only the size from the Text option
        /// group.
        /// </summary>
        void UpdateTextEditorOptions()
        {
            var options = (IEditorStylesOptionGroup)ServiceManager.Options.GetOptionGroup("Text");

            if (m_editor != null && m_editor.IsPropertySupported("Font"))
            {
                Devart.Shell.Common.Utils.WinUtils.FixFPU();

                var font = (Font)m_editor.GetProperty("Font");
                m_editor.SetProperty("Font", new Font(font.FontFamily, options.FontSize, font.Style));
            }
        }

        void OnServiceCreated(IOptionService service)
        {
            service.OptionsChanged += OnOptionsChanged;
        }

        void OnServiceDestroying(IOptionService service)
        {
            service.OptionsChanged -= OnOptionsChanged;
        }
    }
}
