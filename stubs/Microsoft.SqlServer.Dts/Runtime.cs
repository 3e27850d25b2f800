// Stand-in for Microsoft.SqlServer.ManagedDTS and DTSRuntimeWrap (namespaces Microsoft.SqlServer.Dts.Runtime,
// .Runtime.Wrapper, .Runtime.Design, .Pipeline.Design, .Design): connection managers and their collection,
// package variables and the variable dispenser, the events interface, the persistence interface and the design
// services that the project's components and editors use. Only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Microsoft.SqlServer.Dts.Runtime.Wrapper
{
  public enum DataType
  {
    DT_EMPTY = 0, DT_I2 = 2, DT_I4 = 3, DT_R4 = 4, DT_R8 = 5, DT_CY = 6, DT_DATE = 7, DT_BOOL = 11, DT_DECIMAL = 14,
    DT_I1 = 16, DT_UI1 = 17, DT_UI2 = 18, DT_UI4 = 19, DT_I8 = 20, DT_UI8 = 21, DT_GUID = 72, DT_BYTES = 128, DT_STR = 129,
    DT_WSTR = 130, DT_NUMERIC = 131, DT_DBDATE = 133, DT_DBTIME = 134, DT_DBTIMESTAMP = 135, DT_DBTIME2 = 145,
    DT_DBTIMESTAMPOFFSET = 146, DT_IMAGE = 301, DT_TEXT = 302, DT_NTEXT = 303, DT_DBTIMESTAMP2 = 304, DT_BYREF_FILETIME = 16448
  }

  public interface IDTSConnectionManager100
  {
    string ID { get; }
    string Name { get; set; }
    string Description { get; set; }
    string CreationName { get; }
    string ConnectionString { get; set; }
    object InnerObject { get; }
    object AcquireConnection(object transaction);
    void ReleaseConnection(object connection);
  }

  public interface IDTSVariable100
  {
    string Name { get; }
    string QualifiedName { get; }
    object Value { get; set; }
  }

  /// <summary>Variables locked by a dispenser; Unlock gives them back.</summary>
  public interface IDTSVariables100
  {
    int Count { get; }
    IDTSVariable100 this[object index] { get; }
    void Unlock();
  }

  public interface IDTSVariableDispenser100
  {
    bool Contains(string variable);
    void LockForRead(string variable);
    void LockForWrite(string variable);
    void GetVariables(out IDTSVariables100 variables);
  }
}

namespace Microsoft.SqlServer.Dts.Runtime
{
  using Microsoft.SqlServer.Dts.Runtime.Wrapper;

  public enum DTSExecResult { Success, Failure, Completion, Canceled }

  public interface IDTSInfoEvents
  {
    void FireError(int errorCode, string subComponent, string description, string helpFile, int helpContext);
    void FireWarning(int warningCode, string subComponent, string description, string helpFile, int helpContext);
    void FireInformation(int informationCode, string subComponent, string description, string helpFile, int helpContext, ref bool fireAgain);
  }

