/*
 * Parameter collection for Salesforce commands. Each AddParameter overload builds a
 * SalesforceParameter from a name, a SalesforceType and optionally size and source column, appends
 * it through AppendParameter and returns it.
 */
namespace Devart.Data.Salesforce
{
	using System.Data.Common;
	using System.ComponentModel;

	using Devart.Data;

	using Devart.Common;

	/// <include file='SalesforceDocs.xml' path='docs/SalesforceParameterCollection/Class/*'/>
	[ListBindable(false)]
  internal class SalesforceParameterCollection : ParameterCollection3<SalesforceParameter>
	{
		#region Fields
		#endregion

		#region Constructors
		/// <summary>
		/// SalesforceCommand creates this lazily in SalesforceParameters, passing itself as owner.
		/// </summary>
		internal SalesforceParameterCollection(SalesforceCommand command)
			: base(command)
		{
		}
    #endregion

		public SalesforceParameter AddParameter(string name, SalesforceType type)
		{
			return AppendParameter(new SalesforceParameter(name, type));
		}

		public SalesforceParameter AddParameter(string name, SalesforceType type, int size)
		{
			return AppendParameter(new SalesforceParameter(name, type, size));
		}

		public SalesforceParameter AddParameter(string name, SalesforceType type, int size, string sourceColumn)
		{
			return AppendParameter(new SalesforceParameter(name, type, size, sourceColumn));
		}
	}
}
