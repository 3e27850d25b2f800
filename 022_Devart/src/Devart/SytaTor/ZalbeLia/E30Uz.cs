/*
 * Collects a parsed routine call (its name parts, overload number and arguments) and matches those
 * arguments against the routine's declared parameters. A caller fills it through UpdateName,
 * UpdateOverloadNumber and AddParameter. It then sets RoutineDefinition, Offsets and Body, and
 * calls MapParameters, which copies each matched declaration's name and data type into the
 * argument. IsValid accepts the call only with a name, a non-negative overload index and correctly
 * ordered arguments.
 */
using System;
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor;
using System.Linq;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia {
 using static Devart.SytaTor.DeclarationRepository.DeclarationType;
 public class ParameterDescriptor {
  public string Name,Value,Type;
public bool
 IsOutput;
public bool
 HasValue;

 /// <summary>
 /// An argument counts as named whenever Name is non-empty; a null or empty name marks it as
 /// positional.
 /// </summary>
 public bool IsNamed {get{return !string.IsNullOrEmpty (Name );
}
}
}
public  class RoutineCallDescriptor {
 IIocContainer container;
ISchemaObjectNameConverter nameConverter;

 public RoutineCallDescriptor(IIocContainer container,TextSpan span) {
 this.container=container;
nameConverter=container.Resolve<ISchemaObjectNameConverter>();
TextSpan=span;
Parameters=new List<ParameterDescriptor>();
}

public TextSpan TextSpan {get;private set;}
 public List<string
> Name { get; private set;}
public int OverloadNumber {get;
 private set;}
public string RoutineDefinition {
get;
set;
}
public int
[]Offsets {get;set;
}
public string Body { get;set;

}
public bool IsValid { get { return Name != null && Name.Count > 0 && OverloadNumber >= 0 &&
ParametersValid(); } }
public List<ParameterDescriptor> Parameters { get; private set; }
/// <summary>
/// If the converter throws, Name becomes null, and IsValid then returns false.
/// </summary>
public void UpdateName(string name) {
try {
  Name=new List<string>(nameConverter.Split(name,true));
} catch { Name=null; }
}
/// <summary>
/// The parsed number is one-based and is stored zero-based: "2" becomes 1. Text that does not
/// parse, including null, gives -1, which IsValid rejects.
/// </summary>
public void UpdateOverloadNumber(string
 numberString) {
int n;
OverloadNumber=int.TryParse(numberString,out n) ? n -1:-1
;
}
public void AddParameter(string name,string
 value,bool isOut) {
Parameters.Add(new ParameterDescriptor () {
Name=name,
 Value=value,
IsOutput=isOut,
 HasValue=true
});
}
public void AddParameter(string name,string value,string type,bool hasValue) {
Parameters.Add(new ParameterDescriptor(){
Name=name,
Value=value,
 Type=type,
HasValue=hasValue
});
}
bool ParametersValid() {
bool named=false;
foreach (var item in Parameters) {
if (named && !item.IsNamed) return false;
named=item.IsNamed;
}
return true
;
}
protected IDeclaration
 GetParameter(List<IDeclaration> paramsList,string parameterName) {
return paramsList.Find(p=>string.Compare(parameterName,p.Name,true)==0
);
}
/// <summary>
/// A named argument is looked up case-insensitively among the declared parameters not yet taken. A
/// positional argument at index i must take declared parameter i, and fails if a named argument
/// already claimed it. Any failure returns false at once, and arguments processed earlier keep
/// their updated names and types. Declared parameters left over are passed to MapRestParameters.
/// </summary>
public bool MapParameters(IList<IDeclaration> realParams) {
var availableParams=new List<IDeclaration>(realParams);
for (int i=0
;i<Parameters.Count
;i++) {
var parameter=Parameters [i]
;
IDeclaration param=null;
if (parameter.IsNamed) {
// check named
param=GetParameter(availableParams,parameter.Name);
if (param!=null) {
availableParams.Remove(param);
} else
return false;
} else if (i<realParams.Count) {
param=realParams [i];
if (availableParams.Remove(param)) {
parameter.Name=param.Name;
}
else
return false
;
} else
return false
;
parameter.Type=ExtractParameterType(param
);
}

if (availableParams.Count>0) {
return MapRestParameters(realParams,availableParams);
}
return true;
}
protected string ExtractParameterType(IDeclaration parameter) {
return container.Resolve<IDeclarationRenderer>().GetDataTypeString((ITypedDeclaration)parameter);
}
/// <summary>
/// Decides whether unmatched declared parameters are acceptable; the base version refuses them, so
/// a call must cover every declared parameter.
/// </summary>
protected virtual bool MapRestParameters(IList<IDeclaration> realParams,IList<IDeclaration> restParams) {
return false;
}
protected virtual string GetParamDefaultValue(TypedDeclaration typedObject) {
return typedObject.DataTypeInfo.DefaultValue;
}
}}
