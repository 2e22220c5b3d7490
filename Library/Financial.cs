using System;
using Microsoft.VisualBasic;

namespace Library
{
    /// <summary>
    /// Interest and present value of level payments, handed on to Microsoft.VisualBasic.Financial.
    /// Amounts paid in (pv, pmt) and the value received at the end (fv) are given as positive
    /// figures; rates are per period.
    /// </summary>
    public class Financial
    {
        /// <summary>
        /// Rate per period at which pv paid now and pmt paid each period grow to fv after n
        /// periods (-1 when nothing is left, 0 when exactly what was paid is left: Mono's Rate
        /// finds no answer there).
        /// </summary>
        public static double I(double fv, double pv, double pmt, double n, bool due)
        {
            if (fv <= 0)
            {
                return -1;
            }
            if (fv == pv + pmt * n)
            {
                return 0;
            }
            return Microsoft.VisualBasic.Financial.Rate(n, -pmt, -pv, fv, Mode(due), 0.01);
        }

        /// <summary>
        /// Present value of n payments pmt at the rate per period, with fv left at the end.
        /// </summary>
        public static double PV(double fv, double pmt, double rate, double n, bool due)
        {
            return Microsoft.VisualBasic.Financial.PV(rate, n, pmt, fv, Mode(due));
        }

        private static DueDate Mode(bool due)
        {
            return due ? DueDate.BegOfPeriod : DueDate.EndOfPeriod;
        }
    }
}
