/*
 * Shows a borderless, topmost popup with one declaration from a list, the current parameter, and
 * optional function and parameter descriptions. ShowDeclarations stores the list and the parameter
 * position, picks a declaration with enough parameters, and calls UpdateContent. UpdateContent
 * fills the counter and the labels through the content generator. The counter's arrows and clicks
 * on the content move between declarations through SelectDeclaration, which wraps at both ends.
 * currentIndex and parameterIndex are shared state and are reset when the window hides, so the
 * next ShowDeclarations starts again from the first declaration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Devart.SytaTor.ZalbeLia.Forms
{
	internal class ParameterInfoWindow : ZalbeLiaWindowBase
	{
		private ParameterInfoContentGenerator contentGenerator;

		private IList<IDeclaration> declarations = null;

		private int currentIndex = 0;

		private int parameterIndex = 0;

		private IContainer components;

		private CustomLabelControl lbFunctionDeclaration;

		private CustomLabelControl lbFunctionDescription;

		private CustomLabelControl lbParameterDescription;

		private CustomTableLayoutPanel tableLayoutPanel;

		private CounterControl functionCounter;

		public ParameterInfoWindow(IZalbeLiaWindowHost host, ParameterInfoContentGenerator contentGenerator) : base(host)
		{
			this.contentGenerator = contentGenerator;
			this.InitializeComponent();
		}

		/// <summary>
		/// Besides the form itself, the setter gives the new font to the counter and to every
		/// label.
		/// </summary>
		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				((Control)this.lbFunctionDeclaration).Font = (((Control)this.lbFunctionDescription).Font = (this.functionCounter.Font = ((Control)this.lbParameterDescription).Font = value));
				base.Font = value;
			}
		}

		private bool HasDeclarations
		{
			get
			{
				return this.declarations != null && this.declarations.Count > 0;
			}
		}

		public bool HasMultipleDeclarations
		{
			get
			{
				return this.HasDeclarations && this.declarations.Count > 1;
			}
		}

		/// <summary>
		/// Only hiding resets the indexes; showing the window again keeps whatever ShowDeclarations
		/// set.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!this.Visible)
			{
				this.currentIndex = 0;
				this.parameterIndex = 0;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			base.Invalidate();
		}

		/// <summary>
		/// Counts members that match the Parameter or CursorParameter mask. A declaration that is
		/// not composite, or a null member list, counts as 0 parameters.
		/// </summary>
		private int GetParameterCount(IDeclaration declaration)
		{
			ICompositeDeclaration composite = declaration as ICompositeDeclaration;
			if (composite == null)
			{
				return 0;
			}
			IList<IDeclaration> membersByMask = composite.Members.GetMembersByMask(DeclarationType.Parameter | DeclarationType.CursorParameter);
			if (membersByMask != null)
			{
				return membersByMask.Count;
			}
			return 0;
		}

		/// <summary>
		/// Requires a non-empty list; null or empty throws InvalidOperationException. currentIndex
		/// from an earlier call is kept if it is still in range. If the current declaration has too
		/// few parameters, the first declaration with more than parameterPos parameters is chosen.
		/// Example: at parameterPos 2, a declaration with 2 parameters (positions 0 and 1) is
		/// skipped for one with at least 3. If none has enough, the index stays. parameterPos 0
		/// never switches.
		/// </summary>
		public void ShowDeclarations(IList<IDeclaration> declarations, int parameterPos, bool showDescriptions)
		{
			IList<IDeclaration> list = declarations;
			if (list == null || list.Count == 0)
			{
				throw new InvalidOperationException();
			}
			if (this.currentIndex >= list.Count)
			{
				this.currentIndex = 0;
			}
			this.declarations = list;
			this.parameterIndex = parameterPos;
			if (parameterPos != 0 && this.GetParameterCount(list[this.currentIndex]) <= parameterPos)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (this.GetParameterCount(list[i]) > parameterPos)
					{
						this.currentIndex = i;
						break;
					}
				}
			}
			this.UpdateContent(true, showDescriptions);
		}

		private void SelectNext()
		{
			this.SelectDeclaration(true);
		}

		/// <summary>
		/// Needs declarations already set by ShowDeclarations. With 3 declarations, up from index 2
		/// wraps to 0 and down from 0 wraps to 2. Passing false to UpdateContent leaves the
		/// counter's visibility as it was.
		/// </summary>
		public void SelectDeclaration(bool up)
		{
			if (up)
			{
				this.currentIndex++;
				if (this.currentIndex >= this.declarations.Count)
				{
					this.currentIndex = 0;
				}
			}
			else
			{
				this.currentIndex--;
				if (this.currentIndex < 0)
				{
					this.currentIndex = this.declarations.Count - 1;
				}
			}
			this.UpdateContent(false, true);
		}

		/// <summary>
		/// Layout is suspended so that all label changes lead to a single layout pass, and the
		/// finally block resumes it even if the generator throws. Counter visibility changes only
		/// when updateCounter is set.
		/// </summary>
		private void UpdateContent(bool updateCounter, bool showDescriptions)
		{
			this.tableLayoutPanel.SuspendLayout();
			base.SuspendLayout();
			try
			{
				if (updateCounter)
				{
					this.functionCounter.Visible = this.HasMultipleDeclarations;
				}
				// The counter is 1-based: index 1 of 3 shows "2 of 3".
				this.functionCounter.Text = string.Format(CultureInfo.InvariantCulture, "{0} of {1}", new object[]
				{
					this.currentIndex + 1,
					this.declarations.Count
				});
				IDeclaration declaration = this.declarations[this.currentIndex];
				base.SetLabelText(this.lbFunctionDeclaration, this.contentGenerator.GetDeclarationText(declaration, this.parameterIndex), 0.7);
				// Passing an empty string when descriptions are off hides the label through
				// OnLabelTextChanged.
				base.SetLabelText(this.lbFunctionDescription, showDescriptions ? this.contentGenerator.GetFunctionDescription(declaration) : string.Empty, 0.3);
				base.SetLabelText(this.lbParameterDescription, showDescriptions ? this.contentGenerator.GetParameterDescription(declaration, this.parameterIndex) : string.Empty, 0.7);
			}
			finally
			{
				this.tableLayoutPanel.ResumeLayout(true);
				base.ResumeLayout(true);
			}
		}

		private void OnPrevItemClick(object obj, EventArgs arg)
		{
			this.SelectDeclaration(false);
		}

		private void OnNextItemClick(object obj, EventArgs arg)
		{
			this.SelectNext();
		}

		private void OnContentMouseDown(object obj, MouseEventArgs arg)
		{
			this.SelectNext();
		}

		/// <summary>
		/// Keeps the description rows collapsed whenever their text is empty.
		/// </summary>
		private void OnLabelTextChanged(object sender, EventArgs e)
		{
			LabelControl labelControl = sender as LabelControl;
			if (labelControl != null)
			{
				((Control)labelControl).Visible = !string.IsNullOrEmpty(((Control)labelControl).Text);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds a table with two columns and three rows. The counter spans all rows of column 0.
		/// The declaration, function description and parameter description are stacked in column 1.
		/// Both description labels start hidden.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel = new CustomTableLayoutPanel();
			this.lbFunctionDeclaration = new CustomLabelControl();
			this.lbFunctionDescription = new CustomLabelControl();
			this.lbParameterDescription = new CustomLabelControl();
			this.functionCounter = new CounterControl();
			this.tableLayoutPanel.SuspendLayout();
			base.SuspendLayout();
			((Control)this.lbFunctionDeclaration).Name = "lbFunctionDeclaration";
			((BaseControl)this.lbFunctionDeclaration).LookAndFeel.Style = LookAndFeelStyle.Office2003;
			((BaseControl)this.lbFunctionDeclaration).LookAndFeel.UseWindowsXPTheme = true;
			this.lbFunctionDeclaration.AllowHtmlString = true;
			this.lbFunctionDeclaration.AutoSizeMode = LabelAutoSizeMode.Vertical;
			((AppearanceObject)this.lbFunctionDeclaration.Appearance).TextOptions.WordWrap = WordWrap.NoWrap;
			((Control)this.lbFunctionDeclaration).Margin = new Padding(4, 2, 2, 2);
			((Control)this.lbFunctionDeclaration).MouseDown += this.OnContentMouseDown;
			((Control)this.lbFunctionDescription).Name = "lbFunctionDescription";
			((BaseControl)this.lbFunctionDescription).LookAndFeel.Style = LookAndFeelStyle.Office2003;
			((BaseControl)this.lbFunctionDescription).LookAndFeel.UseWindowsXPTheme = true;
			this.lbFunctionDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
			((BaseControl)this.lbFunctionDescription).BorderStyle = BorderStyles.NoBorder;
			((AppearanceObject)this.lbFunctionDescription.Appearance).TextOptions.WordWrap = WordWrap.NoWrap;
			((Control)this.lbFunctionDescription).Margin=new Padding(4, 0, 2, 2);
			((Control)this.lbFunctionDescription).Visible = false;
			((Control)this.lbFunctionDescription).TextChanged += this.OnLabelTextChanged;
			((Control)this.lbFunctionDescription).MouseDown += this.OnContentMouseDown;
			((Control)this.lbParameterDescription).Name = "lbParameterDescription";
			((BaseControl)this.lbParameterDescription).LookAndFeel.Style = LookAndFeelStyle.Office2003;
			((BaseControl)this.lbParameterDescription).LookAndFeel.UseWindowsXPTheme = true;
			this.lbParameterDescription.AllowHtmlString = true;
			this.lbParameterDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
			((AppearanceObject)this.lbParameterDescription.Appearance).TextOptions.WordWrap = WordWrap.NoWrap;
			((Control)this.lbParameterDescription).Margin=new Padding(3, 0, 2, 2);
			((Control)this.lbParameterDescription).Visible = false;
			((Control)this.lbParameterDescription).TextChanged += this.OnLabelTextChanged;
			((Control)this.lbParameterDescription).MouseDown += this.OnContentMouseDown;
			this.functionCounter.AutoSize = true;
			this.functionCounter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.functionCounter.Name = "functionCounter";
			((Control)this.functionCounter).Margin = new Padding(4, 2, 2, 0);
			this.functionCounter.PrevItemClick += this.OnPrevItemClick;
			this.functionCounter.NextItemClick += this.OnNextItemClick;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel.Dock = DockStyle.Fill;
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.RowCount = 3;
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel.SetRowSpan(this.functionCounter, 3);
			this.tableLayoutPanel.Controls.Add(this.functionCounter, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.lbFunctionDeclaration, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.lbFunctionDescription, 1, 1);
			this.tableLayoutPanel.Controls.Add(this.lbParameterDescription, 1, 2);
			this.tableLayoutPanel.BackColor = Color.Transparent;
			this.tableLayoutPanel.MouseDown += this.OnContentMouseDown;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.tableLayoutPanel);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "ParameterInfoWindow";
			this.TopMost = true;
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
