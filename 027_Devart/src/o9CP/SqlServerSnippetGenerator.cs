/*
 * Supplies SQL Server values for predefined snippet macros. The constructor registers seven
 * substitutions with their tooltips, and PredefinedMacroses exposes them. GetPredefinedMacroValue
 * maps an upper-cased macro id to date or time text, the login or user connection property, the
 * current database, or the data source from the connection string. CARET has no value case, and
 * IsCaretMacros recognizes it case-insensitively.
 */
using System;
using System.Collections.Generic;
using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace o9CP
{
	internal class SqlServerSnippetGenerator : SnippetGenerator
    {
		public SqlServerSnippetGenerator(IIocContainer container) : base(container)
        {
			this.predefinedMacroses.Add(new SnippetSubstitution("CARET", ZalbeLiaSR.CursorTooltip));
			this.predefinedMacroses.Add(new SnippetSubstitution("DATE", ZalbeLiaSR.DateTooltip));
			this.predefinedMacroses.Add(new SnippetSubstitution("TIME", ZalbeLiaSR.TimeTooltip));
			this.predefinedMacroses.Add(new SnippetSubstitution("LOGIN", ZalbeLiaSR.LoginTooltip));
			this.predefinedMacroses.Add(new SnippetSubstitution("USER", ZalbeLiaSR.UserTooltip));
			this.predefinedMacroses.Add(new SnippetSubstitution("DB", ZalbeLiaSR.DatabaseTooltip));
			this.predefinedMacroses.Add(new SnippetSubstitution("SERVER", ZalbeLiaSR.ServerTooltip));
        }

		private string GetServerName(IZalbeLiaEnvironmentDescriptor environment)
        {
			// With no connection the server name is empty. Otherwise the connection string is
			// parsed and its DataSource is returned.
			IDataConnectionSupport connectionSupport = base.GetConnectionSupport(environment);
			if (connectionSupport == null)
            {
				return string.Empty;
            }
			SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(connectionSupport.ConnectionString);
			return sqlConnectionStringBuilder.DataSource;
        }

		protected override string GetPredefinedMacroValue(SnippetMacros macro, IZalbeLiaEnvironmentDescriptor environment)
		{
			string text = macro.Id.ToUpper();
			switch (text)
            {
				case "DATE":
					return K9Sk.q9Si("date");
				case "TIME":
					return K9Sk.q9Si("time");
				case "LOGIN":
					return base.GetConnectionProperty(environment, "CurrentLogin");
				case "USER":
					return base.GetConnectionProperty(environment, "CurrentUser");
				case "DB":
					return base.GetDatabase(environment);
				case "SERVER":
					return this.GetServerName(environment);
            }
			// Any id outside the six value cases, including CARET, throws NotImplementedException.
			throw new NotImplementedException();
		}

		protected override bool IsCaretMacros(SnippetMacros macros)
		{
			return string.Equals(macros.Id, "CARET", System.StringComparison.InvariantCultureIgnoreCase);
		}

		public override List<SnippetSubstitution> PredefinedMacroses
        {
			get
            {
				return this.predefinedMacroses;
            }
        }
		/// <summary>
		/// Filled once in the constructor. The property returns this same list, so changes made
		/// through it are kept here.
		/// </summary>
		private List<SnippetSubstitution> predefinedMacroses = new List<SnippetSubstitution>();
    }
}
