using System;
using System.Globalization;
using System.Windows.Forms;
using System.Xml;
using Library;
using Xunit;

namespace Suite.Tests
{
    /// <summary>The Library's WinForms controls and dialogs.</summary>
    public class ControlTests
    {
        [Fact]
        public void CtrlDateParsesTypedTextAndClampsItToTheLimits()
        {
            CtrlDate date = new CtrlDate();
            date.SetFormInfo((DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone());
            date.MinDate = new DateTime(2000, 1, 1);
            date.MaxDate = new DateTime(2030, 12, 31);
            int changed = 0;
            date.ValueChanged += delegate { changed++; };

            date.Text = "03/15/2010";
            Assert.Equal(new DateTime(2010, 3, 15), date.Value);
            Assert.Equal("03/15/2010", date.Text);
            date.Text = "07/04/2045";
            Assert.Equal(new DateTime(2030, 12, 31), date.Value);
            date.Text = "not a date";
            Assert.Equal(new DateTime(2030, 12, 31), date.Value);
            Assert.Equal("12/31/2030", date.Text);
            Assert.Equal(2, changed);

            date.Value = new DateTime(1990, 1, 1);
            Assert.Equal(new DateTime(2000, 1, 1), date.Value);
            date.MinDate = new DateTime(2040, 1, 1);
            Assert.Equal(new DateTime(2040, 1, 1), date.MaxDate);
            Assert.Equal(new DateTime(2040, 1, 1), date.Value);

            date.Text = "";
            Assert.False(date.NullValue);
            date.AllowNull = true;
            date.Text = "  ";
            Assert.True(date.NullValue);
            Assert.Equal("", date.Text);
            Assert.Throws<Exception>(() => { date.AllowNull = false; date.NullValue = true; });
        }
    }
}
