/*
 * Expands an EXEC statement into the text of the routine it calls. The routine is looked up with
 * an ExecRoutineSearchContext, and a synonym found first is replaced by the declaration it refers
 * to. For sys.sp_executesql, reached directly or through a reference, the expansion is built from
 * the call's own arguments: the SQL text, the parameter definitions with output definitions
 * removed, and SET statements for the named input values. Output parameter names inside the SQL
 * text are replaced by the caller's values. Other routines go to the base expansion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class ExecStatementExpander : StatementExpander
  {
    private ISchemaObjectNameConverter nameConverter;
    private ITokenSourceProvider tokenSourceProvider;
    private readonly int outTokenType;
    private readonly int outputTokenType;
    private readonly int commaTokenType;

    public ExecStatementExpander(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor descriptor)
      : base(container, host, descriptor)
    {
      nameConverter = IocContainerExtentions.Resolve<ISchemaObjectNameConverter>(container, new object[0]);
      tokenSourceProvider = IocContainerExtentions.Resolve<ITokenSourceProvider>(container, new object[0]);
      ISyntaxSchema syntaxSchema = IocContainerExtentions.Resolve<ISyntaxSchema>(container, new object[0]);
      outTokenType = syntaxSchema.GetTokenNumber("out", (ushort)0);
      outputTokenType = syntaxSchema.GetTokenNumber("output", (ushort)0);
      commaTokenType = syntaxSchema.GetTokenNumber(",", (ushort)0);
    }

    protected override string StatementName => "EXEC";

    protected override RoutineCallDescriptor CreateRoutineCallDescriptor(TextSpan tokenRange) => new SqlServerRoutineCallDescriptor(Container, tokenRange);

    protected override SearchStrategyParameters CreateRoutineSearchParams(
      RoutineCallDescriptor code)
    {
      SearchStrategyParameters routineSearchParams = base.CreateRoutineSearchParams(code);
      routineSearchParams.CodeContext = new ExecRoutineSearchContext();
      return routineSearchParams;
    }

    protected override IDeclaration GetRoutineDeclaration(
      IRepositorySearchResult<IList<IDeclaration>> routines)
    {
      // Only the first search result is checked. A synonym is resolved one level to its target;
      // anything else falls back to the base choice.
      IDeclarationReference declarationReference = routines.Result[0] as IDeclarationReference;
      return declarationReference != null && declarationReference.Type == DeclarationType.Synonym ? declarationReference.ReferencedDeclaration : base.GetRoutineDeclaration(routines);
    }

    protected override string GetBodyText(BitSet type, string sql, int[] positions)
    {
      // The body is cut from sql between two entries of positions chosen by declaration type: 12
      // and 13 for functions, 20 and 21 for procedures. For any other type the indices stay -1 and
      // null is returned.
      int startIndex = -1;
      int endIndex = -1;
      if (type == DeclarationType.Function)
      {
        startIndex = 12;
        endIndex = 13;
      }
      else if (type == DeclarationType.Procedure)
      {
        startIndex = 20;
        endIndex = 21;
      }
      string text = (string) null;
      if (startIndex > -1 && endIndex > -1)
      {
        int start = positions[startIndex];
        int end = positions[endIndex];
        text = sql.Substring(start, end - start);
      }
      return text;
    }

    protected override async Task<IStatementExpanderResult> GetRoutineSubstitutionText(
      IDeclaration routine,
      RoutineCallDescriptor routineDesc)
    {
      // A null argument dictionary means the call cannot be expanded inline, so null is returned
      // and the base expansion is not tried.
      if (IsExecuteSql(routine))
      {
        Dictionary<string, object> paramContexts = GetExecuteSqlArguments(routineDesc);
        // The template writes a DECLARE list only when definitions exist. It then writes one SET
        // per input parameter key, joined by ';' and a newline, followed by the SQL text.
        return paramContexts == null ? (IStatementExpanderResult) null : (IStatementExpanderResult) new TextStatementExpanderResult(formatter.FormatText(SytaTorUtils.Format("<if(ParameterDefinitions)>\r\nDECLARE <ParameterDefinitions;separator=\", \">;\r\n<endif>\r\n<if(Parameters)>\r\n<Parameters.keys:{k|SET <k> = <Parameters.(k)>};separator=\";\\r\\n\">;\r\n<endif>\r\n<Text>", (IEnumerable<KeyValuePair<string, object>>) paramContexts, '<', '>')));
      }
      return await base.GetRoutineSubstitutionText(routine, routineDesc);
    }

    private bool IsVariableName(string text) => text.StartsWith("@");

    /// <summary>
    /// Returns null when the call cannot be resolved statically. That happens when there are no
    /// arguments, when the first argument is empty or a variable, when the definitions argument is
    /// a variable, or when any later argument is unnamed or has no value.
    /// </summary>
    private Dictionary<string, object> GetExecuteSqlArguments(RoutineCallDescriptor routineDesc)
    {
      if (routineDesc.Parameters.Count == 0)
        return (Dictionary<string, object>) null;
      Dictionary<string, string> dictionary = (Dictionary<string, string>) null;
      string text = (string) null;
      string definitions = (string) null;
      text = nameConverter.ClearStringQuotes(routineDesc.Parameters[0].Value);
      if (string.IsNullOrEmpty(text) || IsVariableName(text))
        return (Dictionary<string, object>) null;
      if (routineDesc.Parameters.Count > 1)
      {
        if (IsVariableName(routineDesc.Parameters[1].Value))
          return (Dictionary<string, object>) null;
        definitions = nameConverter.ClearStringQuotes(routineDesc.Parameters[1].Value);
      }
      if (routineDesc.Parameters.Count > 2)
      {
        List<ParameterDescriptor> list = routineDesc.Parameters.Skip<ParameterDescriptor>(2).ToList<ParameterDescriptor>();
        if (list.Any<ParameterDescriptor>(f => !f.IsNamed || string.IsNullOrEmpty(f.Value)))
          return (Dictionary<string, object>) null;
        // Input arguments become SET assignments keyed by name, and ToDictionary throws if two
        // share a name. Output arguments are instead substituted into the SQL text.
        dictionary = list.Where<ParameterDescriptor>(f => !f.IsOutput).ToDictionary<ParameterDescriptor, string, string>(f => f.Name, f => f.Value);
        text = ReplaceOutputParameters(text, list.Where<ParameterDescriptor>(f => f.IsOutput));
      }
      return new Dictionary<string, object>() { { "Parameters", dictionary }, { "ParameterDefinitions", FormatParameterDefinitions(definitions) }, { "Text", text } };
    }

    private string FormatParameterDefinitions(string definitions)
    {
      if (definitions == null)
        return (string) null;
      StringBuilder stringBuilder = new StringBuilder();
      IToken previous = (IToken) null;
      bool skipping = false;
      foreach (IToken token in TokenSourceExtensions.AsEnumerable(tokenSourceProvider.GetTokens(definitions, false)).Reverse<IToken>())
      {
        // Because tokens are prepended, the newline goes in front when the later token ended on a
        // different line.
        if (previous != null && previous.End.Y != token.End.Y)
          stringBuilder.Insert(0, Environment.NewLine);
        if (token.Type == outTokenType || token.Type == outputTokenType)
          skipping = true;
        previous = token;
        if (skipping)
        {
          if (token.Type == commaTokenType)
            skipping = false;
        }
        else
          stringBuilder.Insert(0, token.Text).Insert(0, " ");
      }
      if (skipping)
      {
        // The first definition had no preceding comma, so the comma that followed it is dropped.
        string result = stringBuilder.ToString().TrimStart();
        if (result.StartsWith(","))
          return result.Substring(1);
      }
      return stringBuilder.ToString();
    }

    private string ReplaceOutputParameters(
      string input,
      IEnumerable<ParameterDescriptor> outputParams)
    {
      Dictionary<string, ParameterDescriptor> dictionary = outputParams.ToDictionary<ParameterDescriptor, string>(de => de.Name.ToLowerInvariant());
      // With no output parameters, the input is returned untouched and keeps its original spacing.
      if (dictionary.Count == 0)
        return input;
      StringBuilder stringBuilder = new StringBuilder();
      IToken previous = (IToken) null;
      foreach (IToken token in TokenSourceExtensions.AsEnumerable(tokenSourceProvider.GetTokens(input, false)))
      {
        if (previous != null && previous.End.Y != token.End.Y)
          stringBuilder.Append(Environment.NewLine);
        ParameterDescriptor parameterDescriptor;
        stringBuilder.Append(token.Type == 20 && dictionary.TryGetValue(token.Text.ToLowerInvariant(), out parameterDescriptor) ? parameterDescriptor.Value : token.Text).Append(" ");
        previous = token;
      }
      return stringBuilder.ToString();
    }

    protected override bool CanExpandRoutine(
      IRepositorySearchResult<IDeclaration> objects,
      IRepositorySearchResult<IList<IDeclaration>> routines,
      IDeclaration declaration)
    {
      // sp_executesql stays expandable even when the base rules reject it, because its body is
      // built from the call arguments.
      if (base.CanExpandRoutine(objects, routines, declaration))
        return true;
      return IsExecuteSql(declaration);
    }

    /// <summary>
    /// Matches sys.sp_executesql by exact, case-sensitive name, following ReferencedDeclaration
    /// recursively until it is null.
    /// </summary>
    private bool IsExecuteSql(IDeclaration d) => d != null && (d.Name == "sp_executesql" && d.Parent?.Name == "sys" || IsExecuteSql((d as IDeclarationReference)?.ReferencedDeclaration));
  }
}
