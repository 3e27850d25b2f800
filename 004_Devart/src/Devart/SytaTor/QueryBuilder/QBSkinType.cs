/*
 * Defines the two skin choices, Default and Classic; Default is zero, the enum's default value.
 */
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor.QueryBuilder;
using Owner = Devart.SytaTor.QueryBuilder;

namespace Devart.SytaTor.QueryBuilder
{
  public enum QBSkinType
  {
	Default,
	Classic

  }
}
