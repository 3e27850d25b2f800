/*
 * Shows a fixed-size dialog after an error that asks whether to send an error report. It also
 * offers a restart checkbox, an "additional information" checkbox and a link that opens a separate
 * report-contents dialog. The constructor builds the designer layout, swaps in localized strings,
 * and only then fills in the header and warning text and turns the tagged part of the link label
 * into a clickable link. When the form closes, it sends one analytics event unless the service
 * manager is unloading. The event records whether Send was chosen, the report id and a JSON form
 * of the exception chain, built by the serialization helpers at the bottom.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using System.Reflection;
using System.IO;
using Newtonsoft.Json;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Serialization;

namespace Devart.Shell.ErrorReport {
	internal class ErrorReportForm : SizeableDialog {

		#region Constants
		private const string LinkOpenTag = "<@>";
		private const string LinkCloseTag = "</@>";
		#endregion

		#region Members

		private ErrorReportContentsForm reportContents;
		private AutoSizeSimpleButton btSend;
		private AutoSizeSimpleButton btDontSend;
		private DevExpress.XtraEditors.LabelControl lbHeader;
		private DevExpress.XtraEditors.LabelControl lbTell;
		private DevExpress.XtraEditors.LabelControl lbImprove;
		private PictureBox pctLogo;
		private DevExpress.XtraEditors.CheckEdit chkRestart;
		private DevExpress.XtraEditors.LabelControl lbLostInfo;
		private Devart.Shell.Controls.LinkLabel lbSeeReport;
		private IContainer components = null;
		private DevExpress.XtraEditors.LabelControl lbTopPart;
		private BorderControl lbTopPan;
		private DevExpress.XtraEditors.CheckEdit chkAddition;
		private Exception exception;
		private Guid exceptionId;
		#endregion

		public ErrorReportForm(string appName, string prodName, ErrorReportContentsForm repContents,
			bool isTerminating, bool adviseRestart, Image icon, Exception exception, Guid exceptionId) {
			this.exceptionId = exceptionId;
			this.exception = exception;

			InitializeComponent();
			InitializeStrings();                     
			// Only a Russian UI language gets the fixed 305-pixel height; every other language
			// keeps the designer's client size.
			if (String.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.OrdinalIgnoreCase) == 0)
				this.Height = 305;
			lbHeader.Font = VisualStyleConstants.FontUIBold;
			lbTell.Font = VisualStyleConstants.FontUIBold;

			reportContents = repContents;
			if (isTerminating) {
				lbHeader.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_FatalErrorHeader, prodName);
				lbLostInfo.Text = StringsRes.ErrorReportForm_Apologize;
			} else {
				lbHeader.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_ErrorHeader, prodName);
				lbLostInfo.Text = StringsRes.ErrorReportForm_RestartWarning;
			}
			chkRestart.Text = string.Format(StringsRes.ErrorReportForm_Restart, appName);
			chkRestart.Checked = adviseRestart;
			lbImprove.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, StringsRes.ErrorReportForm_Improve, prodName);
			// The tags are searched in the resource text that InitializeStrings assigned. Example:
			// "A <@>b</@>." gives i = 2; removing the open tag leaves "A b</@>.", so j = 3 and the
			// link covers (2, 1), that is "b". With no open tag, no link is made. With an open tag
			// but no close tag, the open tag is removed and still no link is added.
			int i = lbSeeReport.OriginalText.IndexOf(LinkOpenTag, StringComparison.InvariantCultureIgnoreCase);
			if (i >= 0) {
				lbSeeReport.Text = lbSeeReport.OriginalText.Remove(i, LinkOpenTag.Length);
				// OriginalText is the text last assigned, so the close tag is looked up after the
				// open tag is gone: j is the link end, which makes j - i the link length.
				int j = lbSeeReport.OriginalText.IndexOf(LinkCloseTag, StringComparison.InvariantCultureIgnoreCase);
				if (j >= 0) {
					lbSeeReport.Text = lbSeeReport.OriginalText.Remove(j, LinkCloseTag.Length);
					lbSeeReport.Links.Add(i, j - i);
				}
			}
			this.Text = prodName;
			pctLogo.Image = icon;
		}

		protected override void OnFormClosed(FormClosedEventArgs e) {
			base.OnFormClosed(e);
			try {
				// Any failure while serializing or tracking is only written to Tracer, so closing
				// the form never throws from here. Escape gives Cancel, and Don't Send gives No,
				// so both are recorded as not sent.
				if (!ServiceManager.IsUnloading) {
					ServiceManager.Analytics.Track
						("ErrorReport", new {
							Sended = this.DialogResult == DialogResult.Yes,
							Exception = SerializeException(exception),
							ReportId = exceptionId
						});
					ServiceManager.Analytics.Flush();
				}
			} catch (Exception ex) {
				Tracer.WriteException(ex);
			}
		}

		#region Destructor
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Property Implementations
		/// <summary>
		/// Starts out as the constructor's adviseRestart value and then follows the user's
		/// checkbox.
		/// </summary>
		public bool NeedRestart {
			get {
				return chkRestart.Checked;
			}
		}



		/// <summary>
		/// The checkbox is checked by default in the designer.
		/// </summary>
		public bool ShowAdditional {
			get {
				return chkAddition.Checked;
			}
		}
		#endregion

		#region Overriden methods
		/// <summary>
		/// Escape closes the dialog with Cancel. Enter triggers the accept button, which is Don't
		/// Send.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData) {
			if (keyData == Keys.Escape) {
				DialogResult = DialogResult.Cancel;
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.pctLogo = new PictureBox();
			this.btSend = new Devart.Shell.Controls.AutoSizeSimpleButton();
			btDontSend = new Devart.Shell.Controls.AutoSizeSimpleButton();
			lbHeader = new DevExpress.XtraEditors.LabelControl();
			lbLostInfo = new DevExpress.XtraEditors.LabelControl();
			chkRestart = new DevExpress.XtraEditors.CheckEdit();
			lbTell = new DevExpress.XtraEditors.LabelControl();
			lbImprove = new DevExpress.XtraEditors.LabelControl();
			lbSeeReport = new Devart.Shell.Controls.LinkLabel();
			lbTopPart = new DevExpress.XtraEditors.LabelControl();
			lbTopPan = new BorderControl();
			chkAddition = new DevExpress.XtraEditors.CheckEdit();
			this.SuspendLayout();
			// 
			// pctLogo
			// 
			this.pctLogo.Location = new System.Drawing.Point(352, 8);
			this.pctLogo.Name = "pctLogo";
			this.pctLogo.Size = new System.Drawing.Size(48, 48);
			this.pctLogo.SizeMode = PictureBoxSizeMode.CenterImage;
			this.pctLogo.TabIndex = 0;
			this.pctLogo.TabStop = false;
			// 
			// btSend
			// 
			this.btSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btSend.DialogResult = DialogResult.Yes;
			this.btSend.Location = new System.Drawing.Point(160, 240);
			this.btSend.Name = "btSend";
			this.btSend.Size = new System.Drawing.Size(115, 25);
			this.btSend.Text = "&Send Error Report";
			this.btSend.TabIndex = 3;
			this.btSend.AutoSizeType = AutoSizeType.ExpandOnly;
			// 
			// btDontSend
			// 
			this.btDontSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btDontSend.DialogResult = DialogResult.No;
			this.btDontSend.Location = new System.Drawing.Point(285, 240);
			this.btDontSend.Name = "btDontSend";
			this.btDontSend.Size = new System.Drawing.Size(115, 25);
			this.btDontSend.Text = "&Don\'t Send";
			this.btDontSend.TabIndex = 4;
			this.btDontSend.AutoSizeType = AutoSizeType.ExpandOnly;
			// 
			// lbHeader
			// 
			lbHeader.Location = new System.Drawing.Point(15, 8);
			lbHeader.Name = "lbHeader";
			lbHeader.Size = new System.Drawing.Size(313, 48);
			lbHeader.TabIndex = 4;
			lbHeader.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			lbHeader.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			lbHeader.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			lbHeader.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			// 
			// lbLostInfo
			// 
			lbLostInfo.Location = new System.Drawing.Point(22, 72);
			lbLostInfo.Name = "lbLostInfo";
			lbLostInfo.Size = new System.Drawing.Size(378, 30);
			lbLostInfo.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			lbLostInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			lbLostInfo.TabIndex = 5;
			// 
			// chkRestart
			// 
			chkRestart.Location = new System.Drawing.Point(22, 107);
			chkRestart.Name = "chkRestart";
			chkRestart.Size = new System.Drawing.Size(266, 23);
			chkRestart.TabIndex = 0;
			// 
			// lbTell
			// 
			lbTell.AutoSize = true;
			lbTell.Location = new System.Drawing.Point(22, 135);
			lbTell.Name = "lbTell";
			lbTell.Size = new System.Drawing.Size(270, 22);
			lbTell.TabIndex = 7;
			lbTell.Text = "Please tell Devart about this problem.";
			// 
			// lbImprove
			// 
			lbImprove.Location = new System.Drawing.Point(22, 152);
			lbImprove.Name = "lbImprove";
			lbImprove.Size = new System.Drawing.Size(362, 26);
			lbImprove.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
			lbImprove.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			lbImprove.TabIndex = 8;
			// 
			// lbSeeReport
			// 
			lbSeeReport.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			lbSeeReport.AutoSize = true;
			lbSeeReport.FlatStyle = FlatStyle.System;
			lbSeeReport.Location = new System.Drawing.Point(22, 216);
			lbSeeReport.Name = "lbSeeReport";
			lbSeeReport.Size = new System.Drawing.Size(276, 14);
			lbSeeReport.TabIndex = 2;
			lbSeeReport.TabStop = true;
			lbSeeReport.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lblInfo_LinkClicked);
			lbSeeReport.Text = "To see what data this error report contains, <@>click here</@>.";
			// 
			// lbTopPart
			// 
			lbTopPart.Name = "lbTopPart";
			lbTopPart.Size = new System.Drawing.Size(416, 60);
			lbTopPart.TabIndex = 11;
			// 
			// lbTopPan
			// 
			this.lbTopPan.Location = new System.Drawing.Point(0, 60);
			this.lbTopPan.Name = "lbTopPan";
			this.lbTopPan.Size = new System.Drawing.Size(416, 1);

			//
			// chkAddition
			//
			chkAddition.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			chkAddition.Checked = true;
			chkAddition.CheckState = CheckState.Checked;
			chkAddition.Location = new System.Drawing.Point(22, 184);
			chkAddition.Name = "chkAddition";
			chkAddition.Size = new System.Drawing.Size(266, 23);
			chkAddition.TabIndex = 1;
			chkAddition.Text = "S&pecify additional information";
			// 
			// ReportForm
			// 
			this.AcceptButton = this.btDontSend;
			this.ClientSize = new System.Drawing.Size(410, 271);
			this.ControlBox = false;
			this.Controls.AddRange(new Control[] { chkAddition, lbTopPan, lbSeeReport, lbImprove, lbTell, chkRestart,
				lbLostInfo, lbHeader, btDontSend, btSend, pctLogo, lbTopPart });
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.TopMost = false;
			this.Name = "ErrorReportForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Closing += new CancelEventHandler(this.ReportForm_Closing);
			this.Load += new EventHandler(this.ReportForm_Load);
			this.ResumeLayout(false);
		}
		#endregion


		#region Called after contructor for strings initialization
		/// <summary>
		/// Must run before the constructor's tag parsing, because it replaces the designer link
		/// text that carries the &lt;@&gt; tags with the resource text.
		/// </summary>
		private void InitializeStrings() {
			this.btSend.Text = ShellRes.ErrorReportForm_btSend_Text;
			this.btDontSend.Text = ShellRes.ErrorReportForm_btDontSend_Text;
			this.lbTell.Text = ShellRes.ErrorReportForm_lbTell_Text;
			this.lbSeeReport.Text = ShellRes.ErrorReportForm_lbSeeReport_Text;
			this.chkAddition.Text = ShellRes.ErrorReportForm_chkAddition_Text;
		}
		#endregion

		#region Event handling
		void ReportForm_Load(object sender, EventArgs e) {
			this.ActiveControl = this.chkRestart;
		}

		/// <summary>
		/// Drops the reference to the contents dialog without disposing it. A link click after this
		/// point would dereference null.
		/// </summary>
		void ReportForm_Closing(object sender, CancelEventArgs e) {
			reportContents = null;
		}

		/// <summary>
		/// Opens the contents dialog modally, with this form as its owner.
		/// </summary>
		void lblInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			this.reportContents.ShowDialog(this);
		}
		#endregion
		/// <summary>
		/// Uses default serializer settings. If anything in preparing or writing throws, a fixed
		/// message is returned instead, so the analytics event still gets a string. A null
		/// exception serializes as the JSON literal null.
		/// </summary>
		private string SerializeException(Exception ex) {
			try {
				StringWriter sw = new StringWriter();
				JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings());
				serializer.Serialize(sw, PrepareExceptionToSerialize(ex));
				return sw.ToString();
			}
			catch (Exception) {
				return "Error during serialize of exception to JSON";
			}
		}

		/// <summary>
		/// Recurses through InnerException until it reaches null, which produces nested objects.
		/// The type is recorded by its short name, without the namespace.
		/// </summary>
		private object PrepareExceptionToSerialize(Exception ex) {
			if (ex != null) {
				return new {
					Message = ex.Message,
					Exception = ex.GetType().Name,
					Trace = new StackTrace(ex, true).GetFrames().Select(f => GetStringStackFrame(f)).ToArray(),
					InnerException = PrepareExceptionToSerialize(ex.InnerException)
				};
			}
			return null;
		}

		private string GetStringStackFrame(StackFrame sf) {
			string line = "in {0}:line {1}";
			bool captureFileInfo = true;
			StringBuilder sb = new StringBuilder(64);
			MethodBase mb = sf.GetMethod();
			if (null != mb) {
				Type ct = mb.DeclaringType;
				if (null != ct) {
					sb.Append(ct.FullName.Replace('+', '.'));
					sb.Append(".");
				}
				sb.Append(mb.Name);
				// Generic arguments use short type names separated by commas with no spaces, for
				// example "[String,Int32]".
				if (mb is MethodInfo && ((MethodInfo)mb).IsGenericMethod) {
					Type[] gArgs = ((MethodInfo)mb).GetGenericArguments();
					sb.Append("[");
					int j = 0;
					bool fFirstTyParam = true;
					while (j < gArgs.Length) {
						if (!fFirstTyParam)
							sb.Append(",");
						else
							fFirstTyParam = false;

						sb.Append(gArgs[j].Name);
						j++;
					}
					sb.Append("]");
				}
				sb.Append("(");
				ParameterInfo[] pi = mb.GetParameters();
				bool fFirstParam = true;
				for (int i = 0; i < pi.Length; i++) {
					if (fFirstParam == false)
						sb.Append(", ");
					else
						fFirstParam = false;

					// Falls back to a placeholder when the parameter type is missing.
					String typeName = "<UnknownType>";
					if (pi[i].ParameterType != null)
						typeName = pi[i].ParameterType.Name;
					sb.Append(typeName + " " + pi[i].Name);
				}
				sb.Append(")");

				// An IL offset of -1 means the offset is unknown, so file and line are not
				// attempted.
				if (captureFileInfo && sf.GetILOffset() != -1) {
					String fileName = null;

					try {
						fileName = sf.GetFileName();
					}
					catch (System.Security.SecurityException) {
						// If we don't have permission for the fileName, 
						// then we will just omit the fileName and line number.
						captureFileInfo = false;
					}

					// The file name is null when no symbol information is available. In that case
					// the " in file:line n" suffix is omitted.
					if (fileName != null) {
						sb.Append(' ');
						sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
						  line, fileName, sf.GetFileLineNumber());
					}
				}
			}
			return sb.ToString();
		}

	}
}
