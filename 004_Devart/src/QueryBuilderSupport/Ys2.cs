/*
 * Provides the Query Builder's rules for combining join types, its "Advanced" options page and
 * three small holder types. The page builds its controls in code and lays them out in a grid.
 * LoadToControls opens an edit session on the "QueryBuilder" option group, keeps the returned
 * group and copies its values into the controls. ApplyChanges writes the controls back into that
 * same group and commits the session, while DiscardChanges ends it without committing, so either
 * call must follow LoadToControls. The holder types pair a database object with table expressions,
 * host a statement editor in a tab page, and carry an exception with a handled flag through an
 * event.
 */
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using QualificationType = Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.QualificationType;
namespace QueryBuilderSupport
{
	/// <summary>
	/// Stateless rules on JoinType values; each method looks only at its arguments.
	/// </summary>
	internal static class JoinTypeHelper
	{
		/// <summary>
		/// True when both values are equal, or when joinType is Inner and other is Left or Right.
		/// The check is one-way: (Inner, Left) gives true but (Left, Inner) gives false, and (Left,
		/// Right) gives false.
		/// </summary>
		public static bool IsCompatible(JoinType joinType, JoinType other)
		{
			bool sameType = joinType == other;
			bool result;
			if (sameType)
			{
				result = true;
			}
			else
			{
				if (joinType == JoinType.Inner)
				{
					if (other == JoinType.Left || other == JoinType.Right)
					{
						return true;
					}
				}
				result = false;
			}
			return result;
		}
		
