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
		public MemberStatusRequest(MarketoObject source, int id, bool readActivity = false, Visibility status = Visibility.a)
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

				// Only statuses c and b add a status filter; the default a sends none.
				switch (status)
				{
					case Visibility.c:
						this.e().AppendNamedValue("status", "approved");
						break;
					case Visibility.b:
						this.e().AppendNamedValue("status", "draft");
						break;
				}

				this.e().ContentOnly(true);
		}
	}
}