  /// <summary>An object that saves itself into the package's XML and loads itself from it.</summary>
  public interface IDTSComponentPersist
  {
    void SaveToXML(XmlDocument doc, IDTSInfoEvents infoEvents);
    void LoadFromXML(XmlElement node, IDTSInfoEvents infoEvents);
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public sealed class DtsConnectionAttribute : Attribute
  {
    public string ConnectionType { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public string IconResource { get; set; }
    public string UITypeName { get; set; }
    public Type LocalizationType { get; set; }
    public string ConnectionContact { get; set; }
  }

  /// <summary>Base class of a managed connection manager: the object inside a ConnectionManager.</summary>
  public abstract class ConnectionManagerBase
  {
    public virtual string ConnectionString { get; set; }

    public virtual object AcquireConnection(object txn) => null;

    public virtual void ReleaseConnection(object connection)
    {
    }

    public virtual DTSExecResult Validate(IDTSInfoEvents infoEvents) => DTSExecResult.Success;
  }

  /// <summary>A property of a connection manager, read and written through the inner object.</summary>
  public class DtsProperty
  {
    private readonly PropertyInfo property;

    internal DtsProperty(PropertyInfo property)
    {
      this.property = property;
    }

    public string Name => property.Name;

    public object GetValue(object o) => property.GetValue(o is ConnectionManager cm ? cm.InnerObject : o, null);

    public void SetValue(object o, object value) => property.SetValue(o is ConnectionManager cm ? cm.InnerObject : o, value, null);
  }

  public class DtsProperties : IEnumerable
  {
    private readonly Dictionary<string, DtsProperty> properties;

    internal DtsProperties(object innerObject)
    {
      properties = innerObject == null
        ? new Dictionary<string, DtsProperty>()
        : innerObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.GetIndexParameters().Length == 0)
            .GroupBy(p => p.Name).ToDictionary(g => g.Key, g => new DtsProperty(g.First()), StringComparer.OrdinalIgnoreCase);
    }

    public DtsProperty this[string name]
    {
      get
      {
        if (!properties.TryGetValue(name, out DtsProperty p))
          throw new ArgumentException("The connection manager has no property " + name + ".");
        return p;
      }
    }

    public bool Contains(string name) => properties.ContainsKey(name);

    public IEnumerator GetEnumerator() => properties.Values.GetEnumerator();
  }

  /// <summary>A connection manager of a package: its name and id, and the managed connection manager of its
  /// kind (CreationName) inside.</summary>
  public class ConnectionManager : IDTSConnectionManager100
  {
    public ConnectionManager(string creationName, ConnectionManagerBase innerObject)
    {
      CreationName = creationName;
      InnerObject = innerObject;
      ID = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
      Name = creationName;
      Properties = new DtsProperties(innerObject);
    }

    public string ID { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string CreationName { get; }
    public object InnerObject { get; }
    public DtsProperties Properties { get; }

    public string ConnectionString
    {
      get { return ((ConnectionManagerBase)InnerObject).ConnectionString; }
      set { ((ConnectionManagerBase)InnerObject).ConnectionString = value; }
    }

    public object AcquireConnection(object txn) => ((ConnectionManagerBase)InnerObject).AcquireConnection(txn);

    public void ReleaseConnection(object connection) => ((ConnectionManagerBase)InnerObject).ReleaseConnection(connection);
  }

  /// <summary>The connection managers of a package, found by index, name or id.</summary>
  public class Connections : IEnumerable<ConnectionManager>
  {
    private readonly List<ConnectionManager> items = new List<ConnectionManager>();

    public int Count => items.Count;

    public ConnectionManager this[object index]
    {
      get
      {
        ConnectionManager found = Find(index);
        if (found == null)
          throw new ArgumentException("No connection manager " + index + " in the package.");
        return found;
      }
    }

    private ConnectionManager Find(object index)
    {
      if (index is string key)
        return items.FirstOrDefault(c => string.Equals(c.ID, key, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Name, key, StringComparison.OrdinalIgnoreCase));
      int i = Convert.ToInt32(index);
      return i >= 0 && i < items.Count ? items[i] : null;
    }

    public bool Contains(object index) => Find(index) != null;

    public ConnectionManager Add(string creationName, ConnectionManagerBase innerObject)
    {
      ConnectionManager cm = new ConnectionManager(creationName, innerObject);
      items.Add(cm);
      return cm;
    }

    public void Remove(object index) => items.Remove(this[index]);

    public IEnumerator<ConnectionManager> GetEnumerator() => items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
  }

  public class Variable : IDTSVariable100
  {
    public Variable(string nameSpace, string name, object value)
    {
      Namespace = nameSpace;
      Name = name;
      Value = value;
    }

    public string Namespace { get; }
    public string Name { get; }
    public string QualifiedName => Namespace + "::" + Name;
    public object Value { get; set; }
  }

  /// <summary>The variables of a package, found by index, name or qualified name (Namespace::Name).</summary>
  public class Variables : IDTSVariables100, IEnumerable<Variable>
  {
    private readonly List<Variable> items = new List<Variable>();
    private readonly Action unlock;

    public Variables()
    {
    }

