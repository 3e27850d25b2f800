/*
 * Turns the stored CREATE source of a routine, trigger or view into an ALTER script for the smart
 * tag. Each definition is tokenized, the object name following the type keyword is replaced by a
 * freshly generated, schema-qualified name, and the token at the recorded offset is swapped for
 * ALTER. The converted definitions are joined with blank lines and GO. The caret ends up just
 * after the first definition's name. The class also adjusts column qualification and excludes
 * timestamp columns.
 */
using System;
using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.SqlServer;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.SqlServer;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.SmartTag;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
  internal class SqlSmartTagTextGenerator : SmartTagTextGenerator
  {
    public SqlSmartTagTextGenerator(Devart.Shell.IIocContainer container,
      Devart.Shell.IStringListEx lines, IZalbeLiaEnvironmentDescriptor environment)
      : base(container, lines, environment)
    {
    }

    private const string ColumnRowguidcolTag = "ROWGUIDCOL";

    private const string AlterText = "ALTER";
    private const string SkipLine = "\r\n\r\n";
    private const string GoText = "GO";

    /// <summary>
    /// Returns null when the text is blank or when no name tokens follow the object-type keyword.
    /// </summary>
    private CompletionResult GenerateAlterText(string createText, IDeclaration declaration)
    {
      var originalText = createText.Trim();

      if (string.IsNullOrEmpty(originalText))
        return null;

      var tokenizer = Container.Resolve<ITokenSourceProvider>().GetTokens(originalText, true);

      int caretPosition = - 1;
      int declarationStartIndex = -1;
      int declarationEndIndex = -1;
      var skipName = false;

      while (tokenizer.NextToken())
      {
        var type = tokenizer.CurrentToken.Type;
        // Records where the six characters of CREATE are later replaced by ALTER.
        if (type == 393)
        {
          caretPosition = tokenizer.TextSource.GetOffset(((IToken)tokenizer.CurrentToken).Start);
        }
        else if (IsObjectTypeKeyword(declaration.Type, type))
        {
          skipName = true;
        }
        else if (skipName)
        {
          // Name tokens start right after the keyword; identifiers and strings extend the end, and
          // any token other than a qualifier separator ends the scan.
          if (declarationStartIndex < 0)
            declarationStartIndex = tokenizer.TextSource.GetOffset(((IToken)tokenizer.CurrentToken).Start);

          if (SqlServerSyntaxSchema.Instance.IsIdentifier(type, true) || TokenInfo.IsString(type))
            declarationEndIndex = tokenizer.TextSource.GetOffset(((IToken)tokenizer.CurrentToken).End);
          else if (type != 60) //schema or server name qualifier
            break;
        }
      }

      if (declarationStartIndex < 0 || declarationEndIndex < 0)
        return null;

      // The name is replaced before the keyword; because the keyword comes earlier in the text,
      // its recorded offset stays valid after the name changes length.
      var removeCount = declarationEndIndex - declarationStartIndex;

      string newName = string.Empty;

      var parent = declaration.Parent;
      var nameGenerationSettings = new GenerationSettings();
      string objName = NameGenerator.Generate((ICompletionItem)declaration, nameGenerationSettings).Text;

      if (parent != null && parent.Type == DeclarationType.Schema)
      {
        string schemaName = NameGenerator.Generate((ICompletionItem)parent, nameGenerationSettings).Text;
        newName = nameConverter.Build(schemaName, objName);
      }
      else
      {
        newName = nameConverter.Validate(objName, ValidateOptions.TrimSpaces | ValidateOptions.NormalizeSpaces);
      }

      // The caret is the old name end, shifted by the name's length change and by the one
      // character lost from CREATE to ALTER. For example, end 20 with removeCount 6 and a new name
      // of 9 characters gives 20 + 3 - 1 = 22.
      return new CompletionResult(originalText.Remove(declarationStartIndex, removeCount).Insert(declarationStartIndex, newName)
        .Remove(caretPosition, "CREATE".Length).Insert(caretPosition, AlterText),
        declarationEndIndex - (removeCount - newName.Length) - ("CREATE".Length - AlterText.Length));
    }

    /// <summary>
    /// Maps a declaration type to the token type(s) of its keyword; any other declaration type
    /// returns false, so no ALTER text is produced for it.
    /// </summary>
    private bool IsObjectTypeKeyword(BitSet type, int token)
    {
      if (type == DeclarationType.Function || type == DeclarationType.TableValuedFunction)
      {
        return token == 854;
      }
      if (type == DeclarationType.Procedure)
      {
        return token == 1269 || token == 1267;
      }
      if (type == DeclarationType.Trigger)
      {
        return token == 1638;
      }
      if (type == DeclarationType.View)
      {
        return token == 1710;
      }

      return false;
    }

    /// <summary>
    /// Works only for request type 4 and only for declarations that carry a SourceText array.
    /// Definitions that fail to convert are skipped, and null is returned when none converts.
    /// </summary>
    protected override CompletionResult GenerateSourceText(int type, IDeclaration declaration, EntireContext contextInfo)
    {
      string[] definitions = null;

      if (type != 4 || declaration == null || !declaration.Properties.IsPropertySupported("SourceText") ||
          (definitions = declaration.Properties.GetProperty<string[]>("SourceText")) == null)
        return null;

      var strb = new System.Text.StringBuilder();
      int caretPosition = 0;

      for (int i = 0; i < definitions.Length; i++)
      {
        var res = GenerateAlterText(definitions[i], declaration);
        if (res != null)
        {
          // The caret comes only from the first definition that converts, which starts at
          // offset 0.
          if (strb.Length == 0)
            caretPosition = res.CaretOffset ;
          else
            strb.Append(SkipLine);
          strb.Append(res.Text);
          strb.Append(SkipLine);
          strb.Append(GoText);
        }
      }

      var s = strb.ToString();
      if (string.IsNullOrEmpty(s))
      {
        return null;
      }
      return new CompletionResult(s.ToString(), caretPosition);
    }

    /// <summary>
    /// Two entered name parts request table qualification; any other count defers to the base.
    /// </summary>
    protected override QualificationType GetColumnQualificationType(int enteredNameParts)
    {
      return enteredNameParts == 2 ? QualificationType.AppendTable : base.GetColumnQualificationType(enteredNameParts);
    }

    private string GetCurrentDateTime(string dataType)
    {
      return DateTimeHelper.GetNowDateTime(dataType);
    }

    /// <summary>
    /// Columns without data type information, and timestamp columns (compared case-insensitively),
    /// are excluded before the base check runs.
    /// </summary>
    protected override bool IsColumnAllowed(ColumnDeclaration column)
    {
      var ok = column.DataTypeInfo != null && !column.DataTypeInfo.Name.Equals("timestamp", StringComparison.InvariantCultureIgnoreCase);
      return ok && base.IsColumnAllowed(column);
    }
  }
}
