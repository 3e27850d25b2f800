// Stand-in for Microsoft.SqlServer.DTSPipelineWrap (namespace Microsoft.SqlServer.Dts.Pipeline.Wrapper), the
// Integration Services data flow metadata: a component's custom properties, inputs, outputs, their columns and
// external metadata columns, and its runtime connections, kept in memory. Only the members the project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Microsoft.SqlServer.Dts.Pipeline.Wrapper
{
  public enum DTSValidationStatus { VS_ISVALID, VS_ISBROKEN, VS_NEEDSNEWMETADATA, VS_ISCORRUPT }
  public enum DTSInsertPlacement { IP_BEFORE, IP_AFTER }
  public enum DTSUsageType { UT_READONLY, UT_READWRITE, UT_DONTUSE, UT_IGNORED = UT_DONTUSE }
  public enum DTSRowDisposition { RD_NotUsed, RD_IgnoreFailure, RD_RedirectRow, RD_FailComponent }
  public enum DTSCustomPropertyExpressionType { CPET_NONE, CPET_NOTIFY }

  public interface IDTSObject100
  {
    int ID { get; set; }
    string Name { get; set; }
    string Description { get; set; }
    string IdentificationString { get; }
  }

  public interface IDTSCustomProperty100 : IDTSObject100
  {
    object Value { get; set; }
    string TypeConverter { get; set; }
    string UITypeEditor { get; set; }
    DTSCustomPropertyExpressionType ExpressionType { get; set; }
  }

  public interface IDTSCustomPropertyCollection100 : IEnumerable
  {
    int Count { get; }
    IDTSCustomProperty100 this[object index] { get; }
    IDTSCustomProperty100 New();
    void RemoveObjectByID(int id);
    void RemoveAll();
  }

  public interface IDTSColumnProperties100 : IDTSObject100
  {
    DataType DataType { get; }
    int Length { get; }
    int Precision { get; }
    int Scale { get; }
    int CodePage { get; }
    IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
  }

  public interface IDTSExternalMetadataColumn100 : IDTSObject100
  {
    DataType DataType { get; set; }
    int Length { get; set; }
    int Precision { get; set; }
    int Scale { get; set; }
    int CodePage { get; set; }
    IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
  }

  public interface IDTSExternalMetadataColumnCollection100 : IEnumerable
  {
    int Count { get; }
    bool IsUsed { get; set; }
    IDTSExternalMetadataColumn100 this[object index] { get; }
    IDTSExternalMetadataColumn100 New();
    IDTSExternalMetadataColumn100 NewAt(int index);
    IDTSExternalMetadataColumn100 FindObjectByID(int id);
    IDTSExternalMetadataColumn100 GetObjectByID(int id);
    void RemoveObjectByID(int id);
    void RemoveAll();
  }

  public interface IDTSOutputColumn100 : IDTSObject100
  {
    DataType DataType { get; }
    int Length { get; }
    int Precision { get; }
    int Scale { get; }
    int CodePage { get; }
    int LineageID { get; set; }
    int ExternalMetadataColumnID { get; set; }
    DTSRowDisposition ErrorRowDisposition { get; set; }
    DTSRowDisposition TruncationRowDisposition { get; set; }
    IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
    void SetDataTypeProperties(DataType dataType, int length, int precision, int scale, int codePage);
  }

  public interface IDTSOutputColumnCollection100 : IEnumerable
  {
    int Count { get; }
    IDTSOutputColumn100 this[object index] { get; }
    IDTSOutputColumn100 New();
    IDTSOutputColumn100 NewAt(int index);
    IDTSOutputColumn100 FindObjectByID(int id);
    IDTSOutputColumn100 GetObjectByID(int id);
    void RemoveObjectByID(int id);
    void RemoveAll();
  }

  public interface IDTSOutput100 : IDTSObject100
  {
    IDTSOutputColumnCollection100 OutputColumnCollection { get; }
    IDTSExternalMetadataColumnCollection100 ExternalMetadataColumnCollection { get; }
    int SynchronousInputID { get; set; }
    int ExclusionGroup { get; set; }
    bool IsAttached { get; }
    bool IsErrorOut { get; set; }
    int Buffer { get; }
    DTSRowDisposition ErrorRowDisposition { get; set; }
  }

  public interface IDTSOutputCollection100 : IEnumerable
  {
    int Count { get; }
    IDTSOutput100 this[object index] { get; }
    IDTSOutput100 New();
    IDTSOutput100 NewAt(int index);
    IDTSOutput100 FindObjectByID(int id);
    IDTSOutput100 GetObjectByID(int id);
    void RemoveObjectByID(int id);
    void RemoveAll();
  }

  public interface IDTSInputColumn100 : IDTSObject100
  {
    DataType DataType { get; }
    int Length { get; }
    int Precision { get; }
    int Scale { get; }
    int CodePage { get; }
    int LineageID { get; set; }
    int ExternalMetadataColumnID { get; set; }
    DTSUsageType UsageType { get; set; }
    IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
  }

  public interface IDTSInputColumnCollection100 : IEnumerable
  {
    int Count { get; }
    IDTSInputColumn100 this[object index] { get; }
    IDTSInputColumn100 New();
    IDTSInputColumn100 FindObjectByID(int id);
    IDTSInputColumn100 GetObjectByID(int id);
    IDTSInputColumn100 GetInputColumnByLineageID(int lineageID);
    void RemoveObjectByID(int id);
    void RemoveAll();
  }

  public interface IDTSVirtualInputColumn100 : IDTSObject100
  {
    int LineageID { get; }
    string NewName { get; }
    string SourceComponent { get; }
    DataType DataType { get; }
    int Length { get; }
    int Precision { get; }
    int Scale { get; }
    int CodePage { get; }
    DTSUsageType UsageType { get; }
  }

  public interface IDTSVirtualInputColumnCollection100 : IEnumerable
  {
    int Count { get; }
    IDTSVirtualInputColumn100 this[object index] { get; }
    IDTSVirtualInputColumn100 GetVirtualInputColumnByLineageID(int lineageID);
  }

  public interface IDTSVirtualInput100 : IDTSObject100
  {
    IDTSVirtualInputColumnCollection100 VirtualInputColumnCollection { get; }
  }

  public interface IDTSInput100 : IDTSObject100
  {
    IDTSInputColumnCollection100 InputColumnCollection { get; }
    IDTSExternalMetadataColumnCollection100 ExternalMetadataColumnCollection { get; }
    int Buffer { get; }
    DTSRowDisposition ErrorRowDisposition { get; set; }
    string ErrorOrTruncationOperation { get; set; }
    bool HasSideEffects { get; set; }
    bool IsAttached { get; }
    IDTSVirtualInput100 GetVirtualInput();
  }

  public interface IDTSInputCollection100 : IEnumerable
  {
    int Count { get; }
    IDTSInput100 this[object index] { get; }
    IDTSInput100 New();
    IDTSInput100 NewAt(int index);
    IDTSInput100 FindObjectByID(int id);
    IDTSInput100 GetObjectByID(int id);
    void RemoveObjectByID(int id);
    void RemoveAll();
  }

  public interface IDTSRuntimeConnection100 : IDTSObject100
  {
    string ConnectionManagerID { get; set; }
    IDTSConnectionManager100 ConnectionManager { get; set; }
  }

  public interface IDTSRuntimeConnectionCollection100 : IEnumerable
  {
    int Count { get; }
    IDTSRuntimeConnection100 this[object index] { get; }
    IDTSRuntimeConnection100 New();
    void RemoveObjectByID(int id);
    void RemoveAll();
  }

  /// <summary>The buffer manager of a running data flow: finds a column of a buffer by the lineage id of the
  /// metadata column it holds.</summary>
  public interface IDTSBufferManager100
  {
    int FindColumnByLineageID(int hBufferType, int lineageID);
  }

  /// <summary>The design-time interface of a component: the calls that a designer makes on the component,
  /// passed to the managed component behind the metadata.</summary>
  public interface CManagedComponentWrapper
  {
    void ProvideComponentProperties();
    DTSValidationStatus Validate();
    void ReinitializeMetaData();
    void AcquireConnections(object transaction);
    void ReleaseConnections();
    IDTSInputColumn100 SetUsageType(int inputID, IDTSVirtualInput100 virtualInput, int lineageID, DTSUsageType usageType);
    IDTSCustomProperty100 SetOutputColumnProperty(int outputID, int outputColumnID, string propertyName, object propertyValue);
    IDTSCustomProperty100 SetInputColumnProperty(int inputID, int inputColumnID, string propertyName, object propertyValue);
    IDTSCustomProperty100 SetComponentProperty(string propertyName, object propertyValue);
    IDTSOutputColumn100 InsertOutputColumnAt(int outputID, int outputColumnIndex, string name, string description);
  }

  public interface IDTSComponentMetaData100 : IDTSObject100
  {
    int Version { get; set; }
    string ComponentClassID { get; set; }
    bool ValidateExternalMetadata { get; set; }
    bool UsesDispositions { get; set; }
    IDTSCustomPropertyCollection100 CustomPropertyCollection { get; }
    IDTSInputCollection100 InputCollection { get; }
    IDTSOutputCollection100 OutputCollection { get; }
    IDTSRuntimeConnectionCollection100 RuntimeConnectionCollection { get; }
    void FireError(int errorCode, string subComponent, string description, string helpFile, int helpContext, out bool cancel);
    void FireWarning(int warningCode, string subComponent, string description, string helpFile, int helpContext);
    void FireInformation(int informationCode, string subComponent, string description, string helpFile, int helpContext, ref bool fireAgain);
    CManagedComponentWrapper Instantiate();
  }
}
