/*
 * Shows a borderless, topmost popup with parameter help for one or more function overloads. It
 * lists the declaration text, the function description and the current parameter's description
 * beside an overload counter. ShowDeclarations must be called first with a non-empty list: it
 * stores the list and the parameter index, then picks an overload. After that, MoveSelection, the
 * counter arrows and mouse clicks cycle through the overloads. Every change goes through
 * UpdateInfo, which pulls the text from the content generator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using App.TablePanels;
using CompletionWindowStyling;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DeclarationRepository = Devart.SytaTor.DeclarationRepository;

namespace ParameterInfoViews
{
    internal class ParameterInfoWindow : CompletionWindowBase
    {
        public ParameterInfoWindow(IZalbeLiaWindowHost owner, ParameterInfoContentGenerator contentGenerator)
            : base(owner)
        {
            InitializeComponent();
            this.contentGenerator = contentGenerator;
        }

        public override Font Font
        {
            get { return base.Font; }
            set
            {
                // One font is pushed to every label and the counter so their measured sizes stay
                // consistent.
                base.Font =
                    lbFunctionDeclaration.Font =
                    lbFunctionDescription.Font =
                    functionCounter.Font = lbParameterDescription.Font = value;
            }
        }

        private readonly ParameterInfoContentGenerator contentGenerator;

        /// <summary>
        /// The list stays null until ShowDeclarations runs; selected indexes into it, and
        /// selectedParameter is passed unchanged to the content generator.
        /// </summary>
        private IList<DeclarationRepository.IDeclaration> functions;
        private int selected;
        private int selectedParameter;
        private IContainer components;
        private CustomLabelControl lbFunctionDeclaration;
        private CustomLabelControl lbFunctionDescription;
        private CustomLabelControl lbParameterDescription;
        private BufferedTablePanel tableLayoutPanel;
        private CounterControl functionCounter;

        private bool HasData
        {
            get { return functions != null && functions.Count > 0; }
        }
        public bool HasMultipleDeclarations()
        {
            return HasData && functions.Count > 1;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
            {
                // Resetting on hide makes the next ShowDeclarations start from the first overload
                // unless the parameter index moves it.
                selected = 0;
                selectedParameter = 0;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        /// <summary>
        /// Counts both plain and cursor parameters; a declaration that is not composite counts as
        /// having none.
        /// </summary>
        private int GetFunctionParameterCount(DeclarationRepository.IDeclaration function)
        {
            var cd = function as DeclarationRepository.ICompositeDeclaration;
            if (cd == null)
                return 0;

            var parameters = cd.Members.GetMembersByMask(DeclarationRepository.DeclarationType.Parameter |
                                                         DeclarationRepository.DeclarationType.CursorParameter);
            return parameters == null ? 0 : parameters.Count;
        }

        public void ShowDeclarations(IList<DeclarationRepository.IDeclaration> functions, int parameter)
        {
            if (functions == null || functions.Count == 0)
                throw new InvalidOperationException();
            // The selection may be left over from a longer list, so it is reset to keep
            // functions[selected] in range.
            if (selected >= functions.Count) selected = 0;

            this.functions = functions;
            this.selectedParameter = parameter;

            // If the current overload cannot hold the parameter index, the first overload with
            // more parameters is chosen. For example, with parameter 2 and overloads of 2 and 3
            // parameters, selected becomes 1. If no overload qualifies, the selection stays.
            if (parameter != 0)
            {
                if (GetFunctionParameterCount(functions[selected]) <= parameter)
                {
                    for (int i = 0; i < functions.Count; i++)
                    {
                        if (GetFunctionParameterCount(functions[i]) > parameter)
                        {
                            selected = i;
                            break;
                        }
                    }
                }
            }

            UpdateInfo(true);
        }
        private void Next()
        {
            MoveSelection(true);
        }

        /// <summary>
        /// The selection wraps around: with 3 overloads, moving next from 2 gives 0, and moving
        /// back from 0 gives 2.
        /// </summary>
        public void MoveSelection(bool next)
        {
            if (next)
            {
                selected++;
                if (selected >= functions.Count)
                    selected = 0;
            }
            else
            {
                selected--;
                if (selected < 0)
                    selected = functions.Count - 1;
            }
            // Passes false so the counter's visibility, set only when new data arrives, stays as
            // it is.
            UpdateInfo(false);
        }

        private void UpdateInfo(bool updateVisibleState)
        {
            // Both layouts are suspended so the three label updates cause a single relayout, and
            // finally resumes them even if the generator throws.
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();
            try
            {
                if (updateVisibleState)
                    functionCounter.Visible = HasMultipleDeclarations();

                // The counter is 1-based, e.g. "2 of 3".
                functionCounter.Text = string.Format(CultureInfo.InvariantCulture, "{0} of {1}", selected + 1, functions.Count);
                var function = functions[selected];
                SetWrappedText(lbFunctionDeclaration, contentGenerator.GetDeclarationText(function, selectedParameter), 0.7);
                SetWrappedText(lbFunctionDescription, contentGenerator.GetFunctionDescription(function), 0.7);
                SetWrappedText(lbParameterDescription, contentGenerator.GetParameterDescription(function, selectedParameter), 0.7);
            }
            finally
            {
                tableLayoutPanel.ResumeLayout(true);
                ResumeLayout(true);
            }
        }


        /// <summary>
        /// Wired to the counter's previous-item click despite its name.
        /// </summary>
        private void prevFunction_NextItemClick(object sender, EventArgs e)
        {
            MoveSelection(false);
        }

        private void nextFunction_NextItemClick(object sender, EventArgs e)
        {
            Next();
        }

        /// <summary>
        /// A mouse-down on the panel or on any label advances to the next overload.
        /// </summary>
        private void InfoWindow_MouseClick(object sender, MouseEventArgs e)
        {
            Next();
        }

        /// <summary>
        /// A label hides while its text is null or empty and shows again once text arrives, so
        /// blank descriptions take no space.
        /// </summary>
        private void FormatLabelText_TextChanged(object sender, EventArgs e)
        {
            LabelControl label = sender as LabelControl;
            if (label != null)
            {
                label.Visible = !string.IsNullOrEmpty(label.Text);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// The counter spans all three rows of column 0, and the labels fill column 1; both
        /// description labels start hidden until they get text.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel = new BufferedTablePanel();
            this.lbFunctionDeclaration = new CustomLabelControl();
            this.lbFunctionDescription = new CustomLabelControl();
            this.lbParameterDescription = new CustomLabelControl();
            this.functionCounter = new CounterControl();
            tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();

            #region CounterLabel
            // 
            // CounterLabel
            //
            this.functionCounter.AutoSize = true;
            this.functionCounter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.functionCounter.Margin = new Padding(4, 2, 2, 0);
            this.functionCounter.Name = "functionCounter";
            this.tableLayoutPanel.SetRowSpan(functionCounter, 3);
            this.functionCounter.NextItemClick += nextFunction_NextItemClick;
            this.functionCounter.PrevItemClick += prevFunction_NextItemClick;
            #endregion

            #region tableLayoutPanel
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.BackColor = Color.Transparent;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel.Controls.Add(this.functionCounter, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.lbFunctionDeclaration, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.lbFunctionDescription, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.lbParameterDescription, 1, 2);
            this.tableLayoutPanel.Dock = DockStyle.Fill;
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.MouseDown += InfoWindow_MouseClick;
            #endregion
            #region lbFunctionDeclaration 
            // 
            // lbFunctionDeclaration 
            //
            this.lbFunctionDeclaration.AllowHtmlString = true;
            this.lbFunctionDeclaration.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.lbFunctionDeclaration.LookAndFeel.UseWindowsXPTheme = true;
            this.lbFunctionDeclaration.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.lbFunctionDeclaration.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            this.lbFunctionDeclaration.Margin = new Padding(4, 2, 2, 2);
            this.lbFunctionDeclaration.Name = "lbFunctionDeclaration";
            this.lbFunctionDeclaration.MouseDown += new MouseEventHandler(this.InfoWindow_MouseClick);
            #endregion
            #region lbFunctionDescription
            //
            // lbFunctionDescription
            //
            this.lbFunctionDescription.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.lbFunctionDescription.LookAndFeel.UseWindowsXPTheme = true;
            this.lbFunctionDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.lbFunctionDescription.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lbFunctionDescription.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            this.lbFunctionDescription.Margin = new Padding(4, 0, 2, 2);
            this.lbFunctionDescription.Name = "lbFunctionDescription";
            this.lbFunctionDescription.Visible = false;
            this.lbFunctionDescription.TextChanged += new System.EventHandler(this.FormatLabelText_TextChanged);
            this.lbFunctionDescription.MouseDown += new MouseEventHandler(this.InfoWindow_MouseClick);
            #endregion
            #region lbParameterDescription
            // 
            // lbParameterDescription
            //
            this.lbParameterDescription.AllowHtmlString = true;
            this.lbParameterDescription.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.lbParameterDescription.LookAndFeel.UseWindowsXPTheme = true;
            this.lbParameterDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
            this.lbParameterDescription.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            this.lbParameterDescription.Margin = new Padding(3, 0, 2, 2);
            this.lbParameterDescription.Name = "lbParameterDescription";
            this.lbParameterDescription.Visible = false;
            this.lbParameterDescription.TextChanged += new System.EventHandler(this.FormatLabelText_TextChanged);
            this.lbParameterDescription.MouseDown += new MouseEventHandler(this.InfoWindow_MouseClick);
            #endregion
            // 
            // InfoWindow
            //
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanel);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ParameterInfoWindow";
            this.TopMost = true;
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
