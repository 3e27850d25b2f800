/*
 * A read-only view that shows a profiler element's execution plan XML in an XML text editor. The
 * constructor builds the layout, then obtains the editor from the service manager and configures
 * it. ShowInfo stores the result and header on the base control, then pretty-prints the plan into
 * edXmlText. Clipboard support covers copying the selection, plus a select-all command forwarded
 * to the editor.
 */
namespace Devart.SytaTor.SqlServer.Profiler
{
	using System;
	using System.IO;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml.Linq;

	using Shell;
	using Shell.Common.Utils;
	using SqlServer.Profiler.Models;

	internal class PlanXmlView : ProfilerResultBaseControl, IProfilerElementView, IClipboardUser
	{
		private ITextEditor xmlEditor;
		private System.Windows.Forms.Control edXmlText;

		public PlanXmlView()
		{
			// This must run first so that edXmlText exists before it is passed by reference to
			// SubstituteControl.
			this.InitializeComponent();

			xmlEditor = (ITextEditor)ServiceManager.TextEditors.CreateEditor(Devart.Shell.TextEditorType.Xml);
			MiscUtils.SubstituteControl(xmlEditor, ref this.edXmlText, true);

			xmlEditor.ReadOnly = true;
			xmlEditor.SetProperty("Inplaced", true);
			xmlEditor.SetProperty("ShowLineNumbers", true);
			xmlEditor.SetProperty("AllowOutlining", true);
			xmlEditor.SetProperty("AllowBookmarks", false);
			xmlEditor.SetProperty("GutterVisible", false);
			xmlEditor.SetProperty("AcceptTabs", true);
			xmlEditor.SetProperty("AllowSplit", false);
		}

		protected override string OptionGroupId
		{
			get { return "SqlProfiler"; }
		}

		public void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			base.ProfilerResult = profilerResult;
			base.HeaderText = headerText;

			// Only ShowPlanXML data is accepted; any other payload throws instead of leaving the
			// view blank.
			ShowPlanXML data = element.Data as ShowPlanXML;
			if (data == null)
				throw new InvalidOperationException("Unknown the data of profiler element.");

			this.edXmlText.Text = FormatXml(data.Xml);
		}

		private string FormatXml(string xml)
		{
			try
			{
				var doc = XDocument.Parse(xml);
				// A document without a declaration gets one naming utf-16, which is the encoding
				// of the StringWriter it is saved to.
				if (doc.Declaration == null)
				{
					doc.Declaration = new XDeclaration("1.0", "utf-16", null);
				}

				var sb = new StringBuilder();
				using (TextWriter tr = new StringWriter(sb))
				{
					// XDocument.Save indents the output by default, which turns a single-line plan
					// into readable nested elements.
					doc.Save(tr);
				}

				return sb.ToString();
			}
			catch (Exception)
			{
				// Text that does not parse as XML is shown as received, so the view still displays
				// something.
				return xml;
			}
		}

		#region IProfilerElementView Members

		public void OnDeactivate()
		{
		}

		#endregion

		#region IClipboardUser Members

		public bool CanSelectAll
		{
			get { return true; }
		}

		public void SelectAll()
		{
			// Select-all goes through the command overload below, which the editor handles.
			throw new NotSupportedException();
		}

		public void SelectAll(ICommand command, object instance)
		{
			this.xmlEditor.InvokeCommand(command, instance);
		}

		public bool CanPrint
		{
			get { return false; }
		}

		public void Print()
		{
			throw new NotSupportedException();
		}

		public bool CanCopy
		{
			get { return true; }
		}

		public void Copy()
		{
			// Clipboard.SetText rejects empty text, so an empty selection returns early and leaves
			// the clipboard unchanged.
			if (string.IsNullOrEmpty(this.xmlEditor.SelectedText))
				return;

			Clipboard.SetText(this.xmlEditor.SelectedText);
		}

		public bool CanCut
		{
			get { return false; }
		}

		/// <summary>
		/// The editor is read-only: Cut and Paste throw, so CanCut and CanPaste report false.
		/// </summary>
		public void Cut()
		{
			throw new NotSupportedException();
		}

		public bool CanPaste
		{
			get { return false; }
		}

		public void Paste()
		{
			throw new NotSupportedException();
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.edXmlText = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			//
			// edXmlText
			//
			this.edXmlText.Location = new System.Drawing.Point(0, 0);
			this.edXmlText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edXmlText.Name = "xmlText";
			this.edXmlText.TabIndex = 0;
			this.edXmlText.Text = string.Empty;
			this.Controls.Add(this.edXmlText);
			//
			// PlanXmlView
			//
			this.Name = "PlanXmlView";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
