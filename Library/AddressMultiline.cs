using System;

namespace Library {
  /// <summary>
  /// The street lines of an address as one text.
  /// </summary>
  public class AddressMultiline {
    /// <summary>
    /// The non-empty lines, trimmed, one a line ("\r\n" between them).
    /// </summary>
    public static string Assemble(params string[] lines) {
      string s = string.Empty;
      foreach (string line in lines) {
        string t = line.Trim();
        if (t.Length == 0) continue;
        s = (s.Length > 0) ? s + "\r\n" + t : t;
      }
      return s;
    }
  }
}
