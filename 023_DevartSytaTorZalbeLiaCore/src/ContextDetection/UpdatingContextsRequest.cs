/*
 * Collects the context requests of one update in the order they are added, together with the
 * cancellation token and one settings object created with the request. Data exposes the live list,
 * so later AddData calls show up in it.
 */
using System.Collections.Generic;
using System.Threading;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	public class UpdatingContextsRequest
	{
		private readonly CancellationToken token;
		private readonly List<ContextRequestData> list = new List<ContextRequestData>();
		private readonly ContextHelperCreationSettings settings;

		public UpdatingContextsRequest(CancellationToken token)
		{
			this.token = token;
			this.settings = new ContextHelperCreationSettings();
		}

		public CancellationToken CancellationToken => this.token;

		public IEnumerable<ContextRequestData> Data => this.list;

		public ContextHelperCreationSettings Settings => this.settings;
		
		public void AddData(ContextRequestData requestData)
		{
			this.list.Add(requestData);
		}
	}
}
