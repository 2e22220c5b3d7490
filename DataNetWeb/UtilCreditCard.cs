/*
 * Fills card-type, expiry-month and expiry-year drop-downs and converts between the month and year
 * selections and a DateTime. GetExpiration returns the last day of the selected month.
 * SetExpiration works out each index as an offset from the first item's value, so it needs lists
 * filled by DropFillExpireMonth and DropFillExpireYear, whose values run consecutively.
 */
using System;
using System.Web.UI.WebControls;
using ListItem = System.Web.UI.WebControls.ListItem;

using Library;

namespace DataNetWeb  {
    public class UtilCreditCard  {
        public static void DropFillType(DropDownList d, string[] the_codes)  {
            d.Items.Clear();
            for (int i = 0; i < the_codes.Length; i++)  {
                string s_code = the_codes[i];
                string s_name = CreditCardNumber.GetTypeName(s_code);
                d.Items.Add(new ListItem(s_name, s_code));
            }
        }
        
        public static void DropFillExpireMonth(DropDownList d)  {
            int month_b = 1;
            int month_e = 12;
            d.Items.Clear();
            for (int i = month_b; i <= month_e; i++)  {
                string s_month = i.ToString();
                d.Items.Add(new ListItem(s_month, s_month));
            }
        }
        
        public static void DropFillExpireYear(DropDownList d)  {
            int year_b = 2000;
            int year_e = 2049;
            d.Items.Clear();
            for (int i = year_b; i <= year_e; i++)  {
                string s_year = i.ToString();
                d.Items.Add(new ListItem(s_year, s_year));
            }
        }
        
        public static DateTime GetExpiration(DropDownList drop_month,
                DropDownList drop_year)  {
            int i_month = MyConvert.ToInt32(drop_month.SelectedValue);
            int i_year = MyConvert.ToInt32(drop_year.SelectedValue);
            // Uses the month's final day, so month 2 of 2024 gives February 29, 2024.
            DateTime date = new DateTime(i_year, i_month, 
                DateTime.DaysInMonth(i_year, i_month));
            return date;
        }
        
        public static void SetExpiration(DropDownList drop_month,
                DropDownList drop_year, DateTime date)  {
            int i_month = date.Month;
            int i_year = date.Year;
            // The index is the value minus the first item's value: March gives 3 - 1 = 2, and 2025
            // gives 2025 - 2000 = 25. Years outside 2000 to 2049 give an index outside the list.
            drop_month.SelectedIndex = i_month - MyConvert.ToInt32(drop_month.Items[0].Value);
            drop_year.SelectedIndex = i_year - MyConvert.ToInt32(drop_year.Items[0].Value);
        }
    }
}
