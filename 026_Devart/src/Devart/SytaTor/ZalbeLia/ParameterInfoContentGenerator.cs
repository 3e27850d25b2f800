/*
 * Builds the parts of a parameter-info tooltip for a declaration: a signature line, the function
 * description and the active parameter's description. GetDeclarationText writes the rendered type
 * and the name. It then writes the parameter list through AppendParamsInfo and AppendParamInfo,
 * bolding the parameter at the given index. Last, it adds the "returns" text from GetReturnText.
 * Parameters are the composite's members that match Parameter or CursorParameter. A declaration
 * that is not composite yields an empty string from the signature and parameter methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor;


namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Provides text for parameters info help.
	/// </summary>
	public class ParameterInfoContentGenerator
	{
		#region Fields
		/// <summary>
		/// Used only to render the declaration's own type at the start of the signature.
		/// </summary>
		private IDeclarationRenderer renderer;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the 
		/// <see cref="ParameterInfoContentGenerator"/> class.
		/// </summary>
		public ParameterInfoContentGenerator(IDeclarationRenderer renderer)
		{
			this.renderer = renderer;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Gives "returns " plus the type string only for a FunctionDeclaration whose DataTypeInfo
		/// yields a non-empty string. In any other case it returns empty, and GetDeclarationText
		/// then adds nothing.
		/// </summary>
		protected virtual string GetReturnText(IDeclaration declaration)
		{
			FunctionDeclaration func = declaration as FunctionDeclaration;
			string typeStr = null;
			if (func != null && func.DataTypeInfo != null)
			{
				if (!string.IsNullOrEmpty(
				  typeStr =
				   func.DataTypeInfo.GetTypeString(null)
				  ))
				{
					return "returns " + typeStr;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Writes a parameter name, followed by a space and its type when the type string is
		/// non-empty; every parameter after the first is preceded by ", ". For example, index 1 of
		/// (a INT, b VARCHAR) with activeIndex 1 writes ", &lt;b&gt;b VARCHAR&lt;/b&gt;".
		/// </summary>
		private void AppendParamInfo(
			StringBuilder target, TypedDeclaration item, int currentIndex, int activeIndex)
		{
			if (currentIndex > 0)
			{
				target.Append(", ");
			}
			string format = (currentIndex == activeIndex) ? "<b>{0}{1}</b>" : "{0}{1}";
			string typeStr = (item.DataTypeInfo != null ?
				item.DataTypeInfo.GetTypeString(null) : string.Empty);
			target.AppendFormat(format
				, item.Name
				, (!string.IsNullOrEmpty(typeStr)) ? string.Format(" {0}", typeStr) : string.Empty);
		}

		/// <summary>
		/// The parentheses are always written, so a null or empty list gives "()". An activeIndex
		/// that matches no parameter leaves none of them bold. Each parameter is cast to
		/// TypedDeclaration.
		/// </summary>
		private void AppendParamsInfo(
			StringBuilder target, IList<IDeclaration> parameters, int activeIndex)
		{
			target.Append("(");
			if (parameters != null && parameters.Count > 0)
			{
				for (int i = 0; i < parameters.Count; i++)
				{
					AppendParamInfo(target, (TypedDeclaration)parameters[i], i, activeIndex);
				}
			}
			target.Append(")");
		}

		public virtual string GetDeclarationText(IDeclaration declaration, int parameterIndex)
		{
			ICompositeDeclaration container = declaration as ICompositeDeclaration;
			if (container == null)
				return string.Empty;

			StringBuilder sb = new StringBuilder();
			// Produces "<rendered type> <name>", to which the parameter list and the optional "
			// returns ..." are appended.
			sb.AppendFormat("{0} {1}"
				, this.renderer.GetTypeString(declaration.Type, true)
				, declaration.Name);
			IList<IDeclaration> parameters = container.Members.GetMembersByMask(
				DeclarationType.Parameter | DeclarationType.CursorParameter);
			AppendParamsInfo(sb, parameters, parameterIndex);

			string returns = GetReturnText(declaration);
			if (!string.IsNullOrEmpty(returns))
			{
				sb.Append(" " + returns);
			}
			return sb.ToString();
		}

		public virtual string GetFunctionDescription(IDeclaration declaration)
		{
			// Only a Declaration carries a description here; any other implementation yields an
			// empty string.
			Declaration currentDecl = declaration as Declaration;
			if (currentDecl != null)
			{
				if (!string.IsNullOrEmpty(currentDecl.Description))
				{
					return currentDecl.Description;
				}
			}
			return string.Empty;
		}

		public virtual string GetParameterDescription(IDeclaration declaration, int parameterIndex)
		{
			ICompositeDeclaration container = declaration as ICompositeDeclaration;
			if (container == null) return string.Empty;

			IList<IDeclaration> parameters = container.Members.GetMembersByMask(
				DeclarationType.Parameter | DeclarationType.CursorParameter);
			if (parameters == null || parameters.Count == 0)
			{
				return string.Empty;
			}

			// A negative or too-large index falls back to the first parameter instead of returning
			// empty. For example, index 5 with two parameters shows the first parameter's
			// description.
			if (parameterIndex < 0 || parameterIndex >= parameters.Count)
			{
				parameterIndex = 0;
			}

			TypedDeclaration currentDecl = parameters[parameterIndex] as TypedDeclaration;
			string description = currentDecl.Description;
			if (!string.IsNullOrEmpty(description))
			{
				// Shows the name in bold and the whole text in italics, with no space after the
				// colon, e.g. "<i><b>x:</b>row count</i>".
				return string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"<i><b>{0}:</b>{1}</i>", 
					currentDecl.Name, description);
			}
			return string.Empty;
		}
		#endregion
	}
}
