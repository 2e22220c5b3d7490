/*
 * Fills a drop-down with two labelled entries whose values are false.ToString() and
 * true.ToString(), so the selected value parses back to a Boolean. Any earlier items are cleared,
 * and false is at index 0.
 */
using System.Web.UI.WebControls;
using ListItem = System.Web.UI.WebControls.ListItem;

using Library;

namespace DataNetWeb  {
    public class UtilBoolean  {
        public static void DropFillNoYes(DropDownList d)  {
            d.Items.Clear();
            d.Items.Add(new ListItem("No", false.ToString()));
            d.Items.Add(new ListItem("Yes", true.ToString()));
        }
        
        public static void DropFillOffOn(DropDownList d)  {
            d.Items.Clear();
            d.Items.Add(new ListItem("Off", false.ToString()));
            d.Items.Add(new ListItem("On", true.ToString()));
        }
        
        /// <summary>
        /// Only the labels differ from the other two methods; the values are the same.
        /// </summary>
        public static void DropFillFalseTrue(DropDownList d)  {
            d.Items.Clear();
            d.Items.Add(new ListItem("False", false.ToString()));
            d.Items.Add(new ListItem("True", true.ToString()));
        }
    }
}
