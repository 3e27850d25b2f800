/*
 * Parameter-info controller that uses SqlServerParameterInfoContextHelper with its own name
 * converter. Typing a space also asks the host manager to refresh the context.
 */
using System.ComponentModel.Design;

using Devart.SytaTor;
using Devart.SytaTor.Common.SqlServer.Data.Objects;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.SqlServer;
using Devart.Shell;

namespace ParameterInfoControllers
{
	internal class SqlParameterInfoController : ParameterInfoController
	{
		public SqlParameterInfoController(IIocContainer container, IZalbeLiaWindowHost host,			IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layout) : 			base(container, host, environment, hostManager, layout)
		{
		}

		protected override IContextHelper CreateContextHelper()
		{
			return new SqlServerParameterInfoContextHelper(this, this.NameConverter);
		}

		protected override void DoAutoShow(char par)
		{
			// A space first asks the host manager to refresh the context at ContextPosition; every
			// character, space included, then goes through the base auto-show.
			if (par == ' ')
			{
				this.hostManager.StartUpdateContext(this, this.ContextPosition);
			}
			base.DoAutoShow(par);
		}

	}
}
