/*
 * Builds quick info for variables and parameters during debugging, showing their current values
 * from the active stack frame. BuildData first reads the code text color. It then checks for a
 * debugger service, a current frame, and a declaration that is a variable or parameter. If all are
 * present, it asks the debugger for the value under a dotted path built from the name parts, and
 * record variables get one row per field. When no debug data is produced, the output of the
 * regular QuickInfoDataBuilder is returned instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using Devart.Shell.Common;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Devart.SytaTor.CodeDom;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;

namespace Devart.SytaTor.ZalbeLia
{
	public class QuickInfoDebugDataBuilder
	{
		/// <summary>
		/// A declaration qualifies when its type shares any bit with these three types.
		/// </summary>
		private static readonly BitSet mask = DeclarationType.Variable | DeclarationType.Parameter | DeclarationType.OutputParameter;
		private ISchemaObjectNameConverter nameConverter;
		private ICodeFormatter formatter;
		private QuickInfoDataBuilder baseBuilder;
		/// <summary>
		/// Color of code text, refreshed by InitColors on every BuildData call and used for the
		/// field rows.
		/// </summary>
		private Color variableColor;

		public QuickInfoDebugDataBuilder( IIocContainer container, IZalbeLiaEnvironmentDescriptor environment )
		{
			this.nameConverter = container.Resolve<ISchemaObjectNameConverter>();
			this.formatter = container.Resolve<ICodeFormatter>();
			this.baseBuilder = new QuickInfoDataBuilder( container, environment );
		}

		public QuickInfoData BuildData( Declaration declaration, IQuickInfoContext syntaxContext )
		{
			QuickInfoData data = null;

			InitColors();

			var debugger = ServiceManager.TryGetService<Shell.Debugger.IDebuggerService>();
			if ( debugger is object && declaration is object && ( declaration.Type & mask ) != 0 )
			{
				var frame = ServiceManager.GetService<Integration.ICallStackManager>().CurrentFrame;
				if ( frame is object )
				{
					var variable = declaration as ITypedDeclaration;
					if ( IsRecordVariable( variable ) )
					{
						data = BuildRecordData( variable, debugger, frame, syntaxContext );
					}
					else
					{
						data = BuildVariableData( declaration, debugger, frame, syntaxContext );
					}
				}
			}

			return data ?? baseBuilder.BuildData( declaration, syntaxContext.Position );
		}

		private static bool IsRecordVariable( ITypedDeclaration declaration )
		{
			return declaration is object && declaration.TypeDeclaration is object
				&& declaration.TypeDeclaration.Type == DeclarationType.Record;
		}

		private static bool IsRecordField( IDeclaration declaration )
		{
			return declaration is object && declaration.Parent is object
				&& declaration.Parent.Type == DeclarationType.Record;
		}

		private static string ValueDescriber( Shell.Debugger.DebugVariable variable )
		{
			var result = variable.Value;
			// Example: a 200-character value becomes its first 180 characters plus "...", 183 in
			// all, with each CRLF in the kept part turned into a space. Values of up to 183
			// characters are shown whole.
			if ( !String.IsNullOrEmpty( result )
			             && result.Length > 183 )
			{
				result = result.Substring( 0, 180 ).Replace( "\r\n", " " ) + "...";
			}
			return result;
		}

		private QuickInfoData BuildVariableData( Declaration declaration, Shell.Debugger.IDebuggerService service, Shell.Debugger.IStackFrame frame, IQuickInfoContext syntaxContext )
		{
			QuickInfoData quickInfoData = null;
			var path = GetVariablePath( declaration, syntaxContext );

			// If the debugger throws, the caption shows the exception message in place of the
			// value. A null variable leaves the result null, so BuildData falls back to the
			// regular builder.
			try
			{
				var variable = service.GetVariable( path, frame );
				if ( variable is object )
				{
					quickInfoData = new QuickInfoData();
					quickInfoData.ImageIndex = declaration.ImageIndex;
					quickInfoData.OverlayIndex = declaration.OverlayIndex;

					string value = ValueDescriber( variable );
					quickInfoData.Caption = string.Format( CultureInfo.InvariantCulture,
						"{0} = <b>{1}</b>", path, value );
					quickInfoData.Description = declaration.Description;
				}
			}
			catch ( Exception ex )
			{
				quickInfoData = new QuickInfoData();
				quickInfoData.Caption = string.Format( CultureInfo.InvariantCulture,
					"{0} = <b>{1}</b>", path, ex.Message );
			}

			return quickInfoData;
		}

		private string GetVariablePath( IDeclaration declaration, IQuickInfoContext context )
		{
			var path = GetName( declaration.Name );

			// Record fields are prefixed with the name parts before the active one, walking
			// backward so the nearest part is joined first. For r.s.f with f active, f is joined
			// with s, then that result is joined with r.
			if ( context.ActiveNamePartIndex > 0
			             && IsRecordField( declaration ) )
			{
				int parentIndex = context.ActiveNamePartIndex;
				while ( ( --parentIndex ) >= 0 )
				{
					var parentName = GetName( context.SearchCriteria[parentIndex].Text );
					path = nameConverter.Build( parentName, path );
				}
			}

			return path;
		}

		private string GetName( string variableName )
		{
			// Empty names and the :NEW and :OLD names, in any case, pass through without
			// validation.
			if ( string.IsNullOrEmpty( variableName ) || variableName.Equals( ":NEW", StringComparison.OrdinalIgnoreCase ) || variableName.Equals( ":OLD", StringComparison.OrdinalIgnoreCase ) )
			{
				return variableName;
			}
			return nameConverter.Validate( variableName, ValidateOptions.OnlyLegalPart 
				|ValidateOptions.ReplaceIllegalSymbols
				);
		}

		private QuickInfoData BuildRecordData( ITypedDeclaration declaration, Shell.Debugger.IDebuggerService service, Shell.Debugger.IStackFrame frame, IQuickInfoContext syntaxContext )
		{
			// The non-debug quick info is the base, and field rows are added to it only when the
			// record type has Variable members.
			var recordVariableData = baseBuilder.BuildData( declaration, Point.Empty );

			var implementation = declaration.TypeDeclaration as ICompositeDeclaration;
			if ( implementation is object )
			{
				var path = GetVariablePath( declaration, syntaxContext );

				var members = implementation.Members.GetMembersOfType( DeclarationType.Variable );
				if ( members is object && members.Count > 0 )
				{
					List<Row> dataRows = new List<Row>();
					foreach ( var member in members )
					{
						var memberPath = nameConverter.Build( path, member.Name );
						var variable = service.GetVariable( memberPath, frame );
						// Fields for which the debugger returns no variable are left out of the
						// table.
						if ( variable is object )
						{
							var value = ValueDescriber( variable );
							var fieldData = new Row();
							fieldData.Cells = new List<Cell>
							{
								new Cell( member.Name, -1, variableColor ),
								new Cell( " = " + value, -1, variableColor )
							};
							dataRows.Add( fieldData );
						}
					}
					recordVariableData.DataTable = dataRows;
				}
			}

			return recordVariableData;
		}

		private void InitColors()
		{
			try
			{
				var codeTextColor = (TextElement)( (SortedList<string, ColoredElement>)Shell.ServiceManager.Options.GetValue( "Text", "FontColorsOptions" ) )["Code"];
				this.variableColor = codeTextColor.ForeColor;
			}
			catch ( Exception ex )
			{
				Shell.Common.Tracer.WriteException( ex );
				// The failure is traced and rethrown, so a missing color option makes BuildData
				// fail.
				throw;
			}
		}

	}
}
