using System;
using System.Collections.Generic;
using System.IO;
using Devart.Shell;

namespace Devart.SytaTor.DbObjects
{
  /// <summary>
  /// Writes a provider's script (session settings, DML for the rows of objects) to Output.
  /// </summary>
  public interface IScriptBuilder
  {
    /// <summary>Whether text goes straight to Output instead of being collected first.</summary>
    bool DirectWrite { get; set; }

    IOptionGroup Options { get; set; }

    /// <summary>True when the caller manages transactions and the script must not open or commit them.</summary>
    bool ExternalTransactionHandling { get; set; }

    TextWriter Output { get; set; }

    void BeginScript(ScriptType scriptType, IServerInformation serverInformation, bool writeSessionSettings);

    void BeginDmlForObject(DmlType dmlType, DmlParameters parameters, IList<DmlColumnInfo> columns, IDbTable table);

    /// <summary>Writes the statement for one row of the current object.</summary>
    void ProcessDmlValues(object[] values);

    void EndDmlForObject();

    void EndDml();

    void EndScript();
  }
}
