using System;
using System.Web.UI.WebControls;

using Library;

namespace DataNetWeb  {
    public class UtilName  {
        /// <summary>
        /// Do two names seem similar?
        /// </summary>
        /// <param name="a_first">first name of someone</param>
        /// <param name="a_middle">middle name of someone</param>
        /// <param name="a_last">last name of some one</param>
        /// <param name="b_first">suspected first name of someone</param>
        /// <param name="b_middle">suspected middle name of someone</param>
        /// <param name="b_last">suspected last name of some one</param>
        /// <returns>true means names are similar</returns>
        public static bool IsSimilar(string a_first, string a_middle, 
                string a_last, string b_first, string b_middle, string b_last)  {
            // Set when any pair of non-empty parts clearly differs; the result is its negation.
            bool b = false;
            // Every part must be non-null; Trim and ToUpper make the match ignore case and outer
            // spaces.
            string a_f = a_first.Trim().ToUpper();
            string a_m = a_middle.Trim().ToUpper();
            string a_l = a_last.Trim().ToUpper();
            string b_f = b_first.Trim().ToUpper();
            string b_m = b_middle.Trim().ToUpper();
            string b_l = b_last.Trim().ToUpper();

            // A part counts as matching when either contains the other, so "JON" and "JONATHAN"
            // agree; an empty part on either side is skipped, so all-empty names are similar.
            if (a_f.Length > 0 && b_f.Length > 0
                    && a_f.IndexOf(b_f) == -1 && b_f.IndexOf(a_f) == -1)
                b = true;
            if (a_m.Length > 0 && b_m.Length > 0
                    && a_m.IndexOf(b_m) == -1 && b_m.IndexOf(a_m) == -1)
                b = true;
            if (a_l.Length > 0 && b_l.Length > 0
                    && a_l.IndexOf(b_l) == -1 && b_l.IndexOf(a_l) == -1)
                b = true;

            return (! b);
        }
    }
}
