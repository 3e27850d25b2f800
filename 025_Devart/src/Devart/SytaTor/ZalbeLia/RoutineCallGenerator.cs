/*
 * Produces the inserted text for functions and procedures. When a declaration is a routine and
 * parentheses are allowed, GetCompletionInfoForRoutine appends "()" to the name from
 * NameGenerator, formats the result and returns a RoutineCallResult carrying the caret offset,
 * whether to show parameter info, whether to cancel the typed character, and per-character input
 * policies. Every other item, and a routine when parentheses are not allowed, is passed straight
 * to NameGenerator.
 */
#region

using System;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

#endregion

namespace Devart.SytaTor.ZalbeLia
{
    internal enum CharBehaviour
    {
        Block,
        MoveOver,
        DoNothing
    }

    internal class CharInputPolicy
    {
        public CharInputPolicy(char character, CharBehaviour behaviour)
        {
            Character = character;
            Behaviour = behaviour;
        }
        public char Character { get; private set; }
        public CharBehaviour Behaviour { get; private set; }
        public System.Drawing.Point Position { get; set; }
        public uint Version { get; set; }
    }
    /// <summary>
    /// CancelInput, ShowParameters and Policies are filled by GetCompletionInfoForRoutine; Policies
    /// stays null unless the caret is placed inside the parentheses.
    /// </summary>
    internal class RoutineCallResult : AliasedResult
    {
        public bool CancelInput;
        public bool ShowParameters;
        public List<CharInputPolicy> Policies;
        public RoutineCallResult(string text, string alias, int caretOffset)
            : base(text, alias, caretOffset)
        {
        }
    }

    public class RoutineCallGenerator : ICompletionTextGenerator
    {
        private const char LeftParenthesis = '(';
        private const char RightParentesis = ')';
        private NameGenerator nameGenerator;
        private ICodeFormatter formatter;
        private ZalbeLiaOptionGroup options;
        private IIocContainer container;

        public RoutineCallGenerator(IIocContainer container, NameGenerator nameGenerator, ICodeFormatter formatter)
        {
            this.nameGenerator = nameGenerator;
            this.formatter = formatter;
            this.container = container;
            // The cast uses as, so options is null when the factory's Options is not a
            // ZalbeLiaOptionGroup.
            options = container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
        }

        /// <summary>
        /// A synonym is judged by its referenced type, but the NoArguments check looks at the
        /// declaration itself; a FunctionDeclaration marked NoArguments is not treated as a
        /// routine.
        /// </summary>
        private bool IsRoutine(IDeclaration declaration)
        {
            BitSet type = declaration.Type;
            if (type == DeclarationType.Synonym)
            {
                ReferenceDeclaration synonym = declaration as ReferenceDeclaration;
                if (synonym != null)
                    type = synonym.ReferencedType;
            }
            FunctionDeclaration function = declaration as FunctionDeclaration;

            return (function == null || !function.NoArguments) && (type & (DeclarationType.Functions | DeclarationType.Procedures)) != DeclarationType.None;
        }

        private ICodeContext GetCodeContext(GenerationSettings settings)
        {
            return settings.GetValueOrDefault<ICodeContext>("CodeContext");
        }

        private IMemberListContext GetSyntaxContex(GenerationSettings settings)
        {
            return settings.GetValueOrDefault<ISyntaxContext>("SyntaxContext") as IMemberListContext;
        }

        /// <summary>
        /// The EnableInsertingParentheses option gates everything. With it on and no code context,
        /// parentheses are allowed; with a context, they also need ParameterInfoAllowed and no
        /// AutoParenthesesSuppressed flag.
        /// </summary>
        private bool ParenthesesAllowed(GenerationSettings settings)
        {
            if (!options.EnableInsertingParentheses)
                return false;

            ICodeContext context = GetCodeContext(settings);
            return context == null ||
                (!context.GetFlag("AutoParenthesesSuppressed") &&
                context.GetFlag("ParameterInfoAllowed"));
        }

        private InsertItemMode GetMode(GenerationSettings settings)
        {
            return settings.GetValueOrDefault<InsertItemMode>("InsertMode");
        }

        private char GetChar(GenerationSettings settings)
        {
            return settings.GetValueOrDefault<char>("CharData");
        }

        private bool IsLeftParenthesisTyping(GenerationSettings settings)
        {
            return GetMode(settings) == InsertItemMode.CharTyping && GetChar(settings) == LeftParenthesis;
        }

        private bool IsRightParenthesisTyping(GenerationSettings settings)
        {
            return GetMode(settings) == InsertItemMode.CharTyping && GetChar(settings) == RightParentesis;
        }

        /// <summary>
        /// True for any insert mode other than character typing, and for typing '(' itself; typing
        /// any other character, including ')', leaves the caret after the call.
        /// </summary>
        private bool SetCaretInsideParentheses(GenerationSettings settings)
        {
            return GetMode(settings) != InsertItemMode.CharTyping || IsLeftParenthesisTyping(settings);
        }

