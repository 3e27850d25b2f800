/*
 * Sets up a CodeContext for column values from three DeclarationType sets, the first being
 * columns, built-in functions and system variables. It also excludes function keywords and turns
 * on the ParameterInfoAllowed property.
 */
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class ColumnValueContext : CodeContext
  {
    public ColumnValueContext(CodeContexts cc)
      : base(cc, DeclarationType.Column | DeclarationType.BuiltInFunction | DeclarationType.SystemVariable, DeclarationType.Database | DeclarationType.Schema | DeclarationType.Table | DeclarationType.Variable | DeclarationType.Parameter, DeclarationType.Table | DeclarationType.Variable | DeclarationType.Parameter, KeywordFilter.ExcludeFunction) => SetProperty("ParameterInfoAllowed", true);
  }
}
