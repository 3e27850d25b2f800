/*
 * Wraps one writable performance counter whose instance is named after the current process. The
 * static constructor builds that instance name once, from the app domain's friendly name and the
 * process id, and it is shared by every counter. CreateCounterData describes the counter so a
 * category can be registered with it. Initialize opens the counter lazily, and Increment and
 * Decrement do nothing while it is closed or could not be opened. CloseInstance removes the
 * process instance, after which Initialize can open it again.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace Devart.Common.Devart.Data.SqlShim1294312
{
    internal class ProcessCounter
    {
        /// <summary>
        /// Longest instance name that is built; the name-building arithmetic below keeps the result
        /// within this length.
        /// </summary>
        const int MaxInstanceNameLength = 127;
        string categoryName;
        string counterName;
        string counterHelp;
        PerformanceCounter counter;
        PerformanceCounterType counterType;
        public ProcessCounter(string categoryName, string counterName, string counterHelp, PerformanceCounterType counterType)
        {
            this.categoryName = categoryName;
            this.counterName = counterName;
            this.counterHelp = counterHelp;
            this.counterType = counterType;
        }

        static string processInstanceName;
        static ProcessCounter()
        {
            string processName = AppDomain.CurrentDomain.FriendlyName;
            string processID = string.Empty;
            try
            {
                var process = Process.GetCurrentProcess();
                processID = process.Id.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                // If the process id cannot be read, the first 8 characters of a new GUID, prefixed
                // with '-', take its place, so the name still differs between processes.
                processID = "-" + Guid.NewGuid().ToString().Substring(0, 8);
            }

            string instanceName;
            // The 2 counts the brackets around the id.
            if (processName.Length + processID.Length + 2 <= MaxInstanceNameLength)
                instanceName = processName + "[" + processID + "]";
            else
            {
                // The 5 counts "...[" and "]"; with a 4-digit id, the name is cut to 118
                // characters, and 118 + 4 + 4 + 1 = 127.
                int processNameLength = Math.Min(processName.Length, MaxInstanceNameLength - processID.Length - 5);
                instanceName = processName.Substring(0, processNameLength) + "...[" + processID + "]";
            }

            // Parentheses, '#', '\' and '/' are not accepted in performance counter instance
            // names, so they are swapped for brackets or underscores.
            processInstanceName = instanceName.Replace('(', '[').Replace(')', ']').Replace('#', '_').Replace('\\', '_').Replace('/', '_');
        }

        public CounterCreationData CreateCounterData()
        {
            CounterCreationData data = new CounterCreationData();
            data.CounterName = counterName;
            data.CounterHelp = counterHelp;
            data.CounterType = counterType;
            return data;
        }

        /// <summary>
        /// Repeat calls do nothing once the counter is open. An InvalidOperationException, for
        /// example from a category that is not registered, leaves the counter null, so IsOpen
        /// returns false and the update methods do nothing.
        /// </summary>
        public void Initialize()
        {
            try
            {
                if (counter == null)
                {
                    counter = new PerformanceCounter();
                    counter.CategoryName = categoryName;
                    counter.CounterName = counterName;
                    counter.InstanceName = processInstanceName;
                    // With process lifetime the instance is dropped when the process exits. It
                    // must be writable before RawValue can be reset to zero.
                    counter.InstanceLifetime = PerformanceCounterInstanceLifetime.Process;
                    counter.ReadOnly = false;
                    counter.RawValue = 0;
                }
            }
            catch (InvalidOperationException)
            {
                counter = null;
            }
        }

        public bool IsOpen()
        {
            return counter != null;
        }

        public void Increment()
        {
            if (counter != null)
                counter.Increment();
        }

        public void Decrement()
        {
            if (counter != null)
                counter.Decrement();
        }

        /// <summary>
        /// Clearing the field after removing the instance lets a later Initialize create a fresh
        /// one.
        /// </summary>
        public void CloseInstance()
        {
            if (counter != null)
            {
                counter.RemoveInstance();
                counter = null;
            }
        }
    }
}
