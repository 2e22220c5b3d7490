using System;

namespace Library
{
    /// <summary>
    /// A closed range of amounts, Min to Max (both 0 until set).
    /// </summary>
    public class MyRange
    {
        public decimal Min;
        public decimal Max;

        public MyRange()
        {
            Min = 0;
            Max = 0;
        }

        public bool IsValid(decimal value)
        {
            return value >= Min && value <= Max;
        }

        /// <summary>
        /// The value moved into the range.
        /// </summary>
        public decimal Validate(decimal value)
        {
            return Math.Max(Min, Math.Min(Max, value));
        }
    }
}
