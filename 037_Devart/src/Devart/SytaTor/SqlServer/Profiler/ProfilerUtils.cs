using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Devart.SytaTor.SqlServer.Profiler.Models;
using Devart.Shell;
using System.Linq;
using DevExpress.Utils;

namespace Devart.SytaTor.SqlServer.Profiler
{
	/// <summary>
	/// Binary size units in ascending order with B = 0; ConvertToUnitByte steps through them with
	/// Unit++, so each position is a factor of 1024 above the previous one.
	/// </summary>
	internal enum BinaryPrefixes
	{
		/// <summary>
		/// < 1024 bytes (0-09 bits)
		/// </summary>
		B,    //byte

		/// <summary>
		///  1,024 1KB (10-19 bits)
		/// </summary>
		K, //kilobyte

		/// <summary>
		///	1,048,576 1MB (20-29 bits)
		/// </summary>
		M, //megabyte

		/// <summary>
		///  1,073,741,824 1GB (30-39 bits)
		/// </summary>
		G, //gigabyte

		/// <summary>
		/// 1,099,511,627,776 1TB (40-49 bits)
		/// </summary>
		T, //terabyte

		/// <summary>
		/// 1,125,899,906,842,624 1PB (50-59 bits)
		/// </summary>
		P, //petabyte

		/// <summary>
		/// 1,152,921,504,606,846,976 1EB (60-69 bits)
		/// </summary>
		E, //exabyte

		/// <summary>
		/// 1,180,591,620,717,411,303,424 (70-79 bits)
		/// </summary>
		Z, //zettabyte

		/// <summary>
		/// 1,208,925,819,614,629,174,706,176 1YB (80-89 bits)
		/// </summary>
		Y, //yottabyte

		/// <summary>
		/// 1,237,940,039,285,380,274,899,124,224 (90-99 bits)
		/// </summary>
		X, //xeyottabyte

		/// <summary>
		/// 1,267,650,600,228,229,401,496,703,205,376  (100-109 bits)
		/// </summary>
		W //xanayottabyte
	}

	[StructLayout(LayoutKind.Auto)]
	internal struct UnitByte
	{
        #region Public Properties

        /// <summary>
        /// Size expressed in Unit, already rounded to a whole number.
        /// </summary>
        public UInt64 Value;

        public BinaryPrefixes Unit;

        #endregion

        #region Public Methods

        public override string ToString()
        {
            // Formats as "3 K" for three kilobytes.
            return string.Format("{0} {1}", Value, Unit.ToString());
        }

        #endregion
    }
	
	public class ProfilerUtils
	{
        public const int MaxHintWidth = 400;

