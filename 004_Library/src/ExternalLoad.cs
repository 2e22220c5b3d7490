using System;
using System.Reflection;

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

      string e = string.Empty;
      string d = a_dir + a_name + ".DLL";
      string c = a_name + "." + a_name;
      AssemblyResolve ar = new AssemblyResolve(a_dir);

      AppDomain.CurrentDomain.AssemblyResolve +=
        new ResolveEventHandler(ar.EventHandler);

      try {
        Assembly a = AssemblyUtility.Get(d);
        Type t = a.GetType(c);

        if (t == null) {
          e = "Cannot find class \"" + a_name + "\" in file \"" + d + "\"";
        } else {
          if (t.BaseType.FullName == "Library.External") {
            FieldInfo Version = t.GetField("VNum");
            FieldInfo Comment = t.GetField("Comment");
            FieldInfo RPath = t.GetField("RPath");
            MethodInfo mi = t.GetMethod("DoModule");

            try {
              object o = Activator.CreateInstance(t);

              RPath.SetValue(o, a_dir);

              try {
                object[] param = new object[] {
                  DataBank,
                  Action };

                mi.Invoke(o, param);

              } catch (Exception x) {
                e = "Error in class \"" + a_name +
                  "\" (" + Comment.GetValue(o).ToString() +
                  " Version " + Version.GetValue(o).ToString() +
                  ") {" + x.GetBaseException().Message + "}";
              }
            } catch (Exception x) {
              e = "Cannot make class \"" + a_name + "\" {" + x.Message + "}";
            }
          } else {
            e = "Class \"" + a_name + "\" was not derived from Library.External";
          }
        }
      } catch (Exception x) {
        e = "Cannot load file \"" + d + "\" {" + x.Message + "}";
      }

      AppDomain.CurrentDomain.AssemblyResolve -=
        new ResolveEventHandler(ar.EventHandler);

      if (e.Length > 0) throw new Exception("ExternalLoad.Invoke - " + e);
    }
  }
}
