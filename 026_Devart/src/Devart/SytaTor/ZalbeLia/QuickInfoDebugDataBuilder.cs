/*
 * Builds quick-info tooltip data, showing live debugger values when they can be read. Only
 * variables, parameters and output parameters qualify, and only when a debugger service and a
 * current stack frame exist. Record-typed ones get a table of field values, and the others get a
 * "name = value" caption. In every other case the plain QuickInfoDataBuilder result is returned.
 * Names of record fields are qualified with the preceding name parts before being sent to the
 * debugger. The keyword colour for table cells is re-read from options on each call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Debugger;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia
{
	public class QuickInfoDebugDataBuilder
	{
		/// <summary>
		/// These are the declaration kinds whose runtime value the debugger is asked for.
		/// </summary>
		private static readonly BitSet MemberDeclTypes = DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.OutputParameter;
		private ISchemaObjectNameConverter _nameConverter;
		private ICodeFormatter _formatter;
		private QuickInfoDataBuilder _builder;
		private Color _keywordsColor;

		public QuickInfoDebugDataBuilder(ISchemaObjectNameConverter nameConverter, ICodeFormatter formatter, IDeclarationRenderer renderer)
		{
			_nameConverter = nameConverter;
			_formatter = formatter;
			_builder = new QuickInfoDataBuilder(nameConverter, formatter, renderer);
		}

		public QuickInfoData BuildData(IZalbeLiaEnvironmentDescriptor environment, Declaration declaration, IQuickInfoContext syntaxContext)
		{
			QuickInfoData data = null;
			// LoadOptionsColors rethrows, so a failure to read the colour options escapes
			// BuildData after being traced.
			LoadOptionsColors();

			IDebuggerService debugger = ServiceManager.TryGetService<IDebuggerService>();
			// This is a bitwise test that passes when the declaration's type shares any bit with
			// the member mask.
			if (debugger != null && declaration != null && (declaration.Type & MemberDeclTypes) != (BitSet)0UL)
			{
				IStackFrame curFrame = ServiceManager.GetService<ICallStackManager>().CurrentFrame;
				if (curFrame != null)
				{
					ITypedDeclaration typedDecl = declaration as ITypedDeclaration;
					if (IsRecord(typedDecl))
					{
						data = BuildRecordData(typedDecl, debugger, curFrame, syntaxContext);
					}
					else
					{
						data = BuildVariableData(declaration, debugger, curFrame, syntaxContext);
					}
				}
			}
			// A null result falls back to static data. That happens with no debugger, no frame, a
			// non-member kind, or a variable the debugger did not return.
			return data ?? _builder.BuildData(declaration);
		}

		private static bool IsRecord(ITypedDeclaration decl)
		{
			return decl != null && decl.TypeDeclaration != null && decl.TypeDeclaration.Type == DeclarationType.Record;
		}

		private static bool IsInRecordContainer(IDeclaration decl)
		{
			return decl != null && decl.Parent != null && decl.Parent.Type == DeclarationType.Record;
		}

		private static string GetValue(DebugVariable variable)
		{
			string value = variable.Value;
			// Values longer than 183 characters are cut to 180, with CRLF pairs in the kept part
			// turned into single spaces, and "..." is appended. A 200-character value with no line
			// breaks becomes 183 characters. Shorter values pass through untouched, line breaks
			// included.
			if (!String.IsNullOrEmpty(value) && value.Length > 183)
			{
				value = value.Substring(0, 180).Replace("\r\n", " ") + "...";
			}
			return value;
		}

		private QuickInfoData BuildVariableData(Declaration declaration, IDebuggerService debugger, IStackFrame curFrame, IQuickInfoContext syntaxContext)
		{
			QuickInfoData data = null;

			string name = GetFullMemberName(declaration, syntaxContext);
			try
			{
				DebugVariable variable = debugger.GetVariable(name, curFrame);
				if (variable != null)
				{
					data = new QuickInfoData();
					data.ImageIndex = declaration.ImageIndex;
					data.OverlayIndex = declaration.OverlayIndex;
					var value = GetValue(variable);
					data.Caption = String.Format(CultureInfo.InvariantCulture, "{0} = <b>{1}</b>", name, value);
					data.Description = declaration.Description;
				}
			}
			catch (Exception ex)
			{
				data = new QuickInfoData();
				data.Caption = String.Format(CultureInfo.InvariantCulture, "{0} = <b>{1}</b>", name, ex.Message);
			}

			return data;
		}

		private string GetFullMemberName(IDeclaration declaration, IQuickInfoContext syntaxContext)
		{
			string name = declaration.Name;
			// Qualification applies only to record fields with an active part above 0. The loop
			// walks the preceding criteria backwards, combining each one's text in front of the
			// name so far. For a.r.f with active index 2, it builds from ("r","f") first, then
			// from "a" and that result.
			if (syntaxContext.ActiveNamePartIndex > 0 && IsInRecordContainer(declaration))
			{
				var i = syntaxContext.ActiveNamePartIndex;
				while ((--i) >= 0)
				{
					CriteriaInfo criteria = ((ISyntaxContext)syntaxContext).SearchCriteria[i];
					name = _nameConverter.Build(criteria.Text, name);
				}
			}
			return name;
		}

		private QuickInfoData BuildRecordData(ITypedDeclaration declaration, IDebuggerService debugger, IStackFrame curFrame, IQuickInfoContext syntaxContext)
		{
			// The static tooltip is kept as the base, and the field table is added to it.
			QuickInfoData data = _builder.BuildData(declaration);

			ICompositeDeclaration recordDeclaration = declaration.TypeDeclaration as ICompositeDeclaration;
			if (recordDeclaration != null)
			{
				string recordName = GetFullMemberName(declaration, syntaxContext);

				// Only members of Variable type in the record type are listed, in the order the
				// record returns them.
				IList<IDeclaration> members = recordDeclaration.Members.GetMembersOfType(DeclarationType.Variable);
				if (members != null && members.Count > 0)
				{
					List<Row> rows = new List<Row>();
					foreach (var member in members)
					{
						var memberName = _nameConverter.Build(recordName, member.Name);
						var variable = debugger.GetVariable(memberName, curFrame);
						// Fields the debugger returns null for are left out of the table.
						if (variable != null)
						{
							var value = GetValue(variable);
							var propRow = new Row();
							propRow.Cells = new List<Cell>()
							{
								new Cell(member.Name, -1, _keywordsColor),
								new Cell(" = " + value, -1, _keywordsColor)
							};
							rows.Add(propRow);
						}
					}
					// DataTable is set whenever the record has variable members, even if no field
					// value could be read and the list is empty.
					data.DataTable = rows;
				}
			}
			return data;
		}

		private void LoadOptionsColors()
		{
			try
			{
				TextElement element = (TextElement)((SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["Code"];
				_keywordsColor = element.ForeColor;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				throw;
			}
		}
	}
}
