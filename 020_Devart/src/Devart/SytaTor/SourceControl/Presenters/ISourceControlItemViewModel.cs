/*
 * Per-item view model: a writable Checked flag, read-only display strings, and the underlying
 * ComparisonObject.
 */
using System;
using Devart.SytaTor.Compare;

namespace Devart.SytaTor.SourceControl.Presenters
{
	internal interface ISourceControlItemViewModel
	{
		bool Checked { get; set; }

		string Type { get; }

		string ObjectName { get; }

		string Owner { get; }

		string ChangeType { get; }

		string LastChanged { get; }

		ComparisonObject ComparisonObject { get; }
	}
}
