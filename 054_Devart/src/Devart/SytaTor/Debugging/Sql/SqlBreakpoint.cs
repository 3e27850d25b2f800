using System;
using Devart.Shell;
using System.Drawing;
using Devart.Shell.Utils;

namespace Devart.SytaTor.Debugging.Sql
{
	/// <summary>
	/// Class managing breakpoints for the SQL debuger.
	/// </summary>
	public class SqlBreakpoint : IBreakpoint
	{
		private SqlDebugEngine engine;
		private BreakpointStatus status = BreakpointStatus.Disabled;
		private BreakpointRequest breakpointRequest;

		/// <summary>
		/// A new breakpoint starts enabled but Disabled in status until Bind succeeds.
		/// </summary>
		private bool enabled = true;

		// Initializes a new instance of the SQLBreakpoint class.
		public SqlBreakpoint(BreakpointRequest request, SqlDebugEngine engine)
		{
			this.breakpointRequest = request;
			this.engine = engine;
		}

		// Gets a value indicating the point.
		public Point Position
		{
			get
			{
				return breakpointRequest.Position;
			}
		}

		// Gets and sets a value indicating the status.
		public BreakpointStatus Status
		{
			get
			{
				return status;
			}
			set
			{
				status = value;
			}
		}

		// Gets and sets a value indicating if an item is enabled.
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				// Only a real change acts, and only a bound breakpoint contacts the engine; an
				// unbound one simply stores the flag.
				if (enabled != value)
				{
					enabled = value;
					if (status == BreakpointStatus.Bound)
					{
						if (enabled)
						{
							Bind();
						}
						else
						{
							engine.UnbindBreakpoint(this);
						}
					}
				}
			}
		}

		// Gets a valule indicating the position.
		public BreakpointRequest BreakpointRequest
		{
			get
			{
				return breakpointRequest;
			}
		}

		// Bind the breakpoint.
		public void Bind()
		{
			try
			{
				engine.BindBreakpoint(this);

				status = BreakpointStatus.Bound;
			}
			catch (Exception e)
			{
				// The illegal-position error is matched by message text, so that resource string
				// must stay the same in both places.
				if (e.Message.Equals(DbErrorsRes.BreakpointIllegalPosition))
				{
					status = BreakpointStatus.BadCodeDoc;
				}
				else
				{
					throw;
				}
			}
		}

		// Delete the breakpoint.
		public void Delete()
		{
			try
			{
				// Unbind is asked for only when a bound, enabled breakpoint might be held by the
				// engine.
				if (status != BreakpointStatus.Disabled && enabled && status != BreakpointStatus.BadCodeDoc)
				{
					engine.UnbindBreakpoint(this);
				}
			}
			catch (Exception e)
			{
				Tracer.WriteLine(e.Message);
			}

			finally
			{
				// Status always ends Disabled, even when unbinding throws.
				status = BreakpointStatus.Disabled;
			}
		}

		// Gets the string.
		public override string ToString()
		{
			// Position.Y is zero-based, so one is added for display.
			return String.Format("{0}, {1} {2}", breakpointRequest.Document, DbStringsRes.Line, (Position.Y + 1).ToString());
		}
	}
}
