namespace Library {
  /// <summary>
  /// Load_method for an External module
  /// </summary>
  public class ExternalLoad {
    /// <summary>
    /// Load_method
    /// </summary>
    /// <param name="a_dir"></param>
    /// <param name="a_name"></param>
    /// <param name="DataBank"></param>
    /// <param name="Action"></param>
    public static void Invoke(
      string a_dir,
      string a_name,
      Packet DataBank,
      string Action) {

      BaseGraphLoad.Invoke("External", "DoModule", a_dir, a_name,
        new object[] { DataBank, Action }, null);
    }
  }
}