        /// <summary>
        /// Only composite declarations can report parameters; a null member list counts as none.
        /// </summary>
        private bool HasParameters(IDeclaration declaration)
        {
            ICompositeDeclaration composite = declaration as ICompositeDeclaration;
            if (composite != null)
            {
                IList<IDeclaration> parameters = composite.Members.GetMembersByMask(DeclarationType.Parameters);
                return parameters != null && parameters.Count > 0;
            }
            return false;
        }

        /// <summary>
        /// Turns off "GenerateAlias" in the shared settings object so the name comes back bare and
        /// the alias can follow the parentheses; the flag is not restored afterwards. The caret
        /// offset starts at the name length and moves one right when "()" is added, so GETDATE (7)
        /// becomes GETDATE() with the caret at 8, between the parentheses. No parentheses are added
        /// when the function skips them or the next word is already '('.
        /// </summary>
        private AliasedResult GenerateRoutineCall(Declaration declaration, GenerationSettings settings)
        {
            bool generateAlias = settings.GetValueOrDefault<bool>("GenerateAlias");
            settings["GenerateAlias"] = false;
            string text = nameGenerator.Generate(declaration, settings).Text;
            int caretPosition = text.Length;
            FunctionDeclaration function = declaration as FunctionDeclaration;
            IMemberListContext context = GetSyntaxContex(settings);


            if (function == null || !function.SkipParenthesesGeneration)
            {
                if(context == null || context.NextWord != LeftParenthesis.ToString())
                {
                    text = string.Format("{0}{1}{2}", text, LeftParenthesis, RightParentesis);
                    caretPosition++;
                }
            }

            string alias = string.Empty;
            if (generateAlias)
            {
                AliasedResult aliasResult = (AliasedResult)nameGenerator.AliasGenerator.Generate(declaration, settings);
                alias = aliasResult.Alias;
                // The alias text follows after a space, which leaves the caret offset before it.
                if (!string.IsNullOrEmpty(aliasResult.Text))
                {
                    text = string.Format("{0} {1}", text, aliasResult.Text);
                }
            }
            return new AliasedResult(text, alias, caretPosition);
        }


        /// <summary>
        /// Formats the text as a script without changing case. When the routine has parameters and
        /// the caret goes inside, the caret is handed to the formatter on row 0 for tracing, and
        /// its X after formatting becomes the offset; otherwise the caret goes to the end of the
        /// formatted text.
        /// </summary>
        private RoutineCallResult GetCompletionInfoForRoutine(Declaration declaration, GenerationSettings settings)
        {
            AliasedResult result = GenerateRoutineCall(declaration, settings);
            CodeFormatterSettings formatterSettings = new CodeFormatterSettings(container, StartParseRule.Script);
            bool moveInsideParentheses = SetCaretInsideParentheses(settings);
            bool tracePosition = HasParameters(declaration) && moveInsideParentheses;
            if (tracePosition)
            {
                formatterSettings.CaretPosition = new System.Drawing.Point(result.CaretOffset, 0);
                formatterSettings.TraceCaretPosition = true;
            }
            formatterSettings.SkipFormatCase = true;
            string text = formatter.FormatText(result.Text, null, formatterSettings);
            RoutineCallResult callResult = new RoutineCallResult(text, result.Alias, tracePosition ? formatterSettings.CaretPosition.X : text.Length);
            callResult.ShowParameters = tracePosition;
            // Typing '(' or ')' as the trigger cancels that keystroke.
            callResult.CancelInput = IsLeftParenthesisTyping(settings) || IsRightParenthesisTyping(settings);

            // '(' is blocked unless it was the trigger; ')' is moved over when parameters are
            // expected and otherwise left alone.
            if (moveInsideParentheses)
            {
                callResult.Policies = new List<CharInputPolicy>();
                if (!IsLeftParenthesisTyping(settings))
                {
                    callResult.Policies.Add(new CharInputPolicy(LeftParenthesis, CharBehaviour.Block));
                }
                callResult.Policies.Add(new CharInputPolicy(RightParentesis, tracePosition ? CharBehaviour.MoveOver : CharBehaviour.DoNothing));
            }
            return callResult;
        }

        #region ICompletionTextGenerator Members

        /// <summary>
        /// Routines with parentheses allowed go through GetCompletionInfoForRoutine; everything
        /// else, including items that are not a Declaration, is delegated to nameGenerator.
        /// </summary>
        public CompletionResult Generate(ICompletionItem item, GenerationSettings settings)
        {
            Declaration declaration = item as Declaration;
            if (declaration != null && IsRoutine(declaration) && ParenthesesAllowed(settings))
            {
                return GetCompletionInfoForRoutine(declaration, settings);
            }
            return nameGenerator.Generate(item, settings);
        }

        public string GenerateSimpleName(ICompletionItem item)
        {
            return nameGenerator.GenerateSimpleName(item);
        }
        #endregion
    }
}
