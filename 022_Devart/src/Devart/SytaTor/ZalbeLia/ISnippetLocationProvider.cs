/*
 * Contract giving a settable path and a fixed provider id.
 */
using System;

namespace Devart.SytaTor.ZalbeLia
{
	public interface ISnippetLocationProvider
	{
		string Path { get; set; }
		Guid ProviderId { get; }
	}
}
