using System.Collections.Generic;
using System.Text;
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Windows.Forms.XtraEditors;
using Wintellect.PowerCollections;
using DSimpleButton = Devart.Shell.UI.XtraEditors.DSimpleButton;

namespace Devart.SytaTor.QueryBuilder
{
#if OPERAND_ITEM_OTHER_VERSION // another version of RepositoryItemOperandEdit; RepositoryItemOperandEdit.cs holds the one its callers make
	/// <summary>
	/// Repository item for filter operands, with a popup for picking columns, functions and
	/// operators, and an optional subquery button.
	/// </summary>
	class RepositoryItemOperandEdit : RepositoryItemPopupContainerEdit
	{
		public RepositoryItemOperandEdit()
		{
			Cloned = true;
		}

		public RepositoryItemOperandEdit(StatementBase fCriteriaContainer, bool isJoinClause, bool allowSubQueries)
		{
			string database;
			// A select statement, or one without a From clause, takes the script's current
			// database; other statements are DML and take the owner of their target table.
			if (fCriteriaContainer is SelectStatement || fCriteriaContainer[SelectClauseType.From] == null)
				database = fCriteriaContainer.Analyzer.ScriptState.Database;
			else
				database = ((DmlStatement)fCriteriaContainer).TargetTable.DbObject.Owner;

			fIsJoinClause = isJoinClause;
			fPopupContainer = new OperandSelectionWindow(fCriteriaContainer.Functions,
				fCriteriaContainer.Operators, database, allowSubQueries);
			PopupControl = fPopupContainer;
			CloseOnOuterMouseClick = false;
			ShowPopupShadow = false;
			HideSelection = false;

			// The subquery button is only added when the feature is available, so
			// SubqueryCommandButton stays null otherwise.
			if (ServiceManager.Features.IsAvailable("QueryBuilderSubQueries"))
			{
				SubqueryCommandButton = new EditorButton(ButtonPredefines.Glyph);
				SubqueryCommandButton.Image = ServiceManager.Images.GetImage(1912);
				SubqueryCommandButton.ToolTip = QueryBuilderSR.CreateSubqueryCmdToolTip;

				Buttons.Add(SubqueryCommandButton);
			}

			TextEditStyle = TextEditStyles.Standard;
			// Keeping focus in the text box lets the user go on typing while the popup is open.
			FocusPopupControl = false;
		}

		public EditorButton SubqueryCommandButton
		{
			get;
			private set;
		}

		public override BaseEdit CreateEditor()
		{
			return new OperandEdit(fIsJoinClause);
		}

		private readonly OperandSelectionWindow fPopupContainer;
		readonly bool fIsJoinClause;

		public void SetAvailableColumns(Dictionary<ITableSourceInfo, List<ColumnSourceInfo>> availableColumns, string dbObjectOwner)
		{
			if (fPopupContainer != null)
				fPopupContainer.SetAvailableColumns(availableColumns, dbObjectOwner);
		}

		public void SetClause(SelectClauseType value)
		{
			if (fPopupContainer != null)
				fPopupContainer.SetClause(value);
		}

		public void SetAvailableColumns(SelectItemCollection availableColumns, SqlGenerator generator)
		{
			if (fPopupContainer != null)
				fPopupContainer.SetAvailableColumns(availableColumns, generator);
		}
	}
#endif

	/// <summary>
	/// Drop-down editor for one operand; arrow keys and left clicks jump between $…$ placeholders,
	/// and quoted strings are shown without their quotes.
	/// </summary>
	class OperandEdit : PopupContainerEdit
	{
		private enum ParameterSelection
		{
			Previous,
			AtCursor,
			Next
		}

		public OperandEdit(bool isJoinClause)
		{
			Properties.CloseOnLostFocus = true;
			// The text is selected only on the first popup after creation or Reset; ShowPopup
			// clears this flag.
			fSelectingText = true;
			fIsJoinClause = isJoinClause;
			QueryDisplayText += new QueryDisplayTextEventHandler(OperandEdit_QueryDisplayText);
		}

		private bool fSelectingText;
		private readonly bool fIsJoinClause;