		/// <summary>
		/// Проверяет - задано ли Actual значение количества строк для каждой операции (если это поддерживается)
		/// </summary>
		/// <param name="modelList">Список моделей</param>
		internal static bool IsActualSpecified(List<BaseInfoViewModel> modelList)
		{
			foreach (var item in modelList)
			{
				var relOperation = item as RelOperationViewModel;
				if (relOperation == null)
				{
					continue;
				}

				if (relOperation.HasActualRows)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Возвращает список всех моделей для полученной корневой модели освновываясь на ее вложенности в дочерние модели
		/// </summary>
		/// <param name="rootModel">Корневая модель</param>
		internal static List<BaseInfoViewModel> GetModelsList(StmtInfoViewModel rootModel)
		{
			// The root itself is not included; see GetChildModels.
			var modelList = new List<BaseInfoViewModel>();
			GetChildModels(rootModel, modelList, true);
			return modelList;
		}

		/// <summary>
		/// Возвращает список всех моделей для полученной корневой модели освновываясь на ее вложенности в дочерние модели
		/// При этом обновляет модели в соответвии с общими размерами IO и CPU
		/// </summary>
		/// <param name="rootModel">Корневая модель</param>
		internal static List<BaseInfoViewModel> GetUpdatedModelsList(StmtInfoViewModel rootModel)
		{
			double totalCPUValue;
			double totalIOValue;

			// Totals are summed over the same list that is then updated, so every operation's
			// share is measured against the whole plan.
			var modelList = GetTotalCostValues(rootModel, out totalCPUValue, out totalIOValue);

			modelList.ForEach(m => UpdateRelOperationModel(m, totalCPUValue, totalIOValue));

			return modelList;
		}

		internal static List<BaseInfoViewModel> GetTotalCostValues(StmtInfoViewModel rootModel,
			out double totalCPUValue, out double totalIOValue)
		{
			var modelList = GetModelsList(rootModel);

			double tCPUValue = 0;
			double tIOValue = 0;

			// Sums the estimated CPU and IO costs of every collected model, not only
			// RelOperationViewModel instances.
			modelList.Where(m => true).ToList().ForEach(
				m =>
				{
					tCPUValue += m.EstCPUCostValue;
					tIOValue += m.EstIOCostValue;
				});

			totalCPUValue = tCPUValue;
			totalIOValue = tIOValue;

			return modelList;
		}

		internal static void UpdateRelOperationModel(BaseInfoViewModel model, double totalCPUValue, double totalIOValue)
		{
			var relOperation = model as RelOperationViewModel;
			if (relOperation == null)
			{
				return;
			}
			// Only RelOperationViewModel instances receive the totals; other models are left
			// unchanged.
			relOperation.UpdateTotalValues(totalCPUValue, totalIOValue);
		}

		internal static bool IsDifferenceBetweenActualAndEstRows(BaseInfoViewModel entity, out Color color)
		{
			var relOperation = entity as RelOperationViewModel;
			if (relOperation == null)
			{
				color = Color.Empty;
				return false;
			}

			// Only flagged when actual rows exist and one of the two counts exceeds 100; because
			// the larger count is then above 0, the ratio below never divides by zero.
			if (relOperation.HasActualRows && (relOperation.ActualRows > 100 || relOperation.EstRows > 100))
			{
				// Ratio of the smaller count to the larger, in the range 0..1; for example, 500
				// actual against 1000 estimated gives 0.5.
				double ActualEst = relOperation.ActualRows < relOperation.EstRows
					? (double)relOperation.ActualRows / (double)relOperation.EstRows
					: (double)relOperation.EstRows / (double)relOperation.ActualRows;

				if (ActualEst > 0.9)
				{
					color = Color.Empty;
					return false;
				}

				var baseColor = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P100);

				// At 0.1 or below the mismatch is drawn in the P100 colour; between 0.1 and 0.9
				// the colour slides linearly from (243,244,37) towards (197,22,28).
				if (ActualEst < 0.1)
				{
					color = Color.FromArgb(125, baseColor);
				}
				else
				{
					int deltaR = 46;
					int deltaG = 222;
					int deltaB = 9;

					int r = 243;
					int g = 244;
					int b = 37;

					// For a ratio of 0.5 the factor is (0.9-0.5)/0.8 = 0.5, giving r = 243-23 =
					// 220 and g = 244-111 = 133.
					r -= (int)Math.Round((deltaR * (0.9 - ActualEst)) / (0.9 - 0.1));
					g -= (int)Math.Round((deltaG * (0.9 - ActualEst)) / (0.9 - 0.1));
					b -= (int)Math.Round((deltaB * (0.9 - ActualEst)) / (0.9 - 0.1));

					color = Color.FromArgb(125, r, g, b);
				}

				return true;
			}

			color = Color.Empty;
			return false;
		}

		internal static void ExecutionPlanCustomDrawCell(AppearanceObject appearance, string columnName, BaseInfoViewModel viewModel)
		{
			// The resource-consuming highlight takes precedence over the actual-versus-estimated
			// mismatch; either colour is reapplied at alpha 50.
			if (IsResourceConsumingOperation(viewModel))
			{
                appearance.BackColor = Color.FromArgb(50, ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_ResourceConsuming));
            }
			else if (columnName == "ActualRows" || columnName == "EstRows")
			{
				Color color;
				if (IsDifferenceBetweenActualAndEstRows(viewModel, out color))
				{
					appearance.BackColor = Color.FromArgb(50, color);
				}
			}


			// Flag columns are centred and all others right-aligned, whatever the background
			// colour.
			if (columnName == "Parallel" || columnName == "Partitioned" || columnName == "Ordered" || columnName == "Partitioned")
			{
				appearance.TextOptions.HAlignment = HorzAlignment.Center;
			}
			else
			{
				appearance.TextOptions.HAlignment = HorzAlignment.Far;
			}
		}

		internal static bool IsResourceConsumingOperation(BaseInfoViewModel entity)
		{
			var relOperation = entity as RelOperationViewModel;
			if (relOperation == null)
			{
				return false;
			}

			if (relOperation.IsResourceConsumingOperation())
			{
				// Prefers the actual row count when one exists and otherwise uses the estimate;
				// fewer than 100 rows is not treated as consuming.
				ulong RowCount = relOperation.HasActualRows ? relOperation.ActualRows : relOperation.EstRows;
				return RowCount >= 100;
			}
			return false;
		}

