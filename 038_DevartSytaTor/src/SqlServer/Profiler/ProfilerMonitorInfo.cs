/*
 * Reads every row of an operator-profile result into counter objects and merges rows that share a
 * node id. The result is one entry per node, so a node reported by several threads becomes a
 * single combined counter. The merged list is exposed as the Operators array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Diagnostics;
using Devart.Data;

namespace Devart.SytaTor.SqlServer.Profiler
{
	[DebuggerDisplay("Operators Count={Operators.Length}")]
	internal class ProfilerMonitorInfo
	{
		public ProfilerMonitorInfo(IDataReader reader)
		{
			var tmp = new List<OperatorCounterInfo>();

            while (reader.Read())
                tmp.Add(new OperatorCounterInfo(reader));

			ConsolidateOperators(tmp);
		}

		public OperatorCounterInfo[] Operators { get; private set; }

		/// <summary>
		/// Only rows with a positive ThreadId act as merge anchors, but rows of any ThreadId can be
		/// absorbed into one. For example, with rows (node 3, thread 1) and (node 3, thread 2),
		/// index 0 absorbs index 1, which is set to null. Index 0 is then replaced by a counter
		/// built from both rows, leaving one operator.
		/// </summary>
		private void ConsolidateOperators(List<OperatorCounterInfo> operators)
		{
			List<OperatorCounterInfo> toConsolidate = null;

			for (int i = 0; i < operators.Count; i++)
			{
				OperatorCounterInfo oci1 = operators[i];

				if (oci1 == null)
					continue;

				if (oci1.ThreadId <= 0)
					continue;

				for (int j = 0; j < operators.Count; j++)
				{
					if (j == i)
						continue;

					OperatorCounterInfo oci2 = operators[j];

					if (oci2 == null)
						continue;

					if (oci1.NodeId == oci2.NodeId)
					{
						if (toConsolidate == null)
							toConsolidate = new List<OperatorCounterInfo>();

						toConsolidate.Add(oci2);
						operators[j] = null;
					}
				}

				if (toConsolidate != null && toConsolidate.Count > 0)
				{
					toConsolidate.Add(oci1);
					// The absorbed rows come first in the list and the anchor is added last. The
					// list is cleared, not replaced, so it stays non-null once any merge happened.
					operators[i] = new OperatorCounterInfo(toConsolidate);
					toConsolidate.Clear();
				}
			}

			// A null list means no merge set any slot to null, so the array can be taken as is.
			// Otherwise the nulled slots are filtered out.
			if (toConsolidate == null)
				Operators = operators.ToArray();
			else
				Operators = operators.Where(o => o != null).ToArray();
		}
	}
}
