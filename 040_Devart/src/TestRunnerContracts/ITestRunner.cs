/*
 * Defines a runner that executes a set of database test objects and can be stopped. It raises
 * events as a batch starts and finishes and as each test begins and completes, and IsRunning
 * reports whether it is busy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Devart.SytaTor;
using TestEvents;
using TestExecutedEvents;
using TestExecutingEvents;

namespace TestRunnerContracts
{
    [Guid("589B16B7-6A17-4547-B66F-6F2CEA96827D")]
    internal interface ITestRunner
    {
        bool IsRunning { get; }
        void RunTests(IEnumerable<IDbObjectModel> tests);
        void Stop();

        event EventHandler<TestBatchEventArgs> Starting;
        event EventHandler<TestExecutingEventArgs> TestExecuting;
        event EventHandler<TestExecutedEventArgs> TestExecuted;
        event EventHandler<TestBatchEventArgs> Finished;
    }
}
