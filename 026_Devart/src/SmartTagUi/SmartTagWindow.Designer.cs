namespace SmartTagUi
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using DevExpress.XtraEditors;
	using CompletionWindowStyling;

	internal class SmartTagWindow : CompletionWindowBase
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		System.ComponentModel.IContainer components = null;

		private LabelControl lbText;

		/// <summary>
		/// Constructors
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public SmartTagWindow()
			: base(null)
		{
			InitializeComponent();
		}

		public override Font Font
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return base.Font; }
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { base.Font = lbText.Font = value; }
		}

		/// <summary>
		/// Get text of Label
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetText()
		{
			return lbText.Text;
		}

		/// <summary>
		/// Set text for Label
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetText(string text)
		{
			lbText.Text = text;
		}

		/// <summary>
		/// Event on Label click
		/// </summary>
		public event EventHandler LabelClick
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			add { lbText.Click += value; }
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			remove { lbText.Click -= value; }
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.lbText = new DevExpress.XtraEditors.LabelControl();
			this.SuspendLayout();
			// 
			// lbText
			// 
			this.lbText.BackColor = System.Drawing.Color.Transparent;
			this.lbText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbText.Location = new System.Drawing.Point(0, 0);
			this.lbText.Name = "lbText";
			this.lbText.Size = new System.Drawing.Size(35, 13);
			this.lbText.TabIndex = 0;
			this.lbText.AllowHtmlString = true;
			this.lbText.Appearance.Options.UseTextOptions = true;
			// 
			// SmartTagWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Padding = new System.Windows.Forms.Padding(5, 3, 5, 3);
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(21, 16);
			this.Controls.Add(this.lbText);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SmartTagWindow";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
