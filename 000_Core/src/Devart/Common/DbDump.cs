using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;

namespace Devart.Common
{
  /// <summary>
  /// A provider's dump component (SQLiteDump derives from it): writes a database (or the tables of
  /// TablesList, or one query's rows) as a SQL script to a string, file or writer, and runs such a
  /// script back on the connection. The provider writes the script itself (DumpToWriter,
  /// WriteQueryData) and runs it (RunScript); this base holds the settings and the plumbing.
  /// </summary>
  internal abstract class DbDump : Component
  {
    private DbConnection connection;
    private string outputPrefix = string.Empty;
    private string outputSuffix = string.Empty;
    private string scriptText = string.Empty;
    private readonly StringCollection tablesList = new StringCollection();
    private DumpMode mode = DumpMode.All;
    private bool generateHeader = true;
    private bool addDrop;
    private bool qualifyNames = true;

    public DbConnection Connection
    {
      get { return connection; }
      set { connection = value; }
    }

    /// <summary>Text written before the dump.</summary>
    public virtual string OutputPrefix
    {
      get { return outputPrefix; }
      set { outputPrefix = value ?? string.Empty; }
    }

    /// <summary>Text written after the dump.</summary>
    public virtual string OutputSuffix
    {
      get { return outputSuffix; }
      set { outputSuffix = value ?? string.Empty; }
    }

    /// <summary>The last script made by Backup, or the script Restore runs.</summary>
    public string ScriptText
    {
      get { return scriptText; }
      set { scriptText = value ?? string.Empty; }
    }

    /// <summary>The tables to dump; empty dumps every table.</summary>
    public StringCollection TablesList
    {
      get { return tablesList; }
    }

    public DumpMode Mode
    {
      get { return mode; }
      set { mode = value; }
    }

    public bool GenerateHeader
    {
      get { return generateHeader; }
      set { generateHeader = value; }
    }

    /// <summary>Whether each object's CREATE is preceded by a DROP.</summary>
    public bool AddDrop
    {
      get { return addDrop; }
      set { addDrop = value; }
    }

    /// <summary>Whether object names are written with their database (schema) name.</summary>
    public bool QualifyNames
    {
      get { return qualifyNames; }
      set { qualifyNames = value; }
    }

    protected virtual Encoding ScriptEncoding
    {
      get { return Encoding.Default; }
    }

    protected bool IncludeHeader()
    {
      return generateHeader;
    }

    protected bool IncludeSchema()
    {
      return (mode & DumpMode.Schema) == DumpMode.Schema;
    }

    protected bool IncludeData()
    {
      return (mode & DumpMode.Data) == DumpMode.Data;
    }

    protected bool IncludeDrop()
    {
      return addDrop;
    }

    protected virtual bool SupportsSchema()
    {
      return qualifyNames;
    }

    /// <summary>Throws unless a connection is set and open.</summary>
    protected void CheckConnection()
    {
      if (connection == null)
        throw new InvalidOperationException("Connection is not set.");
      if (connection.State != ConnectionState.Open)
        throw new InvalidOperationException("Connection must be opened.");
    }

    protected abstract void DumpToWriter(TextWriter writer);

    protected abstract void WriteQueryData(TextWriter writer, string tableName);

    protected abstract void RunScript(TextReader reader);

    /// <summary>Dumps into ScriptText.</summary>
    public void Backup()
    {
      using (StringWriter writer = new StringWriter())
      {
        Backup(writer);
        scriptText = writer.ToString();
      }
    }

    public void Backup(string fileName)
    {
      using (StreamWriter writer = new StreamWriter(fileName, false, ScriptEncoding))
        Backup(writer);
    }

    public void Backup(TextWriter writer)
    {
      if (writer == null)
        throw new ArgumentNullException("writer");
      writer.Write(OutputPrefix);
      DumpToWriter(writer);
      writer.Write(OutputSuffix);
      writer.Flush();
    }

    /// <summary>Dumps the rows one query returns into ScriptText.</summary>
    public void BackupQuery(string query)
    {
      using (StringWriter writer = new StringWriter())
      {
        WriteQueryData(writer, query);
        scriptText = writer.ToString();
      }
    }

    /// <summary>Runs ScriptText.</summary>
    public void Restore()
    {
      using (StringReader reader = new StringReader(scriptText))
        RunScript(reader);
    }

    public void Restore(string fileName)
    {
      using (StreamReader reader = new StreamReader(fileName, ScriptEncoding))
        RunScript(reader);
    }

    public void Restore(TextReader reader)
    {
      if (reader == null)
        throw new ArgumentNullException("reader");
      RunScript(reader);
    }
  }
}
