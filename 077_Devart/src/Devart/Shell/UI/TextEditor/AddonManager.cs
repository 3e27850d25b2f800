/*
 * Provides the text editor's General options page, a shortcut context marker, a default shortcut
 * scheme and a hook that reports focus changes on the current thread. The options page opens the
 * "Text" option group in LoadToControls and copies its boolean values into check boxes.
 * ApplyChanges writes the boxes back and commits the group, while DiscardChanges closes it without
 * committing, so one of them must follow a load. The shortcut scheme returns an embedded XML
 * resource as a stream. FocusHook installs a WH_CALLWNDPROC hook for the constructing thread and
 * raises FocusChanged on each WM_SETFOCUS it sees.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace Devart.Shell.UI.TextEditor
{

	[Devart.Shell.TextEditorOptionPageCategory]
	[Devart.Shell.OptionPageAttribute(Id = "TextGeneral", Order = 0, Category = "TextEditor", Name = "General", Resource = typeof(Devart.Shell.GlossaryRes))]
	internal class TextEditorGeneralOptions
	: Devart.Shell.Controls.BaseOptionsControl
	{

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private DevExpress.XtraEditors.LabelControl lbSettings;
		private System.Windows.Forms.TableLayoutPanel layoutPanel;
		private DevExpress.XtraEditors.CheckEdit chkVirtualWhitespace;
		private DevExpress.XtraEditors.CheckEdit chkBracketMatching;
		private DevExpress.XtraEditors.LabelControl lbDisplay;
		private DevExpress.XtraEditors.CheckEdit chkLineNumbers;
		private DevExpress.XtraEditors.CheckEdit chkIndicatorMargin;
		private DevExpress.XtraEditors.CheckEdit chkVScroll;
		private DevExpress.XtraEditors.CheckEdit chkHScroll;
		private DevExpress.XtraEditors.CheckEdit chkNavigationBar;
		private DevExpress.XtraEditors.CheckEdit chkHideNavigationBarIfEmpty;
		private DevExpress.XtraEditors.CheckEdit chkHighlightCurrentLine;
		/// <summary>
		/// Group opened by LoadToControls and written by ApplyChanges; it stays null until a load
		/// has happened.
		/// </summary>
		private Devart.Shell.IOptionGroup optionGroup;

		public TextEditorGeneralOptions()
		{

			InitializeComponent();
			// Runs after InitializeComponent because it replaces the designer's literal captions
			// with resource strings; in the reverse order the designer text would win.
			LocalizeComponent();
			// Feature checks only hide check boxes. Load and apply still read and write the hidden
			// values, so stored settings round-trip unchanged.
			if (!Devart.Shell.ServiceManager.Features.IsAvailable("AdvancedTextEditorOptions"))
			{
				HideAdvancedOptions();
			}
			if (!Devart.Shell.ServiceManager.Features.IsAvailable("TextEditorNavigationBar"))
			{
				HideNavigationBarOptions();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		public override string HelpKeyword
		{
			get
			{
				return Devart.Shell.Common.CommonHelpKeywords.OptionsTextEditorGeneral;
			}
		}

		public override void LoadToControls()
		{
			// Each value is unboxed to bool, so every key read here must hold a boolean in the
			// group.
			optionGroup = Devart.Shell.ServiceManager.Options.StartEditGroup("Text");
			chkVirtualWhitespace.Checked = (bool)optionGroup.GetValue("VirtualWhitespace");
			chkBracketMatching.Checked = (bool)optionGroup.GetValue("BracketMatching");
			chkLineNumbers.Checked = (bool)optionGroup.GetValue("ShowLineNumbers");
			chkIndicatorMargin.Checked = (bool)optionGroup.GetValue("ShowIndicatorMargin");
			chkVScroll.Checked = (bool)optionGroup.GetValue("ShowVScroll");
			chkHScroll.Checked = (bool)optionGroup.GetValue("ShowHScroll");
			chkNavigationBar.Checked = (bool)optionGroup.GetValue("ShowNavigationBar");
			// Set explicitly because the CheckedChanged handler runs only when Checked actually
			// changes; if the loaded value equals the box's current state, the sub-option would
			// keep a stale Enabled state.
			chkHideNavigationBarIfEmpty.Enabled = chkNavigationBar.Checked;
			chkHideNavigationBarIfEmpty.Checked = (bool)optionGroup.GetValue("HideNavigationBarIfEmpty");
			chkHighlightCurrentLine.Checked = (bool)optionGroup.GetValue("HighlightCurrentLine");
		}

		public override void ApplyChanges()
		{
			optionGroup.SetValue("VirtualWhitespace", chkVirtualWhitespace.Checked);
			optionGroup.SetValue("BracketMatching", chkBracketMatching.Checked);
			optionGroup.SetValue("ShowLineNumbers", chkLineNumbers.Checked);
			optionGroup.SetValue("ShowIndicatorMargin", chkIndicatorMargin.Checked);
			optionGroup.SetValue("ShowVScroll", chkVScroll.Checked);
			optionGroup.SetValue("ShowHScroll", chkHScroll.Checked);
			optionGroup.SetValue("ShowNavigationBar", chkNavigationBar.Checked);
			optionGroup.SetValue("HideNavigationBarIfEmpty", chkHideNavigationBarIfEmpty.Checked);
			optionGroup.SetValue("HighlightCurrentLine", chkHighlightCurrentLine.Checked);
			// Passing true commits the values set above; DiscardChanges closes the same group with
			// false instead.
			Devart.Shell.ServiceManager.Options.FinishEditGroup("Text", true);
		}

		public override void DiscardChanges()
		{
			base.DiscardChanges();
			Devart.Shell.ServiceManager.Options.FinishEditGroup("Text", false);
		}

		internal void HideAdvancedOptions()
		{
			chkVScroll.Visible = false;
			chkHScroll.Visible = false;
		}

		internal void HideNavigationBarOptions()
		{
			chkNavigationBar.Visible = false;
			chkHideNavigationBarIfEmpty.Visible = false;
		}

		private void InitializeComponent()
		{
			this.lbDisplay = new DevExpress.XtraEditors.LabelControl();
			this.lbSettings = new DevExpress.XtraEditors.LabelControl();
			this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.chkVirtualWhitespace = new DevExpress.XtraEditors.CheckEdit();
			this.chkBracketMatching = new DevExpress.XtraEditors.CheckEdit();
			this.chkLineNumbers = new DevExpress.XtraEditors.CheckEdit();
			this.chkIndicatorMargin = new DevExpress.XtraEditors.CheckEdit();
			this.chkVScroll = new DevExpress.XtraEditors.CheckEdit();
			this.chkHScroll = new DevExpress.XtraEditors.CheckEdit();
			this.chkNavigationBar = new DevExpress.XtraEditors.CheckEdit();
			this.chkHideNavigationBarIfEmpty = new DevExpress.XtraEditors.CheckEdit();
			this.chkHighlightCurrentLine = new DevExpress.XtraEditors.CheckEdit();
			this.layoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkVirtualWhitespace)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVirtualWhitespace.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkBracketMatching)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkBracketMatching.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLineNumbers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLineNumbers.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIndicatorMargin)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIndicatorMargin.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVScroll)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVScroll.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHScroll)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHScroll.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNavigationBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNavigationBar.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHideNavigationBarIfEmpty)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHideNavigationBarIfEmpty.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHighlightCurrentLine)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHighlightCurrentLine.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lbDisplay
			// 
			this.lbDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbDisplay.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbDisplay.Appearance.Options.UseFont = true;
			this.lbDisplay.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lbDisplay.LineLocation = DevExpress.XtraEditors.LineLocation.Right;
			this.lbDisplay.LineVisible = true;
			this.lbDisplay.Location = new System.Drawing.Point(0, 79);
			this.lbDisplay.Margin = new System.Windows.Forms.Padding(0, 16, 0, 8);
			this.lbDisplay.Name = "lbDisplay";
			this.lbDisplay.Size = new System.Drawing.Size(408, 13);
			this.lbDisplay.TabIndex = 3;
			this.lbDisplay.Text = "Display";
			// 
			// lbSettings
			// 
			this.lbSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbSettings.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbSettings.Appearance.Options.UseFont = true;
			this.lbSettings.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.lbSettings.LineLocation = DevExpress.XtraEditors.LineLocation.Right;
			this.lbSettings.LineVisible = true;
			this.lbSettings.Location = new System.Drawing.Point(0, 0);
			this.lbSettings.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
			this.lbSettings.Name = "lbSettings";
			this.lbSettings.Size = new System.Drawing.Size(408, 13);
			this.lbSettings.TabIndex = 0;
			this.lbSettings.Text = "Settings";
			// 
			// layoutPanel
			// 
			this.layoutPanel.ColumnCount = 1;
			this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.layoutPanel.Controls.Add(this.lbSettings, 0, 0);
			this.layoutPanel.Controls.Add(this.chkVirtualWhitespace, 0, 1);
			this.layoutPanel.Controls.Add(this.chkBracketMatching, 0, 2);
			this.layoutPanel.Controls.Add(this.lbDisplay, 0, 3);
			this.layoutPanel.Controls.Add(this.chkLineNumbers, 0, 4);
			this.layoutPanel.Controls.Add(this.chkIndicatorMargin, 0, 5);
			this.layoutPanel.Controls.Add(this.chkVScroll, 0, 6);
			this.layoutPanel.Controls.Add(this.chkHScroll, 0, 7);
			this.layoutPanel.Controls.Add(this.chkNavigationBar, 0, 8);
			this.layoutPanel.Controls.Add(this.chkHideNavigationBarIfEmpty, 0, 9);
			this.layoutPanel.Controls.Add(this.chkHighlightCurrentLine, 0, 10);
			this.layoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutPanel.Location = new System.Drawing.Point(0, 0);
			this.layoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.layoutPanel.Name = "layoutPanel";
			this.layoutPanel.RowCount = 11;
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.Size = new System.Drawing.Size(408, 304);
			this.layoutPanel.TabIndex = 0;
			// 
			// chkVirtualWhitespace
			// 
			this.chkVirtualWhitespace.Location = new System.Drawing.Point(8, 21);
			this.chkVirtualWhitespace.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.chkVirtualWhitespace.Name = "chkVirtualWhitespace";
			this.chkVirtualWhitespace.Properties.AutoWidth = true;
			this.chkVirtualWhitespace.Properties.Caption = "Vi&rtual white space";
			this.chkVirtualWhitespace.Size = new System.Drawing.Size(112, 19);
			this.chkVirtualWhitespace.TabIndex = 1;
			// 
			// chkBracketMatching
			// 
			this.chkBracketMatching.Location = new System.Drawing.Point(8, 44);
			this.chkBracketMatching.Margin = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.chkBracketMatching.Name = "chkBracketMatching";
			this.chkBracketMatching.Properties.AutoWidth = true;
			this.chkBracketMatching.Properties.Caption = "&Bracket matching";
			this.chkBracketMatching.Size = new System.Drawing.Size(104, 19);
			this.chkBracketMatching.TabIndex = 2;
			// 
			// chkLineNumbers
			// 
			this.chkLineNumbers.Location = new System.Drawing.Point(8, 100);
			this.chkLineNumbers.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.chkLineNumbers.Name = "chkLineNumbers";
			this.chkLineNumbers.Properties.AutoWidth = true;
			this.chkLineNumbers.Properties.Caption = "&Line numbers";
			this.chkLineNumbers.Size = new System.Drawing.Size(85, 19);
			this.chkLineNumbers.TabIndex = 3;
			// 
			// chkIndicatorMargin
			// 
			this.chkIndicatorMargin.Location = new System.Drawing.Point(8, 123);
			this.chkIndicatorMargin.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.chkIndicatorMargin.Name = "chkIndicatorMargin";
			this.chkIndicatorMargin.Properties.AutoWidth = true;
			this.chkIndicatorMargin.Properties.Caption = "&Indicator margin";
			this.chkIndicatorMargin.Size = new System.Drawing.Size(100, 19);
			this.chkIndicatorMargin.TabIndex = 4;
			// 
			// chkVScroll
			// 
			this.chkVScroll.Location = new System.Drawing.Point(8, 146);
			this.chkVScroll.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.chkVScroll.Name = "chkVScroll";
			this.chkVScroll.Properties.AutoWidth = true;
			this.chkVScroll.Properties.Caption = "&Vertical scrollbar";
			this.chkVScroll.Size = new System.Drawing.Size(100, 19);
			this.chkVScroll.TabIndex = 5;
			// 
			// chkHScroll
			// 
			this.chkHScroll.Location = new System.Drawing.Point(8, 169);
			this.chkHScroll.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.chkHScroll.Name = "chkHScroll";
			this.chkHScroll.Properties.AutoWidth = true;
			this.chkHScroll.Properties.Caption = "&Horizontal scrollbar";
			this.chkHScroll.Size = new System.Drawing.Size(113, 19);
			this.chkHScroll.TabIndex = 6;
			// 
			// chkNavigationBar
			// 
			this.chkNavigationBar.Location = new System.Drawing.Point(8, 192);
			this.chkNavigationBar.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.chkNavigationBar.Name = "chkNavigationBar";
			this.chkNavigationBar.Properties.AutoWidth = true;
			this.chkNavigationBar.Properties.Caption = "&Navigation bar";
			this.chkNavigationBar.Size = new System.Drawing.Size(92, 19);
			this.chkNavigationBar.TabIndex = 7;
			this.chkNavigationBar.CheckedChanged += new System.EventHandler(this.chkNavigationBar_CheckedChanged);
			// 
			// chkHideNavigationBarIfEmpty
			// 
			this.chkHideNavigationBarIfEmpty.Location = new System.Drawing.Point(24, 215);
			this.chkHideNavigationBarIfEmpty.Margin = new System.Windows.Forms.Padding(24, 0, 0, 4);
			this.chkHideNavigationBarIfEmpty.Name = "chkHideNavigationBarIfEmpty";
			this.chkHideNavigationBarIfEmpty.Properties.AutoWidth = true;
			this.chkHideNavigationBarIfEmpty.Properties.Caption = "Hide if &empty";
			this.chkHideNavigationBarIfEmpty.Size = new System.Drawing.Size(85, 19);
			this.chkHideNavigationBarIfEmpty.TabIndex = 8;
			// 
			// chkHighlightCurrentLine
			// 
			this.chkHighlightCurrentLine.Location = new System.Drawing.Point(8, 230);
			this.chkHighlightCurrentLine.Margin = new System.Windows.Forms.Padding(8, 0, 0, 4);
			this.chkHighlightCurrentLine.Name = "chkHighlightCurrentLine";
			this.chkHighlightCurrentLine.Properties.AutoWidth = true;
			this.chkHighlightCurrentLine.Properties.Caption = "Highlight &current line";
			this.chkHighlightCurrentLine.Size = new System.Drawing.Size(85, 19);
			this.chkHighlightCurrentLine.TabIndex = 9;
			// 
			// TextEditorGeneralOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.layoutPanel);
			this.Name = "TextEditorGeneralOptions";
			this.Size = new System.Drawing.Size(408, 304);
			this.layoutPanel.ResumeLayout(false);
			this.layoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkVirtualWhitespace.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVirtualWhitespace)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkBracketMatching.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkBracketMatching)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLineNumbers.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLineNumbers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIndicatorMargin.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkIndicatorMargin)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVScroll.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkVScroll)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHScroll.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHScroll)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNavigationBar.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkNavigationBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHideNavigationBarIfEmpty.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHideNavigationBarIfEmpty)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHighlightCurrentLine.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkHighlightCurrentLine)).EndInit();
			this.ResumeLayout(false);
		}

		private void LocalizeComponent()
		{
			this.lbDisplay.Text = Devart.Shell.TextEditorRes.TextEditorGeneralOptions_lbDisplay_Text;
			this.lbSettings.Text = Devart.Shell.TextEditorRes.TextEditorGeneralOptions_lbSettings_Text;
			this.chkVirtualWhitespace.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorGeneralOptions_chkVirtualWhitespace_Properties_Caption;
			this.chkBracketMatching.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorGeneralOptions_chkBracketMatching_Properties_Caption;
			this.chkLineNumbers.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorGeneralOptions_chkLineNumbers_Properties_Caption;
			this.chkIndicatorMargin.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorGeneralOptions_chkIndicatorMargin_Properties_Caption;
			this.chkVScroll.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorGeneralOptions_chkVScroll_Properties_Caption;
			this.chkHScroll.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorGeneralOptions_chkHScroll_Properties_Caption;
			this.chkNavigationBar.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorGeneralOptions_chkNavigationBar_Properties_Caption;
			this.chkHideNavigationBarIfEmpty.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorGeneralOptions_chkHideNavigationBarIfEmpty_Properties_Caption;
			this.chkHighlightCurrentLine.Properties.Caption = Devart.Shell.TextEditorRes.TextEditorGeneralOptions_chkHighlightCurrentLine_Properties_Caption;
		}

		private void chkNavigationBar_CheckedChanged(object sender, System.EventArgs e)
		{
			// Keeps "hide if empty" usable only while the navigation bar itself is on; the stored
			// value is kept either way.
			chkHideNavigationBarIfEmpty.Enabled = chkNavigationBar.Checked;
		}
	}

	/// <summary>
	/// Has no members; the attribute alone declares the shortcut context.
	/// </summary>
	[Devart.Shell.ShortcutContextAttribute(Id = "TextEditor", Name = "ContextTextEditor", Resource = typeof(Devart.Shell.TextEditorSR))]
	internal sealed class TextEditorShortcutContext: Devart.Shell.IShortcutContextComponent
	{

	}

	[Devart.Shell.ShortcutSchemeAddonAttribute("Default")]
	internal sealed class DefaultShortcutScheme: Devart.Shell.IShortcutSchemeComponent
	{

		public System.IO.Stream GetScheme()
		{
			// Searches the assembly that declares this class for the resource named "Default.xml".
			return Devart.Shell.Common.Utils.AssemblyUtils.FindResource(this.GetType().Assembly, "Default.xml");
		}
	}

	/// <summary>
	/// Hooks window procedure calls on one thread; subscribers are notified synchronously from
	/// inside the hook callback.
	/// </summary>
	internal sealed class FocusHook
	: System.IDisposable
	{

		private const int WH_CALLWNDPROC = 4;
		private const int HC_ACTION = 0;
		private const int WM_SETFOCUS = 7;

		private Devart.Common.UnsafeNativeMethods.SafeHookHandle hookHandle;
		private Devart.Common.UnsafeNativeMethods.Hook hookProc;
		private bool inHook;
		private bool disposed;
		private System.EventHandler focusChanged;

		public FocusHook()
		{
			// The delegate is held in a field so the garbage collector cannot reclaim it while
			// native code still calls it.
			hookProc = HookProc;
			// A zero module handle plus the current thread id makes the hook thread-local. Only
			// messages sent to windows on the constructing thread reach HookProc.
			hookHandle = Devart.Common.UnsafeNativeMethods.SetWindowsHookEx(WH_CALLWNDPROC, hookProc, System.IntPtr.Zero, Devart.Common.UnsafeNativeMethods.GetCurrentThreadId());
		}

		public void Dispose()
		{
			// Repeated Dispose calls do nothing after the first.
			if (!disposed)
			{
				hookHandle.Dispose();
				hookHandle = null;
				disposed = true;
			}
		}

		/// <summary>
		/// Returns 0 after passing the call to the next hook. Returns -1 without passing it on when
		/// processing claims the message or throws.
		/// </summary>
		private int HookProc(int code, System.IntPtr wParam, System.IntPtr lParam)
		{
			int result = 0;
			bool callNext = true;
			// inHook blocks re-entry: a subscriber that moves focus sends another WM_SETFOCUS
			// while this call is still running.
			if (code == HC_ACTION && !inHook && lParam != System.IntPtr.Zero)
			{
				try
				{
					inHook = true;
					// For WH_CALLWNDPROC, lParam points to a CWPSTRUCT that describes the message
					// about to be delivered.
					object structure = System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(Devart.Common.NativeMethods.CWPSTRUCT));
					Devart.Common.NativeMethods.CWPSTRUCT message = (Devart.Common.NativeMethods.CWPSTRUCT) structure;
					// ProcessMessage returns true to claim a message; as written it returns false,
					// so only an exception stops the chain.
					callNext = !ProcessMessage(message);
				}
				catch (System.Exception ex)
				{
					Devart.Shell.ServiceManager.HandleException(this, ex);
					// Exceptions are reported to the shell rather than thrown through native code,
					// and the call is not passed on.
					callNext = false;
				}
				finally
				{
					inHook = false;
				}
			}
			if (callNext)
			{
				hookHandle.CallNextHook(code, wParam, lParam);
			}
			else
			{
				result = -1;
			}
			return result;
		}

		private bool ProcessMessage(Devart.Common.NativeMethods.CWPSTRUCT message)
		{
			if (message.message == WM_SETFOCUS)
			{
				OnFocusChanged();
			}
			// Focus messages are observed, not consumed, so they still reach the next hook.
			return false;
		}

		private void OnFocusChanged()
		{
			if (focusChanged != null)
			{
				focusChanged(this, System.EventArgs.Empty);
			}
		}

		public event System.EventHandler FocusChanged
		{
			add
			{
				// Lock-free add: combine with a snapshot, then install only if the field still
				// equals it. For example, two threads adding A and B both read null; one installs
				// A. The other gets A back from the exchange, loops, and installs A+B.
				System.EventHandler previous = null;
				System.EventHandler current = focusChanged;
				do
				{
					previous = current;
					System.EventHandler combined = (System.EventHandler) System.Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref focusChanged, combined, previous);
				}
				while ((object) current != (object) previous);
			}
			remove
			{
				// Mirrors add. Removing a handler that is not subscribed yields the same delegate,
				// so the exchange succeeds without changing anything.
				System.EventHandler previous = null;
				System.EventHandler current = focusChanged;
				do
				{
					previous = current;
					System.EventHandler removed = (System.EventHandler) System.Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref focusChanged, removed, previous);
				}
				while ((object) current != (object) previous);
			}
		}
	}
}
