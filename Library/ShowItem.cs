using System.IO;

namespace Library {
  /// <summary>
  /// ShowItem class: what the list of shows needs of one .NETPresent file
  /// </summary>
  public class ShowItem {
    /// <summary>
    /// File name without folder and extension
    /// </summary>
    public string the_name;

    /// <summary>
    /// Title of the show
    /// </summary>
    public string the_title;

    /// <summary>
    /// Custom packet of the show
    /// </summary>
    public Packet custom;

    /// <summary>
    /// Reads the show file f
    /// </summary>
    /// <param name="f"></param>
    public ShowItem(string f) {
      Present p = new Present();
      p.FileIn(f);
      the_name = Path.GetFileNameWithoutExtension(f);
      the_title = p.Title;
      custom = p.Custom;
    }
  }
}
