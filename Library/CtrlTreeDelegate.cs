/*
 * Callback signatures for the tree control's events, plus two CtrlTreeRoot-named delegates whose
 * shapes match its Rebuild/Redraw and NewDoor/NewCheck callbacks.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Library {
  public delegate void EventTreeNodeTrack(CtrlTreeNode n);
  public delegate void EventTreeNodeSelect(CtrlTreeNode n);
  public delegate void EventTreeNodeClick(CtrlTreeNode n, Rectangle node_rectangle, Point mouse_offset, MouseButtons mouse_button);
  public delegate void EventTreeScrolled();
  public delegate void EventTreeNodeDoor(CtrlTreeNode n);
  public delegate void EventTreeNodeCheck(CtrlTreeNode n);
  public delegate void CtrlTreeRootAction();
  public delegate void CtrlTreeRootNotify(CtrlTreeNode n);
}
