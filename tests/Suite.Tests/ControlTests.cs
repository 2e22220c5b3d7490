/*
 * Drives the Library's WinForms controls through their public members and checks the values they
 * settle on. CtrlDate and CtrlEditOutlay are given limits, then fed typed text or values that fall
 * outside those limits, and the tests assert the clamped results. The outlay grid's edit cycle
 * only runs on a shown form. The language tests push a form's texts into an XmlDocument from
 * LangManager.NewDocument, edit attributes in it, and pull it onto a fresh instance. Both
 * instances carry the same form and control names, so the paths in the document match on both
 * sides.
 */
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
            // A clone of the invariant format gives month/day/year text whatever the machine's
            // culture; Clone is needed because the invariant instance is read-only.
            date.SetFormInfo((DateTimeFormatInfo)CultureInfo.InvariantCulture.DateTimeFormat.Clone());
            date.MinDate = new DateTime(2000, 1, 1);
            date.MaxDate = new DateTime(2030, 12, 31);
            int changed = 0;
            // Counts ValueChanged raises, which are checked after the three text assignments.
            date.ValueChanged += delegate { changed++; };

            date.Text = "03/15/2010";
            Assert.Equal(new DateTime(2010, 3, 15), date.Value);
            Assert.Equal("03/15/2010", date.Text);
            // 2045 lies past MaxDate, so the date is clamped to 31 Dec 2030 instead of being
            // refused.
            date.Text = "07/04/2045";
            Assert.Equal(new DateTime(2030, 12, 31), date.Value);
            // Unparsable text keeps the last value and rewrites Text from it. The count of 2 shows
            // that this failed parse raised no ValueChanged.
            date.Text = "not a date";
            Assert.Equal(new DateTime(2030, 12, 31), date.Value);
            Assert.Equal("12/31/2030", date.Text);
            Assert.Equal(2, changed);

            // A Value below MinDate is raised to MinDate.
            date.Value = new DateTime(1990, 1, 1);
            Assert.Equal(new DateTime(2000, 1, 1), date.Value);
            // A MinDate past MaxDate drags both MaxDate and the current Value up to it.
            date.MinDate = new DateTime(2040, 1, 1);
            Assert.Equal(new DateTime(2040, 1, 1), date.MaxDate);
            Assert.Equal(new DateTime(2040, 1, 1), date.Value);

            // While AllowNull is off, empty text does not make the value null.
            date.Text = "";
            Assert.False(date.NullValue);
            date.AllowNull = true;
            // Once nulls are allowed, whitespace-only text counts as empty, and Text reads back as
            // "".
            date.Text = "  ";
            Assert.True(date.NullValue);
            Assert.Equal("", date.Text);
            // Assert.Throws matches the exact type, so NullValue must throw a plain Exception
            // while nulls are disallowed.
            Assert.Throws<Exception>(() => { date.AllowNull = false; date.NullValue = true; });
        }
    
        [Fact]
        public void CtrlEditOutlayKeepsValuesPerColumnAndAgeWithinLimits()
        {
            CtrlEditOutlay editor = new CtrlEditOutlay();
            // The age range 45..99 becomes YMin and YMax. Every Put, Set and Get below is checked
            // against it.
            editor.Reset(45, 99);
            // The last two arguments are the column's limits, 0 and 500000, as the ValidateData
            // and Set results show.
            editor.Add("Amount", 1, 0, 0m, 500000m);
            System.Collections.ArrayList keys = new System.Collections.ArrayList();
            keys.Add("Level\t1");
            keys.Add("Increasing\t2");
            // Its limits are 1 and 2, and an unset age reads the minimum: Get(1, 70) is 1.
            editor.Add(new string[] { "Death", "benefit" }, 0, 0, 1m, 2m, keys);

            Assert.Equal(45, editor.YMin);
            Assert.Equal(99, editor.YMax);
            Assert.Equal(1m, editor.Get(1, 70));
            // The range 40..60 is clipped to 45..60, because 40 is below YMin.
            editor.Put(0, 40, 60, 250000m);
            // The range 55..120 is clipped at YMax, so age 99 reads 2 while age 54 keeps the
            // default 1.
            editor.Put(1, 55, 120, 2m);
            // 900000 is above the column's 500000 limit, so age 61 stores 500000.
            editor.Set(0, 61, 900000m);
            Assert.Equal(250000m, editor.Get(0, 45));
            Assert.Equal(250000m, editor.Get(0, 60));
            Assert.Equal(500000m, editor.Get(0, 61));
            Assert.Equal(1m, editor.Get(1, 54));
            Assert.Equal(2m, editor.Get(1, 99));
            Assert.Equal(keys, editor.GetColumnKeys(1));
            // Out-of-range input is pulled into range: -5 becomes the column minimum 0, and age
            // 120 becomes YMax 99.
            Assert.Equal(0m, editor.ValidateData(0, -5m));
            Assert.Equal(99, editor.ValidateAge(120));
            // Get does not clamp; an age past YMax throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => editor.Get(0, 100));

            // Its own texts travel in a form's language document.
            Form form = new Form();
            form.Name = "FormView";
            editor.Name = "Editor";
            form.Controls.Add(editor);
            XmlDocument doc = LangManager.NewDocument;
            // Writes the form's control tree into the document, with the editor's own texts nested
            // under its control name.
            LangManager.PushControl(doc.DocumentElement, form);
            ((XmlElement)doc.SelectSingleNode("//Editor/HeadAge")).SetAttribute("Text", "Alter");
            CtrlEditOutlay other = new CtrlEditOutlay();
            other.Name = "Editor";
            Form form2 = new Form();
            form2.Name = "FormView";
            form2.Controls.Add(other);
            // Pulls onto a second editor reached through the same form and control names. The
            // edited HeadAge text lands in its LangTable.
            LangManager.PullControl(doc.DocumentElement, form2);
            Assert.Equal("Alter", other.LangTable["HeadAge"]);
        }

        [Fact]
        public void CtrlEditOutlayTakesTypedValuesIntoItsLimits()
        {
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under en-US the typed "$275,000.50" parses as currency. The caller's culture is
            // restored in finally.
            System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            Form form = new Form();
            try
            {
                CtrlEditOutlay editor = new CtrlEditOutlay();
                editor.Reset(45, 99);
                editor.Add("Amount", 1, 0, 0m, 5000000m);
                form.Controls.Add(editor);
                // The grid needs a shown form before BeginEdit can put a cell into edit mode.
                form.Show();
                DataGridView grid = (DataGridView)editor.Controls["GridOutlay"];
                Func<int, string, decimal> type = (age, text) =>
                {
                    // The row index is the age less YMin 45, and cell 1 holds the Amount column
                    // that Get(0, age) reads back.
                    grid.CurrentCell = grid.Rows[age - 45].Cells[1];
                    grid.BeginEdit(true);
                    // A null text commits whatever the editing control already shows.
                    if (text != null) grid.EditingControl.Text = text;
                    // EndEdit succeeds even for out-of-range or bad text, because the value is
                    // clamped instead of being rejected.
                    Assert.True(grid.EndEdit());
                    Assert.False(grid.IsCurrentCellInEditMode);
                    return editor.Get(0, age);
                };
                Assert.Equal(275000.50m, type(45, "$275,000.50"));
                Assert.Equal(275000.50m, type(45, null));      // left as it was
                // 9000000 exceeds the 5000000 limit and is stored as 5000000.
                Assert.Equal(5000000m, type(46, "9000000"));
                Assert.Equal(0m, type(47, "-12"));
                // Non-numeric text leaves age 46 at its previous 5000000.
                Assert.Equal(5000000m, type(46, "no number"));
            }
            finally
            {
                form.Dispose();
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LanguageDocumentOfAFormIsReadBackOntoAnotherInstance()
        {
            XmlDocument doc = LangManager.NewDocument;
            // Constructing with a document element writes the form's texts into that document. The
            // instance itself is then discarded.
            new FormSignature(doc.DocumentElement).Dispose();
            XmlElement e = doc.DocumentElement["FormSignature"];
            Assert.Equal("Signature Capture", e.GetAttribute("Text"));
            // The nesting follows the control tree: menu items sit under their menu, string-table
            // entries under TableMess, and the embedded language document under LangDocument.
            e["PushCancel"].SetAttribute("Text", "Abbrechen");
            e["MenuMain"]["MainImage"]["MainImageClear"].SetAttribute("Text", "Leeren");
            e["TableMess"]["ErrDevice"].SetAttribute("Text", "Kein Tablett");
            e["LangDocument"]["FormMessageBox"]["PushOK"].SetAttribute("Text", "Gut");

            FormSignature form = new FormSignature();
            // The texts are pulled onto a default-constructed instance, which picks up every edit
            // made above.
            LangManager.PullControl(doc.DocumentElement, form);
            Assert.Equal("Abbrechen", form.Controls["PushCancel"].Text);
            MenuStrip menu = (MenuStrip)form.Controls["MenuMain"];
            Assert.Equal("Leeren", ((ToolStripMenuItem)menu.Items["MainImage"]).DropDownItems["MainImageClear"].Text);
            Assert.Equal("Kein Tablett", ((CtrlStringTable)form.Controls["TableMess"]).Table["ErrDevice"]);

            // The message box the form shows takes its button texts from the form's document.
            XmlDocument inner = ((CtrlLangDocument)form.Controls["LangDocument"]).Document;
            // The message box reads its button texts from the element it is given. PushOK takes
            // "Gut", while PushCancel, left unedited, keeps "Cancel".
            FormMessageBox box = new FormMessageBox("No tablet", "Error", MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning, 1F, inner.DocumentElement);
            Assert.Equal("Gut", box.Controls["PushOK"].Text);
            Assert.Equal("Cancel", box.Controls["PushCancel"].Text);
            // With OKCancel, the Cancel button becomes the form's CancelButton.
            Assert.Same(box.Controls["PushCancel"], box.CancelButton);
        }
    }
}
