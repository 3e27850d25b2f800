/*
 * Holds the identifiers of this editor feature's option pages as shared string fields, so that
 * each page is referenced through one value.
 */
namespace Devart.SytaTor.ZalbeLia {
/// <summary>
/// The private constructor prevents instances, so only the static fields are used.
/// </summary>
internal sealed class ZalbeLiaOptionPageIds {
  private ZalbeLiaOptionPageIds(){}
  public static readonly string General = "Devart.SytaTor.Options.TextEditor.ZalbeLia.General";
  public static readonly string Advanced = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Advanced";
  public static readonly string ListMembers = "Devart.SytaTor.Options.TextEditor.ZalbeLia.ListMembers";
  public static readonly string Alias = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Alias";
  public static readonly string Caption = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Caption";
  public static readonly string QueryResultGrid = "Devart.SytaTor.Options.TextEditor.ZalbeLia.QueryResultGrid";
  public static readonly string TabsColor = "Devart.SytaTor.Options.TextEditor.ZalbeLia.TabsColor";
  public static readonly string Notifications = "Devart.SytaTor.Options.TextEditor.ZalbeLia.Notifications";
}
}
