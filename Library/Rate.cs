using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace Library {
  /// <summary>
  /// Named rate tables read from markup and merged, one table per element:
  /// &lt;Rate&gt;&lt;Table Name="Lita_Corridor" Start="0"&gt;2.50 2.50 ...&lt;/Table&gt;&lt;/Rate&gt;.
  /// The values are separated by blanks or line breaks; the first one has index Start (0 when
  /// not given), the next Start + 1, and so on.
  /// </summary>
  public class Rate {
    private Hashtable tables;

    private class RateTable {
      public int start;
      public decimal[] data;
    }

    /// <summary>
    /// Default constructor
    /// </summary>
    public Rate() {
      tables = new Hashtable(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Merges the tables of the markup (a table of the same name is replaced)
    /// </summary>
    public void MarkupIn(string text, string root) {
      XmlDocument doc = new XmlDocument();
      doc.LoadXml(text);
      if (String.Compare(doc.DocumentElement.Name, root, true) != 0) {
        throw new Exception("Library.Rate - Invalid root \"" + doc.DocumentElement.Name + "\" (expected \"" + root + "\")");
      }
      foreach (XmlNode node in doc.DocumentElement.ChildNodes) {
        XmlElement e = node as XmlElement;
        if (e == null) continue;
        RateTable t = new RateTable();
        t.start = MyConvert.ToInt32(e.GetAttribute("Start"));
        string[] words = e.InnerText.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        t.data = new decimal[words.Length];
        for (int i = 0; i < words.Length; i++) {
          t.data[i] = Decimal.Parse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture);
        }
        tables[e.GetAttribute("Name")] = t;
      }
    }

    /// <summary>
    /// The rate at the index; 0 outside the table. A table that was never loaded is an error.
    /// </summary>
    public decimal GetRate(string table, int index) {
      RateTable t = (RateTable)tables[table];
      if (t == null) {
        throw new Exception("Library.Rate - Table \"" + table + "\" not found");
      }
      int i = index - t.start;
      if (i < 0 || i >= t.data.Length) {
        return 0;
      }
      return t.data[i];
    }

    /// <summary>
    /// One past the last index of the table (0 when there is no such table)
    /// </summary>
    public int DataCount(string table) {
      RateTable t = (RateTable)tables[table];
      if (t == null) {
        return 0;
      }
      return t.start + t.data.Length;
    }
  }
}
