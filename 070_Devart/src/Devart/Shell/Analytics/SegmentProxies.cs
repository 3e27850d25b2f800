/*
 * Two ISegmentProxy implementations: one forwards identify, track and flush calls to a Segment
 * Client, and the other ignores every call.
 */
using System;
using System.Collections.Generic;
using Segment;

namespace Devart.Shell.Analytics
{
	internal sealed class SegmentRealProxy : ISegmentProxy, IDisposable
	{
		private Client client;

		public void Identify(string writeKey, string userId, Dictionary<string, object> parameters)
		{
			// Identify creates the client, so it must run before Track, Flush or Dispose.
			client = new Client(writeKey);
			client.Identify(userId, parameters);
		}

		public void Track(string userId, string eventName, Dictionary<string, object> parameters)
		{
			client.Track(userId, eventName, parameters);
		}

		public void Dispose()
		{
			// Flushes first so queued events are sent before the client is disposed.
			client.Flush();
			client.Dispose();
		}

		public void Flush()
		{
			client.Flush();
		}
	}


	internal sealed class SegmentFakeProxy : ISegmentProxy, IDisposable
	{
		public void Identify(string writeKey, string userId, Dictionary<string, object> parameters) { }

		public void Track(string userId, string eventName, Dictionary<string, object> parameters) { }

		public void Dispose() { }

		public void Flush() { }
	}
}
