/*
 * These classes read SQL Server catalog metadata for one named object at a time and turn it into
 * model objects. Each reader builds a T-SQL query on the sys catalog views and filters it on the
 * object name, which K9N2 formats for the N{...} placeholders. Read then maps each result row to a
 * model and passes it to base-class methods. Some queries contain #if(...)# blocks that l9NY
 * resolves before string.Format inserts the arguments. AssemblyFileReader needs BeforeFetch to run
 * before Read, because Read looks up assemblies in the collection that BeforeFetch loads.
 */
using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
namespace o9CP {
/// <summary>
/// Reads extended properties set on the assembly itself (class 5, minor_id 0). The string_value
/// column is filled only for numeric and decimal values, cast to nvarchar(42); for other types it
/// is null. The query keeps its N{0} placeholder and goes to the base constructor together with the
/// name.
/// </summary>
internal class AssemblyExtendedPropertiesReader:L9VS {public AssemblyExtendedPropertiesReader(string assemblyName):base(assemblyName,Devart.SytaTor.DbObjectType.Assembly,"SELECT\r\n  p.class,\r\n  p.name,\r\n  p.value as property_value,\r\n  case when SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'numeric' OR SQL_VARIANT_PROPERTY(p.value, 'BaseType') = 'decimal' then CAST(p.value AS nvarchar(42)) else null end as string_value,\r\n  o.name as parent,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.assemblies AS o WITH(NOLOCK)\r\n  ON p.major_id = o.assembly_id\r\nWHERE\r\n  p.class = 5 AND\r\n  p.minor_id = 0 AND\r\n  o.name = N{0}\r\nORDER BY\r\n  p.name"){}}
internal class AssemblyFileReader:M9Ni {
private string assemblyName;
/// <summary>
/// Passed by ref to y9SL.u9Sy on every row, so its value carries over from one Read call to the
/// next while the rows are fetched.
/// </summary>
private int     assemblyIndex;
/// <summary>
/// Filled by BeforeFetch and used by Read, so BeforeFetch has to run before any row is read.
/// </summary>
private Devart.SytaTor.Repository.IDescribeModelCollection assemblies;
public AssemblyFileReader(string assemblyName):base("AssemblyFile") {
this.assemblyName=assemblyName;
}
public override void BeforeFetch() {
// The base BeforeFetch runs first, before the assembly collection is requested from Context.
base.BeforeFetch();
assemblies=Context.GetCollection(this,Devart.SytaTor.DbObjectType.Assembly);
}
public override string GetQuery(string parameter) {
if(R9NO()) {
// l9NY resolves the #if(is_2008)# block using the pair from h9Ns, and string.Format then inserts
// the formatted name. If the R9NO check fails, no query is built and the method throws.
return string.Format(l9NY("SELECT\r\n  a.assembly_id as object_id,\r\n  a.name as assm_name,\r\n  af.name as file_name,\r\n  af.content,\r\n  af.file_id as id\r\nfrom sys.assembly_files AS af WITH (NOLOCK)\r\nINNER JOIN sys.assemblies a WITH(NOLOCK) ON a.assembly_id = af.assembly_id\r\nWHERE a.name = N{0}\r\n#if(is_2008)#\r\n\tAND a.is_user_defined = 1\r\n#endif#\r\nORDER BY object_id",new KeyValuePair<string,object>[] { h9Ns() }),K9N2(assemblyName));
}
throw new NotSupportedException();
}
public override void Read(IDataReader reader) {
// Finds the model for the row's assm_name in the loaded collection. The cast requires that result
// to be a SqlAssemblyModel.
Devart.SytaTor.DbObjectModels.SqlServer.SqlAssemblyModel assembly=(Devart.SytaTor.DbObjectModels.SqlServer.SqlAssemblyModel)y9SL.u9Sy(assemblies,reader.GetString(reader.GetOrdinal("assm_name")),ref assemblyIndex);
// The cast to Byte[] requires the content column to hold binary data for every row.
Devart.SytaTor.DbObjectModels.SqlServer.AssemblyFile     file=new Devart.SytaTor.DbObjectModels.SqlServer.AssemblyFile() {
BinarySource=(Byte[])reader.GetValue(reader.GetOrdinal("content")),
FileName=reader.GetString(reader.GetOrdinal("file_name")),
};
// file_id 1 becomes the assembly's Source, and every other file is appended to Files in row order.
// For example, ids 1, 2 and 3 give Source from id 1 and Files holding 2 then 3.
if(reader.GetInt32(reader.GetOrdinal("id"))==1) {
assembly.Source=file;
}
else {
assembly.Files.Add(file);
}
}
}
/// <summary>
/// Reads one conversation priority by name, with its remote service, its priority level and
/// references to the contract and local service.
/// </summary>
internal class BrokerPriorityReader:l9eq {
private string priorityName;
public BrokerPriorityReader(string priorityName):base("BrokerPriority") {
this.priorityName=priorityName;
}
public override string GetQuery(string parameter) {
if(X9N4()) {
// The LEFT JOINs keep priorities that have no contract or local service; those columns come back
// NULL and Read skips them. If the X9N4 check fails, the method throws.
return string.Format("SELECT\r\n  cp.name,\r\n  cp.remote_service_name,\r\n  cp.priority,\r\n  sc.name AS contract_name,\r\n  s.name AS local_service_name\r\nFROM sys.conversation_priorities AS cp WITH(NOLOCK)\r\nLEFT JOIN sys.service_contracts AS sc WITH(NOLOCK)\r\n  ON sc.service_contract_id = cp.service_contract_id\r\nLEFT JOIN sys.services AS s WITH(NOLOCK)\r\n  ON s.service_id = cp.local_service_id\r\nWHERE cp.priority_id > 65535 AND cp.name = N{0}\r\nORDER BY cp.service_contract_id",K9N2(priorityName));
}
throw new NotSupportedException();
}
public override void Read(IDataReader dataReader) {
Devart.SytaTor.DbObjectModels.SqlServer.SqlBrokerPriorityModel model=new Devart.SytaTor.DbObjectModels.SqlServer.SqlBrokerPriorityModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(Context.NameConverter),w9Ss());
// A NULL column becomes null here, and the IsNullOrEmpty checks below then add no reference for
// it.
string                                                                              contractName=dataReader.IsDBNull(dataReader.GetOrdinal("contract_name"))?null:dataReader.GetString(dataReader.GetOrdinal("contract_name")),
localServiceName=dataReader.IsDBNull(dataReader.GetOrdinal("local_service_name"))?null:dataReader.GetString(dataReader.GetOrdinal("local_service_name"));
model.RemoteService=dataReader.IsDBNull(dataReader.GetOrdinal("remote_service_name"))?null:dataReader.GetString(dataReader.GetOrdinal("remote_service_name"));
model.PriorityLevel=dataReader.GetInt32(dataReader.GetOrdinal("priority"));
if(!string.IsNullOrEmpty(contractName)) {
// G9SX builds a reference from the name, the object type and a label. A reference is added only
// when a name is present.
model.AddReference(G9SX(contractName,Devart.SytaTor.DbObjectType.Contract,"Contract"));
}
if(!string.IsNullOrEmpty(localServiceName)) {
model.AddReference(G9SX(localServiceName,Devart.SytaTor.DbObjectType.Service,"Service"));
}
// The base Read overload receives the filled model together with the same row.
Read(model,dataReader);
}
}
/// <summary>
/// Same shape as the assembly query, but it uses class 25 joined to sys.certificates and has no
/// string_value column.
/// </summary>
internal class CertificateExtendedPropertiesReader:L9VS {public CertificateExtendedPropertiesReader(string certificateName):base(certificateName,Devart.SytaTor.DbObjectType.Certificate,"\r\nSELECT\r\n  p.class,\r\n  p.name,\r\n  p.value as property_value,\r\n  o.name as parent,\r\n  p.minor_id,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') as basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') as [precision],\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') as scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') as collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') as maxlength,\r\n  CASE WHEN SQL_VARIANT_PROPERTY(p.value, 'Collation') IS NULL THEN NULL ELSE DATABASEPROPERTYEX(DB_NAME(), 'Collation') END as dbcollation\r\nFROM\r\n  sys.extended_properties AS p WITH(NOLOCK)\r\nLEFT JOIN\r\n  sys.certificates AS o WITH(NOLOCK)\r\n  ON p.major_id = o.certificate_id\r\nWHERE\r\n  p.class = 25 AND\r\n  p.minor_id = 0 AND\r\n  o.name = N{0}\r\nORDER BY\r\n  p.name"){}}
/// <summary>
/// Reads one certificate by name: its owner, the begin-dialog flag, the validity dates and the
/// subject.
/// </summary>
internal class CertificateReader:E9O9 {
private string certificateName;
public CertificateReader(string certificateName):base("Certificate") {
this.certificateName=certificateName;
}
public override string GetQuery(string parameter) {
// Unlike the other readers, there is no version check, so a query is always returned. Owner comes
// from a LEFT JOIN and may be NULL.
return string.Format("\r\nSELECT\r\n  c.name,\r\n  p.name AS owner,\r\n  c.is_active_for_begin_dialog,\r\n  c.start_date,\r\n  c.expiry_date,\r\n  c.subject\r\nFROM sys.certificates AS c WITH(NOLOCK)\r\nLEFT JOIN sys.database_principals AS p WITH(NOLOCK)\r\n  ON p.principal_id = c.principal_id\r\nWHERE c.name = N{0}\r\nORDER BY c.name",K9N2(certificateName));
}
public override void Read(IDataReader dataReader) {
Devart.SytaTor.DbObjectModels.SqlServer.SqlCertificateModel certificate=new Devart.SytaTor.DbObjectModels.SqlServer.SqlCertificateModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(Context.NameConverter),w9Ss());
certificate.IsBeginDialog=dataReader.GetBoolean(dataReader.GetOrdinal("is_active_for_begin_dialog"));
certificate.Subject=dataReader.GetString(dataReader.GetOrdinal("subject"));
// The dates are stored as text in invariant-culture format, so the string does not depend on the
// machine's locale settings.
certificate.StartDate=dataReader.GetDateTime(dataReader.GetOrdinal("start_date")).ToString(CultureInfo.InvariantCulture);
certificate.ExpiryDate=dataReader.GetDateTime(dataReader.GetOrdinal("expiry_date")).ToString(CultureInfo.InvariantCulture);
Read(certificate,dataReader);
}
}
/// <summary>
/// The base key is "CheckContstraints_" plus the object type's name, so each object type gets its
/// own key. The pairs from Y95p, s95b and O95o resolve the #if blocks. is_system comes from the
/// filetable join only under is_2012 without is_azure; otherwise it is null. {0} is the type list
/// from F9NP(x9HO), {1} the parent name and {2} the schema.
/// </summary>
internal class CheckConstraintReader:g9Hk {public CheckConstraintReader(Devart.SytaTor.DbObjectType objectType,string objectName,string schemaName):base(objectType,"CheckContstraints_"+objectType.ToString(),objectName,schemaName,false,false){}public override string GetQuery(string parameter) {return string.Format(l9NY("SELECT\r\n    s.name AS schema_name\r\n  , o.name AS parent_name\r\n  , c.name\r\n  , c.is_system_named\r\n  , c.is_not_for_replication\r\n  , c.is_disabled\r\n  , c.is_not_trusted\r\n  , c.definition AS check_definition\r\n  , col.name AS column_name\r\n#if(is_2012&&!is_azure)#\r\n  , CAST(CASE WHEN fsd.parent_object_id IS NULL THEN 0 ELSE 1 END AS bit) AS is_system\r\n#else#\r\n  , null AS is_system\r\n#endif#\r\nFROM sys.check_constraints c WITH (NOLOCK)\r\n  JOIN sys.schemas s WITH (NOLOCK) ON c.schema_id = s.schema_id\r\n  JOIN sys.objects o WITH (NOLOCK) ON c.parent_object_id = o.object_id\r\n  LEFT JOIN sys.columns col WITH (NOLOCK) ON col.object_id = c.parent_object_id AND col.column_id = c.parent_column_id\r\n#if(is_2012&&!is_azure)#\r\n  LEFT JOIN sys.filetable_system_defined_objects fsd WITH (NOLOCK) ON fsd.parent_object_id = c.parent_object_id AND fsd.object_id = c.object_id\r\n#endif#\r\nWHERE\r\n#if(is_backup)#\r\n  RTRIM(o.type) IN ({0})\r\n#else#\r\n  o.type IN ({0})\r\n#endif#\r\n  AND o.name = N{1}\r\n  AND s.name = N{2}\r\nORDER BY\r\n  s.name, parent_name, c.name",new KeyValuePair<string,object>[] { Y95p(),s95b(),O95o() }),M9Ni.F9NP(x9HO),K9N2(H9H2()),K9N2(u9HV()));}public override void Read(IDataReader reader) {
string schemaName=reader.GetString(reader.GetOrdinal("schema_name")),
parentName=reader.GetString(reader.GetOrdinal("parent_name"));
// X9HU builds the constraint model from the row, and t9Hc receives it with the schema and parent
// names read from that same row.
Devart.SytaTor.DbObjectModels.SqlServer.SqlCheckConstraintModel constraint=X9HU(reader);
t9Hc(constraint,schemaName,parentName);
}
/// <summary>
/// When the base lookup resolves the parent to a table-valued function, it is replaced by the
/// object behind the data type of the function's first Parameter member. That function must have at
/// least one parameter, and the member must be a SqlParameterModel.
/// </summary>
protected override Devart.SytaTor.IDbObjectModel D95a(string name,string schema=null) {
Devart.SytaTor.IDbObjectModel parent=base.D95a(name,schema);
if(parent!=null&&parent.Type==Devart.SytaTor.DbObjectType.TableValuedFunction) {
parent=((Devart.SytaTor.DbObjectModels.SqlServer.SqlParameterModel)parent.Members.GetMembersOfType(Devart.SytaTor.DbObjectType.Parameter)[0]).DataType.Object;
}
return parent;
}
}
internal class ClrDataTypeReader:t9DA {
public ClrDataTypeReader(string typeName,string schemaName):base("ClrDataType",typeName,schemaName){}
public override string GetQuery(string parameter) {
if(R9NO()) {
// Only user-defined assembly types are read. Because of the INNER JOINs, a type without a matching
// schema or assembly row is left out. The name comes from P9Dm and the schema from l9Dc.
return string.Format("SELECT\r\n  at.name AS name,\r\n  at.user_type_id,\r\n  s.name AS schema_name,\r\n  at.assembly_class AS class,\r\n  a.name AS assembly,\r\n  p.name AS principal_name,\r\n  at.is_user_defined\r\nFROM\r\n  sys.assembly_types at WITH(NOLOCK)\r\nINNER JOIN\r\n  sys.schemas s WITH(NOLOCK)\r\n  ON at.schema_id = s.schema_id\r\nINNER JOIN\r\n  sys.assemblies AS a WITH(NOLOCK)\r\n  ON at.assembly_id = a.assembly_id\r\nLEFT JOIN\r\n  sys.database_principals p WITH(NOLOCK)\r\n  ON p.principal_id = at.principal_id\r\nWHERE\r\n  at.is_user_defined = 1 AND\r\n  at.name = N{0} AND\r\n  s.name = N{1}\r\nORDER BY\r\n  schema_name,\r\n  name",K9N2(P9Dm()),K9N2(l9Dc()));
}
throw new NotSupportedException();
}
public override void Read(IDataReader reader) {
Devart.SytaTor.DbObjectModels.SqlServer.SqlClrTypeModel   clrType=new Devart.SytaTor.DbObjectModels.SqlServer.SqlClrTypeModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(Context.NameConverter),w9Ss());
clrType.Name=reader.GetString(reader.GetOrdinal("name"));
// The CLR class name is split on each dot, so "A.B.C" becomes the list [A, B, C].
clrType.EntityName=System.Linq.Enumerable.ToList(reader.GetString(reader.GetOrdinal("class")).Split('.'));
// The assembly is linked as a reference by its name, with a null label.
clrType.Assembly=G9SX(reader.GetString(reader.GetOrdinal("assembly")),Devart.SytaTor.DbObjectType.Assembly,null);
N9DF(clrType,reader.GetString(reader.GetOrdinal("schema_name")),null);
}
}
internal class ColumnExtendedPropertiesReader:M9Ni {
private Devart.SytaTor.DbObjectType objectType;
private string objectName;
private string schemaName;
public ColumnExtendedPropertiesReader(Devart.SytaTor.DbObjectType objectType,string objectName,string schemaName):base("ColumnExtendedProperties") {
this.objectType=objectType;
this.objectName=objectName;
this.schemaName=schemaName;
}
public override string GetQuery(string parameter) {
// F9NP turns the object type into the list for the IN clause. o.type is char(2) and padded with
// spaces, which is why the query applies RTRIM before comparing. Class 1 with minor_id above 0
// selects column-level properties, and the join matches minor_id to column_id.
string types=F9NP(objectType);
return string.Format("SELECT\r\n  SCHEMA_NAME(o.schema_id) AS schema_name,\r\n  p.class,\r\n  o.name AS object_name,\r\n  c.name AS column_name,\r\n  o.type,\r\n  p.name,\r\n  p.value AS property_value,\r\n  SQL_VARIANT_PROPERTY(p.value, 'BaseType') AS basetype,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Precision') AS precision,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Scale') AS scale,\r\n  SQL_VARIANT_PROPERTY(p.value, 'Collation') AS collation,\r\n  SQL_VARIANT_PROPERTY(p.value, 'MaxLength') AS maxlength\r\nFROM sys.extended_properties AS p WITH(NOLOCK)\r\nJOIN sys.objects AS o WITH(NOLOCK) ON p.major_id = o.object_id\r\nJOIN sys.columns AS c WITH(NOLOCK) ON o.object_id = c.object_id AND p.minor_id = c.column_id\r\nWHERE\r\n  p.class = 1 AND\r\n  p.minor_id > 0 AND\r\n  RTRIM(o.type) IN ({0}) AND\r\n  o.name = N{1} AND\r\n  SCHEMA_NAME(o.schema_id) = N{2}\r\nORDER BY\r\n  schema_name,\r\n  object_name,\r\n  p.minor_id,\r\n  p.name",types,K9N2(objectName),K9N2(schemaName));
}
public override void Read(IDataReader reader) {
Devart.SytaTor.DbObjectModels.SqlServer.SqlExtendedPropertyModel property=g9NA(reader);
string                                                           schema=reader.GetString(reader.GetOrdinal("schema_name")),
name=reader.GetString(reader.GetOrdinal("object_name")),
columnName=reader.GetString(reader.GetOrdinal("column_name"));
M9Ni.x9N1(reader.GetString(reader.GetOrdinal("type")),true);
// The parent is resolved as a Column from the row's schema, object name and column name, so the
// property attaches to that column and not to the object.
property.Parent=l9NU(schema,name,columnName,Devart.SytaTor.DbObjectType.Column,null);
e9SK(property,null);
}
}
/// <summary>
/// The signature column is selected only when z9Ny is true. Read checks the same flag before asking
/// for that column, so the two checks must stay in step.
/// </summary>
internal sealed class ColumnMasterKeyReader:l9eq {public ColumnMasterKeyReader():base("ColumnMasterKey"){}public override string GetQuery(string parameter) {if(z9Ny()==false) {
return "SELECT name, key_path, key_store_provider_name FROM sys.column_master_keys";
}
return "SELECT name, key_path, key_store_provider_name, signature FROM sys.column_master_keys";}public override void Read(IDataReader dataReader) {
Byte[]                                                                         signature=null;
if(z9Ny()) {
int ordinal=dataReader.GetOrdinal("signature");
if(!dataReader.IsDBNull(ordinal)) {
// GetBytes with a null buffer returns the field's full length, which sizes the array; the second
// call then copies the bytes. For a 256-byte value, the first call returns 256 and the second
// fills all 256 from offset 0. A NULL signature leaves signature null.
signature=new Byte[dataReader.GetBytes(ordinal,0L,signature,0,0)];
dataReader.GetBytes(ordinal,0L,signature,0,signature.Length);
}
}
Devart.SytaTor.DbObjectModels.SqlServer.SqlColumnMasterKeyModel key=new Devart.SytaTor.DbObjectModels.SqlServer.SqlColumnMasterKeyModel(new Devart.SytaTor.DbObjectModels.ObjectModelName(Context.NameConverter),w9Ss());
key.Name=dataReader.GetString(dataReader.GetOrdinal("name"));
key.KeyPath=dataReader.GetString(dataReader.GetOrdinal("key_path"));
key.KeyStoreProvider=dataReader.GetString(dataReader.GetOrdinal("key_store_provider_name"));
key.Signature=signature;
Devart.SytaTor.DbObjectModels.SqlServer.SqlColumnMasterKeyModel masterKey=key;
Read(masterKey,dataReader);
}
}
}
