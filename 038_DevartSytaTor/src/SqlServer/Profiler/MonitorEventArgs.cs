/*
 * Event data that carries a live profiler history element and an optional new element, which stays
 * null when the constructor's second argument is left out.
 */
using System;
using Devart.SytaTor;

namespace Devart.SytaTor.SqlServer.Profiler
{
    internal class MonitorEventArgs : EventArgs
    {
        public MonitorEventArgs(ProfilerHistoryElement element, ProfilerHistoryElement newElement = null)
        {
            LiveHistoryItem = element;
            NewHistoryItem = newElement;
        }

        public ProfilerHistoryElement LiveHistoryItem { get; private set; }
        public ProfilerHistoryElement NewHistoryItem { get; private set; }
    }
}
