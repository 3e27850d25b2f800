using System;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's language service (IDbLanguageService of its container), which the SQL document asks for its
  /// editor source. No file holds a MySQL lexer or parser, so it is SQL Server's service (its editor source and
  /// colours, statements split at GO lines for Execute Current) under MySQL's id and with MySQL's back-quoted names;
  /// Execute hands the whole text to the executor, whose script splits it at MySQL's delimiter.
  /// </summary>
  public class MySqlLanguageService : Devart.SytaTor.SqlServer.SqlServerLanguageService, Devart.Shell.LanguageService.ILanguageService
  {
    private readonly MySqlNameConverter nameConverter = new MySqlNameConverter();

    public new Guid Id
    {
      get { return Devart.Shell.Constants.MySqlProviderId; }
    }

    public override ISchemaObjectNameConverter NameConverter
    {
      get { return this.nameConverter; }
    }
  }
}
