using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.SqlServer.DatabaseManagement;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// Runs the scripts of several generators one after another on one connection, as the attach, detach and
  /// encryption presenters use it: Started and Executed tell of each generator, Done of the end of the whole
  /// run (after a cancel too). The runs themselves are 037's <see cref="ActionScriptExecutor"/>.
  /// </summary>
  public class MultiActionExecutor
  {
    private readonly ActionScriptExecutor executor;
    private int remaining;

    public MultiActionExecutor(IIocContainer container)
    {
      executor = new ActionScriptExecutor(container);
      executor.Started += delegate(object sender, EventArgs<IScriptGenerator> e)
      {
        if (Started != null)
          Started(this, new EventArgs<MultiActionResult>(new MultiActionResult(e.Value)));
      };
      executor.Executed += OnExecuted;
    }

    public event EventHandler<EventArgs<MultiActionResult>> Started;

    public event EventHandler<EventArgs<MultiActionResult>> Executed;

    public event EventHandler Done;

    public bool IsRunning
    {
      get { return remaining > 0 && executor.IsRunning; }
    }

    public void Execute(IEnumerable<IScriptGenerator> scriptGenerators, IDataConnectionSupport connectionSupport)
    {
      Guard.ArgumentNotNull(scriptGenerators, "scriptGenerators");
      List<IScriptGenerator> generators = new List<IScriptGenerator>(scriptGenerators);
      if (generators.Count == 0)
      {
        if (Done != null)
          Done(this, EventArgs.Empty);
        return;
      }
      remaining = generators.Count;
      executor.Execute(generators, connectionSupport);
    }

    public void Cancel()
    {
      executor.Cancel();
    }

    // The executor reports each generator once, the ones skipped by a cancel included, so the run is done
    // when every generator was reported.
    private void OnExecuted(object sender, EventArgs<MultiActionResult> e)
    {
      if (Executed != null)
        Executed(this, e);
      if (--remaining == 0 && Done != null)
        Done(this, EventArgs.Empty);
    }
  }
}