		protected override EditorClassInfo EditorClassInfo
		{
			get
			{
				return new EditorClassInfo("OperandEdit", typeof(OperandEdit), typeof(RepositoryItemOperandEdit),
					typeof(PopupContainerEditViewInfo), new ButtonEditPainter(), false);
			}
		}

		public override void Reset()
		{
			fSelectingText = true;
			base.Reset();
		}

		public override void ShowPopup()
		{
			base.ShowPopup();
			// Do not select the text when the OperandSelectionWindow is showing up.
			if (fSelectingText)
			{
				MaskBox.MaskBoxSelect(0, Text.Length);
				fSelectingText = false;
			}
		}

		public void InsertTextIntoEdit(string text, bool select)
		{
			string insertedString;
			// When nothing is selected, spaces separate the inserted text from the existing text,
			// e.g. "a" inserted mid-text becomes " a ".
			if (SelectionLength == 0 && !string.IsNullOrEmpty(Text))
			{
				if (SelectionStart == 0)
					insertedString = text + " ";
				else if (SelectionStart < Text.Length)
					insertedString = " " + text + " ";
				else
					insertedString = " " + text;
			}
			else
				insertedString = text;

			InsertIntoEdit(insertedString, select);
		}

		protected override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			// Join editors keep their own width; other editors are widened to the popup's minimum
			// width.
			if (!fIsJoinClause)
			{
				Width = Properties.PopupFormMinSize.Width;
				MinimumSize = new Size(Width, MinimumSize.Height);
			}
		}

