/*
 * A CtrlDate for a card's expiration: it shows and takes the month as MM/yyyy, and its value is
 * always the last day of that month, the day the card stops being good.
 */
using System;
using System.Windows.Forms;
using Library;

namespace Library
{

public class CtrlCCExpire : CtrlDate
{
  public CtrlCCExpire () : base ()
  {
    this.Style = CtrlDateStyle.Custom;
    this.CustomPattern = "MM/yyyy";
    this.ValueChanged += new EventHandler (this.Ctrl_ValueChanged);
    this.Value = this.Value;
  }

  /// <summary>
  /// Any day picked or typed moves to the end of its month; the second change this makes finds
  /// the value already there and stops.
  /// </summary>
  private void Ctrl_ValueChanged (object sender, EventArgs e)
  {
    DateTime v = this.Value;
    DateTime end = new DateTime (v.Year, v.Month, DateTime.DaysInMonth (v.Year, v.Month));
    if (v != end)
      this.Value = end;
  }
}

}
