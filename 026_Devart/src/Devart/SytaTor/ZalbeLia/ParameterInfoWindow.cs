/*
 * A borderless, topmost popup shows one function overload at a time: its declaration, its
 * description and the description of the current parameter. UpdateData must run first, because it
 * stores the overload list and the parameter index. Every refresh goes through UpdateContent,
 * which reads the shared overload and parameter indices and asks the generator for each label's
 * text. The counter's previous and next buttons, and mouse clicks anywhere on the content, cycle
 * through the overloads with wraparound. Hiding the window resets both indices to zero.
 */
namespace Devart.SytaTor.ZalbeLia
{
	internal class ParameterInfoWindow: InfoWindow
	{
		ParameterInfoContentGenerator generator;
		System.Collections.Generic.IList<Devart.SytaTor.DeclarationRepository.IDeclaration> m_functions;
		/// <summary>
		/// Position in m_functions of the overload on screen; kept in range by UpdateData and
		/// ShowNextFunction.
		/// </summary>
		int m_functionIndex;
		/// <summary>
		/// Zero-based index of the parameter being typed, passed through to the generator for the
		/// declaration and parameter texts.
		/// </summary>
		int m_parameterIndex;
		System.ComponentModel.IContainer components;
		CustomLabelControl lbFunctionDeclaration;
		CustomLabelControl lbFunctionDescription;
		CustomLabelControl lbParameterDescription;
		CustomTableLayoutPanel tableLayoutPanel;
		CounterControl functionCounter;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ParameterInfoWindow(Devart.SytaTor.IZalbeLiaWindowHost host, ParameterInfoContentGenerator generator): base(host)
		{
			this.generator = generator;
			this.InitializeComponent();
		}

		public override System.Drawing.Font Font
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return base.Font;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// Each child control gets the new font before the base, so all labels and the
				// counter match the window font.
				this.functionCounter.Font = value;
				this.lbParameterDescription.Font = value;
				this.lbFunctionDescription.Font = value;
				this.lbFunctionDeclaration.Font = value;
				base.Font = value;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool HasFunctions()
		{
			return this.m_functions != null && this.m_functions.Count > 0;
		}

