// Stand-in for the DevExpress.XtraSplashScreen splash screens: a borderless splash form that shows an image,
// and a manager that runs it on its own thread from the moment it is made until its parent form is shown
// or the manager is disposed.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils.Svg;

namespace DevExpress.XtraSplashScreen
{
  public enum SplashFormStartPosition
  {
    Default,
    Manual
  }

  public enum ShowMode
  {
    Form,
    Image
  }

  public class SplashFormProperties
  {
    public Form ParentForm { get; set; }

    public bool UseFadeInEffect { get; set; }

    public bool UseFadeOutEffect { get; set; }

    public Image Image { get; set; }
  }

  public class SplashImageOptions
  {
    public Image Image { get; set; }

    public SvgImage SvgImage { get; set; }

    public Image GetImage()
    {
      if (Image != null)
        return Image;
      if (SvgImage == null)
        return null;
      return new SvgBitmap(SvgImage).Render(null);
    }
  }

  public class SplashFormBase : Form
  {
    public SplashFormBase()
    {
      FormBorderStyle = FormBorderStyle.None;
      StartPosition = FormStartPosition.CenterScreen;
      ShowInTaskbar = false;
      TopMost = true;
    }

    public virtual void ProcessCommand(Enum cmd, object arg)
    {
    }
  }

  public class SplashScreen : SplashFormBase
  {
    private readonly SplashImageOptions splashImageOptions = new SplashImageOptions();
    private ShowMode showMode;
    private Image shownImage;

    public SplashScreen()
    {
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
    }

    public ShowMode ShowMode
    {
      get { return showMode; }
      set
      {
        showMode = value;
        Invalidate();
      }
    }

    public Image SplashImage
    {
      get { return splashImageOptions.Image; }
      set
      {
        splashImageOptions.Image = value;
        shownImage = null;
        Invalidate();
      }
    }

    public SplashImageOptions SplashImageOptions
    {
      get { return splashImageOptions; }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (showMode == ShowMode.Image && CurrentImage != null)
        ClientSize = CurrentImage.Size;
    }

    private Image CurrentImage
    {
      get
      {
        if (shownImage == null)
          shownImage = splashImageOptions.GetImage();
        return shownImage;
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      Image image = showMode == ShowMode.Image ? CurrentImage : null;
      if (image != null)
        e.Graphics.DrawImage(image, new Rectangle(Point.Empty, ClientSize));
    }
  }

  public abstract class ThreadManagerBase : IDisposable
  {
    private Thread thread;

    public Thread Thread
    {
      get { return thread; }
    }

    protected abstract void ThreadEntryPoint();

    protected virtual void InitThread()
    {
      thread.Start();
    }

    public void Start()
    {
      thread = new Thread(ThreadEntryPoint);
      thread.IsBackground = true;
      thread.Name = GetType().Name;
      InitThread();
    }

    public virtual void Dispose()
    {
    }
  }

  public class SplashScreenThreadManager : ThreadManagerBase
  {
    private readonly SplashScreenManager manager;
    private readonly ManualResetEvent formCreated = new ManualResetEvent(false);
    private Form form;

    public SplashScreenThreadManager(SplashScreenManager manager)
    {
      this.manager = manager;
    }

    public SplashScreenManager Manager
    {
      get { return manager; }
    }

    public Form SplashForm
    {
      get { return form; }
    }

    protected override void ThreadEntryPoint()
    {
      try
      {
        form = manager.CreateSplashForm();
        // Shown before CloseForm may be called, and not by Application.Run: Mono raises Application.Idle on
        // every thread whose message loop idles, so the main thread's handlers would run here; DoEvents
        // pumps the splash's messages without Idle.
        form.Show();
      }
      finally
      {
        formCreated.Set();
      }
      while (!form.IsDisposed)
      {
        Application.DoEvents();
        Thread.Sleep(20);
      }
    }

    public void CloseForm()
    {
      formCreated.WaitOne();
      Form current = form;
      if (current == null || current.IsDisposed)
        return;
      try
      {
        current.BeginInvoke(new MethodInvoker(current.Close));
      }
      catch (InvalidOperationException)
      {
        // The form closed on its own before its handle could take the call.
      }
    }

    public override void Dispose()
    {
      CloseForm();
      formCreated.Close();
    }
  }

  public class SplashScreenManager : Component
  {
    private readonly Type splashFormType;
    private readonly SplashFormStartPosition startPosition;
    private readonly Point location;
    private readonly SplashFormProperties properties;
    private ThreadManagerBase threadManager;

    public SplashScreenManager(Type splashFormType, SplashFormStartPosition startPosition, Point location, SplashFormProperties properties)
    {
      this.splashFormType = splashFormType;
      this.startPosition = startPosition;
      this.location = location;
      this.properties = properties ?? new SplashFormProperties();
      if (this.properties.ParentForm != null)
        ShowForm();
    }

    public SplashScreenManager(Type splashFormType, SplashFormProperties properties)
      : this(splashFormType, SplashFormStartPosition.Default, Point.Empty, properties)
    {
    }

    public SplashScreenManager(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut)
      : this(splashFormType, SplashFormStartPosition.Default, Point.Empty, new SplashFormProperties { ParentForm = parentForm, UseFadeInEffect = useFadeIn, UseFadeOutEffect = useFadeOut })
    {
    }

    public SplashFormProperties Properties
    {
      get { return properties; }
    }

    public bool IsSplashFormVisible
    {
      get { return threadManager != null; }
    }

    protected virtual ThreadManagerBase CreateThreadManager()
    {
      return new SplashScreenThreadManager(this);
    }

    protected internal virtual Form CreateSplashForm()
    {
      Form form = (Form)Activator.CreateInstance(splashFormType, true);
      SplashScreen splash = form as SplashScreen;
      if (splash != null && properties.Image != null && splash.SplashImage == null)
      {
        splash.SplashImage = properties.Image;
        splash.ShowMode = ShowMode.Image;
      }
      if (startPosition == SplashFormStartPosition.Manual)
      {
        form.StartPosition = FormStartPosition.Manual;
        form.Location = location;
      }
      return form;
    }

    public void ShowForm()
    {
      if (threadManager != null)
        return;
      Form parent = properties.ParentForm;
      if (parent != null)
        parent.Shown += ParentFormShown;
      threadManager = CreateThreadManager();
      threadManager.Start();
    }

    public void CloseForm()
    {
      if (threadManager == null)
        return;
      Form parent = properties.ParentForm;
      if (parent != null)
        parent.Shown -= ParentFormShown;
      ThreadManagerBase current = threadManager;
      threadManager = null;
      current.Dispose();
    }

    private void ParentFormShown(object sender, EventArgs e)
    {
      CloseForm();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        CloseForm();
      base.Dispose(disposing);
    }
  }
}
