/*
 * Produces SQL Server text for smart-tag completions. For category 4, GenerateSourceText takes the
 * target's SourceText entries and has GenerateAlterText rewrite each one. The keyword span is
 * replaced by ALTER or CREATE OR ALTER, and the object name is replaced by a freshly generated
 * qualified name. The batches are joined with GO, and the caret position of the first batch is
 * kept. Other overrides force full column qualification for category 2, quote date/time parameter
 * defaults, and exclude timestamp columns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;

namespace o9CP
{
    internal class SqlServerSmartTagTextGenerator : SmartTagTextGenerator
    {
        public SqlServerSmartTagTextGenerator(IIocContainer container, global::Devart.SytaTor.IZalbeLiaWindowHost host) : base(container, host)
        {
        }

        /// <summary>
        /// Scans the trimmed text's tokens once. The latest token of type 447 records n, and the
        /// first object keyword for the target's type records num. After that keyword, the next
        /// token's start is n2. Identifier and string tokens move num2 to their end, type 67 tokens
        /// are passed over, and any other token ends the name. Empty text returns null.
        /// </summary>
        private CompletionResult GenerateAlterText(string originalText, global::Devart.SytaTor.DeclarationRepository.IDeclaration target, bool createOrAlter)
        {
            string text = originalText.Trim();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            SqlSyntaxSchema sqlSyntaxSchema = (SqlSyntaxSchema)base.Container.Resolve<ISyntaxSchema>(new object[0]);
            ISqlTokenSource tokens = base.Container.Resolve<ITokenSourceProvider>(new object[0]).GetTokens(text, true);
            int n = -1;
            int num = -1;
            int n2 = -1;
            int num2 = -1;
            bool flag = false;
            while (tokens.NextToken())
            {
                int type = tokens.CurrentToken.Type;
                if (type == 447)
                {
                    n = tokens.TextSource.GetOffset(tokens.CurrentToken.Start);
                }
                else if (this.IsObjectKeyword(target.Type, type))
                {
                    flag = true;
                    if (num == -1)
                    {
                        num = tokens.TextSource.GetOffset(tokens.CurrentToken.Start);
                    }
                }
                else if (flag)
                {
                    if (n2 < 0)
                    {
                        n2 = tokens.TextSource.GetOffset(tokens.CurrentToken.Start);
                    }
                    if (sqlSyntaxSchema.IsIdentifier(type, true) || TokenInfo.IsString(type))
                    {
                        num2 = tokens.TextSource.GetOffset(tokens.CurrentToken.End);
                    }
                    else if (type != 67)
                    {
                        break;
                    }
                }
            }
            // With no token after the object keyword, or no identifier or string in the name,
            // there is nothing to replace, so the entry is skipped.
            if (n2 < 0 || num2 < 0)
            {
                return null;
            }
            int num3 = num2 - n2;
            string text2 = string.Empty;
            global::Devart.SytaTor.DeclarationRepository.IDeclaration parent = target.Parent;
            GenerationSettings settings = new GenerationSettings();
            // The new name is generated with default settings. A schema child is rebuilt as a
            // fully qualified name from the generated schema and object names, and anything else
            // is validated with keyword quoting.
            string text3 = base.NameGenerator.Generate(target, settings).Text;
            if (parent != null && parent.Type == DeclarationType.Schema)
            {
                string text4 = base.NameGenerator.Generate(parent, settings).Text;
                text2 = nameConverter.Build(SchemaObjectNameFormat.FullyQualified, new string[]
                {
                    text4,
                    text3
                });
            }
            else
            {
                text2 = nameConverter.Validate(text3, ValidateOptions.BreakOutOnDot | ValidateOptions.QuoteKeywords);
            }
            // The name span is replaced before the keyword span, so n and num stay valid while
            // they lie before it. The caret ends up after the new name: for example, num2=20,
            // num3=1 and a nine-character name give 28, then subtracting (6 - keyword length)
            // gives 27 for ALTER and 37 for CREATE OR ALTER.
            return new CompletionResult(text.Remove(n2, num3).Insert(n2, text2).Remove(n, num - n).Insert(n, (createOrAlter ? "CREATE OR ALTER" : "ALTER") + " "), num2 - (num3 - text2.Length) - (6 - (createOrAlter ? "CREATE OR ALTER" : "ALTER").Length));
        }

        /// <summary>
        /// Functions of both kinds match one token type, procedures match two, and triggers and
        /// views one each. Any other target type matches nothing, which makes GenerateAlterText
        /// return null.
        /// </summary>
        private bool IsObjectKeyword(BitSet targetType, int tt)
        {
            if (targetType == DeclarationType.Function || targetType == DeclarationType.TableValuedFunction)
            {
                return tt == 937;
            }
            if (targetType == DeclarationType.Procedure)
            {
                return tt == 1411 || tt == 1409;
            }
            return targetType == DeclarationType.Trigger ? tt == 1812 : targetType == DeclarationType.View && tt == 1888;
        }

        protected override CompletionResult GenerateSourceText(int completionCategory, global::Devart.SytaTor.DeclarationRepository.IDeclaration target, EntireContext entireContext)
        {
            string[] array = null;
            // Text is produced only for category 4, with a target that supports SourceText and
            // holds a non-null array for it.
            if (completionCategory != 4 || target == null || !target.Properties.IsPropertySupported("SourceText") || (array = target.Properties.GetProperty<string[]>("SourceText")) == null)
            {
                return null;
            }
            StringBuilder stringBuilder = new StringBuilder();
            // CreateOrAlter in the code context chooses between CREATE OR ALTER and ALTER for
            // every entry.
            bool property = entireContext.CodeContext.GetProperty<bool>("CreateOrAlter");
            int length = 0;
            for (int i = 0; i < array.Length; i++)
            {
                CompletionResult completionResult = this.GenerateAlterText(array[i], target, property);
                if (completionResult != null)
                {
                    // The caret comes from the first entry that succeeds. That batch starts the
                    // text, so its offset needs no shift.
                    if (stringBuilder.Length == 0)
                    {
                        length = completionResult.CaretOffset;
                    }
                    else
                    {
                        // Each batch is followed by a blank line and GO, and a further blank line
                        // separates it from the next batch.
                        stringBuilder.Append("\r\n\r\n");
                    }
                    stringBuilder.Append(completionResult.Text);
                    stringBuilder.Append("\r\n\r\n");
                    stringBuilder.Append("GO");
                }
            }
            string text = stringBuilder.ToString();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            return new CompletionResult(text.ToString(), length);
        }

        protected override QualificationType GetColumnQualificationType(int completionCategory)
        {
            if (completionCategory != 2)
            {
                return base.GetColumnQualificationType(completionCategory);
            }
            // Category 2 always gets fully qualified columns. Other categories use the base rule.
            return QualificationType.Full;
        }

        private string GetDateTimeDefaultValue(string text)
        {
            return K9Sk.n9Sn(text);
        }

        protected override string GetParamDefaultValue(TypedDeclaration param)
        {
            // Date/time parameters get GetDateTimeDefaultValue's text for the type name, wrapped
            // in single quotes.
            if (((DataTypeInfo)param.DataTypeInfo).IsDateTimeType)
            {
                return string.Format(CultureInfo.InvariantCulture, "'{0}'", this.GetDateTimeDefaultValue(param.DataTypeInfo.Name));
            }
            return base.GetParamDefaultValue(param);
        }

        protected override bool IsColumnAllowed(global::Devart.SytaTor.DeclarationRepository.IDeclaration declaration)
        {
            // Timestamp columns are excluded before the base check runs.
            return !this.IsTimestampColumn(declaration) && base.IsColumnAllowed(declaration);
        }

        private bool IsTimestampColumn(global::Devart.SytaTor.DeclarationRepository.IDeclaration declaration)
        {
            ITypedDeclaration typedDeclaration = declaration as ITypedDeclaration;
            // The type name is compared case-insensitively. A declaration that is not typed, or
            // that has no data type info, is not treated as timestamp.
            return typedDeclaration != null && "timestamp".Equals((typedDeclaration != null) ? typedDeclaration.DataTypeInfo?.Name : null, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
