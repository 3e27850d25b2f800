/*
 * Shows one button per operator string in a single row, and raises OperatorClicked with that
 * operator when a button is clicked. SetOperators builds the buttons. OnButtonClick reads the
 * operator back from the button's Tag, so the value sent stays unescaped even when the displayed
 * Text differs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.QueryBuilder;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Windows.Forms;
using DevExpress.XtraEditors;
using Wintellect.PowerCollections;

namespace AkRO {
    internal class OperatorsControl : ScalableControl {

        private readonly TableLayoutPanel layoutPanel;

        public event EventHandler<EventArgs<string>> OperatorClicked;

        public OperatorsControl() {
            layoutPanel = new TableLayoutPanel();
            layoutPanel.Name = "tlpLayout";
            layoutPanel.Dock = DockStyle.Fill;
            Controls.Add(layoutPanel);

            Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Appends to whatever the layout already holds; nothing is cleared first.
        /// </summary>
        public void SetOperators(IList<string> operators) {

            layoutPanel.RowStyles.Add(new RowStyle());

            for (int i = 0; i < operators.Count; i++) {

                // Buttons take percent-width columns separated by 8-pixel spacers. For three
                // operators the columns run button, spacer, button, spacer, button, and
                // ColumnStyles.Count - 1 puts each button in the column just added.
                layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));

                global::Devart.Shell.UI.XtraEditors.DSimpleButton button = new global::Devart.Shell.UI.XtraEditors.DSimpleButton {
                    Name = string.Format("button{0}", i),
                    Dock = DockStyle.Fill,
                    Text = EscapeAmpersand(operators[i]),
                    Margin = Padding.Empty,
                    Tag = operators[i]
                };
                button.Click += OnButtonClick;
                layoutPanel.Controls.Add(button, layoutPanel.ColumnStyles.Count - 1, 0);
                if (i != operators.Count - 1) {
                    layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 8f));
                }
            }
        }

        private void OnButtonClick(object sender, EventArgs e) {
            EventHandler<EventArgs<string>> eventHandler = this.OperatorClicked;
            if (eventHandler != null) {
                eventHandler(this, new EventArgs<string>((string)((SimpleButton)sender).Tag));
            }
        }

        /// <summary>
        /// WinForms treats a single &amp; in Text as a mnemonic marker and hides it, so only the
        /// exact string "&amp;" is doubled to show literally.
        /// </summary>
        private static string EscapeAmpersand(string operatorElement) {
            if (!(operatorElement == "&")) {
                return operatorElement;
            }
            return "&&";
        }

    }

}
