/*
 * Fills a drop-down with two entries whose values are the strings "0" and "1", clearing any
 * earlier items.
 */
using System.Web.UI.WebControls;
using ListItem = System.Web.UI.WebControls.ListItem;

using Library;

namespace DataNetWeb  {
    public class UtilSex  {
        public static void DropFillSex(DropDownList d)  {
            d.Items.Clear();
            d.Items.Add(new ListItem("Male", "0"));
            d.Items.Add(new ListItem("Female", "1"));
        }
    }
}