		/// <summary>
		/// Left empty so that a mouse press does not close the popup.
		/// </summary>
		protected override void OnMouseDownClosePopup()
		{
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			const int WM_KEYDOWN = 0x100;
			// Enter (virtual key 13) commits a modified value and closes the popup; unmodified, it
			// closes the popup and moves focus to the parent.
			if (msg.Msg == WM_KEYDOWN && msg.WParam.ToInt32() == 13)
			{
				if (IsModified)
				{
					DoValidate(PopupCloseMode.Normal);
					if (IsPopupOpen)
						ClosePopup();
				}
				else
				{
					ClosePopup();
					Parent.Focus();
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnMaskBoxWndProc(ref Message msg)
		{
			// The base handles the key first, so the caret has already moved when the placeholder
			// search starts from SelectionStart.
			base.OnMaskBoxWndProc(ref msg);
			const int WM_KEYDOWN = 0x100;
			const int VK_LEFT = 0x25;
			const int VK_RIGHT = 0x27;
			if (msg.Msg == WM_KEYDOWN)
			{
				if ((int)msg.WParam == VK_LEFT)
				{
					SelectParameter(ParameterSelection.Previous);
				}
				else if ((int)msg.WParam == VK_RIGHT)
				{
					SelectParameter(ParameterSelection.Next);
				}
			}
		}

		protected override void OnEditorKeyDown(KeyEventArgs e)
		{
			base.OnEditorKeyDown(e);
			// Tab is marked handled only when a popup form exists, and then moves focus into it.
			if (e.Handled = e.KeyCode == Keys.Tab && PopupForm != null)
				PopupForm.Focus();
		}

		protected override bool IsAcceptCloseMode(PopupCloseMode closeMode)
		{
			return true;
		}

		/// <summary>
		/// Selects the parameter placeholder under the cursor when the user clicks the text with the left mouse button.
		/// </summary>
		protected override void OnMaskBox_MouseDown(object sender, MouseEventArgs e)
		{
			base.OnMaskBox_MouseDown(sender, e);

			if (e.Button == MouseButtons.Left)
			{
				SelectParameter(ParameterSelection.AtCursor);
			}
		}

		protected override void OnGotFocus(System.EventArgs e)
		{
			// Selection is saved before the base call and restored afterwards, so regaining focus
			// does not lose the user's selection.
			int oldStart = SelectionStart;
			int oldLength = SelectionLength;
			base.OnGotFocus(e);
			if (IsMaskBoxAvailable)
				MaskBox.MaskBoxSelect(oldStart, oldLength);
		}

		protected override PopupBaseForm CreatePopupForm()
		{
			return new OperandEditPopupForm(this);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			EditHitInfo hitInfo = ViewInfo.CalcHitInfo(new Point(e.X, e.Y));
			if (e.Button == MouseButtons.Left && hitInfo.HitTest != EditHitTest.None && !IsPopupOpen)
			{
				// The popup opens here on the configured click count, before base handling, and
				// the click is not passed on.
				if ((Properties.ShowDropDown == ShowDropDown.DoubleClick && e.Clicks == 2)
					|| (Properties.ShowDropDown == ShowDropDown.SingleClick && e.Clicks == 1))
				{
					ShowPopup();
					return;
				}
			}
			base.OnMouseDown(e);
		}

		private void InsertIntoEdit(string text, bool select)
		{
			string selectedText = null;
			StringBuilder builder = new StringBuilder(Text);
			// The replaced selection is kept so that it can fill the first placeholder of the
			// inserted text.
			if (select)
				selectedText = builder.ToString(SelectionStart, SelectionLength);

			builder.Remove(SelectionStart, SelectionLength);
			builder.Insert(SelectionStart, text);

			Pair<int, int> parameter;
			// An empty pair means no placeholder was found; the text is then inserted and the
			// caret placed after it.
			if (select)
				parameter = ParameterHelper.FindParameter(builder.ToString(), 0, false);
			else
				parameter = new Pair<int, int>();

			if (parameter == new Pair<int, int>())
			{
				int start = SelectionStart;
				Text = builder.ToString();
				SelectionStart = start + text.Length;
				SelectionLength = 0;
				return;
			}

			// With a saved selection the first placeholder is replaced by it and that text is
			// selected; otherwise the placeholder itself is selected.
			if (!string.IsNullOrEmpty(selectedText))
			{
				builder.Remove(parameter.First, parameter.Second);
				builder.Insert(parameter.First, selectedText);
			}

			Text = builder.ToString();
			SelectionStart = parameter.First;
			SelectionLength = string.IsNullOrEmpty(selectedText) ? parameter.Second : selectedText.Length;
		}

		private bool SelectParameter(ParameterSelection selection)
		{
			bool found = false;
			Pair<int, int> parameter = new Pair<int, int>();
			if (selection == ParameterSelection.AtCursor)
			{
				List<Pair<int, int>> parameters = ParameterHelper.FindParameters(Text);
				if (parameters != null)
				{
					parameter = parameters.Find(ContainsSelectionStart);
					found = parameter != new Pair<int, int>();
				}
			}
			else
			{
				parameter = ParameterHelper.FindParameter(Text, SelectionStart, selection == ParameterSelection.Previous);
				// Moving right selects only a placeholder starting at the caret, and moving left
				// only one ending at the caret, so ordinary caret movement elsewhere is
				// unaffected.
				found = parameter != new Pair<int, int>()
					&& ((SelectionStart == parameter.First && selection == ParameterSelection.Next)
						|| (SelectionStart == parameter.First + parameter.Second && selection == ParameterSelection.Previous));
			}

			if (found)
				MaskBox.MaskBoxSelect(parameter.First, parameter.Second);
			return found;
		}

		private void OperandEdit_QueryDisplayText(object sender, QueryDisplayTextEventArgs e)
		{
			string value = e.EditValue as string;
			// Only a value quoted at both ends with at least two characters is shown unquoted,
			// with doubled quotes collapsed, e.g. 'it''s' shows as it's.
			if (value != null && value.Length > 1 && value[0] == '\'' && value[value.Length - 1] == '\'')
				e.DisplayText = value.Substring(1, value.Length - 2).Replace("''", "'");
		}

		private bool ContainsSelectionStart(Pair<int, int> parameter)
		{
			// Both ends are inclusive, so a caret just before or just after a placeholder still
			// counts as inside it.
			return parameter.First <= SelectionStart && SelectionStart <= parameter.First + parameter.Second;
		}

		private class OperandEditPopupForm : PopupContainerForm
		{
			public OperandEditPopupForm(PopupContainerEdit editor)
				: base(editor)
			{
				CloseButton.Text = GlossaryRes.CloseButton;
				AutoScaleDimensions = new SizeF(6F, 13F);
				AutoScaleMode = AutoScaleMode.Font;
				Font = VisualStyleConstants.FontUI;
			}

			protected override DevExpress.XtraEditors.SimpleButton CreateSimpleButton()
			{
				return new DSimpleButton();
			}

			protected override void SetupButtons()
			{
				base.SetupButtons();
				fCloseButtonStyle = BlobCloseButtonStyle.Caption;
			}

			protected override PopupBaseFormViewInfo CreateViewInfo()
			{
				return new OperandEditPopupFormViewInfo(this);
			}

			protected override Size MinFormSize
			{
				get
				{
					DevExpress.Utils.DPI.ScaleHelper scaleDPI = ((OperandEdit)OwnerEdit).ScaleDPI;
					int width = 332;
					int height = 220;
					Size buttonSize = DSimpleButton.DefaultPreferredSize;

					// Minimum size is 332 by 220 plus the height of one button, scaled for the
					// current DPI.
					return scaleDPI.ScaleSize(new Size(width, height + buttonSize.Height));
				}
			}
		}

		private class OperandEditPopupFormViewInfo : CustomBlobPopupFormViewInfo
		{
			public OperandEditPopupFormViewInfo(PopupBaseForm form)
				: base(form)
			{
			}

			public override bool IsTopSizeBar
			{
				get
				{
					return false;
				}
				set
				{
					base.IsTopSizeBar = value;
				}
			}

			protected override void CalcContentRect(Rectangle r)
			{
				base.CalcContentRect(r);
				// The size bar is rebuilt to the close button's height plus 12 scaled pixels; the
				// content area grows or shrinks by the difference.
				int sizeBarSize = CloseButtonSize.Height + ScaleInteger(12);

				fContentRect = new Rectangle(fContentRect.X, fContentRect.Y,
					fContentRect.Width, fContentRect.Height + SizeBarRect.Height - sizeBarSize);
				SizeBarRect = new Rectangle(SizeBarRect.X, fContentRect.Y + fContentRect.Height, SizeBarRect.Width, sizeBarSize);

				int x;
				// With a left size grip the close button goes to the right edge, otherwise to the
				// left, 8 scaled pixels in.
				if (IsLeftSizeGrip && !SizeGripRect.IsEmpty)
					x = SizeBarRect.Right - ScaleInteger(8) - CloseButtonSize.Width;
				else
					x = SizeBarRect.X + ScaleInteger(8);

				fCloseButtonRect = new Rectangle(x, SizeBarRect.Y, CloseButtonSize.Width, CloseButtonSize.Height);
			}
		}
	}

	/// <summary>
	/// A placeholder is text between two dollar signs with no dollar sign inside; a result is a
	/// pair of start index and length.
	/// </summary>
	static class ParameterHelper
	{
		internal static List<Pair<int, int>> FindParameters(string text)
		{
			System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"\$[^\$]*\$");
			System.Text.RegularExpressions.MatchCollection matches = re.Matches(text);
			// Returns null rather than an empty list when there are no placeholders.
			List<Pair<int, int>> parametersList = null;

			if (matches.Count > 0)
			{
				parametersList = new List<Pair<int, int>>(matches.Count);
				// Pair is a struct here, so each Add stores a copy and reusing one variable is
				// fine.
				Pair<int, int> parameter = new Pair<int, int>();
				foreach (System.Text.RegularExpressions.Match match in matches)
				{
					parameter.First = match.Index;
					parameter.Second = match.Length;

					parametersList.Add(parameter);
				}
			}
			return parametersList;
		}

		internal static Pair<int, int> FindParameter(string text, int selectionStart, bool searchBackward)
		{
			System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
			if (searchBackward)
				options = System.Text.RegularExpressions.RegexOptions.RightToLeft;

			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\$[^\$]*\$", options);
			System.Text.RegularExpressions.Match match = regex.Match(text, selectionStart);
			if (!match.Success)
				return new Pair<int, int>();
			else
				return new Pair<int, int>(match.Index, match.Length);
		}
	}
}
