using System;
using DevExpress.Utils;
using DevExpress.XtraBars;

namespace Devart.Shell {
	/// <summary>
	/// [For internal use only]
	/// </summary>
  internal interface IInternalBarControl : ICommandBarControl {
    /// <summary>
    /// Until IsCreated is true, BarItem and BarItemLink may not yet exist.
    /// </summary>
    bool IsCreated { get; }
    BarItemLink BarItemLink { get; set; }
    DevExpress.XtraBars.LinkPersistInfo LinkPersistInfo { get; set; }
    DevExpress.XtraBars.BarItem BarItem { get; }
    void SetBeginGroup(bool value);
    void PrepareForUpdate();
    /// <summary>
    /// The byDefault flag requests the default state rather than a queried one.
    /// </summary>
    void UpdateState(bool byDefault);
    /// <summary>
    /// Запускается при создании связки. Нужно для постановки Command_Status
    /// </summary>
    event EventHandler BarItemCreated;
  }
}
