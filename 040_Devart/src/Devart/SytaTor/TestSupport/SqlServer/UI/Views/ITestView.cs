/*
 * Declares the contract for a test view: a model that raises property-change notifications, plus
 * events for running checked or selected tests, opening one test and changing the selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Devart.SytaTor.TestSupport.SqlServer.UI.Models;
using Devart.Shell;
using EventArgs = System.EventArgs;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Views
{
    public interface ITestView<TModel>
        where TModel : INotifyPropertyChanged
    {
        TModel DataSource { get; set; }

        event EventHandler RunChecked;

        event EventHandler RunSelected;

        event EventHandler<EventArgs<TestViewModel>> OpenTest;

        event EventHandler<EventArgs<IEnumerable<TestViewModel>>> SelectionChanged;
    }
}
