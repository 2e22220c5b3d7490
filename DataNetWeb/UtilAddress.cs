/*
 * Fills a state drop-down, selects an entry by state code, and enables the list only when the
 * paired country text box is blank or names the USA. DropFillState puts an empty entry at index 0
 * before each state from WebProduct's list. DropFindState and ResolveState both fall back to index
 * 0, which relies on that blank entry being first.
 */
using System;
using System.Web.UI.WebControls;
using ListItem = System.Web.UI.WebControls.ListItem;

using Library;

namespace DataNetWeb  {
    public class UtilAddress  {
        public static void DropFillState(DropDownList d)  {
            
            WebProduct _doc = new WebProduct();
            StateList s_list = _doc.GetStateList();
            d.Items.Clear();
            d.Items.Add(new ListItem(string.Empty, string.Empty));
            for (int i = 0; i < s_list.States.Count; i++)  {
                StateItem item = (StateItem)s_list.States[i];
                d.Items.Add(new ListItem(
                    item.StateName, 
                    item.StateCode));
            }
        }

        public static void DropFindState(DropDownList d, string s_code)  {
            int d_size = d.Items.Count;
            if (d_size > 0)  {
                int index = 0;
                for (int i = 0; i < d_size; i++)  {
                    // The comparison ignores case, so "ca" matches "CA"; if nothing matches, index
                    // stays 0 and the blank entry is selected.
                    if (string.Compare(s_code, d.Items[i].Value, true) == 0)  {
                        index = i;
                        break;
                    }
                }
                d.SelectedIndex = index;
            }
        }
        
        public static void ResolveState(DropDownList d, TextBox t)  {
            string t_text = t.Text.Trim();
            bool b = false;
            if (t_text.Length == 0)
                b = true;
            else if (AddressLocale.IsUSA(t_text))
                b = true;
            if (b)
                d.Enabled = true;
            else  {
                // Clearing the selection before disabling keeps a disabled list from holding a
                // state for a non-USA address.
                d.SelectedIndex = 0;
                d.Enabled = false;
            }
        }
    }
}
