using System;
using System.Collections;
using System.Reflection;
using System.Windows;

namespace Library
{
	/// <summary>
	/// What the launcher loads for FormType LibProdWindow: it opens a_dir + a_name + ".DLL", class
	/// a_name.a_name derived from Library.ProdWindow, and hands it the launcher's call.
	/// </summary>
	public class ProdWindowLoad
	{
		/// <summary>
		/// The product's Info packet as markup (the launcher wraps it in &lt;Packet&gt;).
		/// </summary>
		public string GetInfoXML(string a_dir, string a_name)
		{
			return Load(a_dir, a_name, "GetInfoXML", false, null, false);
		}

		/// <summary>
		/// Opens the window: with StoreLocal it keeps its case files (Replace), else Normal.
		/// </summary>
		public void Invoke(string a_dir, string a_name, Window owner, bool StoreLocal)
		{
			Load(a_dir, a_name, "Invoke", true, owner, StoreLocal);
		}

		// The class is found and checked here, apart from the window: a runtime without WPF fails
		// a whole method that names a WPF type, and the errors below still come out.
		private static string Load(string a_dir, string a_name, string a_call, bool show, object owner, bool store_local)
		{
			string e = string.Empty;
			string r = string.Empty;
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
				} else if (t.BaseType.FullName != "Library.ProdWindow") {
					e = "Class \"" + a_name + "\" was not derived from Library.ProdWindow";
				} else {
					try {
						if (show) e = Show(t, a_dir, owner, store_local);
						else r = Info(t, a_dir);
					} catch (Exception x) {
						e = "Cannot make class \"" + a_name + "\" {" + x.GetBaseException().Message + "}";
					}
				}
			} catch (Exception x) {
				e = "Cannot load file \"" + d + "\" {" + x.GetBaseException().Message + "}";
			}

			AppDomain.CurrentDomain.AssemblyResolve -=
				new ResolveEventHandler(ar.EventHandler);

			if (e.Length > 0) throw new Exception("ProdWindowLoad." + a_call + " - " + e);
			return r;
		}

		private static ProdWindow Make(Type t, string a_dir)
		{
			ProdWindow w = (ProdWindow)Activator.CreateInstance(t);
			w.RPath = a_dir;
			return w;
		}

		private static string Info(Type t, string a_dir)
		{
			ProdWindow w = Make(t, a_dir);
			string s = w.Info.MarkupOut(false);
			w.Close();
			return s;
		}

		// Gives the error of the window's own run, or an empty string.
		private static string Show(Type t, string a_dir, object owner, bool store_local)
		{
			ProdWindow w = Make(t, a_dir);
			try {
				w.DoWindow((Window)owner,
					store_local ? ProdWindowMode.Replace : ProdWindowMode.Normal,
					new Packet(), new Packet(), new Packet(), new Packet(), new Packet(), new Packet(),
					new Canvas(), new ArrayList(), null, null, null);
			} catch (Exception x) {
				return "Error in class \"" + t.Name + "\" (" + w.Comment +
					" Version " + w.VNum + ") {" + x.GetBaseException().Message + "}";
			}
			return string.Empty;
		}
	}
}
