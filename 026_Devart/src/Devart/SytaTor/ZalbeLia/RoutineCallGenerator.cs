/*
 * Builds the text inserted when a completion item is chosen, adding call parentheses for routines.
 * Generate decides whether an item is a callable declaration and parentheses are enabled. Callable
 * items pass through GenerateCall, which builds the name, the parentheses and an alias.
 * GenerateParameterizedCall then formats that text, places the caret and attaches completion
 * policies for the '(' and ')' keys. All other items fall back to the name generator.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using Devart;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using CompletionPolicies;

namespace Devart.SytaTor.ZalbeLia
{
    public class RoutineCallGenerator : ICompletionTextGenerator
    {
        private NameGenerator _nameGenerator;
        private ICodeFormatter _formatter;
        private ZalbeLiaOptionGroup _config;

        public RoutineCallGenerator(IIocContainer container, NameGenerator nameGenerator, ICodeFormatter formatter)
        {
            _nameGenerator = nameGenerator;
            _formatter = formatter;

            _config = container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
        }

        /// <summary>
        /// A synonym is judged by the type it refers to, and a function marked NoArguments is never
        /// treated as callable.
        /// </summary>
        private bool IsCallable(IDeclaration decl)
        {
            var type = decl.Type;
            if (type == DeclarationType.Synonym)
            {
                var refDecl = decl as ReferenceDeclaration;
                if (refDecl != null)
                    type = refDecl.ReferencedType;
            }

            var fd = decl as FunctionDeclaration;

            // The type is a flag set, so any overlap with the function or procedure bits makes the
            // declaration callable.
            return (fd == null || !fd.NoArguments) && ((type & (DeclarationType.Functions | DeclarationType.Procedures)) != DeclarationType.None);
        }

        private ICodeContext GetCodeContext(GenerationSettings settings)
        {
            return settings.GetValueOrDefault<ICodeContext>("CodeContext");
        }

        private IMemberListContext GetSyntaxContext(GenerationSettings settings)
        {
            return settings.GetValueOrDefault<ISyntaxContext>("SyntaxContext") as IMemberListContext;
        }

        /// <summary>
        /// Parentheses require the option to be enabled. When there is no code context they are
        /// always added; otherwise auto-parentheses must not be suppressed and parameter info must
        /// be allowed.
        /// </summary>
        private bool ShouldGenerateParameters(GenerationSettings settings)
        {
            if (!_config.EnableInsertingParentheses)
                return false;

            var ctx = GetCodeContext(settings);
            return ctx == null || !ZalbeLiaExtensionUtils.GetFlag(ctx, "AutoParenthesesSuppressed") && ZalbeLiaExtensionUtils.GetFlag(ctx, "ParameterInfoAllowed");
        }

        private InsertItemMode GetInsertMode(GenerationSettings settings)
        {
            return settings.GetValueOrDefault<InsertItemMode>("InsertMode");
        }

        private char GetCharData(GenerationSettings settings)
        {
            return settings.GetValueOrDefault<char>("CharData");
        }

        private bool IsParenthesesTyped(GenerationSettings settings)
        {
            return GetInsertMode(settings) == InsertItemMode.CharTyping && GetCharData(settings) == '(';
        }

        private bool IsClosingParenthesesTyped(GenerationSettings settings)
        {
            return GetInsertMode(settings) == InsertItemMode.CharTyping && GetCharData(settings) == ')';
        }

        /// <summary>
        /// Policies apply to non-typing insertions and to insertions triggered by typing '(';
        /// typing any other character skips them.
        /// </summary>
        private bool IsParenthesesPolicyNeeded(GenerationSettings settings)
        {
            return GetInsertMode(settings) != InsertItemMode.CharTyping || IsParenthesesTyped(settings);
        }

        private bool HasParameters(IDeclaration decl)
        {
            var compositeDecl = decl as ICompositeDeclaration;
            if (compositeDecl != null)
            {
                var parameters = compositeDecl.Members.GetMembersByMask(DeclarationType.Parameters);
                return parameters != null && parameters.Count > 0;
            }

            return false;
        }

        private AliasedResult GenerateCall(Declaration declaration, GenerationSettings settings)
        {
            // The alias flag is read and then cleared in the shared settings so the name generator
            // emits the bare name; the alias is generated separately below, after the parentheses.
            var genAlias = settings.GetValueOrDefault<bool>("GenerateAlias");
            settings["GenerateAlias"] = false;
            
            var funcText = _nameGenerator.Generate(declaration, settings).Text;
            var caretOffset = funcText.Length;
            
            var func = declaration as FunctionDeclaration;
            var syntaxCtx = GetSyntaxContext(settings);
            
            if (func == null || !func.SkipParenthesesGeneration)
            {
                // Parentheses are skipped when the next word is already "(". For the name "Foo",
                // the text becomes "Foo()" and caretOffset goes from 3 to 4, between the
                // parentheses.
                if (syntaxCtx == null || syntaxCtx.NextWord != "(")
                {
                    funcText = string.Format("{0}{1}{2}", funcText, '(', ')');
                    caretOffset++;
                }
            }

            var alias = string.Empty;
            if (genAlias)
            {
                var aliasedName = (AliasedResult)_nameGenerator.GetAliasGenerator().Generate(declaration, settings);

                alias = aliasedName.Alias;

                // The alias text is appended after a space, following the parentheses, for example
                // "Foo() f".
                if (!string.IsNullOrEmpty(aliasedName.Text))
                    funcText = string.Format("{0} {1}", funcText, aliasedName.Text);
            }

            return new AliasedResult(funcText, alias, caretOffset);
        }

        private RoutineCallResult GenerateParameterizedCall(Declaration declaration, GenerationSettings settings)
        {
            var call = GenerateCall(declaration, settings);

            var formatSettings = new CodeFormatterSettings(StartParseRule.SqlStatement);

            var policyNeeded = IsParenthesesPolicyNeeded(settings);
            var showParameters = HasParameters(declaration) && policyNeeded;
            if (showParameters)
            {
                // When parameters are shown, the caret offset is traced through formatting so it
                // still lands inside the parentheses after the formatter changes the text.
                formatSettings.CaretPosition = new Point(call.CaretOffset, 0);
                formatSettings.TraceCaretPosition = true;
            }

            // The caret is at the traced position when parameters are shown, and otherwise at the
            // end of the formatted text.
            formatSettings.SkipFormatCase = true;
            var result = _formatter.FormatText(call.Text, null, formatSettings);

            var genParams = new RoutineCallResult(
                result,
                call.Alias,
                showParameters ? formatSettings.CaretPosition.X : result.Length
            )
            {
                ShowParameters = showParameters,
                CancelInput = IsParenthesesTyped(settings) || IsClosingParenthesesTyped(settings)
            };

            if (policyNeeded)
            {
                genParams.Policies = new List<CompletionPolicy>();

                // '(' is suppressed unless the user typed it. ')' prefers the alternative mode
                // while parameters are shown, and otherwise prefers closing.
                if (!IsParenthesesTyped(settings))
                    genParams.Policies.Add(new CompletionPolicy('(', PolicyKind.CharPolicyMode.Supress));

                genParams.Policies.Add(new CompletionPolicy(')', showParameters ? PolicyKind.CharPolicyMode.PreferAlt : PolicyKind.CharPolicyMode.PreferClose));
            }

            return genParams;
        }

        public CompletionResult Generate(ICompletionItem item, GenerationSettings settings)
        {
            var decl = item as Declaration;
            if (decl != null && IsCallable(decl) && ShouldGenerateParameters(settings))
                return GenerateParameterizedCall(decl, settings);

            return _nameGenerator.Generate(item, settings);
        }

        public string GenerateSimpleName(ICompletionItem item)
        {
            return _nameGenerator.GenerateSimpleName(item);
        }
    }
}
