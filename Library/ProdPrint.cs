namespace Library {
  /// <summary>
  /// ProdPrint class
  /// </summary>
  public abstract class ProdPrint {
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
    public ProdPrint() {
      VNum = string.Empty;
      Comment = string.Empty;
      RPath = string.Empty;
    }

    /// <summary>
    /// DoPrint - virtual method
    /// </summary>
    /// <param name="Profile"></param>
    /// <param name="DataPerson"></param>
    /// <param name="DataIn"></param>
    /// <param name="DataOut"></param>
    /// <param name="DataOption"></param>
    /// <param name="TheCanvas"></param>
    public virtual void DoPrint(
      ProdProfile Profile,
      Packet DataPerson,
      Packet DataIn,
      Packet DataOut,
      Packet DataOption,
      Canvas TheCanvas) {
    }
  }
}
