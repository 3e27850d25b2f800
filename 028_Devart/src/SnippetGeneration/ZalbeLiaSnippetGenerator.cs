/*
 * Snippet generator offering seven predefined macros (CARET, DATE, TIME, LOGIN, USER, DB and
 * SERVER), each shown with its tooltip. Values are worked out when a snippet expands: date and
 * time come from the clock, and the login, user, database and server come from the current
 * connection. CARET only marks where the caret goes and has no value.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Data.SqlServer;
using ZalbeLiaSR = Devart.SytaTor.ZalbeLiaSR;

using Devart.SytaTor.ZalbeLia.SqlServer;

namespace SnippetGeneration
{
	internal class ZalbeLiaSnippetGenerator : SnippetGenerator
	{
		private List<SnippetSubstitution> macros = new List<SnippetSubstitution>();
		public ZalbeLiaSnippetGenerator(IIocContainer container)
			: base(container)
		{
			macros.Add(new SnippetSubstitution("CARET", ZalbeLiaSR.CursorTooltip));
			macros.Add(new SnippetSubstitution("DATE", ZalbeLiaSR.DateTooltip));
			macros.Add(new SnippetSubstitution("TIME", ZalbeLiaSR.TimeTooltip));
			macros.Add(new SnippetSubstitution("LOGIN", ZalbeLiaSR.LoginTooltip));
			macros.Add(new SnippetSubstitution("USER", ZalbeLiaSR.UserTooltip));
			macros.Add(new SnippetSubstitution("DB", ZalbeLiaSR.DatabaseTooltip));
			macros.Add(new SnippetSubstitution("SERVER", ZalbeLiaSR.ServerTooltip));
		}

		/// <summary>
		/// Returns an empty string when the environment has no connection support; otherwise the
		/// data source is read from the parsed connection string.
		/// </summary>
		private string GetDataSource(IZalbeLiaEnvironmentDescriptor environment)
		{
			IDataConnectionSupport connection = GetConnectionSupport(environment);
			if (connection == null)
				return string.Empty;
			
			SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connection.ConnectionString);
			return builder.DataSource;
		}

		/// <summary>
		/// The parameter named macros hides the list field of the same name inside this method.
		/// </summary>
		protected override string GetPredefinedMacroValue(SnippetMacros macros, IZalbeLiaEnvironmentDescriptor environment)
		{
			// Upper-casing the id makes the match case-insensitive. DATE gives yyyy-MM-dd and TIME
			// gives HH:mm:ss. CARET and any unknown id fall through to NotSupportedException,
			// because the caret is recognized by IsCaretMacros instead.
			switch (macros.Id.ToUpper())
			{
				case "DATE": return DateTimeHelper.GetNowDateTimeShort("date");
				case "TIME": return DateTimeHelper.GetNowDateTimeShort("time");
				case "LOGIN": return GetConnectionProperty(environment, "CurrentLogin");
				case "USER": return GetConnectionProperty(environment, "CurrentUser");
				case "DB": return GetDatabase(environment);
				case "SERVER": return GetDataSource(environment);
			}
			throw new NotSupportedException();
		}

		protected override bool IsCaretMacros(SnippetMacros macros)
		{
			return string.Equals(macros.Id, "CARET", StringComparison.InvariantCultureIgnoreCase);
		}

		public override List<SnippetSubstitution> PredefinedMacroses
		{
			get
			{
				// Returns the list built in the constructor, so changes callers make to it are
				// seen by later calls.
				return macros;
			}
		}
	}
}
