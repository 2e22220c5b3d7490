using System;
using System.Windows;
using System.Windows.Forms;

namespace Library
{
	public class ProdGraphLoad
	{
		public static void Invoke(string a_dir,string a_name,ProdProfile Profile,Packet DataPerson,
			Packet DataIn,Packet DataOut,Packet DataOption,Graph TheGraph)
		{
			BaseGraphLoad.Invoke("ProdGraph","DoGraph",a_dir,a_name,
				new object[]{Profile,DataPerson,DataIn,DataOut,DataOption,TheGraph},null);
		}

		public static void Service(Window Parent,ProxySetup proxy_setup,
			string the_url,int the_timeout,string the_gate,string the_key,string the_product,
			Packet DataPerson,Packet DataIn,Packet DataOut,Packet DataOption,Graph TheGraph)
		{
			ServiceForm(UIThunk.WindowToForm(Parent),proxy_setup,the_url,the_timeout,the_gate,the_key,
				the_product,DataPerson,DataIn,DataOut,DataOption,TheGraph);
		}

		/// <summary>
		/// The Service route for WinForms callers (its own name: under Mono a call that has to
		/// choose between this and the Window overload loads the WPF assemblies)
		/// </summary>
		public static void ServiceForm(Form Parent,ProxySetup proxy_setup,
			string the_url,int the_timeout,string the_gate,string the_key,string the_product,
			Packet DataPerson,Packet DataIn,Packet DataOut,Packet DataOption,Graph TheGraph)
		{
			BaseGraphLoad.Service("ProdGraph","Product","Product",Parent,proxy_setup,the_url,the_timeout,
				the_gate,the_key,the_product,DataPerson,DataIn,DataOut,DataOption,TheGraph);
		}
	}
}
