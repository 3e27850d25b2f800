/*
 * Shows notification popups whose content comes from a layout control carried by each AlertInfo,
 * colored from the visual style service and placed on the screen that holds the main window.
 * CreateAlertForm builds each popup from the info, copies its delay, applies colors, picks the
 * screen and a vertical offset, and hooks item clicks. A click travels from the layout through the
 * form's ItemClick to OnAlertItemClick, which calls the info's ItemClickAction and may close the
 * form. Closing calls AlertClosedAction. The form draws only a flat background and border, and its
 * view info calculates nothing, so the hosted controls show the content.
 */
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Alerter;
using Devart.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell
{
    /// <summary>
    /// Represents a control that shows notifications.
    /// </summary>
    internal class AlertControl : global::DevExpress.XtraBars.Alerter.AlertControl
    {
        public AlertControl()
            : base()
        {
            Init();
            this.FormClosing += OnFormClosing;
        }

        public AlertControl(System.ComponentModel.IContainer container)
            : base(container)
        {
            Init();
            this.FormClosing += OnFormClosing;
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Mirrors Init: the style-change handler is removed only when the service is
                // present.
                var vsManager = ServiceManager.TryGetService<IVisualStyleService>();
                if (vsManager != null)
                {
                    vsManager.StyleChanged -= OnStyleChanged;

                }
            }
            base.Dispose(disposing);
        }

        protected override DevExpress.XtraBars.Alerter.AlertForm CreateAlertForm(Point p, DevExpress.XtraBars.Alerter.AlertControl owner, DevExpress.XtraBars.Alerter.AlertInfo info)
        {
            // The info must be this namespace's AlertInfo, with Layout set, or the cast and the
            // form constructor fail.
            var alertInfo = (AlertInfo)info;

            var form = new AlertForm(p, owner, info, alertInfo.Layout);

            form.AutoFormDelay = alertInfo.Delay;

            var visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
            form.UpdateStyle(visualStyleService);
            var rect = new NativeMethods.RECT();
            // The main window's screen rectangle decides which monitor the popup appears on.
            UnsafeNativeMethods.GetWindowRect(ServiceManager.MainWindow.Handle, ref rect);

            // RECT holds edges, Rectangle wants a size; left 100, top 50, right 1380, bottom 850
            // give Rectangle(100, 50, 1280, 800).
            form.SetScreen(System.Windows.Forms.Screen.FromRectangle(new Rectangle(rect.left, rect.top ,rect.right - rect.left, rect.bottom - rect.top)));

            // The first popup when none is open is moved 30 pixels up from the base location, and
            // later ones 1 pixel; with a base Y of 700 the first lands at 670.
            if (AlertFormList.Count == 0)
            {
                form.IndentYAdjustment = -30;
            }
            else
                form.IndentYAdjustment = -1;

            // The form re-raises layout clicks with itself as sender, which OnAlertItemClick
            // relies on to reach the form's info.
            form.ItemClick += OnAlertItemClick;

            return form;

        }

        void Init()
        {
            // With no service, colors stay unchanged but forms that are already open are still
            // passed to UpdateFormsStyle.
            IVisualStyleService vsManager = ServiceManager.TryGetService<IVisualStyleService>();
            if (vsManager != null)
            {
                vsManager.StyleChanged += new EventHandler(OnStyleChanged);           
            }
            UpdateFormsStyle(vsManager);
        }

        void UpdateFormsStyle(IVisualStyleService visualStyleService)
        {
            foreach (var form in this.AlertFormList)
            {
                ((AlertForm)form).UpdateStyle(visualStyleService);
            }
        }

        private void OnStyleChanged(object sender, EventArgs e)
        {
            // The sender is cast to the service, so this handler expects the service itself to
            // raise StyleChanged.
            UpdateFormsStyle((IVisualStyleService)sender);
        }

        private void OnAlertItemClick(object sender, ClickEventArgs e)
        {
            // Sender is always the AlertForm because AlertForm.OnItemClick replaces the layout
            // control's sender with itself.
            var alertForm = (AlertForm)sender;

            var alertInfo = (AlertInfo)alertForm.Info;
            if (alertInfo.ItemClickAction != null)
                alertInfo.ItemClickAction.Invoke(e.ItemName);

            if (e.Close)
                alertForm.Close();
        }

        void OnFormClosing(object sender, DevExpress.XtraBars.Alerter.AlertFormClosingEventArgs e)
        {
            var alertForm = (AlertForm)e.AlertForm;
            var alertInfo = (AlertInfo)alertForm.Info;

            // Runs while the form is closing, whether it was closed by the close button, a click
            // or the delay.
            if (alertInfo.AlertClosedAction != null)
                alertInfo.AlertClosedAction.Invoke();
        }

        class AlertViewInfo: DevExpress.XtraBars.Alerter.AlertViewInfo
        {
            public AlertViewInfo(AlertFormCore form) : base(form)
            {
            }

            /// <summary>
            /// Left empty so the base class does not lay out its own caption, text and buttons; the
            /// child controls fill the form instead.
            /// </summary>
            public override void Calculate()
            {
            }
        }

        class AlertPainter : DevExpress.XtraBars.Alerter.AlertPainter
        {
            private AlertForm frm;
            public AlertPainter(AlertFormCore frm) : base(frm) {
                this.frm = (AlertForm)frm;
            }
            public override void Draw(PaintEventArgs e)
            {
                using (GraphicsCache graphics = new GraphicsCache(e))
                {
                // The whole client area is filled with the skin background color, then a one-pixel
                // border is drawn just inside the edges, which is why the panel sits at (1, 1).
                e.Graphics.FillRectangle(graphics.GetSolidBrush(frm.BackColor), frm.ClientRectangle);
                e.Graphics.DrawRectangle(graphics.GetPen(frm.BorderColor), new Rectangle(0, 0, frm.Width - 1, frm.Height - 1));
                }
  
            }
        }





        class AlertForm : global::DevExpress.XtraBars.Alerter.AlertForm
        {
            Size size;
            TransparentButton btnClose;
            IAlertLayout alertLayout;
            int indent;

            internal AlertForm(Point point, DevExpress.XtraBars.Alerter.AlertControl owner, DevExpress.XtraBars.Alerter.AlertInfo info, IAlertLayout alertLayout)
                : base(point, owner, info)
            {
                this.DefaultOpacity = 0.99;
                this.Padding = new Padding(0);

                this.btnClose = new TransparentButton()
                {
                    Transparent = true,
                    Kind = DevExpress.XtraEditors.Controls.ButtonPredefines.Close,
                    ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft,
                    Size = new Size(18, 18),
                    AllowFocus = false
                };
                this.btnClose.Click += this.btnClose_Click;
                // The layout must be a Control; otherwise panel is null and the next line throws.
                Control panel = alertLayout as Control;
                panel.Location = new Point(1, 1);
                panel.Margin = new Padding(0, 0, 1, 1);
                // The panel's starting size becomes DefaultSize, which acts as the minimum width
                // in OnPanelSizeChanged.
                size = new Size(panel.Width, panel.Height);
                panel.SizeChanged += OnPanelSizeChanged;
                this.alertLayout = (IAlertLayout)panel;
                this.alertLayout.Caption = info.Caption;
                this.alertLayout.Text = info.Text;
                this.alertLayout.Image = info.Image;
                this.alertLayout.ItemClick += this.OnItemClick;
                this.Controls.Add(this.btnClose);
                this.Controls.Add(panel);

                // Called once by hand so the form and close button are sized before any
                // SizeChanged event fires.
                OnPanelSizeChanged(panel, EventArgs.Empty);
            }

            internal int IndentYAdjustment
            {
                get { return indent; }
                set
                {
                    indent = value;
                }
            }

            internal Color BorderColor { get; set; }

            protected override Size DefaultSize
            {
                get { return size; }
            }


            internal void UpdateStyle(IVisualStyleService visualStyleService)
            {
                if (visualStyleService != null)
                {
                    this.BackColor = visualStyleService.GetColor(SkinColors.ToolWindowBackground);
                    this.ForeColor = visualStyleService.GetColor(SkinColors.ToolWindowText);
                    this.BorderColor = visualStyleService.GetColor(SkinColors.ActiveTabUnderline);
                }

                AlertInfo info = (AlertInfo)base.AlertInfo;
                // An image given directly in the info wins; ImageId is looked up as a 48x48 image
                // only when no image was given.
                if (info.Image == null && info.ImageId != 0)
                    alertLayout.Image = ServiceManager.Images.GetImage(info.ImageId, 48, 48);

                alertLayout.UpdateVisualStyle(visualStyleService);
            }

            protected override DevExpress.XtraBars.Alerter.AlertViewInfo CreateViewInfo()
            {
                return new AlertViewInfo(this);
            }

            protected override DevExpress.XtraBars.Alerter.AlertPainter CreatePainter()
            {
                return new AlertPainter(this);
            }


            Screen specifiedScreen;
            internal Screen GetScreen()  { return specifiedScreen; }
            internal void SetScreen(Screen screen) { specifiedScreen = screen; }
            protected override Screen CalcCurrentScreen(Point p)
            {
                if (GetScreen() != null)
                    return GetScreen();
                else
                    return base.CalcCurrentScreen(p);
            }

            protected override Point CalcAlertFormLocation(bool disable)
            {
                // A custom location is returned unchanged unless disable is set, so the Y
                // adjustment applies only to computed positions.
                if(customLocation != Point.Empty && !disable)
                {
                    return customLocation;
                }
                var point = base.CalcAlertFormLocation(disable);
                if(IndentYAdjustment != 0)
                {
                    var y = point.Y + IndentYAdjustment;
                    return new Point(point.X, y);
                }
                else
                    return point;
            }

            public event EventHandler<ClickEventArgs> ItemClick;

            void OnItemClick(object sender, ClickEventArgs e)
            {
                if (ItemClick != null)
                    ItemClick(this, e);
            }

            void OnPanelSizeChanged(object sender, EventArgs e)
            {
                Control panel = (Control)sender;
                    // A 370x80 panel at (1, 1) with a margin of 1 gives a 372x82 form; the width
                    // never drops below DefaultSize.
                    this.Height = panel.Height + panel.Location.Y + panel.Margin.Bottom;
                    this.Width = Math.Max(panel.Width + panel.Location.X + panel.Margin.Right, this.DefaultSize.Width) ;
  
                // The close button keeps 8 pixels from the right edge and 10 from the top: for
                // width 372 and an 18-pixel button, X is 346.
                this.btnClose.Location = new Point(this.Width - btnClose.Width - 8, 10);
            }
            
            void btnClose_Click(object sender, EventArgs e)
            {
                this.Close();
            }
        }
    }
}
