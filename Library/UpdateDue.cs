/*
 * Pairs an update's due date and text, starting at tick zero and an empty string.
 */
using System;

namespace Library
{
    public class UpdateDue
    {
        public DateTime TheDate;
        public string TheText;

        // Constructor
        public UpdateDue()
        {
            // Create
            this.TheDate = new DateTime(0);
            this.TheText = string.Empty;
        }
    }
}