		/// <summary>
		/// Usually returns next. The one exception is when current and next are opposite outer
		/// joins and existingJoinTypes already holds Inner; then Inner wins. Example: (Left, Right,
		/// [Inner]) gives Inner, (Left, Right, [Left]) gives Right, and a null list counts as
		/// having no Inner, so (Right, Left, null) gives Left.
		/// </summary>
		public static JoinType Merge(JoinType current, JoinType next, IList<JoinType> existingJoinTypes)
		{
			bool sameType = current == next;
			JoinType result;
			if (sameType)
			{
				result = next;
			}
			else
			{
				if ((current == JoinType.Left || current == JoinType.Right) && (next == JoinType.Left || next == JoinType.Right) && current != next)
				{
					if (existingJoinTypes != null && existingJoinTypes.Contains(JoinType.Inner))
					{
						return JoinType.Inner;
					}
				}
				result = next;
			}
			return result;
		}
		/// <summary>
		/// Equal inputs give JoinType.AND. Any joinType other than Inner comes back unchanged.
		/// Inner is split by its counterpart: Inner minus Left gives Right, Inner minus Right gives
		/// Left, and Inner minus anything else gives Undefined. Example: (Inner, Inner) gives AND
		/// and (Left, Inner) gives Left.
		/// </summary>
		public static JoinType Subtract(JoinType joinType, JoinType other)
		{
			bool sameType = joinType == other;
			JoinType result;
			if (sameType)
			{
				result = JoinType.AND;
			}
			else
			{
				if (joinType != JoinType.Inner)
				{
					result = joinType;
				}
				else
				{
					if (other == JoinType.Left)
					{
						result = JoinType.Right;
					}
					else
					{
						if (other == JoinType.Right)
						{
							result = JoinType.Left;
						}
						else
						{
							result = JoinType.Undefined;
						}
					}
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Registers the page under the QueryBuilder category at Order 10, tied to the QueryBuilder
	/// feature.
	/// </summary>
	[QueryBuilderOptionPageCategory, OptionPage(Id = "QueryBuilderAdvanced", Name = "Advanced", Resource = typeof(GlossaryRes), Category = "QueryBuilder", Order = 10, Feature = "QueryBuilder")]
	internal class QueryBuilderAdvancedOptionPage : OptionPage
	{
		/// <summary>
		/// Set by LoadToControls and read by ApplyChanges, which hands it to SaveToGroup; it stays
		/// null until LoadToControls has run.
		/// </summary>
		private QueryBuilderOptionGroup editedGroup;

		/// <summary>
		/// Lazily filled cache behind PageOptions, built on first read.
		/// </summary>
		private IEnumerable<string> pageOptions;

		/// <summary>
		/// Null when there is no language service or its schema is not a SqlSyntaxSchema;
		/// QuotationTexts then falls back to the generic quoting texts.
		/// </summary>
		private readonly SqlSyntaxSchema syntaxSchema;
		private bool IsSchemaSupported => this.syntaxSchema == null || this.IsSchemaSupported;

		private readonly Devart.Windows.Forms.XtraEditors.DCheckEdit chkQualifyColumnNameWithAlias;

		private readonly Devart.Windows.Forms.XtraEditors.DCheckEdit chkQualifyColumnName;

		/// <summary>
		/// The three qualification check edits share RadioGroupIndex 0, so checking one clears the
		/// others.
		/// </summary>
		private readonly Devart.Windows.Forms.XtraEditors.DCheckEdit rbWithTable;
		
		private readonly Devart.Windows.Forms.XtraEditors.DCheckEdit rbWithSchema;

		private readonly Devart.Windows.Forms.XtraEditors.DCheckEdit rbWithDatabase;

		private readonly Devart.Windows.Forms.XtraEditors.DCheckEdit chkIncludeDefaultSchema;

		/// <summary>
		/// The three quotation check edits share RadioGroupIndex 1, a group separate from the
		/// qualification radios.
		/// </summary>
		private readonly Devart.Windows.Forms.XtraEditors.DCheckEdit rbQuoteAlways;

		private readonly Devart.Windows.Forms.XtraEditors.DCheckEdit rbQuoteIfConcursWithSystem;

		private readonly Devart.Windows.Forms.XtraEditors.DCheckEdit rbQuoteIfRequired;

		/// <summary>
		/// Holds the qualification radios and their example labels; its Enabled state follows
		/// chkQualifyColumnName.
		/// </summary>
		private readonly Devart.SytaTor.DTableLayoutPanel tlpQualification;

		/// <summary>
		/// Builds every control and the whole layout here; no designer file is involved.
		/// </summary>
		public QueryBuilderAdvancedOptionPage()
		{
			// The null-conditional leaves syntaxSchema null when the service is not registered.
			this.syntaxSchema = ServiceManager.GetService<Devart.Shell.LanguageService.ILanguageService>()?.SyntaxSchema as SqlSyntaxSchema;
			base.Name = "QueryBuilderAdvancedOptions";
			Devart.SytaTor.DTableLayoutPanel dtableLayoutPanel = new Devart.SytaTor.DTableLayoutPanel
			{
				Name = "tlpPage",
				Padding = new Padding(4, 0, 0, 0)
			};
			this.chkQualifyColumnNameWithAlias = new Devart.Windows.Forms.XtraEditors.DCheckEdit
			{
				Name = "chkQualifyColumnNameWithAlias",
				Text = UIRes.AdvancedOptions_chkQualifyColumnNameWithAlias_Text
			};
			this.chkQualifyColumnName = new Devart.Windows.Forms.XtraEditors.DCheckEdit
			{
				Name = "chkQualifyColumnName",
				Text = UIRes.AdvancedOptions_chkQualifyColumnName_Text
			};
			// Starts disabled; the CheckedChanged handler subscribed at the end of the constructor
			// enables it.
			this.tlpQualification = new Devart.SytaTor.DTableLayoutPanel
			{
				Name = "tlpQualification",
				Enabled = false
			};
			Devart.Windows.Forms.XtraEditors.DCheckEdit dcheckEdit = new Devart.Windows.Forms.XtraEditors.DCheckEdit
			{
				Name = "rbWithTable"
			};
			dcheckEdit.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
			dcheckEdit.Properties.RadioGroupIndex = 0;
			this.rbWithTable = dcheckEdit;
			Devart.Windows.Forms.XtraEditors.DLabelControl dlabelControl = new Devart.Windows.Forms.XtraEditors.DLabelControl
			{
				Name = "lbWithTableExample"
			};
			// Item1 becomes the radio caption and Item2 the example label beside it.
			ValueTuple<string, string> valueTuple = LabelTextsByQualificationType(QualificationType.AppendTable);
			this.rbWithTable.Text = valueTuple.Item1;
			dlabelControl.Text = valueTuple.Item2;
			Devart.Windows.Forms.XtraEditors.DCheckEdit dcheckEdit3 = new Devart.Windows.Forms.XtraEditors.DCheckEdit
			{
				Name = "rbWithSchema"
			};
			dcheckEdit3.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
			dcheckEdit3.Properties.RadioGroupIndex = 0;
			this.rbWithSchema = dcheckEdit3;
			Devart.Windows.Forms.XtraEditors.DLabelControl dlabelControl2 = new Devart.Windows.Forms.XtraEditors.DLabelControl
			{
				Name = "lbWithSchemaExample"
			};
			valueTuple = LabelTextsByQualificationType(QualificationType.AppendSchema);
			this.rbWithSchema.Text = valueTuple.Item1;
			dlabelControl2.Text = valueTuple.Item2;
			Devart.Windows.Forms.XtraEditors.DCheckEdit dcheckEdit5 = new Devart.Windows.Forms.XtraEditors.DCheckEdit
			{
				Name = "rbWithDatabase",
				Text = UIRes.AdvancedOptions_rbWithDatabase_Text
			};
			dcheckEdit5.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
			dcheckEdit5.Properties.RadioGroupIndex = 0;
			dcheckEdit5.Visible = this.IsSchemaSupported;
			this.rbWithDatabase = dcheckEdit5;
			Devart.Windows.Forms.XtraEditors.DLabelControl dlabelControl3 = new Devart.Windows.Forms.XtraEditors.DLabelControl
			{
				Name = "lbWithDatabaseExample",
				Visible = this.IsSchemaSupported
			};
			valueTuple = LabelTextsByQualificationType(QualificationType.AppendDatabase);
			this.rbWithDatabase.Text = valueTuple.Item1;
			dlabelControl3.Text = valueTuple.Item2;
			// Three rows in two columns: each radio sits in column 0 with its example label in
			// column 1.
			this.tlpQualification.BeginLayout().Add(this.rbWithTable, 0, 0).Add(dlabelControl, 1, 0).FillHorizontally(100f).Add(this.rbWithSchema, 0, 1).StickTop().StickBottom().Add(dlabelControl2, 1, 1).StickTop().StickBottom()
				.Add(this.rbWithDatabase, 0, 2)
				.Add(dlabelControl3, 1, 2)
				.EndLayout();
			this.chkIncludeDefaultSchema = new Devart.Windows.Forms.XtraEditors.DCheckEdit
			{
				Name = "chkIncludeDefaultSchema",
				Text = UIRes.AdvancedOptions_chkIncludeDefaultSchema_Text,
				Visible = this.IsSchemaSupported
			};
			// Item1 captions rbQuoteIfRequired and Item2 captions the quotation separator; both
			// depend on how the current syntax schema quotes identifiers.
			ValueTuple<string, string> valueTuple3 = this.QuotationTexts();
			string quoteIfRequiredText = valueTuple3.Item1;
			string quoteIdentifiersText = valueTuple3.Item2;
			Devart.SytaTor.DTableLayoutPanel dtableLayoutPanel3 = new Devart.SytaTor.DTableLayoutPanel
			{
				Name = "tlpQuotations"
			};
			Devart.Windows.Forms.XtraEditors.DCheckEdit dcheckEdit7 = new Devart.Windows.Forms.XtraEditors.DCheckEdit
			{
				Name = "rbQuoteAlways",
				Text = UIRes.AdvancedOptions_rbQuoteAlways_Text
			};
			dcheckEdit7.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
			dcheckEdit7.Properties.RadioGroupIndex = 1;
			this.rbQuoteAlways = dcheckEdit7;
			Devart.Windows.Forms.XtraEditors.DCheckEdit dcheckEdit8 = new Devart.Windows.Forms.XtraEditors.DCheckEdit
			{
				Name = "rbQuoteIfConcursWithSystem",
				Text = UIRes.AdvancedOptions_rbQuoteIfConcursWithSystem_Text
			};
			dcheckEdit8.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
			dcheckEdit8.Properties.RadioGroupIndex = 1;
			this.rbQuoteIfConcursWithSystem = dcheckEdit8;
			Devart.Windows.Forms.XtraEditors.DCheckEdit dcheckEdit9 = new Devart.Windows.Forms.XtraEditors.DCheckEdit
			{
				Name = "rbQuoteIfRequired",
				Text = quoteIfRequiredText
			};
			dcheckEdit9.Properties.CheckStyle = (DevExpress.XtraEditors.Controls.CheckStyles)(-1);
			dcheckEdit9.Properties.RadioGroupIndex = 1;
			this.rbQuoteIfRequired = dcheckEdit9;
			dtableLayoutPanel3.BeginLayout().Add(this.rbQuoteAlways, 0, 0).FillHorizontally(100f).Add(this.rbQuoteIfConcursWithSystem, 0, 1).StickTop().Add(this.rbQuoteIfRequired, 0, 2).StickTop().EndLayout();
			// Main grid rows: 0 is the settings separator, 1 and 2 are the column-qualification
			// checkboxes, 3 is the qualification panel (indented deeper), and 4 is the
			// default-schema checkbox.
			Devart.Windows.Forms.TableLayoutBuilder tableLayoutBuilder = dtableLayoutPanel.BeginLayout().Add(new Devart.Windows.Forms.XtraEditors.DSeparator(UIRes.AdvancedOptions_AdvancedSettings, DevExpress.Utils.HorzAlignment.Default)
			{
				Name = "lbAdvancedSettings"
			}, 0, 0).FillHorizontally(100f).Add(this.chkQualifyColumnNameWithAlias, 0, 1).IndentLeft(1)
				.Add(this.chkQualifyColumnName, 0, 2)
				.IndentLeft(1)
				.Add(this.tlpQualification, 0, 3)
				.IndentLeft(3)
				.Add(this.chkIncludeDefaultSchema, 0, 4)
				.IndentLeft(1);
			// Row 5 is the quotation separator and row 7 holds the quotation panel, which fills
			// the remaining height.
			tableLayoutBuilder.Add(new Devart.Windows.Forms.XtraEditors.DSeparator(quoteIdentifiersText, DevExpress.Utils.HorzAlignment.Default)
			{
				Name = "lbQuoteIdentifiers"
			}, 0, 5).IndentTop(1).Add(dtableLayoutPanel3, 0, 7).IndentLeft(1).FillVertically(8, 100f).EndLayout();
			base.Controls.Add(dtableLayoutPanel);
			// Subscribed before any load, so when LoadFromGroup sets Checked the panel's Enabled
			// state follows whenever that setting changes the value.
			this.chkQualifyColumnName.CheckedChanged += delegate(object sender, EventArgs e)
			{
				this.tlpQualification.Enabled = this.chkQualifyColumnName.Checked;
			};
		}

		/// <summary>
		/// Refreshes the controls from a group supplied by the host. The cast throws
		/// InvalidCastException for any group that is not a QueryBuilderOptionGroup.
		/// </summary>
		public override void UpdateFromGroup(IOptionGroup group)
		{
			base.UpdateFromGroup(group);
			this.LoadFromGroup((QueryBuilderOptionGroup)group);
		}

		/// <summary>
		/// Opens an edit session and keeps the returned group so ApplyChanges can write into the
		/// same instance.
		/// </summary>
		public override void LoadToControls()
		{
			this.editedGroup = (QueryBuilderOptionGroup)ServiceManager.Options.StartEditGroup(this.OptionGroupId);
			this.LoadFromGroup(this.editedGroup);
		}
		/// <summary>
		/// Writes the control values into the group from LoadToControls, then ends the session with
		/// true so the edit is kept.
		/// </summary>
		public override void ApplyChanges()
		{
			this.SaveToGroup(this.editedGroup);
			ServiceManager.Options.FinishEditGroup(this.OptionGroupId, true);
		}
		
		/// <summary>
		/// Ends the session with false; the control values are never written to the group.
		/// </summary>
		public override void DiscardChanges()
		{
			base.DiscardChanges();
			ServiceManager.Options.FinishEditGroup(this.OptionGroupId, false);
		}

		public override string OptionGroupId
		{
			get
			{
				return "QueryBuilder";
			}
		}
		
		public override bool CanResetPageDefaults
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// Built on the first read; later reads return the same cached instance.
		/// </summary>
		public override IEnumerable<string> PageOptions
		{
			get
			{
				IEnumerable<string> enumerable;
				if ((enumerable = this.pageOptions) == null)
				{
					enumerable = (this.pageOptions = this.CreatePageOptions());
				}
				return enumerable;
			}
		}
		/// <summary>
		/// The page shows only when the QueryBuilder feature is available.
		/// </summary>
		public override bool IsPageAvailable
		{
			get
			{
				return ServiceManager.Features.IsAvailable("QueryBuilder");
			}
		}
		/// <summary>
		/// Maps a qualification type to its pair of radio caption and example text. Any value other
		/// than the three handled ones throws ArgumentException.
		/// </summary>
		private static ValueTuple<string, string> LabelTextsByQualificationType(QualificationType t)
		{
			if (t == QualificationType.AppendTable)
			{
				return new ValueTuple<string, string>(UIRes.AdvancedOptions_rbWithTable_Text, UIRes.AdvancedOptions_lbWithTableExample_Text);
			}
			if (t == QualificationType.AppendSchema)
			{
				return new ValueTuple<string, string>(UIRes.AdvancedOptions_rbWithSchema_Text, UIRes.AdvancedOptions_lbWithSchemaExample_Text);
			}
			if (t != QualificationType.AppendDatabase)
			{
				throw new ArgumentException(string.Format("Unknown qualification type {0}", t));
			}
			return new ValueTuple<string, string>(UIRes.AdvancedOptions_rbWithDatabase_Text, UIRes.AdvancedOptions_lbWithDatabaseExample_Text);
		}
		/// <summary>
		/// Chooses the texts from the schema's signifier string: "[]" gives the square-bracket
		/// texts and "`" gives the backtick texts. A null schema, a null string or any other string
		/// gives the generic quoting texts.
		/// </summary>
		private ValueTuple<string, string> QuotationTexts()
		{
			ValueTuple<string, string> result;
			string signifierString;
			if ((signifierString = this.syntaxSchema?.GetSignifierString(7)) != null)
			{
				if (signifierString == "[]")
				{
					result = new ValueTuple<string, string>(UIRes.AdvancedOptions_BracketingIsRequired, UIRes.AdvancedOptions_EncloseIdentifiersInSquareBrackets);
					return result;
				}
				if (signifierString == "`")
				{
					result = new ValueTuple<string, string>(UIRes.AdvancedOptions_BacktickingIsRequired, UIRes.AdvancedOptions_EncloseIdentifiersInBackticks);
					return result;
				}
			}
			result = new ValueTuple<string, string>(UIRes.AdvancedOptions_QuotingIsRequired, UIRes.AdvancedOptions_QuoteIdentifiers);
			return result;
		}
		/// <summary>
		/// Each radio is checked only when the group value equals its own type, so a value matching
		/// none of them leaves the whole group unchecked.
		/// </summary>
		private void LoadFromGroup(QueryBuilderOptionGroup group)
		{
			this.chkQualifyColumnNameWithAlias.Checked = group.QualifyColumnNameWithAlias;
			this.chkQualifyColumnName.Checked = group.QualifyColumnName;
			this.rbWithTable.Checked = group.QualificationType == QualificationType.AppendTable;
			this.rbWithSchema.Checked = group.QualificationType == QualificationType.AppendSchema;
			this.rbWithDatabase.Checked = group.QualificationType == QualificationType.AppendDatabase;
			this.rbQuoteAlways.Checked = group.QuotationType == QuotationType.Always;
			this.rbQuoteIfConcursWithSystem.Checked = group.QuotationType == QuotationType.WhenConcursWithKeyword;
			this.rbQuoteIfRequired.Checked = group.QuotationType == QuotationType.WhenRequired;
			this.chkIncludeDefaultSchema.Checked = group.IncludeDefaultSchema;
		}

		/// <summary>
		/// The ternaries set precedence. Qualification checks Schema, then Database, and otherwise
		/// saves AppendTable, so an all-unchecked group saves AppendTable. Quotation checks Always,
		/// then WhenConcursWithKeyword, and otherwise saves WhenRequired.
		/// </summary>
		private void SaveToGroup(QueryBuilderOptionGroup group)
		{
			group.QualifyColumnName = this.chkQualifyColumnName.Checked;
			group.QualifyColumnNameWithAlias = this.chkQualifyColumnNameWithAlias.Checked;
			group.QualificationType = (this.rbWithSchema.Checked ? QualificationType.AppendSchema : (this.rbWithDatabase.Checked ? QualificationType.AppendDatabase : QualificationType.AppendTable));
			group.QuotationType = (this.rbQuoteAlways.Checked ? QuotationType.Always : (this.rbQuoteIfConcursWithSystem.Checked ? QuotationType.WhenConcursWithKeyword : QuotationType.WhenRequired));
			group.IncludeDefaultSchema = this.chkIncludeDefaultSchema.Checked;
		}

		/// <summary>
		/// The first four option names are always listed; IncludeDefaultSchema is added only when
		/// IsSchemaSupported is true.
		/// </summary>
		private IEnumerable<string> CreatePageOptions()
		{
			List<string> list = new List<string>();
			list.Add("QualifyColumnNameWithAlias");
			list.Add("QualifyColumnName");
			list.Add("QualificationType");
			list.Add("QuotationType");
			bool isSchemaSupported = this.IsSchemaSupported;
			List<string> result;
			if (isSchemaSupported)
			{
				list.Add("IncludeDefaultSchema");
				result = list;
			}
			else
			{
				result = list;
			}
			return result;
		}
	}
	/// <summary>
	/// Pairs a database object with a collection of table expressions. Both are set only in the
	/// constructor, because the setters are private.
	/// </summary>
	internal class DbObjectTables
	{
		private IDbObject dbObject;

		private ICollection<Expression> tables;


		public DbObjectTables(IDbObject dbObject, ICollection<Expression> tables)
		{
			this.DbObject = dbObject;
			this.Tables = tables;
		}

		public IDbObject DbObject
		{
			get
			{
				return this.dbObject;
			}
			private set
			{
				this.dbObject = value;
			}
		}
		public ICollection<Expression> Tables
		{
			get
			{
				return this.tables;
			}
			private set
			{
				this.tables = value;
			}
		}
	}
	/// <summary>
	/// A tab page whose first control is treated as its statement editor.
	/// </summary>
	internal class QueryBuilderTabPage : DevExpress.XtraTab.XtraTabPage
	{
		public Devart.SytaTor.QueryBuilder.StatementEditor Content
		{
			get
			{
				// Returns null when the page is empty or its first control is not a StatementEditor.
				bool hasControls = base.Controls.Count > 0;
				Devart.SytaTor.QueryBuilder.StatementEditor result;
				if (hasControls)
				{
					result = (base.Controls[0] as Devart.SytaTor.QueryBuilder.StatementEditor);
				}
				else
				{
					result = null;
				}
				return result;
			}
			set
			{
				// The comparison is by reference, so assigning the editor already shown does
				// nothing. Any other value first clears every control on the page and then adds
				// the new value.
				if ((object)value != (object)this.Content)
				{
					base.Controls.Clear();
					base.Controls.Add(value);
				}
			}
		}
	}
	/// <summary>
	/// The exception is fixed at construction. Handled is writable so an event handler can mark the
	/// exception as dealt with.
	/// </summary>
	internal class ExceptionEventArgs : EventArgs
	{
		private Exception exception;

		private bool handled;

		public ExceptionEventArgs(Exception exception)
		{
			this.Exception = exception;
		}

		public Exception Exception
		{
			get
			{
				return this.exception;
			}
			private set
			{
				this.exception = value;
			}
		}

		/// <summary>
		/// Starts false; it changes only when a handler sets it.
		/// </summary>
		public bool Handled
		{
			get
			{
				return this.handled;
			}
			set
			{
				this.handled = value;
			}
		}
	}
}