		internal static bool IsResourceConsumingOperation(BaseInfoViewModel entity, out ulong rowCount)
		{
			// rowCount stays 0 for models that are not operations; for consuming operations it is
			// set even when it falls below 100 and the method returns false.
			rowCount = 0;
			var relOperation = entity as RelOperationViewModel;
			if (relOperation == null)
			{
				return false;
			}

			if (relOperation.IsResourceConsumingOperation())
			{
				rowCount = relOperation.HasActualRows ? relOperation.ActualRows : relOperation.EstRows;
				return rowCount >= 100;
			}
			return false;
		}

		internal static Color CalculateColor(double cost)
		{
			// A cost given as a fraction: 0.25 becomes 25 percent, which falls in the P60 band
			// (over 20 and up to 60).
			return CalculateColorForPercent(cost * 100);
		}

		internal static Color CalculateColorForPercent(double percent)
		{
			// Below 1 percent there is no highlight; values above 100 are clamped so they fall in
			// the top band.
			if (percent < 1)
			{
				return Color.Empty;
			}

			if (percent > 100)
			{
				percent = 100;
			}

			Color color;

			if (percent <= 3)
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P3);
			}
			else if (percent <= 15)
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P15);
			}
			else if (percent <= 20)
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P20);
			}
			else if (percent <= 60)
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P60);
			}
			else
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P100);
			}

			return Color.FromArgb(75, color);
		}

		internal static Color CalculateColorForProgress(double value)
		{
			if (double.IsNaN(value))
			{
				return Color.Empty;
			}

			// Rounds up to whole percent, so any positive value up to 0.01 becomes 1 and still
			// gets a colour.
			int val = Convert.ToInt32(Math.Ceiling(value * 100.0));

			if (val == 0)
			{
				return Color.Empty;
			}

			if (val > 100)
			{
				val = 100;
			}

			Color color;

			// The scale runs opposite to CalculateColorForPercent: low progress gets the P100
			// colour and progress above 80 gets P15.
			if (0 < val && val <= 15)
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P100);
			}
			else if (val <= 33)
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P60);
			}
			else if (val <= 66)
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P20);
			}
			else if (val <= 80)
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_ResourceConsuming);
			}
			else
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P15);
			}

			return Color.FromArgb(75, color);
		}

		internal static Color CalculateColorForConsumingOperation(ulong rowCount)
		{
			if (rowCount < 100)
			{
				return Color.Empty;
			}

			Color color;

			// Bands: 100–1000 rows P15, 1001–10000 ResourceConsuming, 10001–100000 P60, and above
			// 100000 P100, each at alpha 75.
			if (rowCount > 100000)
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P100);
			}
			else if (rowCount > 10000)
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P60);
			}
			else if (rowCount > 1000)
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_ResourceConsuming);
			}
			else
			{
				color = ServiceManager.VisualStyle.GetColor(SkinColors.Profiler_P15);
			}

			return Color.FromArgb(75, color);
		}

		internal static UnitByte ConvertToUnitByte(double value)
		{
			var result = new UnitByte();
			// Convert.ToUInt64 rounds to the nearest integer and throws OverflowException for
			// negative values or values beyond the UInt64 range.
			result.Value = Convert.ToUInt64(value);
			// Values below 2000 stay in bytes with Unit B.
			if (result.Value < 2000)
			{
				return result;
			}

			UInt64 reserve = result.Value;
			UInt64 localReserve = reserve;

			do
			{
				result.Unit++;
				// reserve is the value shifted right by 9 bits and localReserve by 10, so reserve
				// - localReserve equals value/1024 rounded to nearest: for 3000, 5 - 2 = 3 K; the
				// loop continues while the result would exceed 1999.
				reserve = localReserve >> 9;
				localReserve = reserve >> 1;
			} while (localReserve > 1999);

			result.Value = reserve - localReserve;
			return result;
		}

		private static void GetChildModels(BaseInfoViewModel rootModel, List<BaseInfoViewModel> list, bool root)
		{
			// Depth-first pre-order walk: the root is never added, and a model rejected by
			// HintBuilder.CanBuild is skipped while its children are still visited.
			if (!root && HintBuilder.CanBuild(rootModel))
			{
				list.Add(rootModel);
			}

			var children = rootModel.GetChildNodes();
			if (children == null)
			{
				return;
			}

			foreach (var childModel in children)
			{
				GetChildModels(childModel, list, false);
			}
		}
	}
}
