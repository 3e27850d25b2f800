using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The code completion of one editor window (host), made by ZalbeLiaService for each window it
  /// serves: it makes the window's feature controllers through the provider's factory, hands each
  /// editor event and each command of the ZalbeLia group to the controllers that want it (the
  /// highest priority first, until one handles it), and builds the controllers' view models.
  /// </summary>
  public class HostManager : IHostManager, IDisposable
  {
    /// <summary>The features the factory makes controllers for (ZalbeLiaFactory.CreateWindowController).</summary>
    private static readonly ZalbeLiaFeature[] Features =
    {
      ZalbeLiaFeature.MemberList, ZalbeLiaFeature.ParameterInfo, ZalbeLiaFeature.QuickInfo, ZalbeLiaFeature.SyntaxErrors,
      ZalbeLiaFeature.Statistics, ZalbeLiaFeature.Snippet, ZalbeLiaFeature.SmartTag, ZalbeLiaFeature.Navigation,
      ZalbeLiaFeature.Highlight, ZalbeLiaFeature.DataTypeCompletion, ZalbeLiaFeature.SuggestionBox, ZalbeLiaFeature.Rename
    };

    private readonly IIocContainer container;
    private readonly IZalbeLiaFactory factory;
    private readonly LayoutManager layoutManager;
    private readonly Dictionary<ZalbeLiaFeature, IZalbeLiaController> controllers = new Dictionary<ZalbeLiaFeature, IZalbeLiaController>();
    private readonly Dictionary<IZalbeLiaController, CancellationTokenSource> updates = new Dictionary<IZalbeLiaController, CancellationTokenSource>();
    private readonly SynchronizationContext uiContext;
    private ZalbeLiaControllersViewModelProvider viewModelProvider;
    private bool disposed;

    public HostManager(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IZalbeLiaFactory factory, IDbLanguageService languageService)
    {
      this.container = container;
      this.factory = factory;
      Host = host;
      Environment = environment;
      LanguageService = languageService;
      EventsChain = new EventsChain();
      layoutManager = new LayoutManager(host);
      uiContext = SynchronizationContext.Current;
      foreach (ZalbeLiaFeature feature in Features)
      {
        // The syntax errors controller works on an errors host only (the factory casts to it).
        if (feature != ZalbeLiaFeature.SyntaxErrors || host is IZalbeLiaErrorsHost)
          GetController(feature);
      }
      host.ZalbeLiaEvent += OnHostEvent;
    }

    /// <summary>The editor's own events go to the controllers as the window's other events do.</summary>
    private void OnHostEvent(object sender, ZalbeLiaEventArgs args)
    {
      DoEvent(args);
    }

    public IZalbeLiaWindowHost Host { get; }

    public IZalbeLiaEnvironmentDescriptor Environment { get; }

    public IDbLanguageService LanguageService { get; }

    public EventsChain EventsChain { get; }

    public CompletionMode Mode { get; set; }

    /// <summary>The host's identity among the emitters: one manager per window host.</summary>
    public string Moniker => Host.GetHashCode().ToString();

    /// <summary>The window's controller of that feature, made on first use; null where the factory makes none.</summary>
    public IZalbeLiaController GetController(ZalbeLiaFeature feature)
    {
      IZalbeLiaController controller;
      if (!controllers.TryGetValue(feature, out controller))
      {
        ZalbeLiaFactory zalbeLiaFactory = factory as ZalbeLiaFactory;
        try
        {
          controller = zalbeLiaFactory == null ? null
            : (IZalbeLiaController) zalbeLiaFactory.CreateObject(ZalbeLiaObjectType.Controller, feature, Host, Environment, this, layoutManager);
        }
        catch (ArgumentException)
        {
          controller = null;
        }
        controllers[feature] = controller;
      }
      return controller;
    }

    /// <summary>
    /// Hands the event to the controllers that want it, the highest priority first, until one handles
    /// it. An event raised by a controller while another is processed is added under it to the chain
    /// and handed on at once, so that it sees the properties its parent set (SnippetControllerBase's
    /// IgnoreTextChanges); the walk then goes back to the parent.
    /// </summary>
    public void DoEvent(ZalbeLiaEventArgs args)
    {
      DoEvent(args, null);
    }

    /// <summary>As DoEvent; a controller's own view model goes to that controller only (else the first taker, the smart tag's, keeps it).</summary>
    private void DoEvent(ZalbeLiaEventArgs args, IZalbeLiaController only)
    {
      if (disposed || args == null)
        return;
      List<IZalbeLiaController> wanted = controllers.Values.Where(c => c != null && (only == null || c == only))
        .Select(c => new KeyValuePair<IZalbeLiaController, int>(c, c.PreviewEvent(args)))
        .Where(p => p.Value > 0).OrderByDescending(p => p.Value).Select(p => p.Key).ToList();
      bool walking = EventsChain.CurrentEvent != null;
      EventsChain.AddEvent(wanted, args);
      try
      {
        // To the new event: the root, or the last child of the event being handled, whose properties
        // (EventProperty) its controllers read while that one is still handled.
        while (EventsChain.CurrentEvent != args && EventsChain.MoveNextEvent())
        {
        }
        foreach (IZalbeLiaController controller in EventsChain.CurrentControllers.ToList())
        {
          if (controller.ProcessEvent(args) || args.Handled)
            break;
        }
      }
      finally
      {
        if (walking)
          EventsChain.MoveToParentEvent();
        else
          EventsChain.Reset();
      }
    }

    /// <summary>A command of the ZalbeLia group reaches the controllers as an event named by the command.</summary>
    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      ZalbeLiaEventArgs args = new ZalbeLiaEventArgs(command.Name);
      DoEvent(args);
      return args.Handled ? CommandStatus.Handled : CommandStatus.NotHandled;
    }

    /// <summary>The command is enabled when a controller of this window wants its event.</summary>
    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      ZalbeLiaEventArgs args = new ZalbeLiaEventArgs(command.Name);
      command.Enabled = controllers.Values.Any(c => c != null && c.PreviewEvent(args) > 0);
      return CommandStatus.Handled;
    }

    /// <summary>
    /// After the controller's delay, builds its view model at the position and hands it to the
    /// controller as the ViewModelUpdated event. A later start or a stop for the same controller
    /// cancels the pending one.
    /// </summary>
    public void StartUpdateViewModel(IZalbeLiaController controller, Point position)
    {
      StopUpdateViewModel(controller);
      CancellationTokenSource cancellation = new CancellationTokenSource();
      updates[controller] = cancellation;
      Task.Delay(Math.Max(0, controller.UpdateViewModelDelay), cancellation.Token)
        .ContinueWith(t => BuildViewModel(controller, position, cancellation.Token), cancellation.Token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.Default)
        .ContinueWith(t =>
        {
          if (t.Status != TaskStatus.RanToCompletion || cancellation.IsCancellationRequested)
            return;
          SendOrPostCallback raise = state => DoEvent(new ViewModelUpdatedArgs(new List<object> { t.Result }), controller);
          if (uiContext != null)
            uiContext.Post(raise, null);
          else
            raise(null);
        }, TaskScheduler.Default);
    }

    public void StopUpdateViewModel(IZalbeLiaController controller)
    {
      CancellationTokenSource cancellation;
      if (updates.TryGetValue(controller, out cancellation))
      {
        cancellation.Cancel();
        updates.Remove(controller);
      }
    }

    public Task<T> UpdateViewModelAsync<T>(IZalbeLiaController controller, Point position) where T : class
    {
      return Task.Run(() => BuildViewModel(controller, position, CancellationToken.None) as T);
    }

    private object BuildViewModel(IZalbeLiaController controller, Point position, CancellationToken token)
    {
      if (viewModelProvider == null)
        viewModelProvider = new ZalbeLiaControllersViewModelProvider(container, Host, Environment);
      UpdatingContextsRequest request = new UpdatingContextsRequest(token);
      controller.FillSettings(request.Settings);
      request.AddData(new ContextRequestData(controller.Feature, position, Host.BufferVersion));
      ContextUpdateResult result = viewModelProvider.FillContexts(request).FirstOrDefault(r => r.Feature == controller.Feature);
      return result == null ? null : result.ViewModel;
    }

    public void Dispose()
    {
      if (disposed)
        return;
      disposed = true;
      Host.ZalbeLiaEvent -= OnHostEvent;
      foreach (CancellationTokenSource cancellation in updates.Values)
        cancellation.Cancel();
      updates.Clear();
      foreach (IZalbeLiaController controller in controllers.Values)
      {
        if (controller != null)
          controller.Dispose();
      }
      controllers.Clear();
      layoutManager.HideAllWindows();
    }
  }
}
