using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Marketo
{
	class MemberStatusRequest : PagedGetRequest
	{
		/// <summary>
		/// Builds a path of source key, id and, when readActivity is set, a content element, then
		/// the JSON suffix.
		/// </summary>
		public MemberStatusRequest(MarketoObject source, int id, bool readActivity = false, ApprovalState status = ApprovalState.Default)
			: base(source)
		{
			this.e().AppendPathSeparator();
				this.e().AppendText(this.f().SourceKey());

				this.e().AppendPathSeparator();
				this.e().AppendText(id.ToString());
					if (readActivity)
					{
						this.e().AppendPathSeparator();
						this.e().WriteContentElement();
					}
					this.e().AppendJsonSuffix();

				// Only Approved and Draft add a status filter; the default sends none.
				switch (status)
				{
					case ApprovalState.Approved:
						this.e().AppendNamedValue("status", "approved");
						break;
					case ApprovalState.Draft:
						this.e().AppendNamedValue("status", "draft");
						break;
				}

				this.e().ContentOnly(true);
		}
	}
}
