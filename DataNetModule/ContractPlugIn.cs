using System;
using System.Reflection;
using Library;

namespace DataNetModule
{
	/// <summary>
	/// The rules of one contract type, as a plug-in the site puts in its program folder:
	/// &lt;type&gt;.DLL holding the class &lt;type&gt;.&lt;type&gt; derived from ContractPlugIn.
	/// Each action reads what it needs from the packet and leaves its answer there (a flag of the
	/// action's name, ImportMarkup for records to add, a drawing on TheCanvas...).
	/// </summary>
	public abstract class ContractPlugIn
	{
		public string RPath;

		public abstract void DoAction(Packet data, string action);

		/// <summary>
		/// Loads the contract type's plug-in from a_dir and runs the action on data.
		/// </summary>
		public static void Invoke(string a_dir, string a_type, Packet data, string action)
		{
			string e = string.Empty;
			string d = a_dir + a_type + ".DLL";
			string c = a_type + "." + a_type;
			AssemblyResolve ar = new AssemblyResolve(a_dir);

			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ar.EventHandler);

			try
			{
				Assembly a = AssemblyUtility.Get(d);
				Type t = a.GetType(c);
				if (t == null)
				{
					e = "Cannot find class \"" + a_type + "\" in file \"" + d + "\"";
				}
				else if (t.BaseType.FullName != "DataNetModule.ContractPlugIn")
				{
					e = "Class \"" + a_type + "\" was not derived from DataNetModule.ContractPlugIn";
				}
				else
				{
					ContractPlugIn o = (ContractPlugIn)Activator.CreateInstance(t);
					o.RPath = a_dir;
					try
					{
						o.DoAction(data, action);
					}
					catch (Exception x)
					{
						e = "Error in class \"" + a_type + "\" Action=\"" + action + "\" {" + x.GetBaseException().Message + "}";
					}
				}
			}
			catch (Exception x)
			{
				e = "Cannot load file \"" + d + "\" {" + x.Message + "}";
			}

			AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(ar.EventHandler);

			if (e.Length > 0) throw new Exception("ContractPlugIn.Invoke - " + e);
		}
	}
}
