/*
 * Modal trial-period dialog that shows the product name, logo, links and a bar of used days, then
 * forces a short countdown before it can close. ShowProductDialog unpacks remainDays (low 16 bits
 * remaining, high 16 bits total), skips the dialog when remaining exceeds days, and blocks
 * re-entry. The constructor lays out the controls and fills them from IProductInfo. The button
 * starts timer1, whose ticks count down and finally set DialogResult to OK, the only result the
 * Closing handler lets through.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils;
using LinkLabel = System.Windows.Forms.LinkLabel;

internal sealed class TimedProductDialog : SizeableDialog
{
  private System.ComponentModel.IContainer components;
  private SimpleButton button1;
  private Label label1;
  private Timer timer1;
  private Label captionLabel;
  private LinkLabel licenseLinkLabel;
  private Label label5;
  private Label label6;
  private LinkLabel productLinkLabel;
  private System.Windows.Forms.Label label10;
  private Label label8;
  private Label label7;
  private PictureBox firmLogoPictureBox;
  private Label label9;
  private DevExpress.XtraEditors.ProgressBarControl progress1;
  private int counter;
  private int currentTick;
  private static readonly int SetTimerIntervalTick = 1;
  private static readonly int NewTimerIntervalTick = 998;

  /// <summary>
  /// Set while a dialog is being shown, so nested or repeated calls return at once; the finally
  /// block always resets it.
  /// </summary>
  private static bool displayed;

  public static void ShowProductDialog(IProductInfo productInfo, int days, int remainDays)
  {
    if (displayed)
      return;

    displayed = true;
    try
    {
      // Example: remainDays = (30 << 16) | 12 gives 12 here, so the dialog appears only when days
      // is at least 12.
      int RemainDaysInt = remainDays & 0xFFFF;
      if ((RemainDaysInt > days))
        return;
      using (TimedProductDialog shareDialog = new TimedProductDialog(productInfo, remainDays))
      {
        IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
        IWin32Window dialogOwner = (windowService == null) ? null : windowService.DialogOwner;
        shareDialog.ShowDialog(dialogOwner);
      }

    }
    finally
    {
      displayed = false;
    }
  }
  public TimedProductDialog(IProductInfo productInfo, int remainDays)
  {
    InitializeComponent();
    TimedProductDialog_Load(productInfo, remainDays);
  }

  /// <summary>
  /// Also disposes the logo image assigned in TimedProductDialog_Load, which the designer container
  /// does not hold.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      if(firmLogoPictureBox.Image != null)
      {
        firmLogoPictureBox.Image.Dispose();
      }
      if (components != null)
      {
        components.Dispose();
      }
    }
    
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    components = new System.ComponentModel.Container();
    button1 = new SimpleButton();
    label1 = new Label();
    licenseLinkLabel = new LinkLabel();
    timer1 = new Timer(components);
    captionLabel = new Label();
    productLinkLabel = new LinkLabel();
    label5 = new Label();
    label6 = new Label();
    label8 = new Label();
    label7 = new Label();
    firmLogoPictureBox = new PictureBox();
    label9 = new Label();
    label10 = new Label();
    progress1 = new DevExpress.XtraEditors.ProgressBarControl();
    ((System.ComponentModel.ISupportInitialize)(this.progress1.Properties)).BeginInit();
    SuspendLayout();
    //
    // button1
    //
    button1.Location = new Point(176, 165);
    button1.Name = "button1";
    button1.Size = new Size(75, 25);
    button1.TabIndex = 0;
    button1.TabStop = false;
    button1.Click += new EventHandler(button1_Click);
    //
    // label1
    //
    label1.AutoSize = true;
    label1.FlatStyle = FlatStyle.System;
    label1.Location = new Point(83, 16);
    label1.Name = "label1";
    label1.TabIndex = 1;
    //
    // licenceLinkLabel
    //
    licenseLinkLabel.Location = new Point(82, 111);
    licenseLinkLabel.Name = "label2";
    licenseLinkLabel.Size = new Size(250, 14);
    licenseLinkLabel.TabStop = false;
    licenseLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(LinkClick);
    licenseLinkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
    licenseLinkLabel.TextAlign = ContentAlignment.TopCenter;
    //
    // timer1
    //
    timer1.Interval = 1;
    timer1.Tick += new EventHandler(timer1_Tick);
    //
    // label3
    //
    captionLabel.AutoSize = true;
    captionLabel.FlatStyle = FlatStyle.System;
    captionLabel.ForeColor = SystemColors.ControlText;
    captionLabel.Location = new Point(260, 172);
    captionLabel.Name = "label3";
    captionLabel.Size = new Size(67, 14);
    captionLabel.TabIndex = 2;
    captionLabel.Visible = false;
    //
    // label4
    //
    productLinkLabel.Location = new Point(82, 128);
    productLinkLabel.Name = "label4";
    productLinkLabel.Size = new Size(250, 14);
    productLinkLabel.TabStop = false;
    productLinkLabel.TextAlign = ContentAlignment.MiddleCenter;
    productLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(LinkClick);
    productLinkLabel.LinkBehavior = LinkBehavior.HoverUnderline;
    productLinkLabel.TextAlign = ContentAlignment.TopCenter;
    //
    // label5
    //
    label5.AutoSize = true;
    label5.FlatStyle = FlatStyle.System;
    label5.Location = new Point(82, 44);
    label5.Name = "label5";
    label5.Size = new Size(250, 14);
    label5.TabIndex = 5;
    label5.TextAlign = ContentAlignment.TopCenter;
    //
    // label6
    //
    label6.AutoSize = true;
    label6.FlatStyle = FlatStyle.System;
    label6.Location = new Point(102, 64);
    label6.Name = "label6";
    label6.Size = new Size(73, 14);
    label6.TabIndex = 6;
    //
    // label7
    //
    label7.AutoSize = true;
    label7.FlatStyle = FlatStyle.System;
    label7.ForeColor = Color.Red;
    label7.Location = new Point(174, 64);
    label7.Name = "label7";
    label7.Size = new Size(72, 14);
    label7.TabIndex = 22;
    //
    // label8
    //
    label8.AutoSize = true;
    label8.FlatStyle = FlatStyle.System;
    label8.Location = new Point(246, 64);
    label8.Name = "label8";
    label8.Size = new Size(79, 14);
    label8.TabIndex = 23;
    //
    // pictureBox1
    //
    firmLogoPictureBox.Location = new Point(16, 16);
    firmLogoPictureBox.Name = "pictureBox1";
    firmLogoPictureBox.Size = new Size(48, 48);
    firmLogoPictureBox.TabIndex = 24;
    firmLogoPictureBox.TabStop = false;
    //
    // label9
    //
    label9.BorderStyle = BorderStyle.Fixed3D;
    label9.Location = new Point(9, 149);
    label9.Name = "label9";
    label9.Size = new Size(408, 2);
    label9.TabIndex = 25;
    //
    // label10
    //
    label10.FlatStyle = FlatStyle.System;
    label10.ForeColor = System.Drawing.Color.Red;
    label10.Location = new System.Drawing.Point(82, 77);
    label10.Name = "label10";
    label10.Size = new System.Drawing.Size(250, 14);
    label10.TabIndex = 26;
    label10.TextAlign = System.Drawing.ContentAlignment.TopCenter;
    label10.Visible = false;
    // 
    // progress1
    // 
    this.progress1.Location = new Point(50, 84);
    this.progress1.Name = "progress1";
    this.progress1.Properties.Minimum = 0;
    this.progress1.Size = new Size(326, 24);
    this.progress1.TabIndex = 27;
    this.progress1.TabStop = false;
    this.progress1.Properties.LookAndFeel.Style = LookAndFeelStyle.Flat;
    this.progress1.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
    this.progress1.Properties.LookAndFeel.UseWindowsXPTheme = false;
    this.progress1.Properties.StartColor = System.Drawing.Color.FromArgb(120, 255, 0);
    this.progress1.Properties.EndColor = System.Drawing.Color.FromArgb(255, 90, 0);
    this.progress1.Properties.Appearance.BackColor = System.Drawing.SystemColors.Window;
    this.progress1.Properties.Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
    this.progress1.Properties.Appearance.Options.UseBackColor = true;
    this.progress1.Properties.Appearance.Options.UseForeColor = true;
    this.progress1.Properties.ProgressViewStyle = ProgressViewStyle.Broken;
    this.progress1.Properties.ShowTitle = true;
    this.progress1.Properties.ReadOnly = true;
    // 
    // form1
    // 
    ClientSize = new System.Drawing.Size(426, 205);
    ControlBox = false;
    Controls.AddRange(new System.Windows.Forms.Control[] {
                                           this.label9,
                                           this.firmLogoPictureBox,
                                           this.label8,
                                           this.label7,
                                           this.label6,
                                           this.licenseLinkLabel,
                                           this.captionLabel,
                                           this.label10,
                                           this.label5,
                                           this.productLinkLabel,
                                           this.label1,
                                           this.progress1,
                                           this.button1});

    this.FormBorderStyle = FormBorderStyle.FixedDialog;
    this.MaximizeBox = false;
    this.MinimizeBox = false;
    this.Name = "form1";
    this.ShowInTaskbar = false;
    this.StartPosition = FormStartPosition.CenterScreen;
    this.Closing += new CancelEventHandler(TimedProductDialog_OnClosing);
    ResumeLayout(false);
  }

  private void SetDialogDefaultProperties()
  {
    button1.Text = GetLocalizedString("");
    label1.Text = GetLocalizedString("");
    licenseLinkLabel.Text = GetLocalizedString("");
    captionLabel.Text = GetLocalizedString("");
    productLinkLabel.Text = GetLocalizedString("");
    label6.Text = GetLocalizedString("");
    label7.Text = GetLocalizedString("");
    label8.Text = GetLocalizedString("");
    label10.Text = GetLocalizedString("");
    this.Text = GetLocalizedString("");
  }


  #region Dialog Methods

  private void TimedProductDialog_Load(IProductInfo productInfo, int remainDays)
  {
    SetDialogDefaultProperties();
    SuspendLayout();
    int RemainDaysInt = remainDays & 0xFFFF;
    // With (30 << 16) | 12, DaysInt is 30 and RemainDaysInt is 12, so the bar gets Maximum 30 and
    // Position 18, the days already used.
    int DaysInt = remainDays >> 16;

    // With no days left, the counters and the bar are hidden and only label10 is shown.
    if (RemainDaysInt == 0)
    {
      label7.Visible = false;
      label6.Visible = false;
      label8.Visible = false;
      label10.Visible = true;
      progress1.Visible = false;
    }

    label7.Font = (Font)WinUtils.FontTahomaBold;
    label10.Font = (Font)WinUtils.FontTahomaBold;
    WinUtils.FixFPU();
    label1.Font = new System.Drawing.Font("Tahoma", 13F);
    progress1.Font = new System.Drawing.Font(progress1.Font.FontFamily, 10F, FontStyle.Bold);
    ActiveControl = null;
    string trialMessage = productInfo.GetString(ProductInfoString.TrialMessage);
    if (string.IsNullOrEmpty(trialMessage))
      trialMessage = GetLocalizedString("");
    label5.Text = trialMessage;

    if (productInfo != null)
    {
      this.firmLogoPictureBox.Image = productInfo.GetImage(ProductImage.FirmLogo);
    }

    this.label1.Text = productInfo.GetString(ProductInfoString.ProductName);
    this.label1.AutoSize = true;

    // Each link spans its label's whole text; LinkData holds the URL that LinkClick opens.
    this.licenseLinkLabel.Links.Add(0, this.licenseLinkLabel.Text.Length, productInfo.GetString(ProductInfoString.ProductPurchaseUrl));
    productLinkLabel.Links.Add(0, productLinkLabel.Text.Length, productInfo.GetString(ProductInfoString.FirmPageUrl));

    // counter stays 0 when no days remain, so the first timer tick closes the dialog without a
    // countdown.
    if (RemainDaysInt > 0)
    {
      counter = 6;
    }

    this.progress1.Properties.Maximum = DaysInt;
    IFormatProvider DaysStringFormat = new IntPairFormatter(RemainDaysInt, DaysInt);
    this.progress1.Position = DaysInt - RemainDaysInt;
    this.progress1.Properties.DisplayFormat.FormatType = FormatType.Custom;
    this.progress1.Properties.DisplayFormat.Format = DaysStringFormat;
    this.progress1.Properties.EditFormat.FormatType = FormatType.Custom;
    this.progress1.Properties.EditFormat.Format = DaysStringFormat;

    ResumeLayout();
  }

  /// <summary>
  /// The visibility check and disabling the button keep a second click from restarting the timer.
  /// </summary>
  private void button1_Click(object sender, EventArgs e)
  {
    if (!captionLabel.Visible)
    {
      button1.Enabled = false;
      captionLabel.Visible = counter != 0;
      timer1.Start();
    }
  }

  private void timer1_Tick(object sender, EventArgs e)
  {
    // The first tick comes after 1 ms; with a countdown, the interval then becomes 998 ms, about
    // one step per second.
    if (counter != 0 && timer1.Interval <= TimedProductDialog.SetTimerIntervalTick)
      timer1.Interval = TimedProductDialog.NewTimerIntervalTick;

    // With counter 6, ticks 1 to 5 show 5, 4, 3, 2 and 1, and tick 6 stops the timer and sets OK.
    if (++currentTick < counter)
    {
      captionLabel.Text = string.Format(ServiceManager.CultureInfo, GetLocalizedString(""), counter - currentTick);
      captionLabel.Update();
    }
    else
    {
      timer1.Stop();
      DialogResult = DialogResult.OK;
    }
  }

  private void TimedProductDialog_OnClosing(object sender, CancelEventArgs e)
  {
    // Any close attempt is cancelled until the timer has set DialogResult to OK.
    e.Cancel = DialogResult != DialogResult.OK;
  }


  private void LinkClick(object sender, LinkLabelLinkClickedEventArgs e)
  {
    MiscUtils.OpenLinkNewWindow(e.Link.LinkData.ToString());
    e.Link.Visited = true;
  }

  #endregion

  /// <summary>
  /// Base64-decodes value into a resource key and looks it up in IntPairFormatter.ResourceType; any
  /// failure returns an empty string instead of throwing.
  /// </summary>
  internal static string GetLocalizedString(string value)
  {
    try
    {
      return new StringResourceAttribute(IntPairFormatter.ResourceType, MiscUtils.FromBase64(value)).GetValue();
    }
    catch
    {
      return string.Empty;
    }
  }
}
