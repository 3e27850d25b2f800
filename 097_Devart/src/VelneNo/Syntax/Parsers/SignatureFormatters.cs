/*
 * Three formatters that turn a signature's modifiers, name, return type and parameters into
 * display text in C#, Visual Basic and Pascal style. GetDescription returns a stored Description
 * when there is one; otherwise it builds the text and appends an overload count. GetParameterList
 * likewise prefers the base result; otherwise it joins each parameter's Text with ", " inside
 * parentheses and wraps the current parameter in highlight markers when both the caller and the
 * provider allow it. Two of the formatters override FormatParameters, which fills in the Text that
 * GetParameterList joins.
 */
using System;

using VelneNo.Common;
using VelneNo.Syntax;

namespace VelneNo.Syntax.Parsers
{
	// C# style signature
	internal class MethodSignatureFormatter: SignatureFormatterBase
	{
		public MethodSignatureFormatter()
		{
		}

		public MethodSignatureFormatter(ISignatureProvider provider): base(provider)
		{
		}

		/// <summary>
		/// E.g. Modifiers "public", ReturnType "int", Name "Add" and ParameterText "(int a, int b)"
		/// give "public int Add (int a, int b)"; with an empty return type the middle part trims
		/// down to the name alone.
		/// </summary>
		public override string GetDescription()
		{
			string text = Description;
			if (text == null || text == string.Empty)
			{
				string[] parts = new string[5];
				parts[0] = Modifiers;
				parts[1] = " ";
				parts[2] = (ReturnType + " " + Name).Trim();
				parts[3] = " ";
				parts[4] = ParameterText;
				text = string.Concat(parts).Trim();
				if (OverloadCount > 0)
					text = text + " " + string.Format(CommonLabels.OverloadsFormat, OverloadCount);
			}
			return text.Trim();
		}

		public override string GetParameterList(bool highlight)
		{
			string text = base.GetParameterList(highlight);
			if (text != null && text != string.Empty)
				return text;

			text = string.Empty;
			if (Parameters != null)
			{
				if (Provider != null)
					highlight &= Provider.HighlightCurrentParameter;
				for (int i = 0; i < Parameters.Length; i++)
				{
					SignatureParameter parameter = Parameters[i];
					// E.g. with three parameters and CurrentParameter 1, only the middle one is
					// wrapped; an index outside the range wraps none.
					string item = i == CurrentParameter && highlight ? NodePropertyKeys.HighlightStart + parameter.Text + NodePropertyKeys.HighlightEnd : parameter.Text;
					text = text != string.Empty ? text + ", " + item : item;
				}
				text = "(" + text + ")";
			}
			return text;
		}
	}

	// Visual Basic style signature
	internal class ParameterFormatter: SignatureFormatterBase
	{
		public ParameterFormatter()
		{
		}

		public ParameterFormatter(ISignatureProvider provider): base(provider)
		{
		}

		/// <summary>
		/// Modifier words are matched as lowercase substrings, and a data type ending in '&amp;'
		/// loses that character and counts as by-reference. ByVal takes precedence over ByRef and
		/// Out, and optional parameters are bracketed. E.g. Name "x" with DataType "Integer&amp;"
		/// gives "ByRef x As Integer", and adding "Optional" gives "[ByRef x As Integer]".
		/// </summary>
		public override void FormatParameters()
		{
			if (Parameters != null)
			{
				foreach (SignatureParameter parameter in Parameters)
				{
					string modifiers = parameter.Modifiers.ToLower();
					AuthHandshake flags = parameter.Flags;
					if (modifiers.IndexOf("byval") >= 0)
						flags |= AuthHandshake.ByVal;
					if (modifiers.IndexOf("byref") >= 0)
						flags |= AuthHandshake.ByRef;
					if (modifiers.IndexOf("optional") >= 0)
						flags |= AuthHandshake.Optional;

					string text = parameter.Name;
					string dataType = parameter.DataType;
					if (dataType != string.Empty)
					{
						if (dataType[dataType.Length - 1] == '&')
						{
							dataType = dataType.Substring(0, dataType.Length - 1);
							flags |= AuthHandshake.ByRef;
						}
						text = text + " As " + dataType;
					}

					if ((flags & AuthHandshake.ByVal) != 0)
						text = "ByVal " + text;
					else if ((flags & AuthHandshake.Out) != 0 || (flags & AuthHandshake.ByRef) != 0)
						text = "ByRef " + text;

					if ((flags & AuthHandshake.Optional) != 0)
						text = "[" + text + "]";

					parameter.Text = text;
				}
			}
		}

