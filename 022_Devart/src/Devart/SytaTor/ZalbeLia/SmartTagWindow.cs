/*
 * Shows a small borderless, auto-sized popup whose only content is an HTML-capable label filling
 * the padded client area. Caption text and click subscriptions go straight to that label. Command
 * registration, status checks and invocation are delegated to a CommandTargetHelper that the
 * window owns and disposes, and the shortcut context is fixed to the text editor's.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Shell.UI;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia
{
    internal class SmartTagWindow : LayoutWindow, ICommandTarget, IShortcutContextProvider
    {
        private System.ComponentModel.IContainer components;
        private LabelControl lbText;
        private readonly CommandTargetHelper _target = new CommandTargetHelper();

        public SmartTagWindow(IIocContainer iocContainer) : base(iocContainer, null)
        {
            this.InitializeComponent();
        }

        public override System.Drawing.Font Font
        {
            get { return base.Font; }
            set { base.Font = lbText.Font = value; }
        }

        #region Methods

        public string Caption
        {
            get { return lbText.Text; }
            set { lbText.Text = value; }
        }

        /// <summary>
        /// Handlers are attached to the label itself, so the sender they receive is the label
        /// rather than the window.
        /// </summary>
        public event System.EventHandler CaptionClick
        {
            add { lbText.Click += value; }
            remove { lbText.Click -= value; }
        }

        #endregion

        #region IShortcutContextProvider Members

        public string ShortcutContext
        {
            // Returns the same context string whatever the window's state.
            get { return "TextEditor"; }
        }

        #endregion

        #region ICommandTarget Members

        public void RegisterCommandHandlers(string command, string context, CommandHandler handler, CommandHandler sink)
        {
            _target.RegisterCommandHandlers(command, context, handler, sink);
        }

        public CommandStatus UpdateCommand(ICommand command, object parameter)
        {
            return _target.UpdateCommand(command, parameter);
        }

        public CommandStatus InvokeCommand(ICommand command, object parameter)
        {
            return _target.InvokeCommand(command, parameter);
        }

        #endregion

        /// <summary>
        /// The helper is disposed on every call, including one with disposing false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            _target.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lbText = new LabelControl();
            SuspendLayout();
            // 
            // lbText
            // 
            lbText.BackColor = System.Drawing.Color.Transparent;
            lbText.Dock = DockStyle.Fill;
            lbText.Location = new System.Drawing.Point(0, 0);
            lbText.Name = "lbText";
            lbText.Size = new System.Drawing.Size(35, 13);
            lbText.TabIndex = 0;
            lbText.AllowHtmlString = true;
            lbText.Appearance.Options.UseTextOptions = true;
            // 
            // SmartTagWindow
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            Padding = new Padding(5, 3, 5, 3);
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ClientSize = new System.Drawing.Size(21, 16);
            Controls.Add(lbText);
            FormBorderStyle = FormBorderStyle.None;
            Name = "SmartTagWindow";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
