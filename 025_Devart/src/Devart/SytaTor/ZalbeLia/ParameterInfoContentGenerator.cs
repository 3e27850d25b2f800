/*
 * Builds the text the parameter info popup shows for one routine: a signature line and two kinds
 * of description. GetDeclarationText writes the declaration's type through the injected renderer,
 * then its name. It then adds the parameter list with the current parameter wrapped in <b> tags,
 * and an optional return clause from GetReturnText. GetFunctionDescription returns the
 * declaration's own description, and GetParameterDescription returns an italic name-and-text line
 * for one parameter. Both signature and parameter description take the composite declaration's
 * members filtered by the Parameter and CursorParameter masks, so the same index picks out the
 * same parameter in each.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class ParameterInfoContentGenerator
    {
        /// <summary>
        /// Used only to turn the declaration's Type into the leading text of the signature.
        /// </summary>
        IDeclarationRenderer renderer;

        public ParameterInfoContentGenerator(IDeclarationRenderer renderer)
        {
            this.renderer = renderer;
        }

        /// <summary>
        /// Non-empty only for a FunctionDeclaration whose type info gives a non-empty type string;
        /// if GetTypeString returned "INT" the result would be "returns INT". The assignment inside
        /// the condition runs only after the two null checks pass.
        /// </summary>
        protected virtual string GetReturnText(IDeclaration declaration)
        {
            FunctionDeclaration functionDeclaration = declaration as FunctionDeclaration;
            string dataTypeText = null;
            if (functionDeclaration != null && functionDeclaration.DataTypeInfo != null &&
                (!String.IsNullOrEmpty(dataTypeText = functionDeclaration.DataTypeInfo.GetTypeString(null))))
                return "returns " + dataTypeText;

            return String.Empty;
        }

        /// <summary>
        /// The separator goes before every parameter except the first; with parameters a INT and b
        /// VARCHAR and currentIndex 1 the output is "a INT, &lt;b&gt;b VARCHAR&lt;/b&gt;". An empty
        /// type string drops the type together with its leading space.
        /// </summary>
        private void FormatParameter(StringBuilder builder, TypedDeclaration parameter, int index, int currentIndex)
        {
            if (index > 0)
                builder.Append(", ");

            string formatStr = index == currentIndex ? "<b>{0}{1}</b>" : "{0}{1}";
            string typeString = parameter.DataTypeInfo != null ? parameter.DataTypeInfo.GetTypeString(null) : String.Empty;
            builder.AppendFormat(formatStr, parameter.Name, !String.IsNullOrEmpty(typeString) ? String.Format(" {0}", typeString) : String.Empty);
        }

        private void FormatParameters(StringBuilder builder, IList<IDeclaration> parameters, int parameterIndex)
        {
            builder.Append("(");
            // A null or empty list still produces "()".
            if (parameters != null && parameters.Count > 0)
                for (int i = 0; i < parameters.Count; ++i)
                    FormatParameter(builder, (TypedDeclaration)parameters[i], i, parameterIndex);
            builder.Append(")");
        }

        /// <summary>
        /// Non-composite declarations give an empty string because parameters come from members; an
        /// out-of-range parameterIndex such as -1 simply bolds nothing here.
        /// </summary>
        public virtual string GetDeclarationText(IDeclaration declaration, int parameterIndex)
        {
            ICompositeDeclaration compositeDeclaration = declaration as ICompositeDeclaration;
            if (compositeDeclaration == null)
                return String.Empty;

            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("{0} {1}", renderer.GetTypeString(declaration.Type, true), declaration.Name);

            IList<IDeclaration> parameters = compositeDeclaration.Members.GetMembersByMask(DeclarationType.Parameter | DeclarationType.CursorParameter);
            FormatParameters(builder, parameters, parameterIndex);

            string returnText = this.GetReturnText(declaration);
            // The space is added only when there is a return clause, so procedures end at the
            // closing parenthesis.
            if (!String.IsNullOrEmpty(returnText))
                builder.Append(" " + returnText);

            return builder.ToString();
        }

        public virtual string GetFunctionDescription(IDeclaration declaration)
        {
            // Falls back to an empty string when the declaration is not a Declaration or has no
            // description.
            Declaration item = declaration as Declaration;
            if (item != null && !String.IsNullOrEmpty(item.Description))
                return item.Description;

            return String.Empty;
        }

        public virtual string GetParameterDescription(IDeclaration declaration, int parameterIndex)
        {
            ICompositeDeclaration compositeDeclaration = declaration as ICompositeDeclaration;
            if (compositeDeclaration == null)
                return String.Empty;

            IList<IDeclaration> parameters = compositeDeclaration.Members.GetMembersByMask(DeclarationType.Parameter | DeclarationType.CursorParameter);
            if (parameters == null || parameters.Count == 0)
                return String.Empty;
            // Unlike the signature, an out-of-range index here, including -1, falls back to the
            // first parameter's description.
            if (parameterIndex < 0 || parameterIndex >= parameters.Count)
                parameterIndex = 0;
            TypedDeclaration currentParameter = parameters[parameterIndex] as TypedDeclaration;
            string description = currentParameter.Description;
            if (!String.IsNullOrEmpty(description))
                return String.Format(CultureInfo.InvariantCulture, "<i><b>{0}:</b>{1}</i>", currentParameter.Name, description);
                
            return String.Empty;
        }
    }
}
