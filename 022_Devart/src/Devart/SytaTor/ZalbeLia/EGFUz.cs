/*
 * Expands a routine call in the editor into the routine's body, preceded by a DECLARE of its
 * arguments. InvokeCommand parses the call text with a source parser, which reports the name,
 * overload and arguments back through DoAction into a RoutineCallDescriptor. ExpandRoutine then
 * locks the editor and looks the routine up in the declaration repository. When the repository
 * reports incomplete data, it loads more and retries through the ScopeUpdated event. Once the
 * routine is found, its source is fetched, a subclass cuts out the body, the parameters are mapped
 * and the result replaces the call's span.
 */
using System;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ScriptSupport;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.ZalbeLia.Core.Contexts;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia {
 /// <summary>
 /// Subclasses supply GetBodyText and may override the statement name, the descriptor, the search
 /// and the substitution steps.
 /// </summary>
 public abstract class StatementExpander : ISyntaxActionTarget, ICommandTarget {
    /// <summary>
    /// Shared by the parser callbacks, the async expansion and the scope-update retry; each parse
    /// replaces it.
    /// </summary>
    RoutineCallDescriptor fRoutineDesc = null;
/// <summary>
/// Set once a substitution has been applied; while true, RaiseCannotFindException shows no error.
/// </summary>
private bool fExpanded = false;
/// <summary>
/// True while a repository load is pending; it keeps the editor read-only and the retry handler
/// attached.
/// </summary>
private bool fIncomplete = false;

private readonly IZalbeLiaWindowHost fHost;
private readonly IZalbeLiaEnvironmentDescriptor fEnvironment;
protected ICodeFormatter formatter;
protected ISyntaxSchema syntaxSchema;
private readonly IIocContainer fContainer;
/// <summary>
/// The fresh descriptor must exist before parsing, because DoAction writes into fRoutineDesc while
/// the parser runs. Success needs at least one name part.
/// </summary>
bool ParseRoutineCall(TextSpan span) {
        string source = fHost.GetTextInRange(span.Start,span.End,-1);
        if (!String.IsNullOrEmpty(source)) {

            fRoutineDesc = CreateRoutineCallDescriptor(span);
   using(ISourceParser foo1 = Container.Resolve<ISourceParser>(source)) {
               foo1.RegisterTargetProvider(new SyntaxActionTargetProvider(this));
               foo1.Parse(new ParseOptions(ParseRequest.DeclarationInfoParse));
            }

            return fRoutineDesc.Name != null && fRoutineDesc.Name.Count !=  0;
        }
        return false;
    }
#region ISyntaxActionTarget Implementation
public uint Prefix {get { return (uint)ActionTextPrefix.Routine; }
}
/// <summary>
/// Parser callback: each action id fills one part of the current descriptor, and calls with an
/// unexpected argument count are ignored. A parameter action carries the property kind, the name, a
/// value provider and the output flag.
/// </summary>
public object DoAction(uint actionId, object[] parameters) {
switch (actionId) {
case(uint)RoutineActionId.Name:
if (parameters.Length==1)
fRoutineDesc.UpdateName(parameters[0]as String);
break;
case(uint)RoutineActionId.OverloadNumber:
if(parameters.Length==1)
fRoutineDesc.UpdateOverloadNumber(parameters[0]as String);
break;
case(uint)RoutineActionId.Parameter:
if (parameters.Length==4
&& (ScriptObjectProperty)parameters[0]==ScriptObjectProperty.Parameter) {
IValueProvider<String> valueProviderProp=(IValueProvider<String>)parameters[2];
fRoutineDesc.AddParameter(parameters[1].ToString()
,valueProviderProp.Value,(bool)parameters[3]);
}
break;
default:
break;
}
return null;
}
public void OnSyntaxError(IError error) {

}
#endregion
public StatementExpander(
IIocContainer container
,IZalbeLiaWindowHost host,IZalbeLiaEnvironmentDescriptor environment ){fContainer=container;fHost=
host ;
fEnvironment=environment;formatter=
container.Resolve<ICodeFormatter>();syntaxSchema=
container.Resolve<ISyntaxSchema>()
;}protected IIocContainer Container { get { return fContainer; }
}
protected abstract string GetBodyText(BitSet declarationType,string definition,int[]offsets);
protected virtual string StatementName {get { return "CALL"; }
}
protected virtual RoutineCallDescriptor CreateRoutineCallDescriptor(TextSpan span) {
return new RoutineCallDescriptor(Container,span);
}
protected virtual SearchStrategyParameters CreateRoutineSearchParams(RoutineCallDescriptor routineDesc) {
return new SearchStrategyParameters() {
Environment=fEnvironment,
SyntaxContext = new Devart.SytaTor.ZalbeLia.Core.SyntaxContexts.SyntaxContext(routineDesc.TextSpan.Start,
routineDesc.Name),
CodeContext=new ExpandRoutineContext()
};

}
/// <summary>
/// Takes the first match found by name.
/// </summary>
protected virtual IDeclaration GetRoutineDeclaration(IRepositorySearchResult<IList<IDeclaration>> searchResult) {
return searchResult.Result[ 0];
}

void ExpandRoutine(RoutineCallDescriptor routineDesc)
 {
SetReadOnly(true);
ExpandRoutineAsync(routineDesc);
}
/// <summary>
/// Subscribing and unsubscribing are tied to the read-only flag so that the scope handler is
/// attached only while the editor is locked.
/// </summary>
void SetReadOnly(bool value) {
IDeclarationRepository repos=
ServiceManager.GetService<IDeclarationRepository>();
fHost.ReadOnly=value;

if(value) {
repos.ScopeUpdated+=OnScopesUpdated;
}
else {repos.ScopeUpdated-=OnScopesUpdated;}}

 /// <summary>
 /// The search by name runs first, then the search for the original declaration. If either result
 /// is incomplete, ProcessIncompleteBatch sets fIncomplete and starts a load. The finally block
 /// then keeps the editor locked and the handler attached, so OnScopesUpdated can run this method
 /// again. Before awaiting the source text, the handler is detached so a scope update cannot start
 /// a second expansion.
 /// </summary>
 async void ExpandRoutineAsync(RoutineCallDescriptor routineDesc) {
try{
IDeclarationRepository repos=ServiceManager.GetService<IDeclarationRepository>();
var getRoutinesStrategy=new DeclarationsByNameSearchStrategy(Container,CreateRoutineSearchParams(routineDesc));
var searchResult=repos.GetDeclarations(getRoutinesStrategy,fEnvironment.LegalScopes);
IDeclaration routine=null;
if(ProcessIncompleteBatch(searchResult.IncompleteInfo)&&searchResult.Result .Count  >0
&&(routine= GetRoutineDeclaration(searchResult))!=null) {
var mapping=fEnvironment.GetDefaultOwners(routineDesc.TextSpan.Start);
var strategyParams=new SearchStrategyParameters() {
ActiveScriptMoniker=fEnvironment.ActiveScope,
DefaultOwners=mapping,
Environment=fEnvironment
};
var routineDeclStrategy=new OriginalDeclarationSearchStrategy(routine,strategyParams);
var declarationResult=repos.GetDeclarations(routineDeclStrategy,fEnvironment.LegalScopes);
if(CanExpandRoutine(declarationResult,searchResult,routine)) {
repos.ScopeUpdated-=OnScopesUpdated;
var substitutionText=await GetRoutineSubstitutionText(routine,routineDesc);
if(substitutionText!=null){
substitutionText.Apply(fHost,routineDesc.TextSpan);fExpanded=true;
}
}
}
	}catch(Exception){				fIncomplete=false;
throw;
}finally{
// Runs on every exit, but shows the error only when no load is pending and nothing was applied.
RaiseCannotFindException(ZalbeLiaSR.CannotFindExpandExecStoredRoutine);
// The lock is lifted only when no load is pending.
if(!fIncomplete) { SetReadOnly(false);}
	}}

  /// <summary>
  /// Requires a complete lookup of the original declaration and source text that is either stored
  /// or decryptable when the option allows it.
  /// </summary>
  protected virtual bool CanExpandRoutine(IRepositorySearchResult<IDeclaration> origResult,IRepositorySearchResult<IList<IDeclaration>> byNameResult, IDeclaration routine) {
    return ProcessIncompleteBatch(origResult.IncompleteInfo) && byNameResult.Result != null && (routine.Properties.IsPropertySupported("SourceText") ||(routine.Properties.GetProperty<bool>("IsEncrypted") && ((bool)ServiceManager.Options.GetValue(
 "ZalbeLiaOptions","DecryptEncryptedObjects"))));
   }

/// <summary>
/// The format receives StatementName as its argument. Without a message service, the text is thrown
/// as a MessageException instead.
/// </summary>
void RaiseCannotFindException(string format) {
// next check needed to avoid message overlapping on the next quick info window update
if(!fIncomplete&&!fExpanded) {
   format=String.Format (CultureInfo.CurrentCulture,format,StatementName);
if(ServiceManager.Messages!=null) ServiceManager.Messages.ShowError(ServiceManager.MainWindow,format);
else throw new MessageException(format);
}
}

/// <summary>
/// Returns null when the routine is not expandable, the descriptor is invalid, the overload index
/// is past the sources, the body is empty or the parameters don't map. With one source, overload 0
/// works and overload 1 gives null. Offsets are computed with the editor's ANSI quotes setting
/// before GetBodyText cuts the body.
/// </summary>
protected virtual async System.Threading.Tasks.Task<IStatementExpanderResult> GetRoutineSubstitutionText(IDeclaration routine,RoutineCallDescriptor routineDesc) {
 if(routine==null) {
return null;
}

 IStatementExpanderResult substitutionText=null;

if(IsExpandable(routine)) {
string[] sources=await GetRoutineSourceTextAsync(routine);
if(routineDesc.IsValid&&sources!=null&&routineDesc .OverloadNumber<sources.Length) {
 string objType=ConvertToDbObjectConstant(routine.Type);
var srcHelper=Container.Resolve<ISourceHelper>();
 routineDesc.RoutineDefinition=sources[routineDesc.OverloadNumber];
routineDesc .Offsets=srcHelper.GetSourceOffsets(objType,
routineDesc .RoutineDefinition,(fHost.EditorSource as IDbEditorSource).ScriptState.AnsiQuotes);

routineDesc.Body=GetBodyText(routine.Type,
 routineDesc.RoutineDefinition,routineDesc.Offsets) ;
if(!String.IsNullOrEmpty(routineDesc.Body)) {
IList<IDeclaration>realParams= ((routine)as ICompositeDeclaration)?.GetParameters();
if(realParams!=null&&routineDesc.MapParameters(realParams)){
// build substitution text
substitutionText=BuildSubstitutionText(routineDesc);
}}}}return substitutionText;}
/// <summary>
/// An encrypted routine qualifies only when decryption is enabled and an ISqlObjectProvider is
/// registered to fetch its text.
/// </summary>
bool IsExpandable(IDeclaration routine) {
return routine.Properties.IsPropertySupported("SourceText") || ((routine.Properties
.GetProperty<bool>("IsEncrypted") && ((bool)ServiceManager.Options.GetValue("ZalbeLiaOptions",
 "DecryptEncryptedObjects")
) && ((IIocContainerBuilder)Container).IsRegistered<ISqlObjectProvider>())
);}
  /// <summary>
  /// Returns the stored source array, one entry per overload. Otherwise it returns the object's DDL
  /// text as a single entry, so only overload 0 can be reached.
  /// </summary>
  async System.Threading.Tasks.Task<string[]> GetRoutineSourceTextAsync(IDeclaration routine) {
		string[] text;
if(routine.Properties.IsPropertySupported("SourceText"))
 text=(string[])(routine.Properties.GetProperty<String[]>("SourceText"));
 else
 { var objectTextByPos=await Container.Resolve<ISqlObjectProvider>(Container,fHost,fEnvironment).GetObjectTextByPos(ObjectProviderTextType.Ddl);

text=new string []{objectTextByPos};
}
return text;
}
	/// <summary>
	/// When every argument has a value, plain text is returned; otherwise the missing values become
	/// snippet literals for the user to fill in.
	/// </summary>
	protected virtual IStatementExpanderResult BuildSubstitutionText(RoutineCallDescriptor routineDesc) {
if(fRoutineDesc.Parameters.All (p=>p.HasValue)) {
return new TextStatementExpanderResult(GetExpandedText(routineDesc) );
}

 else {
 return NamedStatementExpanderResult(routineDesc);
}
}IStatementExpanderResult NamedStatementExpanderResult(RoutineCallDescriptor routineDesc) {
// Each literal is named after the parameter without its leading '@', matching the $name$
// placeholder that GetExpandedText writes.
var snippets=routineDesc.Parameters.Where(p=>!p.HasValue).Select(s=>new Core.Features.CodeSnippets. SnippetLiteral(s.Name.TrimStart(
'@'),string.Empty,s.Value)
);
return new SnippedStatementExpanderResult(GetExpandedText(routineDesc),snippets);
}
string GetExpandedText(RoutineCallDescriptor routineDesc) {
var builder=new StringBuilder();
if(routineDesc.Parameters.Count>  0) {
var declareBuilder=new StringBuilder();declareBuilder.Append(GetWordInFormat("DECLARE ","TextCase_Keyword"));
for(int i=0;i<routineDesc.Parameters.Count;i++) {
	var param=routineDesc.Parameters[i];
if(i>0){
 declareBuilder.Append(",");
}

// The type's token number decides whether the type is cased as a data type or as an identifier.
int typeNum=syntaxSchema.GetTokenNumber(param.Type,0 );
string paramType=GetWordInFormat(param.Type, syntaxSchema .IsDataType (typeNum ,null  ) ? "TextCase_DataType":"TextCase_Identifier");

string paramName=GetWordInFormat(param.Name,"TextCase_Variable");
declareBuilder.AppendFormat("{0} {1} = {2}",paramName,paramType,
 param.HasValue? param.Value:"$"+param.Name.Trim('@')+"$");
}
declareBuilder.Append(";");
var settings=new CodeFormatterSettings(Container) {SkipFormatCase=true,};
builder.AppendLine(formatter.FormatText(declareBuilder.ToString(),null,settings));

}
builder.Append (formatter.FormatText(routineDesc.Body));return builder.ToString();}
string GetWordInFormat(string word,string optionId) {
return formatter.FormatWordCase(word,(TextCase)formatter.Options.GetValue(optionId));}
/// <summary>
/// Returns false and starts loading the missing declarations when the result is incomplete; the
/// load's completion arrives later through ScopeUpdated.
/// </summary>
bool ProcessIncompleteBatch(IIncompletesStorage incompletesStore) {
fIncomplete=false;
if(incompletesStore.IsIncomplete) {
fIncomplete=true;
ServiceManager.GetService<IDeclarationRepository>().LoadUp(incompletesStore);
return false;
}

return true;
}

/// <summary>
/// Converts <see cref="DeclarationType"/> into a database object constant.
/// Types other than Procedure or Function are converted as None.
/// </summary>
string ConvertToDbObjectConstant(BitSet declType){if(declType!=DeclarationType.Function&&declType!=DeclarationType.Procedure) {
declType= DeclarationType.None;
}return DeclarationType.ToDbObjectConstant(declType);
} void OnScopesUpdated(string activeScope,IList<DeclarationUpdateInfo> scopesAffected) {ExpandRoutineAsync(fRoutineDesc);}
#region Implementation of ICommandTarget
// The expander handles ExpandRoutine by its name (below) and takes no registered handlers.
public string ShortcutContext {get{return "TextEditor";}}
public void RegisterCommandHandlers(string commandName,string commandGroup,CommandHandler invokeHandler,CommandHandler updateHandler) {throw new NotSupportedException();}
/// <summary>
/// Resets fExpanded so that an earlier success does not hide this run's error. The instance must be
/// the call's TextSpan. Success is returned even when parsing finds no routine, because the
/// expansion reports its outcome asynchronously.
/// </summary>
public CommandStatus InvokeCommand(ICommand command,object instance) { fExpanded=false;

CommandStatus status;
if (command.Name=="ExpandRoutine") {
Devart.Shell.Common.Tracer.WriteInfoLine("ZalbeLia (Enter ExpandStatement)");
try {
if(ParseRoutineCall((TextSpan)instance)) {
ExpandRoutine(fRoutineDesc);
}
status=CommandStatus.Success;
} finally {
Devart.Shell.Common.Tracer.WriteInfoLine("ZalbeLia (Leave ExpandStatement)");
}
return status;
}
return CommandStatus.NotSupported;
}

public CommandStatus UpdateCommand(ICommand command,object instance) {
CommandStatus status=CommandStatus.NotSupported;

if(command.Name=="ExpandRoutine") {
// The command is disabled while an expansion holds the editor read-only.
command.Enabled=!fHost.ReadOnly;

 status=CommandStatus.Success;
}
return status;}
/// <summary>
/// Gives the parser the expander itself as the action target for every parse; Source is only
/// stored.
/// </summary>
class SyntaxActionTargetProvider:ISyntaxTargetProvider {readonly ISyntaxActionTarget target;

Devart.Shell.IIdentifiedByMoniker factory;

public SyntaxActionTargetProvider(ISyntaxActionTarget target) {

this.target=target;
}
public Devart.Shell.IIdentifiedByMoniker Source {get{return factory;
}
set {factory=value;
}
}
public ISyntaxActionTarget BeforeParse(ParseOptions parseOptions) {
return target;}
public void AfterParse(ISyntaxActionTarget target) {
}}

#endregion
}
}
