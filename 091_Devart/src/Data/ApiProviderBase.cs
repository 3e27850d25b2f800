/*
 * Abstract provider base that subclasses complete by supplying a connection factory and a provider
 * name. Its overrides build the remaining provider objects from the options and the ProviderName
 * they are handed.
 */
using Devart.Data.MailChimp;
using Devart.Data.Rest;

namespace Devart.Data
{
	internal abstract class ApiProviderBase : Devart.Common.Devart.Data.SqlShim1560838.w
	{
		internal abstract Connection CreateConnection(ConnectionOptions A_0);

		protected abstract string ProviderName { get; }

		protected override Devart.Common.Devart.Data.SqlShim1560838.s br8(Devart.Common.Devart.Data.SqlShim1560838.b A_0, object A_1, Devart.Common.Devart.Data.SqlShim1560838.bxs A_2)
		{
			return new bx(this, A_0);
		}

		/// <summary>
		/// Pooling settings come from ConnectionOptions; when pooling is off, null is returned.
		/// Otherwise min and max pool size, connection timeout and lifetime are passed along with
		/// fixed false, false and true flags.
		/// </summary>
		protected override Devart.Common.Devart.Data.SqlShim1560838.u br9(Devart.Common.Devart.Data.SqlShim1560838.b A_0)
		{
			ConnectionOptions options = (ConnectionOptions)A_0;
			if (options.GetPooling())
			{
				return new Devart.Common.Devart.Data.SqlShim1560838.u(false, options.GetMinPoolSize(), options.GetMaxPoolSize(), options.GetConnectionTimeout(), options.GetConnectionLifetime(), false, true);
			}
			return null;
		}

		protected override Devart.Common.Devart.Data.SqlShim1560838.x bsa(Devart.Common.Devart.Data.SqlShim1560838.s A_0)
		{
			return new ci(ProviderName);
		}
	}
}
