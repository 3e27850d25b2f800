/*
 * Builds the text pieces of a parameter-info tooltip: a signature line with the active parameter
 * wrapped in <b> tags, a returns clause, and plain or italic-bold descriptions. GetDeclarationText
 * drives RenderParameters, which calls RenderParameter once per item. The other public methods
 * read declaration or view-model data independently, and all public ones are virtual so a subclass
 * can replace a single piece.
 */
using System.Collections.Generic;
using System.Text;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
	public class ParameterInfoContentGenerator : IParameterInfoContentGenerator
	{
		public ParameterInfoContentGenerator()
		{}

		public virtual string GetReturnText(IDeclaration declaration)
		{
			string returnType;
			// Table-valued functions always read "table"; other declarations get a return type
			// only when they are a FunctionDeclaration with type info, and anything else yields an
			// empty string.
			if (declaration.Type == DeclarationType.TableValuedFunction)
				returnType = "table";
			else
				returnType = (declaration as FunctionDeclaration)?.DataTypeInfo?.GetTypeString(null);
			if (!string.IsNullOrEmpty(returnType))
				return "returns " + returnType;

			return string.Empty;
		}

		void RenderParameter(StringBuilder sb, ParameterViewModel parameter, int index, int parameterIndex)
		{
			if (index > 0)
				sb.Append(", ");

			// Only the parameter whose position equals parameterIndex is bolded. For example, with
			// parameterIndex 1 the list (a int, b int) renders as "a int, <b>b int</b>"; an index
			// outside the list bolds nothing.
			string format = (index == parameterIndex) ? "<b>{0}{1}</b>" : "{0}{1}";
			sb.AppendFormat(format, parameter.Name, (!string.IsNullOrEmpty(parameter.TypeString)) ? string.Format(" {0}", parameter.TypeString) : string.Empty);
		}

		void RenderParameters(StringBuilder sb, IList<ParameterViewModel> parameters, int parameterIndex)
		{
			sb.Append("(");
			// A null or empty list still renders "()" because both parentheses are appended
			// outside this check.
			if (parameters != null && parameters.Count > 0)
			{
				for (int i = 0; i < parameters.Count; ++i)
					RenderParameter(sb, parameters[i], i, parameterIndex);
			}
			sb.Append(")");
		}

		public virtual string GetDeclarationText(FunctionViewModel function, int parameterIndex)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("{0} {1}", function.TypeString, function.Name);
			RenderParameters(sb, function.Parameters, parameterIndex);
			if (!string.IsNullOrEmpty(function.ReturnsString))
				sb.Append(" " + function.ReturnsString);

			return sb.ToString();
		}

		public virtual string GetFunctionDescription(IDeclaration declaration)
		{
			var decl = declaration as Declaration;
			if (decl == null || string.IsNullOrEmpty(decl.Description))
				return string.Empty;

			return decl.Description;
		}

		public virtual string GetParameterDescription(IDeclaration parameter)
		{
			var desc = parameter.Description;
			if (!string.IsNullOrEmpty(desc))
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "<i><b>{0}:</b>{1}</i>", parameter.Name, desc);
			return string.Empty;
		}

		public virtual string GetParameterString(ITypedDeclaration parameter)
		{
			string type = parameter.DataTypeInfo?.GetTypeString(null);
			if (!string.IsNullOrEmpty(type))
				return parameter.Name + " " + type;
			return parameter.Name;
		}

		public virtual string GetParameterDescription(FunctionViewModel function, int parameterIndex)
		{
			if (function.Parameters == null || function.Parameters.Count == 0)
				return string.Empty;

			// An out-of-range index falls back to the first parameter rather than returning
			// nothing. For example, index 5 on a two-parameter function describes parameter 0.
			if (parameterIndex < 0 || parameterIndex >= function.Parameters.Count)
				parameterIndex = 0;

			var parameter = function.Parameters[parameterIndex];
			if (!string.IsNullOrEmpty(parameter.Description))
				return parameter.Description;

			return string.Empty;
		}
	}
}
