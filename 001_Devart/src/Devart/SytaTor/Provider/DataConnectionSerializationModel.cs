/*
 * Data-contract form of a connection model. The constructor copies provider, id, connection string
 * and the ExecutionTimeout parameter out of a live model. ToDataConnectionModel reverses this: it
 * resolves a builder from the container registered for the Provider GUID, lets FillProperties copy
 * the values in, then calls Build.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.Provider;

[DataContract]
public abstract class DataConnectionSerializationModel : IDataConnectionSerializationModel
{
  public DataConnectionSerializationModel()
  {
  }

  public DataConnectionSerializationModel(IDataConnectionModel dataConnectionModel)
  {
    this.Provider = dataConnectionModel.Provider;
    this.Id = dataConnectionModel.Id;
    this.ConnectionString = dataConnectionModel.ConnectionString;
    int parameter;
    // A model without an ExecutionTimeout parameter is stored as 0, which matches the DefaultValue
    // on the property.
    this.ExecutionTimeout = dataConnectionModel.TryGetParameter<int>("ExecutionTimeout", out parameter) ? parameter : 0;
  }

  [DisplayName("Database")]
  [DataMember]
  [Persistent]
  public Guid Provider { get; set; }

  [DataMember]
  [Persistent]
  public Guid Id { get; set; }

  [Persistent]
  [DataMember]
  public string ConnectionString { get; set; }

  [DataMember]
  [Persistent]
  [DefaultValue(0)]
  public int ExecutionTimeout { get; set; }

  public IDataConnectionModel ToDataConnectionModel()
  {
    IConnectionModelBuilder service = IocContainerExtentions.Resolve<IConnectionModelBuilder>(ServiceManager.GetContainer(this.Provider));
    this.FillProperties(service);
    return service.Build();
  }

  protected virtual void FillProperties(IConnectionModelBuilder builder)
  {
    // An empty id is not pushed, so the builder keeps the id it already has.
    if (this.Id != Guid.Empty)
      builder.Id = this.Id;
    builder.SetConnectionString(this.ConnectionString);
    builder.ExecutionTimeout = this.ExecutionTimeout;
  }
}
