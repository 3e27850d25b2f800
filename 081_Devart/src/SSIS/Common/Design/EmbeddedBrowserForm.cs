/*
 * OAuth sign-in inside an embedded browser. ConnectionEditorDialog navigates its WebBrowser to the
 * URL built by the OAuthProvider, keeps the request parameters that call hands back, and watches
 * each completed navigation. Once the browser lands on the provider's redirect host, the query
 * string and those parameters go to ExchangeCodeForConnectionString. The dialog keeps the result
 * in AuthCode and closes with OK. ConnectionValidityEventArgs carries a single success flag.
 */
namespace Devart.SSIS.Common.Design
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Drawing;
    using System.Windows.Forms;

    internal class ConnectionValidityEventArgs : EventArgs
    {
        public bool Succeeded;

        public ConnectionValidityEventArgs(bool succeeded)
        {
            this.Succeeded = succeeded;
        }
    }

    internal class ConnectionEditorDialog : Form
    {
        private OAuthProvider provider;
        private DbConnectionStringBuilder connectionStringBuilder;
        private Dictionary<string, string> requestParameters;
        private string authCode;

        public ConnectionEditorDialog()
        {
            InitializeComponent();
            base.ShowInTaskbar = false;
            base.FormClosed += new FormClosedEventHandler(this.OnFormClosed);
        }

        public ConnectionEditorDialog(OAuthProvider provider, DbConnectionStringBuilder builder) : this()
        {
            Check.ThrowIfNull(provider, "vendor");
            this.provider = provider;
            connectionStringBuilder = builder;
            // Any exception while setting up the browser or starting navigation goes to
            // ErrorHandler.a, and the constructor still finishes.
            try
            {
                this.webBrowser.ScriptErrorsSuppressed = true;
                this.webBrowser.Navigated += new WebBrowserNavigatedEventHandler(this.OnBrowserNavigated);
                this.webBrowser.Navigate(provider.BuildAuthorizationUrl(builder, out this.requestParameters));
            }
            catch (Exception exception)
            {
                ErrorHandler.a(exception);
            }
            // Runs after the chained constructor's InitializeComponent, so this title replaces the
            // one set there.
            this.Text = "Web Login";
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
        }

        /// <summary>
        /// Navigations to other hosts are ignored, so the user can move through the provider's
        /// pages; the dialog closes only when the redirect host is reached.
        /// </summary>
        private void OnBrowserNavigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            if (e.Url.Host == provider.GetRedirectHost())
            {
                this.AuthCode = provider.ExchangeCodeForConnectionString(connectionStringBuilder, e.Url.Query, this.requestParameters);
                this.DialogResult = DialogResult.OK;
                base.Close();
            }
        }

        /// <summary>
        /// The form name set in InitializeComponent is passed, together with the form, to
        /// FormStateStore.a on load and to FormStateStore.b on close.
        /// </summary>
        private void OnFormLoad(object sender, EventArgs e)
        {
            FormStateStore.a(base.Name, this);
        }

        private void OnFormClosed(object sender, EventArgs e)
        {
            FormStateStore.b(base.Name, this);
        }

        private void InitializeComponent()
        {
            this.webBrowser = new WebBrowser();
            base.SuspendLayout();
            
            this.webBrowser.Dock = DockStyle.Fill;
            this.webBrowser.Location = new Point(0, 0);
            this.webBrowser.MinimumSize = new Size(20, 20);
            this.webBrowser.Name = "webBrowser";
            this.webBrowser.Size = new Size(0x310, 0x295);
            this.webBrowser.TabIndex = 7;
            base.ClientSize = new Size(0x310, 0x295);
            base.Controls.Add(this.webBrowser);
            base.Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0xcc);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            this.MinimumSize = new Size(670, 550);
            base.Name = "OAuthConnectionForm";
            base.ShowIcon = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "OAuth Connection";
            this.Load += new EventHandler(this.OnFormLoad);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Null until a redirect has been handled; the private setter means only this class can set
        /// it, which it does in OnBrowserNavigated.
        /// </summary>
        public string AuthCode
        {
            get
            {
                return this.authCode;
            }
            private set
            {
                this.authCode = value;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private IContainer components;
        private WebBrowser webBrowser;
    }
}
