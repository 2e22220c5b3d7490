using System;
using System.IO;
using System.Reflection;

namespace Library {
  /// <summary>
  /// Load_and_Service_method for product calculators
  /// </summary>
  public class ProdCalcLoad {
    /// <summary>
    /// Load_Calc_method
    /// </summary>
    public static void Invoke(
      string a_dir,
      string a_name,
      ProdProfile Profile,
      Packet DataPerson,
      Packet DataIn,
      Packet DataOut,
      string Action) {

      Invoke(a_dir, a_name, Profile, DataPerson, DataIn, DataOut, Action, null);
    }

    /// <summary>
    /// Load_Calc_method with a progress callback
    /// </summary>
    public static void Invoke(
      string a_dir,
      string a_name,
      ProdProfile Profile,
      Packet DataPerson,
      Packet DataIn,
      Packet DataOut,
      string Action,
      CallbackProdCalcProgress Progress) {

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
          if (t.BaseType.FullName == "Library.ProdCalc") {
            FieldInfo Version = t.GetField("VNum");
            FieldInfo Comment = t.GetField("Comment");
            FieldInfo RPath = t.GetField("RPath");
            FieldInfo Callback = t.GetField("Progress");
            MethodInfo mi = t.GetMethod("DoCalc");

            try {
              object o = Activator.CreateInstance(t);

              RPath.SetValue(o, a_dir);
              Callback.SetValue(o, Progress);

              try {
                object[] param = new object[] {
                  Profile,
                  DataPerson,
                  DataIn,
                  DataOut,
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
            e = "Class \"" + a_name + "\" was not derived from Library.ProdCalc";
          }
        }
      } catch (Exception x) {
        e = "Cannot load file \"" + d + "\" {" + x.Message + "}";
      }

      AppDomain.CurrentDomain.AssemblyResolve -=
        new ResolveEventHandler(ar.EventHandler);

      if (e.Length > 0) throw new Exception("ProdCalcLoad.Invoke - " + e);
    }
  }
}
