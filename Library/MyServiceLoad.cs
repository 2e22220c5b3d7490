using System;
using System.Reflection;
using System.Xml;

namespace Library {

	/// <summary>
	/// Loads in a service from an external DLL.
	/// </summary>
	public class MyServiceLoad {

		/// <summary>
		/// Calls a service.
		/// </summary>
		/// <param name="a_dir">Directory to load from.</param>
		/// <param name="a_prefix">Prefix to add on the front of the name.</param>
		/// <param name="a_name">Name of the service.</param>
		/// <param name="Command">Command to give the service.</param>
		/// <param name="TheData">Data.</param>
		public static XmlDocument Invoke (string a_dir, string a_prefix, string a_name, string Command, XmlElement TheData) {
			XmlDocument Man_Doc;
			string ErrStr;
			string dllname;
			string classname;
			AssemblyResolve AssRes;
			
			Man_Doc = null;
			ErrStr = string.Empty;
			// No separator is inserted, so a_dir must end with a path separator; for example
			// "C:\Svc\" + "X_" + "Mail" gives "C:\Svc\X_Mail.DLL".
			dllname = a_dir + a_prefix + a_name + ".DLL";
			// The class must sit in a namespace equal to its own name, for example "Mail.Mail".
			classname = a_name + "." + a_name;

			AssRes = new AssemblyResolve (a_dir);
			// Lets dependencies of the plug-in resolve from a_dir while it loads and runs; the
			// handler is removed again before returning.
			AppDomain.CurrentDomain.AssemblyResolve += new System.ResolveEventHandler (AssRes.EventHandler);

			try {

				Assembly assembly = AssemblyUtility.Get (dllname);

				// Get the type to use.
				Type TheType = assembly.GetType (classname);
				if (TheType == null) {
					ErrStr = "Cannot find class \"" + a_name + "\" in file \"" + dllname + "\"";
				} else {
	
					// Only a direct subclass passes; a class deriving from another subclass of
					// MyService is rejected.
					if (TheType.BaseType.FullName == "Library.MyService") {

						FieldInfo VersionField = TheType.GetField ("VNum");
						FieldInfo CommentField = TheType.GetField ("Comment");
						FieldInfo RPathField = TheType.GetField ("RPath");

						// Get the method information using the method info class
						MethodInfo RunMethod = TheType.GetMethod ("Service");

						try {
	
							// Create an instance of TheType
							object InstanceFromAssembly = Activator.CreateInstance (TheType);

							RPathField.SetValue (InstanceFromAssembly, a_dir);

							// Invoke the Service method
							try {
								object [] Params = new object [2];
								Params [0] = Command;
								Params [1] = TheData;
								Man_Doc = (XmlDocument) RunMethod.Invoke (InstanceFromAssembly, Params);
							} catch (Exception ex) {
								// Reports the plug-in's own Comment and VNum with the innermost
								// exception message.
								ErrStr = "Error in class \"" + a_name + "\" " +
									"(" + CommentField.GetValue (InstanceFromAssembly).ToString () + " " + 
									"Version " + VersionField.GetValue (InstanceFromAssembly).ToString () + ") " +
									"- {" + ex.GetBaseException ().Message + "}";
							}
						} catch {
							ErrStr = "Cannot make class \"" + a_name + "\"";
						}
					} else {
						ErrStr = "Class \"" + a_name + "\" was not derived from Library.MyService";
					}
				}
			} catch {
				// Any failure not caught further in, including a failing resolve or lookup, is
				// reported as a load failure.
				ErrStr = "Cannot load file \"" + dllname + "\"";
			}
			AppDomain.CurrentDomain.AssemblyResolve -= new System.ResolveEventHandler (AssRes.EventHandler);

			// Every failure is raised as a single exception; a null reply from the plug-in is
			// returned as is.
			if (ErrStr.Length != 0) {
				throw new Exception ("MyServiceLoad.Invoke - " + ErrStr);
			}

			return Man_Doc;
		}
	}
}
