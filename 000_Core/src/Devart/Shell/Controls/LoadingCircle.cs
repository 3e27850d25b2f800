using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// A busy indicator: spokes arranged in a circle whose shading turns while Active, one step
  /// every RotationSpeed milliseconds.
  /// </summary>
  public class LoadingCircle : Control
  {
    /// <summary>Ready-made spoke settings.</summary>
    public enum StylePresets
    {
      MacOSX,
      IE7,
      Custom
    }

    private readonly Timer timer;
    private Color color = Color.DarkGray;
    private int innerCircleRadius = 8;
    private int outerCircleRadius = 10;
    private int numberSpoke = 10;
    private int spokeThickness = 4;
    private int progress;
    private StylePresets stylePreset = StylePresets.Custom;
    private Bitmap parentBitmap;

    public LoadingCircle()
    {
      SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
      TabStop = false;
      this.timer = new Timer();
      this.timer.Interval = 80;
      this.timer.Tick += OnTimerTick;
    }

    /// <summary>Turns the shading while true; a stopped circle is drawn in one colour.</summary>
    [DefaultValue(false)]
    public bool Active
    {
      get { return this.timer.Enabled; }
      set
      {
        if (this.timer.Enabled == value)
          return;
        this.timer.Enabled = value;
        Invalidate();
      }
    }

    public Color Color
    {
      get { return this.color; }
      set
      {
        this.color = value;
        Invalidate();
      }
    }

    public int InnerCircleRadius
    {
      get { return this.innerCircleRadius; }
      set
      {
        this.innerCircleRadius = Math.Max(0, value);
        Invalidate();
      }
    }

    public int OuterCircleRadius
    {
      get { return this.outerCircleRadius; }
      set
      {
        this.outerCircleRadius = Math.Max(1, value);
        Invalidate();
      }
    }

    public int NumberSpoke
    {
      get { return this.numberSpoke; }
      set
      {
        this.numberSpoke = Math.Max(1, value);
        this.progress %= this.numberSpoke;
        Invalidate();
      }
    }

    public int SpokeThickness
    {
      get { return this.spokeThickness; }
      set
      {
        this.spokeThickness = Math.Max(1, value);
        Invalidate();
      }
    }

    /// <summary>Milliseconds between two steps of the turn.</summary>
    public int RotationSpeed
    {
      get { return this.timer.Interval; }
      set { this.timer.Interval = Math.Max(1, value); }
    }

    /// <summary>Applies a preset's radii, spoke count and thickness (Custom leaves them).</summary>
    public StylePresets StylePreset
    {
      get { return this.stylePreset; }
      set
      {
        this.stylePreset = value;
        if (value == StylePresets.MacOSX)
        {
          this.innerCircleRadius = 5;
          this.outerCircleRadius = 11;
          this.numberSpoke = 12;
          this.spokeThickness = 2;
          this.progress %= this.numberSpoke;
        }
        else if (value == StylePresets.IE7)
        {
          this.innerCircleRadius = 7;
          this.outerCircleRadius = 9;
          this.numberSpoke = 24;
          this.spokeThickness = 4;
          this.progress %= this.numberSpoke;
        }
        Invalidate();
      }
    }

    private void OnTimerTick(object sender, EventArgs e)
    {
      this.progress = (this.progress + 1) % this.numberSpoke;
      Invalidate();
    }

    /// <summary>
    /// Takes a picture of what the parent shows under this control (DrawParentBitmap paints it),
    /// which is then drawn as the control's background.
    /// </summary>
    protected void UpdateParentBitmap()
    {
      if (this.parentBitmap != null)
      {
        this.parentBitmap.Dispose();
        this.parentBitmap = null;
      }
      if (Width <= 0 || Height <= 0)
        return;
      this.parentBitmap = new Bitmap(Width, Height);
      DrawParentBitmap(this.parentBitmap);
      Invalidate();
    }

    /// <summary>Paints the part of the parent that lies under this control into bitmap.</summary>
    protected virtual void DrawParentBitmap(Bitmap bitmap)
    {
      Control parent = Parent;
      if (parent == null || parent.Width <= 0 || parent.Height <= 0)
        return;
      bool visible = Visible;
      using (Bitmap whole = new Bitmap(parent.Width, parent.Height))
      {
        // The control hides itself while the parent draws, so the picture shows what lies under it.
        Visible = false;
        try
        {
          parent.DrawToBitmap(whole, new Rectangle(0, 0, parent.Width, parent.Height));
        }
        finally
        {
          Visible = visible;
        }
        Point origin = parent.PointToScreen(Point.Empty);
        Point client = parent.RectangleToScreen(parent.ClientRectangle).Location;
        int x = client.X - origin.X + Left;
        int y = client.Y - origin.Y + Top;
        using (Graphics g = Graphics.FromImage(bitmap))
          g.DrawImage(whole, new Rectangle(0, 0, bitmap.Width, bitmap.Height), new Rectangle(x, y, bitmap.Width, bitmap.Height), GraphicsUnit.Pixel);
      }
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
      if (this.parentBitmap != null)
        e.Graphics.DrawImage(this.parentBitmap, 0, 0);
      else
        base.OnPaintBackground(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Graphics g = e.Graphics;
      g.SmoothingMode = SmoothingMode.AntiAlias;
      PointF center = new PointF(Width / 2f, Height / 2f);
      double step = 2 * Math.PI / this.numberSpoke;
      for (int i = 0; i < this.numberSpoke; i++)
      {
        // The spoke at the current position is the darkest; the ones behind it fade out.
        int age = ((this.progress - i) % this.numberSpoke + this.numberSpoke) % this.numberSpoke;
        int alpha = Active ? 255 - age * 200 / this.numberSpoke : 255;
        double angle = i * step - Math.PI / 2;
        PointF inner = new PointF(center.X + (float)(this.innerCircleRadius * Math.Cos(angle)), center.Y + (float)(this.innerCircleRadius * Math.Sin(angle)));
        PointF outer = new PointF(center.X + (float)(this.outerCircleRadius * Math.Cos(angle)), center.Y + (float)(this.outerCircleRadius * Math.Sin(angle)));
        using (Pen pen = new Pen(Color.FromArgb(Math.Max(30, alpha), this.color), this.spokeThickness))
        {
          pen.StartCap = LineCap.Round;
          pen.EndCap = LineCap.Round;
          g.DrawLine(pen, inner, outer);
        }
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.timer.Dispose();
        if (this.parentBitmap != null)
          this.parentBitmap.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