		/// <summary>
		/// True only when there is more than one overload; UpdateContent uses it to decide whether
		/// the counter is shown.
		/// </summary>
		public bool ContainsOverloads
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return this.HasFunctions() && this.m_functions.Count > 1;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnVisibleChanged(System.EventArgs e)
		{
			base.OnVisibleChanged(e);
			bool visible = this.Visible;
			// Resetting on hide means the next time the window opens it starts at the first
			// overload and parameter.
			if (!visible)
			{
				this.m_functionIndex = 0;
				this.m_parameterIndex = 0;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnResize(System.EventArgs e)
		{
			base.OnResize(e);
			this.Invalidate();
		}

		/// <summary>
		/// Counts a declaration's members masked as Parameter or CursorParameter; a non-composite
		/// declaration or a null member list counts as zero.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int GetParameterCount(Devart.SytaTor.DeclarationRepository.IDeclaration function)
		{
			Devart.SytaTor.DeclarationRepository.ICompositeDeclaration compositeDeclaration = function as Devart.SytaTor.DeclarationRepository.ICompositeDeclaration;
			bool flag = compositeDeclaration == null;
			int result;
			if (flag)
			{
				result = 0;
			}
			else
			{
				System.Collections.Generic.IList<Devart.SytaTor.DeclarationRepository.IDeclaration> membersByMask = compositeDeclaration.Members.GetMembersByMask(Devart.SytaTor.DeclarationRepository.DeclarationType.Parameter | Devart.SytaTor.DeclarationRepository.DeclarationType.CursorParameter);
				bool flag2 = membersByMask != null;
				if (flag2)
				{
					result = membersByMask.Count;
				}
				else
				{
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Throws on a null or empty list, since UpdateContent indexes into it. The current
		/// overload index is kept across calls if it still fits the new list, so the user's chosen
		/// overload persists while typing.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateData(System.Collections.Generic.IList<Devart.SytaTor.DeclarationRepository.IDeclaration> functions, int parameterIndex)
		{
			bool flag = functions == null || functions.Count == 0;
			if (flag)
			{
				throw new System.InvalidOperationException();
			}
			bool flag2 = this.m_functionIndex >= functions.Count;
			if (flag2)
			{
				this.m_functionIndex = 0;
			}
			this.m_functions = functions;
			this.m_parameterIndex = parameterIndex;
			bool flag3 = parameterIndex != 0;
			if (flag3)
			{
				// If the current overload cannot hold the parameter, jump to the first overload
				// that can. For example, with parameterIndex 2 and the current overload having 2
				// parameters (2 <= 2), the scan picks the first overload with 3 or more. If none
				// qualifies, the index is left unchanged.
				bool flag4 = GetParameterCount(functions[this.m_functionIndex]) <= parameterIndex;
				if (flag4)
				{
					for (int i = 0; i < functions.Count; i++)
					{
						bool flag5 = GetParameterCount(functions[i]) > parameterIndex;
						if (flag5)
						{
							this.m_functionIndex = i;
							break;
						}
					}
				}
			}
			// Passing true refreshes the counter's visibility, because the overload count may have
			// changed.
			this.UpdateContent(true);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ShowNextFunction()
		{
			this.ShowNextFunction(true);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ShowNextFunction(bool increment)
		{
			bool flag = increment;
			if (flag)
			{
				this.m_functionIndex++;
				bool flag2 = this.m_functionIndex >= this.m_functions.Count;
				if (flag2)
				{
					this.m_functionIndex = 0;
				}
			}
			else
			{
				this.m_functionIndex--;
				bool flag3 = this.m_functionIndex < 0;
				if (flag3)
				{
					this.m_functionIndex = this.m_functions.Count - 1;
				}
			}
			// False leaves the counter's visibility alone, since the overload list did not change.
			this.UpdateContent(false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateContent(bool updateCounterVisibility)
		{
			// Layout is suspended on both the panel and the window so the three label updates
			// cause one relayout. The finally block resumes layout even if the generator throws.
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			try
			{
				bool flag = updateCounterVisibility;
				if (flag)
				{
					this.functionCounter.Visible = this.ContainsOverloads;
				}
				// Shows a one-based position; index 0 of 3 overloads reads "1 of 3".
				this.functionCounter.Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} of {1}", this.m_functionIndex + 1, this.m_functions.Count);
				Devart.SytaTor.DeclarationRepository.IDeclaration declaration = this.m_functions[this.m_functionIndex];
				this.SetLabelText(this.lbFunctionDeclaration, this.generator.GetDeclarationText(declaration, this.m_parameterIndex), 0.7);
				this.SetLabelText(this.lbFunctionDescription, this.generator.GetFunctionDescription(declaration), 0.7);
				this.SetLabelText(this.lbParameterDescription, this.generator.GetParameterDescription(declaration, this.m_parameterIndex), 0.7);
			}
			finally
			{
				this.tableLayoutPanel.ResumeLayout(true);
				this.ResumeLayout(true);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnPrevItemClick(object sender, System.EventArgs e)
		{
			this.ShowNextFunction(false);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnNextItemClick(object sender, System.EventArgs e)
		{
			this.ShowNextFunction();
		}

		/// <summary>
		/// Any click on the labels or the panel advances to the next overload, the same as the next
		/// button.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnControlMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.ShowNextFunction();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnLabelTextChanged(object sender, System.EventArgs e)
		{
			DevExpress.XtraEditors.LabelControl labelControl = sender as DevExpress.XtraEditors.LabelControl;
			bool flag = labelControl != null;
			if (flag)
			{
				labelControl.Visible = !string.IsNullOrEmpty(labelControl.Text);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// The container is disposed only on an explicit dispose, not from a finalizer.
			bool flag = disposing && this.components != null;
			if (flag)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out a two-column, three-row table. The counter sits in column 0 spanning all rows,
		/// and the declaration, function description and parameter description fill column 1 in
		/// order. The handlers here connect clicks and text changes to the navigation and
		/// visibility logic above.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.tableLayoutPanel = new CustomTableLayoutPanel();
			this.lbFunctionDeclaration = new CustomLabelControl();
			this.lbFunctionDescription = new CustomLabelControl();
			this.lbParameterDescription = new CustomLabelControl();
			this.functionCounter = new CounterControl();
			this.tableLayoutPanel.SuspendLayout();
			base.SuspendLayout();
			this.lbFunctionDeclaration.AllowHtmlString = true;
			this.lbFunctionDeclaration.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
			this.lbFunctionDeclaration.LookAndFeel.UseWindowsXPTheme = true;
			this.lbFunctionDeclaration.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbFunctionDeclaration.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			this.lbFunctionDeclaration.Margin = new System.Windows.Forms.Padding(4, 2, 2, 2);
			this.lbFunctionDeclaration.Name = "lbFunctionDeclaration";
			this.lbFunctionDeclaration.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.lbFunctionDescription.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
			this.lbFunctionDescription.LookAndFeel.UseWindowsXPTheme = true;
			this.lbFunctionDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbFunctionDescription.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.lbFunctionDescription.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			this.lbFunctionDescription.Margin = new System.Windows.Forms.Padding(4, 0, 2, 2);
			this.lbFunctionDescription.Name = "lbFunctionDescription";
			this.lbFunctionDescription.Visible = false;
			this.lbFunctionDescription.TextChanged += new System.EventHandler(this.OnLabelTextChanged);
			this.lbFunctionDescription.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.lbParameterDescription.AllowHtmlString = true;
			this.lbParameterDescription.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
			this.lbParameterDescription.LookAndFeel.UseWindowsXPTheme = true;
			this.lbParameterDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbParameterDescription.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
			this.lbParameterDescription.Margin = new System.Windows.Forms.Padding(3, 0, 2, 2);
			this.lbParameterDescription.Name = "lbParameterDescription";
			this.lbParameterDescription.Visible = false;
			this.lbParameterDescription.TextChanged += new System.EventHandler(this.OnLabelTextChanged);
			this.lbParameterDescription.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.functionCounter.AutoSize = true;
			this.functionCounter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.functionCounter.Margin = new System.Windows.Forms.Padding(4, 2, 2, 0);
			this.functionCounter.Name = "functionCounter";
			this.tableLayoutPanel.SetRowSpan(this.functionCounter, 3);
			this.functionCounter.NextItemClick += new System.EventHandler(this.OnNextItemClick);
			this.functionCounter.PrevItemClick += new System.EventHandler(this.OnPrevItemClick);
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel.ColumnCount = 2;
			this.tableLayoutPanel.RowCount = 3;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.Controls.Add(this.functionCounter, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.lbFunctionDeclaration, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.lbFunctionDescription, 1, 1);
			this.tableLayoutPanel.Controls.Add(this.lbParameterDescription, 1, 2);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.tableLayoutPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ParameterInfoWindow";
			this.TopMost = true;
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			base.ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
