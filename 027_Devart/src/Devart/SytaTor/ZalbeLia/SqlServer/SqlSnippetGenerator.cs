/*
 * Supplies SQL Server values for predefined snippet macros. Date and time come from the current
 * clock; login, user, database and server come from the active connection; the caret macro and any
 * other ID go to the base. The constructor registers seven substitutions with their tooltips.
 */
using System.Collections.Generic;
using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlSnippetGenerator : SnippetGenerator
  {
    private const string Caret = "CARET";
    private const string Date = "DATE";
    private const string Time = "TIME";
    private const string Login = "LOGIN";
    private const string User = "USER";
    private const string Database = "DB";
    private const string Server = "SERVER";

    /// <summary>
    /// Field initializers run before the base constructor, so this list exists before any base call
    /// to InitPredefinedMacroses can replace it.
    /// </summary>
    private List<SnippetSubstitution> predefinedList = new List<SnippetSubstitution>();

    public SqlSnippetGenerator(Devart.Shell.IIocContainer container) : base(container)
    {
      predefinedList.Add(new SnippetSubstitution(Caret, ZalbeLiaSR.CursorTooltip));
      predefinedList.Add(new SnippetSubstitution(Date, ZalbeLiaSR.DateTooltip));
      predefinedList.Add(new SnippetSubstitution(Time, ZalbeLiaSR.TimeTooltip));
      predefinedList.Add(new SnippetSubstitution(Login, ZalbeLiaSR.LoginTooltip));
      predefinedList.Add(new SnippetSubstitution(User, ZalbeLiaSR.UserTooltip));
      predefinedList.Add(new SnippetSubstitution(Database, ZalbeLiaSR.DatabaseTooltip));
      predefinedList.Add(new SnippetSubstitution(Server, ZalbeLiaSR.ServerTooltip));
    }

    /// <summary>
    /// If the base calls this from its constructor, the derived constructor body runs afterwards,
    /// and the seven substitutions are then added to the base's list.
    /// </summary>
    protected override void InitPredefinedMacroses(List<SnippetSubstitution> predefinedMacroses)
    {
      predefinedList = predefinedMacroses; // the base's list, which its PredefinedMacroses gives
    }

    protected override string GetCurrentUser(IZalbeLiaEnvironmentDescriptor environment)
    {
      return GetConnectionProperty(environment, "CurrentUser");
    }

    /// <summary>
    /// Returns an empty string without connection support; otherwise returns the data source parsed
    /// from the connection string.
    /// </summary>
    protected override string GetServer(IZalbeLiaEnvironmentDescriptor environment)
    {
      var connSupport = GetConnectionSupport(environment);

      if (connSupport == null)
        return string.Empty;

      var connectionString = connSupport.ConnectionString;

      var parser = new SqlConnectionStringBuilder(connectionString);
      return parser.DataSource;
    }

    protected override string GetPredefinedMacroValue(SnippetMacros macros, IZalbeLiaEnvironmentDescriptor environment)
    {
      // The ID is uppercased, so matching ignores case; CARET has no case here and falls through
      // to the base.
      switch (macros.Id.ToUpper())
      {
        case Date:
          return DateTimeHelper.GetNowDateTimeShort("date");
        case Time:
          return DateTimeHelper.GetNowDateTimeShort("time");
        case Login:
          return GetConnectionProperty(environment, "CurrentLogin");
        case User:
          return GetConnectionProperty(environment, "CurrentUser");
        case Database:
          return GetDatabase(environment);
        case Server:
          return GetServer(environment);
        default:
          return base.GetPredefinedMacroValue(macros, environment); // a snippet's own literal: none
      }
    }

    /// <summary>
    /// Compares with the CARET ID, ignoring case under the invariant culture.
    /// </summary>
    protected bool IsCaretMacros(SnippetMacros macros)
    {
      return string.Equals(macros.Id, Caret, System.StringComparison.InvariantCultureIgnoreCase);
    }
  }
}
