namespace Library {
  /// <summary>
  /// PresentField class: one input of a slide. Kind "Edit" keeps the typed text under Key,
  /// "Choice" the index of the picked item (0 = first), "Check" true or false.
  /// </summary>
  public class PresentField {
    /// <summary>
    /// Kind string (Edit, Choice, Check)
    /// </summary>
    public string Kind;

    /// <summary>
    /// DataBank key the input reads and writes
    /// </summary>
    public string Key;

    /// <summary>
    /// Label string
    /// </summary>
    public string Label;

    /// <summary>
    /// Items of a Choice
    /// </summary>
    public string[] Items;

    /// <summary>
    /// Default constructor
    /// </summary>
    public PresentField() {
      Kind = "Edit";
      Key = string.Empty;
      Label = string.Empty;
      Items = new string[0];
    }
  }
}
