using System;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
    /// <summary>
    /// The Guid gives this service a fixed identity. Keep it unchanged so existing lookups by that
    /// id still resolve.
    /// </summary>
    [Guid("973E9C56-3671-4141-B597-A7E740FC8CD2")]
    public interface IVsDocumentService
    {
        //
        // Summary:
        //     Sets the default file name and extension.
        //
        // Parameters:
        //   extention:
        //     The default extension.
        //
        //   nameFormat:
        //     The default name.
        void SetDefaultFileName(string extention, string nameFormat);
    }
}
