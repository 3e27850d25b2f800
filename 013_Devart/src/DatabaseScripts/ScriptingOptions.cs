/*
 * Holds a source database name and two flags, IncludeData and DropIfExists, as plain properties
 * that store values without validation.
 */
using System.Windows.Forms;

namespace DatabaseScripts
{
	internal class ScriptingOptions
	{
		/// <summary>
		/// Stays null until assigned, and both flags start false.
		/// </summary>
		private string sourceDatabase;

		private bool includeData;

		private bool dropIfExists;

		public string SourceDatabase
		{
			get
			{
				return this.sourceDatabase;
			}
			set
			{
				this.sourceDatabase = value;
			}
		}

		public bool IncludeData
		{
			get
			{
				return this.includeData;
			}
			set
			{
				this.includeData = value;
			}
		}

		public bool DropIfExists
		{
			get
			{
				return this.dropIfExists;
			}
			set
			{
				this.dropIfExists = value;
			}
		}
	}
}
