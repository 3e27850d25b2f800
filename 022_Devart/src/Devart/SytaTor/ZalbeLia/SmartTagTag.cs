/*
 * Borderless, auto-sized popup that shows smart tag text in one HTML-enabled label and hands
 * command handling to a helper. Text, Font and the TextClick event all forward to that label, so
 * subscribers are wired to the label's Click. Command registration, update and invoke calls pass
 * unchanged to the helper, which is disposed with the window.
 */
using System;
using System.Security.Permissions;
using Devart.Shell;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Popup window that shows a smart tag text
    /// </summary>
    internal class SmartTagTag : ZalbeLiaWindow, ICommandTarget
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl lbText;
        /// <summary>
        /// Created with the window. It holds the command handlers registered through
        /// RegisterCommandHandlers.
        /// </summary>
        private Devart.Shell.Common.CommandTargetHelper _commandTargetHelper = new Devart.Shell.Common.CommandTargetHelper();

        public SmartTagTag()
            : base(null)
        {

            InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// Gets/Set Text of smarttag
        /// </summary>
        public string Text
        {
            get
            {
                return this.lbText.Text;
            }
            set
            {
                this.lbText.Text = value;
            }
        }

        public override System.Drawing.Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // The same font goes to the window and the label so the auto-sized window measures
                // the label's text.
                base.Font = this.lbText.Font = value;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs when the smarttag text is clicked
        /// </summary>
        public event EventHandler TextClick
        {
            // Handlers attach directly to the label's Click, so the sender they receive is the
            // label, not this window.
            add
            {
                this.lbText.Click += value;
            }
            remove
            {
                this.lbText.Click -= value;
            }
        }

        #endregion

        #region ICommandTarget Members

        public string ShortcutContext
        {
            // A fixed context name is returned for every instance.
            get { return "TextEditor"; }
        }

        public void RegisterCommandHandlers(string commandName, string commandTag, CommandHandler executeHandler, CommandHandler updateHandler)
        {
            _commandTargetHelper.RegisterCommandHandlers(commandName, commandTag, executeHandler, updateHandler);
        }

        public CommandStatus UpdateCommand(ICommand command, object param)
        {
            return _commandTargetHelper.UpdateCommand(command, param);
        }

        public CommandStatus InvokeCommand(ICommand command, object param)
        {
            return _commandTargetHelper.InvokeCommand(command, param);
        }

        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            // The helper is disposed on every call, whatever the disposing flag.
            _commandTargetHelper.Dispose();

            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponent

       
        /// <summary>
        /// The label fills the window, with 5 pixels of padding on the left and right and 3 on the
        /// top and bottom. Together with GrowAndShrink auto-size, this makes the window follow the
        /// text's size. The control's Name is set to SmartTagWindow.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbText = new LabelControl();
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
            // SmartTagTag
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

        #endregion


    }
}
