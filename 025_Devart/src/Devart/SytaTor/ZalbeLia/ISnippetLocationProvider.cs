/*
 * Declares the contract for a provider exposing a settable path and a fixed identifier.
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
