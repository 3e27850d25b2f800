using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Win32;

namespace Devart.SytaTor
{
  /// <summary>
  /// The control of the parameters dialog: it shows parameters for editing, checks and applies what was entered,
  /// and keeps its layout in the registry.
  /// </summary>
  public interface IParametersControl
  {
    bool Modified { get; }

    IDbConnection Connection { get; set; }

    /// <summary>Whether the dialog shows the values that a run returned (rather than asking for input).</summary>
    bool AfterExecute { get; set; }

    string HelpKeyword { get; set; }

    /// <summary>Whether parameters may be added and removed.</summary>
    bool EditableCollection { get; set; }

    bool CheckParametersValid();

    IList<IDataParameter> GetParameters();

    void FillControls(IList<IDataParameter> parameters);

    bool ApplyChanges(bool causeValidation);

    void SaveRegistryAdditionalInfo(RegistryKey key);

    void LoadRegistryAdditionalInfo(RegistryKey key);
  }
}
