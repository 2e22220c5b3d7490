using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Library {
  /// <summary>
  /// Debug listing of a calculation: text and right-aligned numbers collected line by line and
  /// written to the file at the end (or when an exception is noted). An empty file name records
  /// nothing.
  /// </summary>
  public class Debug {
    private string file;
    private StringBuilder text;

    /// <summary>
    /// Records into the file when its name is not empty
    /// </summary>
    public Debug(string the_file) {
      file = (the_file == null) ? string.Empty : the_file;
      text = new StringBuilder();
    }

    /// <summary>
    /// Whether anything is recorded
    /// </summary>
    public bool IsRecording {
      get { return file.Length > 0; }
    }

    public void AppendText(string s) {
      if (IsRecording) text.Append(s);
    }

    public void EndOfLine() {
      if (IsRecording) text.Append("\r\n");
    }

    /// <summary>
    /// The number with the given decimals, right-aligned in width characters
    /// </summary>
    public void AppendNumber(int width, decimal d, int decimals) {
      AppendText(d.ToString("F" + decimals.ToString(), CultureInfo.InvariantCulture).PadLeft(width));
    }

    public void AppendNumber(int width, int n) {
      AppendText(n.ToString(CultureInfo.InvariantCulture).PadLeft(width));
    }

    /// <summary>
    /// Notes the exception and writes what was recorded
    /// </summary>
    public void Exception(string message) {
      EndOfLine();
      AppendText("EXCEPTION: " + message);
      EndOfLine();
      EndOfData();
    }

    /// <summary>
    /// Writes what was recorded to the file
    /// </summary>
    public void EndOfData() {
      if (IsRecording) File.WriteAllText(file, text.ToString());
    }
  }
}
