/*
 * Finds dynamic SQL parameters in a query, lets the user edit them, and substitutes their text
 * back into the query. GetParameters tokenizes and parses the query, then records each parameter
 * name with every offset where it occurs. EditParameters shows the editor dialog over a parameter
 * collection. ApplyParameters rewrites the query by replacing each recorded occurrence of a
 * non-ignored parameter with its text. The recorded offsets only line up with the same query
 * string that was scanned, so that string is the one ApplyParameters expects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Antlr.Runtime;
using Devart.SytaTor.LanguageService;
using Devart.Shell;


namespace Devart.SytaTor.Documents.ParametersEditor
{
  public class DynamicSqlParameterManager : IDynamicSqlParameterManager
  {
    private const int ParameterTokenType = 28;

    private readonly ISyntaxSchema _syntaxSchema;
    private readonly IIocContainer _container;

    public DynamicSqlParameterManager(IIocContainer container)
    {
      _container = container;
      _syntaxSchema = container.Resolve<ISyntaxSchema>();
    }

    public string ApplyParameters(string query, IDataParameterCollection parameters)
    {
      // A null collection leaves the query unchanged.
      if (parameters is null)
        return query;

      var queryBuilder = new StringBuilder(query);

      // Entries arrive in descending offset order, so replacing a later occurrence never shifts an
      // earlier one still waiting; e.g. ":p" at offsets 4 and 15 replaced by "100" at 15 first
      // leaves offset 4 still valid.
      foreach (Tuple<int, IDynamicSqlParameter> tuple in AllParameterEntries(parameters))
      {
        // Replace only searches the Name.Length characters starting at the offset, so just that
        // one occurrence changes.
        queryBuilder = queryBuilder.Replace(tuple.Item2.Name, tuple.Item2.Text, tuple.Item1, tuple.Item2.Name.Length);
      }

      return queryBuilder.ToString();
    }

    public (bool execute, bool reset) EditParameters(IDataParameterCollection parameters)
    {
      var (dialogResult, doReset) = ParametersEditorForm.Show(parameters);
      // execute is true only when the dialog closes with OK; the reset flag is passed through as
      // returned.
      return (dialogResult == DialogResult.OK, doReset);
    }

    public IReadOnlyDictionary<string, IDynamicSqlParameter> GetParameters(string query, IServerInformation serverInfo)
    {
      TokenStream tokenStream = new TokenStream(_container.Resolve<ITokenSourceProvider>().GetTokens(query, true));
      // The parser runs on the same token stream that the loop below then scans.
      ServiceManager.GetService<ILanguageService>().Resolve<ISqlParser>(serverInfo, tokenStream).Parse(null, new ParseOptions(ParseRequest.TokenStream));

      int colonSymbolCode = _syntaxSchema.GetTokenNumber(":");

      SqlToken previousToken = null;
      var parameters = new SortedList<string, IDynamicSqlParameter>();
      foreach (var token in tokenStream)
      {
        // A token already typed as a parameter carries its full name and its own offset.
        if (token.Type == ParameterTokenType)
        {
          AddParameter(parameters, token.Text, tokenStream.GetOffset(token.TextSpan.Start));
        }
        else if (token.RealType == ParameterTokenType && previousToken != null && previousToken.Type == colonSymbolCode)
        {
          AddParameter(parameters, ":" + token.Text, tokenStream.GetOffset(previousToken.TextSpan.Start));
        }
        previousToken = token;
      }

      return parameters;
    }

    private void AddParameter(SortedList<string, IDynamicSqlParameter> parameters, string name, int offset)
    {
      // Repeated names share one parameter object, which collects every offset where the name
      // occurs.
      if (!parameters.TryGetValue(name, out var parameter))
      {
        parameter = CreateParameter(name);
        parameters.Add(name, parameter);
      }
      parameter.AddEntry(offset);
    }

    private IDynamicSqlParameter CreateParameter(string name)
    {
      return _container.Resolve<IDynamicSqlParameter>(name);
    }

    private IEnumerable<Tuple<int, IDynamicSqlParameter>> AllParameterEntries(IDataParameterCollection parameters)
    {
      List<Tuple<int, IDynamicSqlParameter>> tuples = new List<Tuple<int, IDynamicSqlParameter>>();

      foreach (var item in parameters)
      {
        // Items that are ignored or are not IDynamicSqlParameter contribute no entries.
        if (item is IDynamicSqlParameter param && !param.Ignored)
        {
          foreach (int entry in param.Entries)
            tuples.Add(new Tuple<int, IDynamicSqlParameter>(entry, param));
        }
      }

      return tuples.OrderByDescending(i => i.Item1);
    }
  }
}
