// Stand-in for the metadata objects that the Integration Services data flow engine hands to a component
// (Microsoft.SqlServer.Dts.Pipeline.Wrapper): in-memory implementations of the metadata interfaces, with ids
// and lineage ids given out by the component's metadata, as a host that loads the component would build them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline.Wrapper
{
  /// <summary>Common part of every metadata object: id, name, description.</summary>
  public abstract class DtsObject100 : IDTSObject100
  {
    protected DtsObject100(ComponentMetaData100 owner)
    {
      Owner = owner;
      ID = owner != null ? owner.NextId() : 0;
    }

    public ComponentMetaData100 Owner { get; }
    public int ID { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public virtual string IdentificationString => (Owner != null && Owner != (object)this ? Owner.Name + "." : string.Empty) + "[" + Name + "]";
  }

  /// <summary>An ordered collection of metadata objects, found by index (int) or by name (string).</summary>
  public class DtsCollection100<T> : IEnumerable where T : class, IDTSObject100
  {
    private readonly List<T> items = new List<T>();
    private readonly Func<T> create;

    public DtsCollection100(Func<T> create)
    {
      this.create = create;
    }

    public int Count => items.Count;

    public T this[object index]
    {
      get
      {
        if (index is string name)
        {
          T found = items.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase));
          if (found == null)
            throw new ArgumentException("No object named " + name + " in the collection.");
          return found;
        }
        return items[Convert.ToInt32(index)];
      }
    }

    public T New() => NewAt(items.Count);

    public T NewAt(int index)
    {
      T item = create();
      items.Insert(index, item);
      return item;
    }

    public T FindObjectByID(int id) => items.FirstOrDefault(i => i.ID == id);

    public T GetObjectByID(int id)
    {
      T item = FindObjectByID(id);
      if (item == null)
        throw new ArgumentException("No object with id " + id + " in the collection.");
      return item;
    }

    public void RemoveObjectByID(int id) => items.RemoveAll(i => i.ID == id);

    public void RemoveAll() => items.Clear();

    public IEnumerator GetEnumerator() => items.GetEnumerator();

    internal IEnumerable<T> Items => items;
  }

  public class CustomProperty100 : DtsObject100, IDTSCustomProperty100
  {
    public CustomProperty100(ComponentMetaData100 owner) : base(owner) { }
    public object Value { get; set; }
    public string TypeConverter { get; set; }
    public string UITypeEditor { get; set; }
    public DTSCustomPropertyExpressionType ExpressionType { get; set; }
  }

  public class CustomPropertyCollection100 : DtsCollection100<IDTSCustomProperty100>, IDTSCustomPropertyCollection100
  {
    public CustomPropertyCollection100(ComponentMetaData100 owner) : base(() => new CustomProperty100(owner)) { }
  }

  /// <summary>Data type, length, precision, scale and code page of a column.</summary>
  public abstract class DtsColumn100 : DtsObject100
  {
    protected DtsColumn100(ComponentMetaData100 owner) : base(owner)
    {
      CustomPropertyCollection = new CustomPropertyCollection100(owner);
    }

    public DataType DataType { get; set; }
    public int Length { get; set; }
    public int Precision { get; set; }
    public int Scale { get; set; }
    public int CodePage { get; set; }
    public IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }

    public void SetDataTypeProperties(DataType dataType, int length, int precision, int scale, int codePage)
    {
      DataType = dataType;
      Length = length;
      Precision = precision;
      Scale = scale;
      CodePage = codePage;
    }
  }

  public class ExternalMetadataColumn100 : DtsColumn100, IDTSExternalMetadataColumn100
  {
    public ExternalMetadataColumn100(ComponentMetaData100 owner) : base(owner) { }
  }

  public class ExternalMetadataColumnCollection100 : DtsCollection100<IDTSExternalMetadataColumn100>, IDTSExternalMetadataColumnCollection100
  {
    public ExternalMetadataColumnCollection100(ComponentMetaData100 owner) : base(() => new ExternalMetadataColumn100(owner)) { }
    public bool IsUsed { get; set; } = true;
  }

  public class OutputColumn100 : DtsColumn100, IDTSOutputColumn100
  {
    public OutputColumn100(ComponentMetaData100 owner) : base(owner)
    {
      LineageID = ID;
    }

    public int LineageID { get; set; }
    public int ExternalMetadataColumnID { get; set; }
    public DTSRowDisposition ErrorRowDisposition { get; set; }
    public DTSRowDisposition TruncationRowDisposition { get; set; }
  }

  public class OutputColumnCollection100 : DtsCollection100<IDTSOutputColumn100>, IDTSOutputColumnCollection100
  {
    public OutputColumnCollection100(ComponentMetaData100 owner) : base(() => new OutputColumn100(owner)) { }
  }

  public class Output100 : DtsObject100, IDTSOutput100
  {
    public Output100(ComponentMetaData100 owner) : base(owner)
    {
      OutputColumnCollection = new OutputColumnCollection100(owner);
      ExternalMetadataColumnCollection = new ExternalMetadataColumnCollection100(owner);
      Buffer = ID;
    }

    public IDTSOutputColumnCollection100 OutputColumnCollection { get; }
    public IDTSExternalMetadataColumnCollection100 ExternalMetadataColumnCollection { get; }
    public int SynchronousInputID { get; set; }
    public int ExclusionGroup { get; set; }
    /// <summary>Set by the host when a path leaves the output.</summary>
    public bool IsAttached { get; set; }
    public bool IsErrorOut { get; set; }
    public int Buffer { get; set; }
    public DTSRowDisposition ErrorRowDisposition { get; set; }
  }

  public class OutputCollection100 : DtsCollection100<IDTSOutput100>, IDTSOutputCollection100
  {
    public OutputCollection100(ComponentMetaData100 owner) : base(() => new Output100(owner)) { }
  }

  public class InputColumn100 : DtsColumn100, IDTSInputColumn100
  {
    public InputColumn100(ComponentMetaData100 owner) : base(owner) { }
    public int LineageID { get; set; }
    public int ExternalMetadataColumnID { get; set; }
    public DTSUsageType UsageType { get; set; }
  }

  public class InputColumnCollection100 : DtsCollection100<IDTSInputColumn100>, IDTSInputColumnCollection100
  {
    public InputColumnCollection100(ComponentMetaData100 owner) : base(() => new InputColumn100(owner)) { }

    public IDTSInputColumn100 GetInputColumnByLineageID(int lineageID) => Items.FirstOrDefault(c => c.LineageID == lineageID);
  }

  /// <summary>A column that the upstream component offers to an input.</summary>
  public class VirtualInputColumn100 : DtsColumn100, IDTSVirtualInputColumn100
  {
    public VirtualInputColumn100(ComponentMetaData100 owner) : base(owner) { }
    public int LineageID { get; set; }
    public string NewName => Name;
    public string SourceComponent { get; set; }
    public DTSUsageType UsageType { get; set; } = DTSUsageType.UT_DONTUSE;
  }

  public class VirtualInputColumnCollection100 : DtsCollection100<IDTSVirtualInputColumn100>, IDTSVirtualInputColumnCollection100
  {
    public VirtualInputColumnCollection100(ComponentMetaData100 owner) : base(() => new VirtualInputColumn100(owner)) { }

    public IDTSVirtualInputColumn100 GetVirtualInputColumnByLineageID(int lineageID)
    {
      IDTSVirtualInputColumn100 column = Items.FirstOrDefault(c => c.LineageID == lineageID);
      if (column == null)
        throw new ArgumentException("No virtual input column has lineage id " + lineageID + ".");
      return column;
    }
  }

  public class VirtualInput100 : DtsObject100, IDTSVirtualInput100
  {
    public VirtualInput100(ComponentMetaData100 owner) : base(owner)
    {
      VirtualInputColumnCollection = new VirtualInputColumnCollection100(owner);
    }

    public IDTSVirtualInputColumnCollection100 VirtualInputColumnCollection { get; }
  }

  public class Input100 : DtsObject100, IDTSInput100
  {
    private readonly VirtualInput100 virtualInput;

    public Input100(ComponentMetaData100 owner) : base(owner)
    {
      InputColumnCollection = new InputColumnCollection100(owner);
      ExternalMetadataColumnCollection = new ExternalMetadataColumnCollection100(owner);
      virtualInput = new VirtualInput100(owner);
      Buffer = ID;
    }

    public IDTSInputColumnCollection100 InputColumnCollection { get; }
    public IDTSExternalMetadataColumnCollection100 ExternalMetadataColumnCollection { get; }
    public int Buffer { get; set; }
    public DTSRowDisposition ErrorRowDisposition { get; set; }
    public string ErrorOrTruncationOperation { get; set; }
    public bool HasSideEffects { get; set; }
    /// <summary>Set by the host when a path reaches the input.</summary>
    public bool IsAttached { get; set; }

    /// <summary>The upstream columns; the host fills them when it attaches a path.</summary>
    public IDTSVirtualInput100 GetVirtualInput() => virtualInput;
  }

  public class InputCollection100 : DtsCollection100<IDTSInput100>, IDTSInputCollection100
  {
    public InputCollection100(ComponentMetaData100 owner) : base(() => new Input100(owner)) { }
  }

  public class RuntimeConnection100 : DtsObject100, IDTSRuntimeConnection100
  {
    public RuntimeConnection100(ComponentMetaData100 owner) : base(owner) { }
    public string ConnectionManagerID { get; set; }

    public IDTSConnectionManager100 ConnectionManager
    {
      get { return connectionManager; }
      set
      {
        connectionManager = value;
        if (value != null)
          ConnectionManagerID = value.ID;
      }
    }

    private IDTSConnectionManager100 connectionManager;
  }

  public class RuntimeConnectionCollection100 : DtsCollection100<IDTSRuntimeConnection100>, IDTSRuntimeConnectionCollection100
  {
    public RuntimeConnectionCollection100(ComponentMetaData100 owner) : base(() => new RuntimeConnection100(owner)) { }
  }

  /// <summary>Event raised when a component reports an error, warning or information.</summary>
  public class ComponentEventArgs100 : EventArgs
  {
    public ComponentEventArgs100(string kind, int code, string subComponent, string description)
    {
      Kind = kind;
      Code = code;
      SubComponent = subComponent;
      Description = description;
    }

    public string Kind { get; }
    public int Code { get; }
    public string SubComponent { get; }
    public string Description { get; }
    public bool Cancel { get; set; }
  }

  /// <summary>The metadata of one component in a data flow. Instantiate answers the design-time interface
  /// of the managed component it was made for.</summary>
  public class ComponentMetaData100 : DtsObject100, IDTSComponentMetaData100
  {
    private int lastId;

    public ComponentMetaData100(PipelineComponent component) : base(null)
    {
      ID = NextId();
      Component = component;
      CustomPropertyCollection = new CustomPropertyCollection100(this);
      InputCollection = new InputCollection100(this);
      OutputCollection = new OutputCollection100(this);
      RuntimeConnectionCollection = new RuntimeConnectionCollection100(this);
      if (component != null)
        component.ComponentMetaData = this;
    }

    public PipelineComponent Component { get; }
    public int Version { get; set; }
    public string ComponentClassID { get; set; }
    public bool ValidateExternalMetadata { get; set; } = true;
    public bool UsesDispositions { get; set; }
    public IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
    public IDTSInputCollection100 InputCollection { get; }
    public IDTSOutputCollection100 OutputCollection { get; }
    public IDTSRuntimeConnectionCollection100 RuntimeConnectionCollection { get; }
    public override string IdentificationString => Name;

    /// <summary>Raised for each error, warning and information the component fires.</summary>
    public event EventHandler<ComponentEventArgs100> Fired;

    internal int NextId() => ++lastId;

    public void FireError(int errorCode, string subComponent, string description, string helpFile, int helpContext, out bool cancel)
    {
      ComponentEventArgs100 e = new ComponentEventArgs100("Error", errorCode, subComponent, description);
      Fired?.Invoke(this, e);
      cancel = e.Cancel;
    }

    public void FireWarning(int warningCode, string subComponent, string description, string helpFile, int helpContext)
    {
      Fired?.Invoke(this, new ComponentEventArgs100("Warning", warningCode, subComponent, description));
    }

    public void FireInformation(int informationCode, string subComponent, string description, string helpFile, int helpContext, ref bool fireAgain)
    {
      Fired?.Invoke(this, new ComponentEventArgs100("Information", informationCode, subComponent, description));
    }

    public CManagedComponentWrapper Instantiate()
    {
      if (Component == null)
        throw new InvalidOperationException("The metadata has no component.");
      return new ManagedComponentWrapper(Component);
    }
  }

  /// <summary>Passes the designer's calls to the managed component.</summary>
  internal class ManagedComponentWrapper : CManagedComponentWrapper
  {
    private readonly PipelineComponent component;

    public ManagedComponentWrapper(PipelineComponent component)
    {
      this.component = component;
    }

    public void ProvideComponentProperties() => component.ProvideComponentProperties();
    public DTSValidationStatus Validate() => component.Validate();
    public void ReinitializeMetaData() => component.ReinitializeMetaData();
    public void AcquireConnections(object transaction) => component.AcquireConnections(transaction);
    public void ReleaseConnections() => component.ReleaseConnections();
    public IDTSInputColumn100 SetUsageType(int inputID, IDTSVirtualInput100 virtualInput, int lineageID, DTSUsageType usageType) => component.SetUsageType(inputID, virtualInput, lineageID, usageType);
    public IDTSCustomProperty100 SetOutputColumnProperty(int outputID, int outputColumnID, string propertyName, object propertyValue) => component.SetOutputColumnProperty(outputID, outputColumnID, propertyName, propertyValue);
    public IDTSCustomProperty100 SetInputColumnProperty(int inputID, int inputColumnID, string propertyName, object propertyValue) => component.SetInputColumnProperty(inputID, inputColumnID, propertyName, propertyValue);
    public IDTSCustomProperty100 SetComponentProperty(string propertyName, object propertyValue) => component.SetComponentProperty(propertyName, propertyValue);
    public IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description) => component.InsertOutputColumnAt(outputID, outputColumnIndex, name, description);
  }
}
