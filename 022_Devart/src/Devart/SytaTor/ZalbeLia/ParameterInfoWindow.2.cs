/*
 * Popup that shows one function overload at a time: its declaration, its description, the active
 * parameter's description and, when there are several overloads, an "n of m" counter.
 * UpdateParameterInfo stores the view model that MoveNext and ShowFunction read, so it has to run
 * before any navigation. The overload index and the active parameter index are reset to zero
 * whenever the window hides. Clicking the counter arrows, the labels or the layout panel cycles
 * through overloads, and each change rebuilds the label text through the content generator.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Control for the ParametersInfoProvider to show on HostControl.
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA2118:ReviewSuppressUnmanagedCodeSecurityUsage")]
    internal class ParameterInfoWindow : ZalbeLiaWindow
    {
        private readonly ParameterInfoContentGenerator _contentGenerator;
        private ParameterInfoViewModel _parameterInfoViewModel;
        /// <summary>
        /// Position of the shown overload in the view model's function list. UpdateParameterInfo
        /// and MoveNext keep it in range.
        /// </summary>
        private int _index;
        /// <summary>
        /// Parameter position passed to the content generator when it builds the declaration and
        /// parameter description.
        /// </summary>
        private int _activeParameterIndex;
        private IContainer components;
        internal CustomLabelControl lbFunctionDeclaration;
        internal CustomLabelControl lbFunctionDescription;
        internal CustomLabelControl lbParameterDescription;
        private CustomTableLayoutPanel tableLayoutPanel;
        private CounterControl functionCounter;

        /// <summary>
        /// Creates new instance of the <see cref="ParameterInfoWindow"/> class.
        /// </summary>
        /// <param name="windowHost">Window host instance for which the parameters info window is associated.</param>
        /// <param name="contentGenerator">Parameter info window content genarator.</param>
        public ParameterInfoWindow(IZalbeLiaWindowHost windowHost, ParameterInfoContentGenerator contentGenerator)
            : base(windowHost)
        {
            _contentGenerator = contentGenerator;
            InitializeComponent();
        }       

        #region Font

        public override Font Font
        {
            get => base.Font;
            // One assignment chain gives the window, the counter and all three labels the same
            // font.
            set => base.Font = functionCounter.Font = lbFunctionDeclaration.Font = lbFunctionDescription.Font = lbParameterDescription.Font = value;
        }

        #endregion

        #region FunctionsCount

        private bool HasFunctions
        {
            get { return _parameterInfoViewModel != null && _parameterInfoViewModel.Functions.Count > 0; }
        }

        public bool HasOverloads
        {
            // True only when the view model holds two or more functions.
            get { return HasFunctions && _parameterInfoViewModel.Functions.Count > 1; }
        }

        #endregion

        #region OnEvents

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Hiding resets both indexes, so the next update starts from the first overload.
            if (!Visible)
            {
                _index = 0;
                _activeParameterIndex = 0;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        protected override ZalbeLiaWindowAccessibleObject CreateZalbeLiaWindowAccessibleObject()
        {
            return new ParameterInfoWindowAccessibleObject(this);
        }

        #endregion

        #region CoreMethods

        /// <summary>
        /// Sets an instance of the <see cref="ParameterInfoViewModel"/> class to the control and updates the UI.
        /// </summary>
        /// <param name="parameterInfoViewModel">An instance of the <see cref="ParameterInfoViewModel"/> class to prepare content for the window UI.</param>
        /// <param name="activeParameterIndex">Active function parameter index to locate function which contains parameter.</param>
        public void UpdateParameterInfo(ParameterInfoViewModel parameterInfoViewModel, int activeParameterIndex)
        {
            // Throws when the view model is null or has no functions.
            if (parameterInfoViewModel == null || parameterInfoViewModel.Functions.Count == 0)
                throw new InvalidOperationException();
            // An index kept from a longer earlier list is reset to the first overload.
            if (_index >= parameterInfoViewModel.Functions.Count)
                _index = 0;

            _parameterInfoViewModel = parameterInfoViewModel;
            _activeParameterIndex = activeParameterIndex;

            // If the shown overload has too few parameters for the active index, the first
            // overload with more is chosen. For example, active index 2 with overloads of 1, 2 and
            // 4 parameters selects the third. If none qualifies, the index stays where it is.
            // Active index 0 never causes a switch.
            if (activeParameterIndex != 0 && _parameterInfoViewModel.Functions[_index].Parameters.Count <= activeParameterIndex)
                for (var i = 0; i < _parameterInfoViewModel.Functions.Count; i++)
                {
                    if (_parameterInfoViewModel.Functions[i].Parameters.Count > activeParameterIndex)
                    {
                        _index = i;
                        break;
                    }
                }

            // Passing true makes the counter's visibility follow the current overload count.
            ShowFunction(true);
        }

        private void OnTagMoveNext()
        {
            var isDirectNavigation = true;
            MoveNext(isDirectNavigation);
        }

        /// <summary>
        /// Show next overload.
        /// </summary>
        /// <param name="isDirectNavigation"></param>
        public void MoveNext(bool isDirectNavigation)
        {
            // Forward navigation wraps from the last overload to the first, and backward from the
            // first to the last. With 3 overloads, index 2 forward becomes 0 and index 0 backward
            // becomes 2.
            if (isDirectNavigation)
            {
                _index++;
                if (_index >= _parameterInfoViewModel.Functions.Count)
                    _index = 0;
            }
            else
            {
                _index--;
                if (_index < 0)
                    _index = _parameterInfoViewModel.Functions.Count - 1;
            }

            ShowFunction(false);
        }

        private void ShowFunction(bool visibilityChanged)
        {
            // Layout stays suspended while all labels change. It resumes in finally, so an
            // exception from the content generator cannot leave it suspended.
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();

            try
            {
                if (visibilityChanged)
                {
                    functionCounter.Visible = HasOverloads;
                }

                // The counter is one-based: index 0 of 3 functions shows "1 of 3".
                functionCounter.Text = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} of {1}", _index + 1, _parameterInfoViewModel.Functions.Count);

                var function = _parameterInfoViewModel.Functions[_index];

                SetLabelContent(lbFunctionDeclaration, _contentGenerator.GetDeclarationText(function, _activeParameterIndex), 0.7);
                SetLabelContent(lbFunctionDescription, function.Description, 0.7);
                SetLabelContent(lbParameterDescription, _contentGenerator.GetParameterDescription(function, _activeParameterIndex), 0.7);
            }
            finally
            {
                tableLayoutPanel.ResumeLayout(true);
                ResumeLayout(true);
            }
        }

        private void Prev_Click(object sender, EventArgs e)
        {
            MoveNext(false);
        }

        private void Next_Click(object sender, EventArgs e)
        {
            OnTagMoveNext();
        }

        private void Tag_MouseDown(object sender, MouseEventArgs e)
        {
            OnTagMoveNext();
        }

        private void LabelVisibleChanged(object sender, EventArgs e)
        {
            // A label hides when its text becomes empty, so a function or parameter with no
            // description shows no line.
            if (sender is LabelControl label)
                label.Visible = !string.IsNullOrEmpty(label.Text);
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Builds a two-column table. The counter sits in column 0 and spans all three rows; column
        /// 1 stacks the declaration, the function description and the parameter description. Both
        /// description labels start hidden and appear once LabelVisibleChanged sees text.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel = new CustomTableLayoutPanel();
            lbFunctionDeclaration = new CustomLabelControl();
            lbFunctionDescription = new CustomLabelControl();
            lbParameterDescription = new CustomLabelControl();
            functionCounter = new CounterControl();
            tableLayoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // lbFunctionDeclaration
            // 
            lbFunctionDeclaration.AllowHtmlString = true;
            lbFunctionDeclaration.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            lbFunctionDeclaration.LookAndFeel.UseWindowsXPTheme = true;
            lbFunctionDeclaration.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lbFunctionDeclaration.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            lbFunctionDeclaration.Margin = new Padding(4, 2, 2, 2);
            lbFunctionDeclaration.Name = "lbFunctionDeclaration";
            lbFunctionDeclaration.MouseDown += Tag_MouseDown;
            // 
            // lbFunctionDescription
            // 
            lbFunctionDescription.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            lbFunctionDescription.LookAndFeel.UseWindowsXPTheme = true;
            lbFunctionDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lbFunctionDescription.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            lbFunctionDescription.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;            
            lbFunctionDescription.Margin = new Padding(4, 0, 2, 2);
            lbFunctionDescription.Name = "lbFunctionDescription";
            lbFunctionDescription.Visible = false;
            lbFunctionDescription.TextChanged += LabelVisibleChanged;
            lbFunctionDescription.MouseDown += Tag_MouseDown;
            // 
            // lbParameterDescription
            // 
            lbParameterDescription.AllowHtmlString = true;
            lbParameterDescription.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            lbParameterDescription.LookAndFeel.UseWindowsXPTheme = true;
            lbParameterDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lbParameterDescription.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
            lbParameterDescription.Margin = new Padding(3, 0, 2, 2);
            lbParameterDescription.Name = "lbParameterDescription";
            lbParameterDescription.Visible = false;
            lbParameterDescription.TextChanged += LabelVisibleChanged;
            lbParameterDescription.MouseDown += Tag_MouseDown;
            // 
            // functionCounter
            // 
            functionCounter.AutoSize = true;
            functionCounter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            functionCounter.Margin = new Padding(4, 2, 2, 0);
            functionCounter.Name = "functionCounter";
            tableLayoutPanel.SetRowSpan(functionCounter, 3);
            functionCounter.NextItemClick += Next_Click;
            functionCounter.PrevItemClick += Prev_Click;
            // 
            // tableLayoutPanel
            // 
            tableLayoutPanel.AutoSize = true;
            tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel.BackColor = Color.Transparent;
            tableLayoutPanel.ColumnCount = 2;
            tableLayoutPanel.RowCount = 3;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.Controls.Add(functionCounter, 0, 0);
            tableLayoutPanel.Controls.Add(lbFunctionDeclaration, 1, 0);
            tableLayoutPanel.Controls.Add(lbFunctionDescription, 1, 1);
            tableLayoutPanel.Controls.Add(lbParameterDescription, 1, 2);
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.MouseDown += Tag_MouseDown;
            // 
            // ParameterInfoWindow
            // 
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = SystemColors.Window;
            Controls.Add(tableLayoutPanel);
            FormBorderStyle = FormBorderStyle.None;
            Name = "ParameterInfoWindow";
            TopMost = true;
            tableLayoutPanel.ResumeLayout(false);
            tableLayoutPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// Disposes the component container when disposing and one exists, then lets the base clean
        /// up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }
    }
}
