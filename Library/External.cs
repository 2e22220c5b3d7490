namespace Library {
  /// <summary>
  /// External class: the base of a presentation module plug-in
  /// </summary>
  public abstract class External {
    /// <summary>
    /// VNum string
    /// </summary>
    public string VNum;

    /// <summary>
    /// Comment string
    /// </summary>
    public string Comment;

    /// <summary>
    /// RPath string
    /// </summary>
    public string RPath;

    /// <summary>
    /// Default constructor
    /// </summary>
    public External() {
      VNum = string.Empty;
      Comment = string.Empty;
      RPath = string.Empty;
    }

    /// <summary>
    /// DoModule - virtual method
    /// </summary>
    /// <param name="DataBank"></param>
    /// <param name="Action"></param>
    public virtual void DoModule(Packet DataBank, string Action) {
    }
  }
}
