/*
 * Event data carrying a hint text; Hint is null until it is set.
 */
namespace Devart.SytaTor.QueryBuilder
{
    using System;

    internal class HintWindowEventArgs : EventArgs
    {
        public string Hint { get; set; }

        public HintWindowEventArgs(): base()
        {

        }
    }
}
