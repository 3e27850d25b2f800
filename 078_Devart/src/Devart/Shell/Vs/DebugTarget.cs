/*
 * Holds the launch settings for the Visual Studio debugger behind IDebugTarget. The constructor
 * sets the engine, initial step, target type and target data, and every property simply reads or
 * writes its field.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Package;
using System.Drawing;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// Специфический данные для запуска отладчика VS
	/// </summary>
	class DebugTarget : IDebugTarget
	{
		StepKind inititialStep;
		DebugTargetType targetType;
		object targetData;
		Guid debugEngine = Guid.Empty;
		/// <summary>
		/// The constructor never sets this, so it stays Point.Empty until StartPoint is assigned.
		/// </summary>
		Point startPoint = Point.Empty;

		public DebugTarget(System.Guid debugEngine, StepKind inititialStep, 
			DebugTargetType targetType, object targetData)
		{
			this.debugEngine = debugEngine;
			this.inititialStep = inititialStep;
			this.targetType = targetType;
			this.targetData = targetData;
		}

		#region IDebugTarget Members

		public Guid DebugEngine
		{
			get { return this.debugEngine; }
			set { this.debugEngine = value; }
		}

		public DebugTargetType TargetType
		{
			get { return this.targetType; }
			set { this.targetType = value; }
		}

		public object TargetData
		{
			get { return this.targetData; }
			set { this.targetData = value; }
		}

		public StepKind InitialStep
		{
			get { return inititialStep; }
			set { inititialStep = value; }
		}

		public Point StartPoint
		{
			get { return startPoint; }
			set { startPoint = value; }
		}

		#endregion
	}
}
