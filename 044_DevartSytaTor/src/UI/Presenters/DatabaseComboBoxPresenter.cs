/*
 * Supplies a database combo box with its list of database names, taken from the assigned
 * ConnectionSupport, and with the prompt text shown while nothing is chosen.
 */
using System.Collections;
using System.Collections.Generic;

using Devart.SytaTor.Resources;
using Devart.SytaTor.UI.Interfaces;
using Devart.Common;

namespace Devart.SytaTor.UI.Presenters
{
	public class DatabaseComboBoxPresenter : IDatabaseComboBoxPresenter
	{
		#region IDatabaseComboBoxPresenter Members

		public IDataConnectionSupport ConnectionSupport { get; set; }

		/// <summary>
		/// With no ConnectionSupport set, returns a new empty ArrayList rather than null, so
		/// callers can enumerate the result without checking.
		/// </summary>
		public virtual ICollection GetDatabaseNames(bool forceRefresh)
		{
			if (ConnectionSupport != null)
				return ConnectionSupport.GetDatabaseNames(forceRefresh);
			else
				return new ArrayList();
		}

		public virtual string NullValuePromptText
		{
			get { return "Choose a database"; }
		}

		#endregion
	}
}
