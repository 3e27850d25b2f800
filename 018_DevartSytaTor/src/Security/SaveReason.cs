/*
 * Enumerates three save reasons: window closing, connection modifying, tree navigation.
 */
namespace Devart.SytaTor.Security {
  public enum SaveReason { WindowClosing, ConnectionModifying, TreeNavigation }

}
