/*
 * Supplies shared command-builder settings for the provider's SQL. Identifiers are quoted with
 * double quotes, catalog and schema parts are joined with a fixed dot, and batching and multiple
 * results are reported as off. Generated parameters are named p followed by the ordinal, with a
 * colon placeholder. ApplyParameterInfo copies a schema row's provider type onto each generated
 * parameter, and the static PrepareCommand clears the parameters of a command that is not yet
 * prepared.
 */
using System;

using System.Data;

using System.Data.Common;

using Devart.Common;

using Devart.Common.Devart.Data.SqlShim1334925;

namespace Devart.Data

{

	internal abstract class CommandBuilderBase : DbCommandBuilderBase

	{

		public CommandBuilderBase()

		{

			// GetQuoteCharacters is virtual, so whichever override is in effect supplies the
			// quote. The same first character is used as both prefix and suffix.
			this.QuotePrefix = this.GetQuoteCharacters[0].ToString();

			this.QuoteSuffix = this.GetQuoteCharacters[0].ToString();

			base.ConflictOption = ConflictOption.CompareRowVersion;

		}


		protected override bool IsQuoteDelimiter(string identifier, bool useQuotedIdentifiers)

		{

			// Only the exact one-character string of a double quote counts as a delimiter; the
			// second argument is not consulted.
			return identifier == "\"";

		}


		protected override char[] GetQuoteCharacters

		{

			get { return new char[] { '"' }; }

		}


		#region DbCommandBuilder Properties

		/// <include file='CommandBuilder.xml' path='//DataObject/CommandBuilder/CatalogSeparator/*'/>

		public override string CatalogSeparator

		{

			get { return ".";  }

			// Both separators are fixed, so assigning either one throws instead of changing the
			// generated SQL.
			set { throw new InvalidOperationException(ResourceStrings.GetString("CatalogSeparatorNotSupported")); }

		}


		/// <include file='CommandBuilder.xml' path='//DataObject/CommandBuilder/SchemaSeparator/*'/>

		public override string SchemaSeparator

		{

			get { return ".";  }

			set { throw new InvalidOperationException(ResourceStrings.GetString("SchemaSeparatorNotSupported")); }

		}


		/// <include file='CommandBuilder.xml' path='//DataObject/CommandBuilder/CatalogLocation/*'/>

		public override CatalogLocation CatalogLocation

		{

			get { return base.CatalogLocation; }

			// The setter discards its value, so the base's location always stays in effect.
			set { } 

		}


        public override bool SupportsBatch
        {

            get { return false;  }

            // The setters for these two capabilities discard their value, and the getters always
            // report false.
            set { }

        }


        public override bool SupportsMultipleResults

		{

			get { return false; }

			set { }

        }


        /// <include file='CommandBuilder.xml' path='//DataObject/CommandBuilder/ConflictOption/*'/>

        public override ConflictOption ConflictOption

		{

			// Row-version comparison unless another value is set.
			get { return base.ConflictOption; }

			set { base.ConflictOption = value; }

		}


		#endregion DbCommandBuilder Properties


		#region DbCommandBuilderBase Methods

		protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)

		{

            MarketoParameterBase param = (MarketoParameterBase)parameter;

			// This is the schema row's ProviderType. A DBNull or any non-int value leaves the
			// parameter's DbType as it was.
			object type = row["ProviderType", DataRowVersion.Default];

			if (type != null && type is int)

				param.DbType = (DbType)(int)type;

		}


        protected override string GetParameterName(string parameterName)
        {

            // Example: a column named My;Col wrapped in double quotes becomes My_Col, which keeps
            // separators and quote characters out of the parameter name.
            return parameterName.
                    Replace(";", "_").
                    Replace("\"", "");
        }


        protected override string GetParameterName(int parameterOrdinal)

		{

			// Ordinal 3 gives p3, and the placeholder method below turns the same ordinal into
			// :p3.
			return "p" + parameterOrdinal.ToString(System.Globalization.CultureInfo.CurrentCulture);

		}


		protected override string GetParameterPlaceholder(int parameterOrdinal)

		{

			return ":" + GetParameterName(parameterOrdinal);

		}

		#endregion DbCommandBuilderBase Methods


		#region static
		#region PrepareCommand
		
		internal protected static void PrepareCommand(DbCommandBase command)
        {
            if (command == null)
				throw new ArgumentNullException();

            // A prepared command keeps its parameters. The assigned flag is raised only while the
            // list is cleared and the status is reset, and the finally block lowers it even if
            // either call throws.
            if (!command.IsPrepared)
            {
                try
                {
	                command.Parameters.Clear();
	                command.SetAssigned(true);
	                command.ResetCommandStatus();
	            }
	            finally
	            {
	                command.SetAssigned(false);
                }
            }
        }
        
		#endregion
		#endregion
	}
}
