/*
 * Hosts a code editor for SQL Server and adjusts the environment descriptor that is handed to the
 * ZalbeLia base host.
 */
using System.Windows.Forms;

using Devart.Shell;
using Devart.SytaTor;

using Devart.Data.SqlServer;

namespace Devart.SytaTor.SqlServer
{
	class SqlServerWindowHostHelper : ZalbeLiaWindowHostHelper
	{
		public SqlServerWindowHostHelper(IIocContainer container, ICodeEditor editor, IZalbeLiaEnvironmentDescriptor environment, Control nativeEditor) : 
			base(container, editor, environment, nativeEditor)
		{
		}

		#region Overrides

		protected override IZalbeLiaEnvironmentDescriptor AdaptEnvironment(IZalbeLiaEnvironmentDescriptor environment)
		{
			IZalbeLiaEnvironmentDescriptorEx extendedEnvironment = environment as IZalbeLiaEnvironmentDescriptorEx;

			// Only descriptors that implement IZalbeLiaEnvironmentDescriptorEx are wrapped in a
			// SqlServerEnvironmentDescriptor, and any other descriptor is left to the base class.
			if (extendedEnvironment != null)
			{
				return new SqlServerEnvironmentDescriptor(extendedEnvironment);
			}

			return base.AdaptEnvironment(environment);
		}

		#endregion
	}
}
