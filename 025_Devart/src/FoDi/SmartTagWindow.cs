/*
 * Borderless, auto-sizing popup that shows one label able to render HTML strings and passes
 * command handling to a CommandTargetHelper. Font changes and Click subscriptions go to the label,
 * and Text2 reads and writes the label's text.
 */
namespace FoDi
{
    #region Using Directives
    using System;

    using Devart.Shell;
    #endregion

    internal class SmartTagWindow : PopupWindow, ICommandTarget
    {
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.LabelControl lbText;

        public SmartTagWindow()
            : base(null)
		{
            InitializeComponent();
		}

        public override System.Drawing.Font Font
        {
            get { return base.Font; }
            // The label gets the same font, so its text follows the window's font.
            set { base.Font = this.lbText.Font = value; }
        }
		
        public string Text2
        {
            get {
                return this.lbText.Text;
            }
            set {
                this.lbText.Text = value;
            }
        }

        /// <summary>
        /// Hides Control.Click: handlers attach to the label, which fills the window, so clicks on
        /// the text reach them.
        /// </summary>
        public new event EventHandler Click
        {
            add
            {
                this.lbText.Click += value;
            }
            remove
            {
                this.lbText.Click -= value;
            }
        }

        public string ShortcutContext
        {
            get { return "TextEditor"; }
        }

        public void RegisterCommandHandlers(string commandBarName, string groupName,
            CommandHandler queryUpdateAction, CommandHandler invokeAction) {
            this.m_helper.RegisterCommandHandlers(commandBarName, groupName, queryUpdateAction, invokeAction);
        }

        public CommandStatus UpdateCommand(ICommand command, object commandText) {
            return m_helper.UpdateCommand(command, commandText);
        }
        public CommandStatus InvokeCommand(ICommand command, object commandText) {
            return this.m_helper.InvokeCommand(command, commandText);
        }

        /// <summary>
        /// Initialized with the field declaration, before the constructor body runs, so the command
        /// methods can use it from construction onward.
        /// </summary>
        private Devart.Shell.Common.CommandTargetHelper m_helper =
            new Devart.Shell.Common.CommandTargetHelper();

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The helper is disposed on both dispose paths; components are disposed only when
            // disposing is true.
            m_helper.Dispose();
            base.Dispose(disposing);
        }
		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Docks the label to fill the window and lets the window grow and shrink around it, with 5
		/// pixels of padding left and right and 3 top and bottom.
		/// </summary>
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
			this.Padding = new System.Windows.Forms.Padding(5,3,5,3);
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.ClientSize = new System.Drawing.Size(21, 16);
			this.Controls.Add(this.lbText);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SmartTagWindow";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
        #endregion
    }
}
