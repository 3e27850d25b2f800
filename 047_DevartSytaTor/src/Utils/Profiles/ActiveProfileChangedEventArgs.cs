/*
 * Event arguments holding two profiles, Previous and Current, each assigned once in the
 * constructor and read-only afterward.
 */
using System;

namespace Devart.SytaTor.Utils.Profiles
{
    public class ActiveProfileChangedEventArgs : EventArgs
    {
        public readonly OptionProfile Previous;
        public readonly OptionProfile Current;
        public ActiveProfileChangedEventArgs(OptionProfile previous, OptionProfile current)
        {
            this.Previous = previous;
            this.Current = current;
        }
    }
}