    internal Variables(IEnumerable<Variable> items, Action unlock)
    {
      this.items.AddRange(items);
      this.unlock = unlock;
    }

    public int Count => items.Count;

    private Variable Find(object index)
    {
      if (index is string key)
      {
        if (key.StartsWith("@[") && key.EndsWith("]"))
          key = key.Substring(2, key.Length - 3);
        return items.FirstOrDefault(v => string.Equals(v.QualifiedName, key, StringComparison.OrdinalIgnoreCase))
          ?? items.FirstOrDefault(v => string.Equals(v.Name, key, StringComparison.OrdinalIgnoreCase));
      }
      int i = Convert.ToInt32(index);
      return i >= 0 && i < items.Count ? items[i] : null;
    }

    public Variable this[object index]
    {
      get
      {
        Variable v = Find(index);
        if (v == null)
          throw new ArgumentException("No variable " + index + " in the package.");
        return v;
      }
    }

    IDTSVariable100 IDTSVariables100.this[object index] => this[index];

    public bool Contains(object index) => Find(index) != null;

    public Variable Add(string name, bool readOnly, string nameSpace, object value)
    {
      Variable v = new Variable(nameSpace, name, value);
      items.Add(v);
      return v;
    }

    public void Unlock() => unlock?.Invoke();

    public IEnumerator<Variable> GetEnumerator() => items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
  }

  /// <summary>Hands out the package's variables to a running component: lock the names, then take them.</summary>
  public class VariableDispenser : IDTSVariableDispenser100
  {
    private readonly Variables variables;
    private readonly List<string> locked = new List<string>();

    public VariableDispenser(Variables variables)
    {
      this.variables = variables;
    }

    public bool Contains(string variable) => variables.Contains(variable);

    public void LockForRead(string variable) => locked.Add(variable);

    public void LockForWrite(string variable) => locked.Add(variable);

    public void GetVariables(out IDTSVariables100 result)
    {
      List<Variable> taken = locked.Select(name => variables[name]).ToList();
      locked.Clear();
      result = new Variables(taken, () => { });
    }
  }

  public class Package
  {
    public string Name { get; set; }
    public Variables Variables { get; } = new Variables();
    public Connections Connections { get; } = new Connections();
    public VariableDispenser VariableDispenser => new VariableDispenser(Variables);
  }

  /// <summary>Converts between the managed connection manager and its runtime interface.</summary>
  public static class DtsConvert
  {
    public static IDTSConnectionManager100 GetExtendedInterface(ConnectionManager connectionManager) => connectionManager;

    public static ConnectionManager GetWrapper(IDTSConnectionManager100 connectionManager) => (ConnectionManager)connectionManager;
  }
}

namespace Microsoft.SqlServer.Dts.Runtime.Design
{
  /// <summary>The designer's service that lists the package's connection managers.</summary>
  public interface IDtsConnectionBaseService
  {
    Connections GetConnections();

    /// <summary>Lets the user create a connection manager of the kind; answers those created.</summary>
    ArrayList CreateConnection(string connectionType);
  }

  /// <summary>The designer's service that lists and creates the package's connection managers.</summary>
  public interface IDtsConnectionService : IDtsConnectionBaseService
  {
  }
}

namespace Microsoft.SqlServer.Dts.Design
{
  /// <summary>The designer assembly's own namespace, which the component editors import; of its members they
  /// call none, so it holds only this note.</summary>
  public static class DtsDesignNamespace
  {
  }
}

namespace Microsoft.SqlServer.Dts.Pipeline.Design
{
  using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
  using Microsoft.SqlServer.Dts.Runtime;

  /// <summary>The editor of a data flow component, called by the designer.</summary>
  public interface IDtsComponentUI
  {
    void Initialize(IDTSComponentMetaData100 dtsComponentMetadata, IServiceProvider serviceProvider);
    void Help(IWin32Window parentWindow);
    void New(IWin32Window parentWindow);
    void Delete(IWin32Window parentWindow);
    bool Edit(IWin32Window parentWindow, Variables variables, Connections connections);
  }
}