		public override string GetDescription()
		{
			string text = Description;
			if (text == null || text == string.Empty)
			{
				// E.g. Modifiers "Public", Name "Sum", ParameterText "(a As Integer)" and
				// ReturnType "Long" give "Public Sum(a As Integer) As Long"; the parameter list
				// follows the name with no space.
				text = ((Modifiers + " " + Name + " ").Trim() + ParameterText).Trim();
				if (ReturnType != string.Empty)
					text = text + " As " + ReturnType;
				if (OverloadCount > 0)
					text = text + " " + string.Format(CommonLabels.OverloadsFormat, OverloadCount);
			}
			return text.Trim();
		}

		public override string GetParameterList(bool highlight)
		{
			string text = base.GetParameterList(highlight);
			if (text != null && text != string.Empty)
				return text;

			text = string.Empty;
			if (Parameters != null)
			{
				if (Provider != null)
					highlight &= Provider.HighlightCurrentParameter;
				for (int i = 0; i < Parameters.Length; i++)
				{
					SignatureParameter parameter = Parameters[i];
					string item = i == CurrentParameter && highlight ? NodePropertyKeys.HighlightStart + parameter.Text + NodePropertyKeys.HighlightEnd : parameter.Text;
					text = text != string.Empty ? text + ", " + item : item;
				}
				text = "(" + text + ")";
			}
			return text;
		}
	}

	// Pascal style signature
	internal class TypeFormatter: SignatureFormatterBase
	{
		public TypeFormatter()
		{
		}

		public TypeFormatter(ISignatureProvider provider): base(provider)
		{
		}

		public override void FormatParameters()
		{
			if (Parameters != null)
			{
				foreach (SignatureParameter parameter in Parameters)
				{
					// E.g. modifiers "var", name "x" and type "Integer" give "var x : Integer".
					string text = (parameter.Modifiers + " " + parameter.Name).Trim();
					if (parameter.DataType != string.Empty)
						text = text + " : " + parameter.DataType;
					parameter.Text = text;
				}
			}
		}

		public override string GetDescription()
		{
			string text = Description;
			if (text == null || text == string.Empty)
			{
				// E.g. Modifiers "function", Name "Sum", ParameterText "(a : Integer)" and
				// ReturnType "Integer" give "function Sum (a : Integer) : Integer".
				text = ((Modifiers + " " + Name).Trim() + " " + ParameterText).Trim();
				if (ReturnType != null && ReturnType != string.Empty)
					text = text + " : " + ReturnType;
				if (OverloadCount > 0)
					text = text + " " + string.Format(CommonLabels.OverloadsFormat, OverloadCount);
			}
			return text.Trim();
		}

		public override string GetParameterList(bool highlight)
		{
			string text = base.GetParameterList(highlight);
			if (text != null && text != string.Empty)
				return text;

			text = string.Empty;
			if (Parameters != null)
			{
				if (Provider != null)
					highlight &= Provider.HighlightCurrentParameter;
				for (int i = 0; i < Parameters.Length; i++)
				{
					SignatureParameter parameter = Parameters[i];
					string item = i == CurrentParameter && highlight ? NodePropertyKeys.HighlightStart + parameter.Text + NodePropertyKeys.HighlightEnd : parameter.Text;
					text = text != string.Empty ? text + ", " + item : item;
				}
				text = "(" + text + ")";
			}
			return text;
		}
	}
}
