/*
 * Edits the "SchemaComparer" group: which text comparison engine to use and, for a command-line
 * engine, the program path and its arguments. The constructor adds one radio button per engine
 * from ITextCompareService, each tagged with its engine, and moves the custom panel below them;
 * choosing a button sets currentEngine and enables the panel only for a command-line engine.
 * LoadToControls opens an edit of the group and checks the saved engine's button. ApplyChanges
 * writes back and commits, DiscardChanges finishes the edit uncommitted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Devart.SytaTor.Utils;
using Devart.Shell; using Devart.Shell.Controls; using Devart.Shell.Utils;

namespace Devart.SytaTor
{
    public class SchemaComparerGeneralOptions : BaseOptionsControl
    {
        #region Control Declarations

        private Label lbSettings;
        private LineControl lbSettingsPan;
        private Label lbComparerLocation;
        private Label lbCommandLineArgs;
        private Label lbComment;
        private TextBox edComparerLocation;
        private TextBox edCommandLineArgs;
        private Button btnBrowseForComparer;
        private Label lbUseComparer;
        /// <summary>
        /// Plain container for the path and arguments fields and the browse button, so setting its
        /// Enabled toggles them together; it starts disabled.
        /// </summary>
        private Control pnCustom;
        private IContainer components = null;
        private ToolTip toolTip1;
        #endregion

        #region "Private variables"
        SchemaComparerOptionGroup options;
        /// <summary>
        /// Engine of the checked radio button, or the saved one found by LoadToControls; null when
        /// neither matched.
        /// </summary>
        ITextCompareEngine currentEngine;
        /// <summary>
        /// Null when ServiceManager has no ITextCompareService; the page then has no engine buttons
        /// and treats the path and arguments as always in use.
        /// </summary>
        ITextCompareService textCompareService;
        #endregion

        #region Constructor

        public SchemaComparerGeneralOptions()
        {
            InitializeComponent();
            LocalizeForm();

            textCompareService = ServiceManager.GetService(typeof(ITextCompareService)) as ITextCompareService;
            if (textCompareService != null)
            {
                this.SuspendLayout(); // Temporarily suspend layout
                ITextCompareEngine[] engines = textCompareService.GetEngines();
                // Buttons stack down from y 35, each 2 pixels below the last; two engines 17
                // pixels high sit at 35 and 54, and top ends at 73, where the custom panel goes.
                int top = 35;
                for (int i = 0; i < engines.Length; i++)
                {
                    ITextCompareEngine engine = engines[i];
                    RadioButton radioButton = new RadioButton();

                    radioButton.Tag = engine;
                    radioButton.AutoSize = true;
                    radioButton.FlatStyle = FlatStyle.System;
                    radioButton.Location = new Point(24, top);
                    radioButton.Name = "rb" + engine.Id;
                    radioButton.TabIndex = 2 + i;
                    radioButton.Text = "&" + engine.Name;
                    radioButton.CheckedChanged += new EventHandler(radioButton_CheckedChanged);
                    Controls.Add(radioButton);
                    top += (radioButton.Height + 2);
                }
                pnCustom.Top = top;
                this.ResumeLayout(false); // Resume normal layout logic
            }
            else
            {
                // With no engine to pick, the path and arguments fields must stay editable.
                pnCustom.Enabled = true;
            }
            if (ServiceManager.Shell.IdeType == IdeType.Microsoft_VisualStudio)
            {
                this.SuspendLayout(); // Temporarily suspend layout
                // Stretch the custom panel to the full page width.
                pnCustom.Width = BaseOptionsControl.DefaultPageSize.Width;
                // The arguments field fills the widened panel less both side margins and the
                // browse button; the location field gets the same width and the button shifts by
                // the growth. For a 400-wide page: 400 - 48 - 22 = 330, diff = 326 - 330 = -4, so
                // the button moves from 355 to 359, still 5 pixels after the field.
                edCommandLineArgs.Width = pnCustom.Width - edCommandLineArgs.Left * 2 - btnBrowseForComparer.Width;
                int diff = edComparerLocation.Width - edCommandLineArgs.Width;
                edComparerLocation.Width = edCommandLineArgs.Width;
                btnBrowseForComparer.Left -= diff;
                this.ResumeLayout(false); // Resume normal layout logic
            }

            this.toolTip1.SetToolTip(btnBrowseForComparer, SR.BrowseForComparerToolTip);
        }

        #endregion

        #region Clean up
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region BaseOptionsControl Override Members

        public override string HelpKeyword
        {
            get { return CommonHelpKeywords.OptionsSchemaComparer; }
        }

        public override void LoadToControls()
        {
            options = (SchemaComparerOptionGroup)ServiceManager.Options.StartEditGroup("SchemaComparer");

            edComparerLocation.Text = options.ComparerPath;
            edCommandLineArgs.Text = options.ComparerArgs;

            if (textCompareService != null)
            {
                // Matches the saved engine by Id; with no match currentEngine becomes null and no
                // button is checked.
                currentEngine = Array.Find(textCompareService.GetEngines(), engine => engine.Id == options.ComparerEngineId);
                if (currentEngine != null)
                {
                    foreach (Control c in Controls)
                    {
                        if (c is RadioButton)
                        {
                            // Tags compare by reference. Checking the button raises
                            // radioButton_CheckedChanged, which also sets the custom panel's
                            // Enabled state.
                            if (((RadioButton)c).Tag == currentEngine)
                            {
                                ((RadioButton)c).Checked = true; break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fails by throwing DbToolsException, not by returning false. In the custom case the
        /// location must be an existing file, tested only when the service exists, and the
        /// arguments must hold both %file1% and %file2% in any case: "%FILE1% %file2%" passes,
        /// "%file1%" alone fails.
        /// </summary>
        public override bool ValidateControls()
        {
            if (textCompareService == null || IsCustomEngine(currentEngine))
            {
                string path = edComparerLocation.Text;
                if (textCompareService != null && !System.IO.File.Exists(path))
                    throw new DbToolsException(SR.SchemaComparerInvalidComparerLocation);

                path = edCommandLineArgs.Text;
                if (path.IndexOf("%file1%", StringComparison.OrdinalIgnoreCase) < 0 ||
                    path.IndexOf("%file2%", StringComparison.OrdinalIgnoreCase) < 0)
                    throw new DbToolsException(SR.SchemaComparerInvalidCommandLineArgs);
            }
            return true;
        }

        public override void ApplyChanges()
        {
            // Path and arguments are stored only for a command-line engine or without the service,
            // so choosing a built-in engine keeps the earlier saved path.
            if (currentEngine != null)
                options.ComparerEngineId = currentEngine.Id;
            if (textCompareService == null || IsCustomEngine(currentEngine))
            {
                options.ComparerPath = edComparerLocation.Text;
                options.ComparerArgs = edCommandLineArgs.Text;
            }
            ServiceManager.Options.FinishEditGroup("SchemaComparer", true);
        }
        public override void DiscardChanges()
        {
            base.DiscardChanges();
            ServiceManager.Options.FinishEditGroup("SchemaComparer", false);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Requires Capabilities to equal CommandLine exactly; a null engine is not custom.
        /// </summary>
        private static bool IsCustomEngine(ITextCompareEngine engine)
        {
            return engine != null && engine.Capabilities == TextEngineCaps.CommandLine;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Both the button being unchecked and the one being checked raise this; only the checked
        /// one updates the panel and currentEngine.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton checkBox = (RadioButton)sender;
            if (!checkBox.Checked)
                return;
            ITextCompareEngine engine = (ITextCompareEngine)checkBox.Tag;
            pnCustom.Enabled = IsCustomEngine(engine);
            currentEngine = engine;
        }

        /// <summary>
        /// Starts the dialog at the folder and file name split from the current location, and
        /// changes that text only when the user confirms.
        /// </summary>
        private void btnBrowseForComparer_Click(object sender, EventArgs e)
        {
            OpenFileDialog d = new OpenFileDialog();
            d.CheckFileExists = true;
            d.CheckPathExists = true;
            string path = null, start = null;
            FileUtils.DecomposePath(edComparerLocation.Text, ref path, ref start);
            d.InitialDirectory = path;
            d.FileName = start;
            d.Filter = GlossaryRes.ExecutableFilesFilter;
            if (d.ShowDialog(ServiceManager.MainWindow) == DialogResult.OK)
                edComparerLocation.Text = d.FileName;
        }
        #endregion

        #region Component Designer Generated Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.lbSettings = new Label();
            this.lbSettingsPan = new LineControl();
            this.lbComparerLocation = new Label();
            this.lbCommandLineArgs = new Label();
            this.lbComment = new Label();
            this.lbUseComparer = new Label();
            this.edComparerLocation = new TextBox();
            this.edCommandLineArgs = new TextBox();
            this.btnBrowseForComparer = new Button();
            this.pnCustom = new Control();
            this.toolTip1 = new ToolTip();
            this.SuspendLayout();
            this.pnCustom.SuspendLayout();
            //
            // lbSettings
            //
            this.lbSettings.AutoSize = true;
            this.lbSettings.FlatStyle = FlatStyle.System;
            this.lbSettings.Location = new Point(8, 0);
            this.lbSettings.Name = "lbSettings";
            this.lbSettings.Size = new Size(45, 13);
            this.lbSettings.TabIndex = 0;
            //
            // lbSettingsPan
            //
            this.lbSettingsPan.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lbSettingsPan.Location = new Point(52, 6);
            this.lbSettingsPan.Name = "lbSettingsPan";
            this.lbSettingsPan.Size = new Size(352, 2);
            //
            // lbUseComparer
            //
            this.lbUseComparer.AutoSize = true;
            this.lbUseComparer.FlatStyle = FlatStyle.System;
            this.lbUseComparer.Location = new Point(16, 20);
            this.lbUseComparer.Name = "lbUseComparer";
            this.lbUseComparer.Size = new Size(45, 13);
            this.lbUseComparer.TabIndex = 0;
            //
            // lbComparerLocation
            //
            this.lbComparerLocation.AutoSize = true;
            this.lbComparerLocation.FlatStyle = FlatStyle.System;
            this.lbComparerLocation.Location = new Point(24, 0);
            this.lbComparerLocation.Name = "lbComparerLocation";
            this.lbComparerLocation.Size = new Size(45, 13);
            this.lbComparerLocation.TabIndex = 4;
            //
            // edComparerLocation
            //
            this.edComparerLocation.Location = new Point(24, 15);
            this.edComparerLocation.Name = "edComparerLocation";
            this.edComparerLocation.Size = new Size(326, 20);
            this.edComparerLocation.TabIndex = 5;
            this.edComparerLocation.Text = "";
            //
            // btnBrowseForComparer
            //
            this.btnBrowseForComparer.Location = new Point(355, 15);
            this.btnBrowseForComparer.Name = "btnBrowseForComparer";
            this.btnBrowseForComparer.Size = new Size(22, 21);
            this.btnBrowseForComparer.FlatStyle = FlatStyle.System;
            this.btnBrowseForComparer.TabIndex = 6;
            this.btnBrowseForComparer.UseVisualStyleBackColor = true;
            this.btnBrowseForComparer.Click += new EventHandler(this.btnBrowseForComparer_Click);
            //
            // lbCommandLineArgs
            //
            this.lbCommandLineArgs.AutoSize = true;
            this.lbCommandLineArgs.FlatStyle = FlatStyle.System;
            this.lbCommandLineArgs.Location = new Point(24, 45);
            this.lbCommandLineArgs.Name = "lbCommandLineArgs";
            this.lbCommandLineArgs.Size = new Size(45, 13);
            this.lbCommandLineArgs.TabIndex = 7;
            //
            // edCommandLineArgs
            //
            this.edCommandLineArgs.Location = new Point(24, 60);
            this.edCommandLineArgs.Name = "edCommandLineArgs";
            this.edCommandLineArgs.Size = new Size(326, 20);
            this.edCommandLineArgs.TabIndex = 8;
            this.edCommandLineArgs.Text = "";
            //
            // lbComment
            //
            this.lbComment.AutoSize = true;
            this.lbComment.FlatStyle = FlatStyle.System;
            this.lbComment.Location = new Point(24, 90);
            this.lbComment.Name = "lbComment";
            this.lbComment.Size = new Size(85, 13);
            this.lbComment.TabIndex = 0;
            //
            // pnCustom
            //
            this.pnCustom.Enabled = false;
            this.pnCustom.Location = new Point(0, 60);
            this.pnCustom.Size = new Size(400, 180);
            this.pnCustom.Controls.Add(this.lbComment);
            this.pnCustom.Controls.Add(this.edComparerLocation);
            this.pnCustom.Controls.Add(this.edCommandLineArgs);
            this.pnCustom.Controls.Add(this.lbComparerLocation);
            this.pnCustom.Controls.Add(this.lbCommandLineArgs);
            this.pnCustom.Controls.Add(this.btnBrowseForComparer);
            //
            // SchemaComparerGeneralOptions
            //
            this.Controls.Add(this.lbSettings);
            this.Controls.Add(this.lbSettingsPan);
            this.Controls.Add(this.lbUseComparer);
            this.Controls.Add(this.pnCustom);
            this.Name = "SchemaComparerGeneralOptions";
            this.pnCustom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        void LocalizeForm()
        {
            this.lbSettings.Text = OptionsRes.SchemaComparerGeneralOptions_lbSettingsText;
            this.lbUseComparer.Text = OptionsRes.SchemaComparerGeneralOptions_lbUseComparerText;
            this.lbComparerLocation.Text = OptionsRes.SchemaComparerGeneralOptions_lbComparerLocationText;
            this.btnBrowseForComparer.Text = OptionsRes.SchemaComparerGeneralOptions_btnBrowseForComparerText;
            this.lbCommandLineArgs.Text = OptionsRes.SchemaComparerGeneralOptions_lbCommandLineArgsText;
            this.lbComment.Text = OptionsRes.SchemaComparerGeneralOptions_lbCommentText;
        }
        #endregion
    }
}
