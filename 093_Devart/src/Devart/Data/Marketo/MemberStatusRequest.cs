/*
 * Builds the URI for a paged GET of one record. The path is the source key, then the id, then a
 * content element when readActivity is set, then the JSON suffix. A status filter is added when
 * one is chosen, and the builder is then marked ContentOnly.
 */
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Marketo
{
	class MemberStatusRequest : PagedGetRequest
	{
		public MemberStatusRequest(MarketoObject source, int id, bool readActivity = false, ApprovalState status = ApprovalState.Default)
			: base(source)
		{
			this.GetUriBuilder().AppendPathSeparator();
				this.GetUriBuilder().AppendText(this.GetObject().SourceKey);

				this.GetUriBuilder().AppendPathSeparator();
				this.GetUriBuilder().AppendText(id.ToString());
					// The content element is added as a further path segment before the JSON
					// suffix.
					if (readActivity)
					{
						this.GetUriBuilder().AppendPathSeparator();
						this.GetUriBuilder().WriteContentElement();
					}
					this.GetUriBuilder().AppendJsonSuffix();

				// Only Approved and Draft add a status filter; the default sends none.
				switch (status)
				{
					case ApprovalState.Approved:
						this.GetUriBuilder().AppendNamedValue("status", "approved");
						break;
					case ApprovalState.Draft:
						this.GetUriBuilder().AppendNamedValue("status", "draft");
						break;
				}

				this.GetUriBuilder().ContentOnly = true;
		}
	}
}
