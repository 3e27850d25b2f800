/*
 * A borderless popup that sizes itself to one label, with HTML strings allowed in the label, and
 * shows it inside a padded client area. Clicks on the label are raised as the window's LabelClick
 * event, and text and font set on the window are passed on to the label. Command handlers
 * registered through RegisterCommandHandlers are stored in a helper, which later answers
 * UpdateCommand and InvokeCommand.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.Utils.Common;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
	using System.Runtime.CompilerServices;

	internal class ClickableInfoWindow : InfoWindow, ICommandTarget
	{
		private IContainer components;
		private DevExpress.XtraEditors.LabelControl lbText;
		private CommandTargetHelper commandTargetHelper;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ClickableInfoWindow()
		  : base(null)
		{
			// The helper is created before layout, and Dispose disposes it whatever the disposing
			// flag is, so it must never be null.
			this.commandTargetHelper = new CommandTargetHelper();
			this.InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();

			this.commandTargetHelper.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Handlers attach to the label, which is docked to fill the window, so clicks on the shown
		/// text reach subscribers.
		/// </summary>
		public event System.EventHandler LabelClick
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				this.lbText.Click += value;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				this.lbText.Click -= value;
			}
		}
		public string ShortcutContext
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "TextEditor";
			}
		}
		public override System.Drawing.Font Font
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.Font;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The label gets the font first, and the same value is then assigned to the
				// window, so both always share it.
				base.Font = this.lbText.Font = value;
			}
		}

		public string DisplayText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.lbText.Text;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.lbText.Text = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.lbText = new DevExpress.XtraEditors.LabelControl();
			this.SuspendLayout();

			this.lbText.BackColor = Color.Transparent;
			this.lbText.Dock = DockStyle.Fill;
			this.lbText.Location = new Point(0, 0);
			this.lbText.Name = "lbText";
			this.lbText.Size = new Size(35, 13);
			this.lbText.TabIndex = 0;
			this.lbText.AllowHtmlString = true;
			this.lbText.Appearance.Options.UseTextOptions = true;

			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.Padding = new Padding(5, 3, 5, 3);
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.ClientSize = new Size(21, 16);
			this.Controls.Add(this.lbText);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "SmartTagWindow";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
			this.commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			return this.commandTargetHelper.UpdateCommand(command, instance);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			return this.commandTargetHelper.InvokeCommand(command, instance);
		}
	}
}
