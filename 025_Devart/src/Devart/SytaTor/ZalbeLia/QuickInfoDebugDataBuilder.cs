/*
 * Builds quick info text for variables and parameters while a debugger is active. It reads their
 * current values in the current stack frame. Record variables get a table with one row per member
 * variable; other variables get a single caption with their value. If there is no debugger or
 * frame, the declaration is not a variable or parameter, or no value is produced, it falls back to
 * the ordinary quick info builder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Debugger;
using Color = System.Drawing.Color;

namespace Devart.SytaTor.ZalbeLia
{
	public class QuickInfoDebugDataBuilder
	{
		const string CaptionFormat = "{0} = <b>{1}</b>";
		const int MaxValueLength = 180;
		/// <summary>
		/// Declaration types are bit flags, so a non-zero AND with this mask means the type is a
		/// variable or a parameter kind.
		/// </summary>
		private static readonly BitSet TypeMask = DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.OutputParameter;

		ISchemaObjectNameConverter nameConverter;
		ICodeFormatter formatter;
		QuickInfoDataBuilder builder;
		/// <summary>
		/// Refreshed on every BuildData call and used as the colour of record member table cells.
		/// </summary>
		Color textColor;

		public QuickInfoDebugDataBuilder(ISchemaObjectNameConverter nameConverter, ICodeFormatter formatter, IDeclarationRenderer renderer)
		{
			this.nameConverter = nameConverter;
			this.formatter = formatter;
			this.builder = new QuickInfoDataBuilder(nameConverter, formatter, renderer);
		}

		public QuickInfoData BuildData(IZalbeLiaEnvironmentDescriptor environment, Declaration declaration, IQuickInfoContext syntaxContext)
		{
			QuickInfoData data = null;
			// UpdateColorSchema rethrows any failure to read the colour option, so such a failure
			// also ends this call.
			UpdateColorSchema();
			IDebuggerService debugger = ServiceManager.TryGetService<IDebuggerService>();
			if (debugger != null && declaration != null && (declaration.Type & TypeMask) != 0)
			{
				IStackFrame frame = ServiceManager.GetService<ICallStackManager>().CurrentFrame;
				if (frame != null)
				{
					var typedDeclaration = declaration as ITypedDeclaration;
					if (IsRecordType(typedDeclaration))
						data = BuildRecordVariable(typedDeclaration, debugger, frame, syntaxContext);
					else
						data = BuildGeneralVariable(declaration, debugger, frame, syntaxContext);
				}
			}
			// A null from BuildGeneralVariable, when the debugger returns no variable, also lands
			// here.
			return data ?? builder.BuildData(declaration);
		}

		private static bool IsRecordType(ITypedDeclaration variable)
		{
			return variable != null && variable.TypeDeclaration != null && variable.TypeDeclaration.Type == DeclarationType.Record;
		}

		private static bool IsRecordMember(IDeclaration declaration)
		{
			return declaration != null && declaration.Parent != null && declaration.Parent.Type == DeclarationType.Record;
		}

		/// <summary>
		/// Only values longer than 183 characters are cut. A 200-character value becomes its first
		/// 180 characters plus "...", 183 in all, with CRLF pairs in the kept part turned into
		/// spaces. Shorter values are returned as they are, line breaks included.
		/// </summary>
		private static string GetValue(DebugVariable variable)
		{
			string value = variable.Value;
			if (!String.IsNullOrEmpty(value) && value.Length > MaxValueLength + 3)
			{
				value = value.Substring(0, MaxValueLength).Replace("\r\n", " ") + "...";
			}
			return value;
		}

		private QuickInfoData BuildGeneralVariable(Declaration declaration, IDebuggerService debugger, IStackFrame frame, IQuickInfoContext syntaxContext)
		{
			QuickInfoData data = null;
			string name = GetFullName(declaration, syntaxContext);
			try
			{
				DebugVariable variable = debugger.GetVariable(name, frame);
				if (variable != null)
				{
					data = new QuickInfoData();
					data.ImageIndex = declaration.ImageIndex;
					data.OverlayIndex = declaration.OverlayIndex;
					string value = GetValue(variable);
					data.Caption = String.Format(CultureInfo.InvariantCulture, CaptionFormat, name, value);
					data.Description = declaration.Description;
				}
			}
			catch (Exception ex)
			{
				data = new QuickInfoData();
				data.Caption = String.Format(CultureInfo.InvariantCulture, CaptionFormat, name, ex.Message);
			}
			return data;
		}

		/// <summary>
		/// A record member is qualified with every name part before the active one, starting from
		/// the nearest. With parts r.s.f and active index 2, the name f is built with s, and that
		/// result is then built with r.
		/// </summary>
		private string GetFullName(IDeclaration declaration, IQuickInfoContext syntaxContext)
		{
			string name = declaration.Name;
			if (syntaxContext.ActiveNamePartIndex > 0 && IsRecordMember(declaration))
			{
				int index = syntaxContext.ActiveNamePartIndex;
				while (--index >= 0)
				{
					CriteriaInfo criteria = syntaxContext.SearchCriteria[index];
					name = nameConverter.Build(criteria.Text, name);
				}
			}
			return name;
		}

		/// <summary>
		/// Starts from the ordinary quick info and adds a table of member values. Members for which
		/// the debugger returns null are skipped. The table is still set, possibly empty, whenever
		/// the record has member variables.
		/// </summary>
		private QuickInfoData BuildRecordVariable(ITypedDeclaration declaration, IDebuggerService debugger, IStackFrame frame, IQuickInfoContext syntaxContext)
		{
			QuickInfoData data = builder.BuildData(declaration);
			var compositeDeclaration = declaration.TypeDeclaration as ICompositeDeclaration;
			if (compositeDeclaration != null)
			{
				string name = GetFullName(declaration, syntaxContext);
				IList<IDeclaration> members = compositeDeclaration.Members.GetMembersOfType(DeclarationType.Variable);
				if (members != null && members.Count > 0)
				{
					var rows = new List<Row>();
					foreach (IDeclaration member in members)
					{
						// Each member's debugger name is built from the record's full name and the
						// member name.
						string memberName = nameConverter.Build(name, member.Name);
						DebugVariable variable = debugger.GetVariable(memberName, frame);
						if (variable != null)
						{
							string value = GetValue(variable);
							rows.Add(new Row
							{
								Cells = new List<Cell>
								{
									new Cell(member.Name, -1, textColor),
									new Cell(" = " + value, -1, textColor)
								}
							});
						}
					}
					data.DataTable = rows;
				}
			}
			return data;
		}

		private void UpdateColorSchema()
		{
			try
			{
				// The cast and indexer expect the "Text"/"FontColorsOptions" option to be a sorted
				// list with a "Code" entry that is a TextElement. Any mismatch throws, and the
				// exception is logged and rethrown.
				var optionObject = ((SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions"))["Code"];
				TextElement element = (TextElement)optionObject;
				textColor = element.ForeColor;
			}
			catch (Exception ex)
			{
				Tracer.WriteException(ex);
				throw;
			}
		}
	}
}
