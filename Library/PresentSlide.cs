using System.Collections;

namespace Library {
  /// <summary>
  /// PresentSlide class: one slide of a show
  /// </summary>
  public class PresentSlide {
    /// <summary>
    /// Name string (what routing keys and Next name)
    /// </summary>
    public string Name;

    /// <summary>
    /// Title string
    /// </summary>
    public string Title;

    /// <summary>
    /// Text string, with {Key} or {Packet.Key} put in from the DataBank
    /// </summary>
    public string Text;

    /// <summary>
    /// Module action run on entering the slide ("" when none)
    /// </summary>
    public string Enter;

    /// <summary>
    /// Module action run on leaving the slide forward or by Finish ("" when none)
    /// </summary>
    public string Leave;

    /// <summary>
    /// DataBank key naming the next slide when set ("" when none)
    /// </summary>
    public string Go;

    /// <summary>
    /// Name of the next slide when Go gives none ("" = the slide that follows)
    /// </summary>
    public string Next;

    /// <summary>
    /// True where the show may end (Finish)
    /// </summary>
    public bool End;

    /// <summary>
    /// Inputs (PresentField)
    /// </summary>
    public ArrayList Fields;

    /// <summary>
    /// Default constructor
    /// </summary>
    public PresentSlide() {
      Name = string.Empty;
      Title = string.Empty;
      Text = string.Empty;
      Enter = string.Empty;
      Leave = string.Empty;
      Go = string.Empty;
      Next = string.Empty;
      End = false;
      Fields = new ArrayList();
    }
  }
}
