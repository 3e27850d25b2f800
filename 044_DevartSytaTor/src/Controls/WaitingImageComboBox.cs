/*
 * A combo box that can show a spinning loading circle and a message label inside its edit area
 * while its items load. BeginWaiting sizes and places both child controls from the current
 * ViewInfo rectangles and clears the selection. It also switches the first button to the Combo
 * kind and hides the null-value prompt, saving the prompt in a field. EndWaiting restores the Down
 * button and the saved prompt. The calls should alternate, because a second BeginWaiting would
 * save the already-cleared prompt and EndWaiting would then restore null.
 */
using System.Drawing;
using Devart.Shell.Common;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.SytaTor.Controls {
    public class WaitingImageComboBox : ImageComboBoxEdit {
        private Devart.Shell.Controls.LoadingCircle circle;
        private LabelControl lbLoading;
        private string nullValuePrompt;

        public WaitingImageComboBox()
            : base() {
            // Both child controls start hidden and inactive and copy the back colour only at
            // construction.
            circle = new Devart.Shell.Controls.LoadingCircle();
            circle.BackColor = this.BackColor;
            circle.NumberSpoke = 10;
            circle.InnerCircleRadius = 3;
            circle.RotationSpeed = 50;
            circle.SpokeThickness = 1;
            circle.Active = false;
            circle.Visible = false;
            Controls.Add(circle);
            lbLoading = new LabelControl();
            lbLoading.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            lbLoading.BackColor = this.BackColor;
            lbLoading.Visible = false;
            Controls.Add(lbLoading);
        }

        public string LoadingMessage {
            get {
                return lbLoading.Text;
            }
            set {
                lbLoading.Text = value;
            }
        }


        public void BeginWaiting() {
            ToggleWaiting(true);
        }

        public void EndWaiting() {
            ToggleWaiting(false);
        }

        private void ToggleWaiting(bool enabled) {
            if (enabled) {
                // Example: a mask box 200 wide and 16 high with the glyph at x 4 gives a 16×16
                // circle at x 4 with outer radius 8, and a 184-wide label at x 24.
                circle.Size = new Size(ViewInfo.MaskBoxRect.Height, ViewInfo.MaskBoxRect.Height);
                circle.Location = new Point(ViewInfo.GlyphBounds.Left, ViewInfo.MaskBoxRect.Top);
                circle.OuterCircleRadius = circle.Height / 2;
                lbLoading.Size = new Size(ViewInfo.MaskBoxRect.Width - circle.Width, ViewInfo.MaskBoxRect.Height);
                lbLoading.Location = new Point(circle.Left + circle.Width + 4, ViewInfo.MaskBoxRect.Top);
                BeginInit();
                SelectedItem = null;
                EndInit();
                nullValuePrompt = Properties.NullValuePrompt;
                Properties.BeginUpdate();
                // Assumes the editor has at least one button; with none, Buttons[0] throws.
                Properties.Buttons[0].Kind = ButtonPredefines.Combo; 
                Properties.NullValuePrompt = null;
                Properties.EndUpdate();
                circle.Visible = circle.Active = lbLoading.Visible = true;
            }
            else {
                Properties.BeginUpdate();
                Properties.Buttons[0].Kind = ButtonPredefines.Down;
                Properties.NullValuePrompt = nullValuePrompt;
                Properties.EndUpdate();
                circle.Visible = circle.Active = lbLoading.Visible = false;
            }
        }

    }
}
