/*
 * Event data with one settable flag, UsePaginalMode, which starts true.
 */
using System;

namespace Devart.SytaTor
{
    public class MultiTablesModeEventArgs: EventArgs
    {
        public MultiTablesModeEventArgs()
        {
            UsePaginalMode = true;
        }

        public bool UsePaginalMode { get; set; }
    }
}
