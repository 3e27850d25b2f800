using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Devart.Shell;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.QueryProfiler
{
	/// <summary>
	///   Represent window that shows xml plan
	/// </summary>
	public abstract class PlanXmlView : ProfilerResultBaseControl, IProfilerElementView, IClipboardUser
	{
		private ITextEditor textEditor;

		/// <summary>
		///   Gets the xml plan of the profiler element.
		/// </summary>
		/// <param name="element">Profiler element</param>
		public abstract string GetPlanXml(IQueryProfilerElement element);

		/// <summary> 
        /// Creates a new <see cref="PlanXmlView"/> instance.
        /// </summary>
        public PlanXmlView()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Show information
		/// </summary>
		/// <param name="profilerResult">Profiler result</param>
		/// <param name="element">Selected plan</param>
		/// <param name="headerText">Header text</param>
		public void ShowInfo(ProfilerHistoryElement profilerResult, IQueryProfilerElement element, string headerText)
		{
			// Null element is rejected before any state changes, so a failed call leaves
			// ProfilerResult and HeaderText as they were.
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			ProfilerResult = profilerResult;
			HeaderText = headerText;
            // Supplied by the derived class; a null result means no plan is available and is
            // treated as an error rather than shown as an empty editor.
            var xml = GetPlanXml(element);
            if (xml == null)
            {
                throw new InvalidOperationException("Unknown the data of profiler element.");
            }
            // FormatXml never throws, so malformed plan text is still shown, just unformatted.
            textEditor.Text = FormatXml(xml);
        }

		/// <summary>
		///   Called when profiler detail container is deactivated.
		/// </summary>
		public void OnDeactivate()
		{
		}

        #region Implements IClipboardUser

        /// <summary>
        ///   Implements IClipboardUser.CanSelectAll
        /// </summary>
        public bool CanSelectAll
        {
            get { return true; }
        }
		
        /// <summary>
        ///   Implements IClipboardUser.SelectAll
        /// </summary>
        public void SelectAll()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        ///   Select all text
        /// </summary>
        /// <param name="command">Command to invoke</param>
        /// <param name="instance">Command instance</param>
        public void SelectAll(ICommand command, Object instance)
        {
            // Select-all is handled by the editor's own command; the parameterless overload above
            // always throws NotSupportedException.
            textEditor.InvokeCommand(command, instance);
		}

        /// <summary>
        ///   Implements IClipboardUser.CanPrint
        /// </summary>
        public bool CanPrint
        {
            get { return true; }
        }

        /// <summary>
        ///   Implements IClipboardUser.Print
        /// </summary>
        public void Print()
        {
            // Printing goes through the shell's standard Print command aimed at this editor.
            var command = ServiceManager.Commands.FindCommand("Print", "Standard");
            textEditor.InvokeCommand(command, textEditor);
        }

        /// <summary>
        ///   Implements IClipboardUser.CanCopy
        /// </summary>
        public bool CanCopy
        {
            get { return true; }
        }
		
        /// <summary>
        ///   Copies the selected text
        /// </summary>
        public void Copy()
        {
            // Returning here avoids putting an empty string on the clipboard, which would replace
            // whatever the user copied before.
            if (String.IsNullOrEmpty(textEditor.SelectedText))
				return;
            Clipboard.SetText(textEditor.SelectedText);
		}

        /// <summary>
        ///   Implements IClipboardUser.CanCut
        /// </summary>
        public bool CanCut
        {
            get { return false; }
        }
		
        /// <summary>
        ///   Implements IClipboardUser.Cut
        /// </summary>
        public void Cut()
        {
            // The editor is read-only, so cut and paste always throw; CanCut and CanPaste
            // report false so they are not offered.
            throw new NotSupportedException();
		}
		
        /// <summary>
        ///   Implements IClipboardUser.CanPaste
        /// </summary>
        public bool CanPaste
        {
            get { return false; }
        }

        /// <summary>
        ///   Implements IClipboardUser.Paste
        /// </summary>
        public void Paste()
        {
            throw new NotSupportedException();
        }
        #endregion

        /// <summary>
        /// Re-serializes the plan through XDocument so it is shown indented; any parse or save
        /// failure returns the input unchanged.
        /// </summary>
        private string FormatXml(string xml)
        {
            try
            {
                var document = XDocument.Parse(xml);
                // A declaration is added only when the plan has none, so saved output always
                // begins with one.
                if (document.Declaration == null)
                {
                    // Saving to a StringWriter writes UTF-16 as the encoding, so this declaration
                    // matches what the writer produces.
                    document.Declaration = new XDeclaration("1.0", "utf-16", null);
                }
                var builder = new StringBuilder();
                using (var writer = new StringWriter(builder))
                {
                    document.Save(writer);
                }
                return builder.ToString();
            }
            catch (Exception)
            {
                return xml;
            }
        }

        /// <summary>
        /// Builds the XML editor from the shell service and docks it to fill the control; layout is
        /// suspended while it is added and resumed even if setup throws.
        /// </summary>
        private void InitializeComponent()
        {
            textEditor = (ITextEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Xml);
            textEditor.ReadOnly = true;
            var properties = (IPropertyProvider)textEditor;
            properties.SetProperty("Inplaced", true);
            properties.SetProperty("ShowLineNumbers", true);
            properties.SetProperty("AllowOutlining", true);
            properties.SetProperty("BorderVisible", false);
            properties.SetProperty("AllowBookmarks", false);
            properties.SetProperty("GutterVisible", false);
            properties.SetProperty("AcceptTabs", true);
            properties.SetProperty("AllowSplitHorz", false);
            var editorControl = (System.Windows.Forms.Control)textEditor;
            SuspendLayout();
            try
            {
                editorControl.Dock = DockStyle.Fill;
                editorControl.Name = "xmlText";
                editorControl.TabIndex = 0;
                Controls.Add(editorControl);
                Name = "PlanXmlView";
            }
            finally
            {
                ResumeLayout(false);
            }
        }
    }
}
