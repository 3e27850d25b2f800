/*
 * Wraps one database entry of a copy for binding. Names and options read and write straight
 * through to the wrapped model, while inclusion, progress, errors and elapsed time are kept here.
 * The target name is derived from the source name, a shared suffix and the drop flag, and
 * TargetDatabase and DropIfExists each re-derive the other when they change. Setting Progress
 * drives a one-second timer that counts up ElapsedTime while a fetch runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Devart.ComponentModel.MVVM;
using Devart.Shell;

namespace Devart.SytaTor.SchemaTools.CopyDatabase
{
  internal class CopyDatabaseItemViewModel : ViewModelBase
  {
    /// <summary>
    /// Created lazily by GetElapsedTimeTimer, so the Tick handler is attached only once.
    /// </summary>
    private Timer elapsedTimeTimer;

    private bool included;

    private List<Tuple<ErrorCategory, string>> errors;
    private TimeSpan? elapsedTime;
    private string _commonSuffix;
    private bool _skipIfEqual;
    private StringComparison _comparison;
    private HexFetchModel _progress = new HexFetchModel(FetchStatus.None, 0);

    private readonly CopyDatabaseItemModel _model;

    public CopyDatabaseItemViewModel(CopyDatabaseItemModel model)
    {
      _model = model;
      errors = new List<Tuple<ErrorCategory, string>>();
    }

    public CopyDatabaseItemModel Model => _model;

    public bool Included
    {
      get => included;
      set => SetPropertyValue(ref included, value, null, nameof(Included));
    }

    public string SourceDatabase
    {
      get => Model.SourceDatabase;
      set => SetPropertyValue(() => Model.SourceDatabase, value, null, nameof(SourceDatabase));
    }

    public string TargetDatabase
    {
      get => Model.TargetDatabase;
      set
      {
        if (string.IsNullOrWhiteSpace(value))
        {
          throw new MessageException();
        }

        // Equality uses the comparison passed to ApplySuffix. A target that matches the source is
        // refused only while skipIfEqual is set.
        if (value.Equals(SourceDatabase, _comparison) && _skipIfEqual)
        {
          throw new MessageException();
        }

        if (SetPropertyValue(() => Model.TargetDatabase, value, null, nameof(TargetDatabase)))
        {
          // A target equal to the source while a suffix is set turns the drop flag on.
          if (!string.IsNullOrEmpty(_commonSuffix) && TargetDatabase.Equals(SourceDatabase, _comparison))
          {
            DropIfExists = true;
          }
        }
      }
    }

    public bool IncludeData
    {
      get => Model.IncludeData;
      set => SetPropertyValue(() => Model.IncludeData, value, null, nameof(IncludeData));
    }

    public bool DropIfExists
    {
      get => Model.DropTargetDatabase;
      set
      {
        // This is evaluated before the flag changes because GetDefaultTargetName reads
        // DropIfExists, so only a name still at its old default is replaced. Example: source Shop,
        // suffix _copy, skipIfEqual off, target Shop_copy; turning the flag on resets the target
        // to Shop.
        var equalsSourceDb = TargetDatabase == GetDefaultTargetName();
        if (SetPropertyValue(() => Model.DropTargetDatabase, value, null, nameof(DropIfExists)) && equalsSourceDb)
        {
          TargetDatabase = GetDefaultTargetName();
        }
      }
    }

    public HexFetchModel Progress
    {
      get => _progress;
      set
      {
        if (SetPropertyValue(ref _progress, value, null, nameof(Progress)))
        {
          UpdateTimer();
        }
      }
    }

    [Browsable(false)]
    public List<Tuple<ErrorCategory, string>> Errors
    {
      get => errors;
      private set => SetPropertyValue(ref errors, value, null, nameof(Errors));
    }

    public TimeSpan? ElapsedTime
    {
      get => elapsedTime;
      set => SetPropertyValue(ref elapsedTime, value, null, nameof(ElapsedTime));
    }

    private string GetDefaultTargetName()
    {
      // The bare source name is the default only when dropping is on and skipIfEqual is off;
      // otherwise the suffix is appended.
      return !DropIfExists || _skipIfEqual
        ? SourceDatabase + _commonSuffix
        : SourceDatabase;
    }

    private Timer GetElapsedTimeTimer()
    {
      if (elapsedTimeTimer == null)
      {
        elapsedTimeTimer = new Timer()
        {
          Interval = 1000
        };

        elapsedTimeTimer.Tick += OnElapsedTimeChanged;
      }

      return elapsedTimeTimer;
    }

    public void ApplySuffix(string commonSuffix, bool skipIfEqual, StringComparison comparison)
    {
      // The fields are set before the target is reassigned because GetDefaultTargetName and the
      // TargetDatabase setter read them, and that setter can throw MessageException.
      _comparison = comparison;
      _skipIfEqual = skipIfEqual;
      _commonSuffix = commonSuffix;
      TargetDatabase = GetDefaultTargetName();
    }

    private void UpdateTimer()
    {
      switch (Progress.Status)
      {
        case FetchStatus.None:
          GetElapsedTimeTimer().Enabled = false;
          ElapsedTime = null;
          // Going back to None resets the run and clears the elapsed time and the collected
          // errors.
          Errors.Clear();
          break;
        case FetchStatus.Start:
          // Only a Start at progress 0 restarts the clock; later Start updates leave it running.
          if (Progress.Progress == 0)
          {
            ElapsedTime = TimeSpan.Zero;
            GetElapsedTimeTimer().Enabled = true;
          }

          break;
        case FetchStatus.Complete:
        case FetchStatus.Cancel:
        case FetchStatus.Error:
          GetElapsedTimeTimer().Enabled = false;
          break;
      }
    }

    private void OnElapsedTimeChanged(object sender, EventArgs e)
    {
      // With lifted addition, a null ElapsedTime stays null.
      ElapsedTime += TimeSpan.FromSeconds(1);

      OnPropertyChanged(nameof(ElapsedTime));
    }
  }
}
