using System;
using System.Globalization;

namespace Library
{
    /// <summary>
    /// CtrlDate's date rules without the control, for a window that types the date into its own
    /// text box: Value kept within MinDate..MaxDate (moving one limit past the other drags it
    /// along), text read in the current culture and written in its short date pattern.
    /// </summary>
    public class MyDateEntry
    {
        private DateTime my_min;
        private DateTime my_max;
        private DateTime my_value;

        public MyDateEntry()
        {
            my_min = DateTime.MinValue;
            my_max = DateTime.MaxValue;
            my_value = DateTime.Today;
        }

        public DateTime MinDate
        {
            get { return my_min; }
            set
            {
                my_min = value;
                if (my_max < value)
                    my_max = value;
                Value = my_value;
            }
        }

        public DateTime MaxDate
        {
            get { return my_max; }
            set
            {
                my_max = value;
                if (my_min > value)
                    my_min = value;
                Value = my_value;
            }
        }

        public DateTime Value
        {
            get { return my_value; }
            set
            {
                DateTime tmp = value;
                if (tmp < my_min)
                    tmp = my_min;
                if (tmp > my_max)
                    tmp = my_max;
                my_value = tmp;
            }
        }

        /// <summary>
        /// Reads the typed text into Value (text that does not parse leaves it as it was) and
        /// gives the text of the value kept.
        /// </summary>
        public string Text2Value(string text)
        {
            DateTime dt = my_value;
            try
            {
                dt = DateTime.Parse(text, CultureInfo.CurrentCulture.DateTimeFormat, DateTimeStyles.AllowWhiteSpaces);
            }
            catch
            {
            }
            Value = dt;
            return Value2Text();
        }

        public string Value2Text()
        {
            return my_value.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture.DateTimeFormat);
        }
    }
}
