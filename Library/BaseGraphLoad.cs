/*
 * Runs graph plug-ins either locally or through a remote service. Locally, a DLL named after the
 * class is loaded from a directory and its class is checked against a Library base type. It then
 * gets the directory and an optional progress object through public fields, and the named method
 * is called by reflection. Remotely, the packets go out in an XML request with an MD5 hash, and
 * the returned base64 file is read into the graph.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Security.Cryptography;
using System.Text;

namespace Library
{
	public class BaseGraphLoad
	{
		public static void Invoke(string a_dir,string a_name,Packet DataPerson,
			Packet DataIn,Packet DataOut,Packet DataOption,Graph TheGraph)
		{
			// The base name BaseGraph also prefixes any thrown message, giving
			// "BaseGraphLoad.Invoke - ...".
			Invoke("BaseGraph","DoGraph",a_dir,a_name,
				new object[]{DataPerson,DataIn,DataOut,DataOption,TheGraph},null);
		}

		/// <summary>
		/// Loads the plug-in class a_name from a_dir, checks that it derives from Library.a_base,
		/// sets its Progress field to a_progress when one is given and calls its a_method with
		/// a_parameter (ProdGraphLoad, ProdCalcLoad and ExternalLoad come here too)
		/// </summary>
		internal static void Invoke(string a_base,string a_method,string a_dir,string a_name,
			object[] a_parameter,object a_progress)
		{
			// Stays empty on success; each failure sets it instead of throwing, so the resolver is
			// detached before the single throw at the end.
			string the_error_msg=string.Empty;
			// a_dir is concatenated directly, so it needs its trailing separator; e.g. a_dir
			// Tools\ and a_name Plot give Tools\Plot.DLL and type Plot.Plot.
			string path_name=a_dir+a_name+".DLL";
			string a_item=a_name+"."+a_name;

			// The resolver gets a_dir and stays registered on the AppDomain until the removal
			// below.
			AssemblyResolve my_resolver=new AssemblyResolve(a_dir);
			AppDomain.CurrentDomain.AssemblyResolve +=
				new ResolveEventHandler(my_resolver.EventHandler);

			try
			{
				Assembly the_assembly=AssemblyUtility.Get(path_name);
				Type my_type;
				
				my_type=the_assembly.GetType(a_item);

				if(my_type==null)
				{
					the_error_msg="Cannot find class \""+a_name
						+"\" in file \""+path_name+"\"";
				}
				else
				{
					// Only the direct base type is compared, so a class deriving through an
					// intermediate class is rejected.
					if(my_type.BaseType.FullName=="Library."+a_base)
					{
						FieldInfo	VNum=my_type.GetField("VNum");
						FieldInfo	Comment=my_type.GetField("Comment");
						FieldInfo	RPath=my_type.GetField("RPath");
						MethodInfo	my_method=my_type.GetMethod(a_method);
				
						try
						{
							object my_object=Activator.CreateInstance(my_type);
							// Fields are set before the method runs; a missing Progress field
							// makes GetField return null, so SetValue throws and "Cannot make
							// class" is reported.
							RPath.SetValue(my_object,a_dir);
							if(a_progress!=null)
								my_type.GetField("Progress").SetValue(my_object,a_progress);

							// When a_method is not found, the object is still created but nothing
							// is called and no error is set.
							if(my_method!=null)
							{
								try
								{
									my_method.Invoke(my_object,a_parameter);
								}
								catch(Exception e)
								{
									// GetBaseException strips the TargetInvocationException that
									// MethodInfo.Invoke wraps around the plug-in's exception, so
									// its own message is reported.
									the_error_msg=
										"Error in class \""+a_name
										+"\" ("+Comment.GetValue(my_object).ToString()
										+" Version " +VNum.GetValue(my_object).ToString()
										+") {"+e.GetBaseException().Message+"}";
								}
							}
						}
						catch(Exception e)
						{
							the_error_msg="Cannot make class \""+a_name+"\""
								+" {"+e.GetBaseException().Message+"}";
						}
					}
					else the_error_msg=
						"Class \""+a_name
						+"\" was not derived from Library."+a_base;
				}
			}
			catch(Exception e)
			{
				the_error_msg="Cannot load file \""+path_name
					+"\" {"+e.Message+"}";
			}

			// A new delegate over the same target and method compares equal, so this removes the
			// handler added above.
			AppDomain.CurrentDomain.AssemblyResolve -=
				new ResolveEventHandler(my_resolver.EventHandler);

			if(the_error_msg.Length!=0) throw new Exception(
				a_base+"Load.Invoke - "+the_error_msg);
		}

		public static void Service(Form Parent,ProxySetup proxy_setup,
			string the_url,int the_timeout,string the_gate,string the_key,string the_tool,
			Packet DataPerson,Packet DataIn,Packet DataOut,Packet DataOption,Graph TheGraph)
		{
			Service("BaseGraph","Base","Tool",Parent,proxy_setup,the_url,the_timeout,the_gate,the_key,
				the_tool,DataPerson,DataIn,DataOut,DataOption,TheGraph);
		}

		/// <summary>
		/// Asks the_target/ObjectGraph of the service for the graph of the plug-in that the
		/// parameter the_item (Tool or Product) names and reads the file it sends into TheGraph
		/// </summary>
		internal static void Service(string a_base,string the_target,string the_item,
			Form Parent,ProxySetup proxy_setup,
			string the_url,int the_timeout,string the_gate,string the_key,string the_tool,
			Packet DataPerson,Packet DataIn,Packet DataOut,Packet DataOption,Graph TheGraph)
		{
			string the_service="ObjectGraph";

			try
			{
				// the_item names the element that carries the_tool; each packet goes under its own
				// element inside Parameter.
				string the_input="<Data>"
					+"\r\n\t<Gate Data=\"" + the_gate + "\" />"
					+"\r\n\t<Service Data=\"" + the_target + "\" />"
					+"\r\n\t<Command Data=\"" + the_service + "\" />"
					+"\r\n\t<Parameter>"
					+"\r\n\t\t<"+the_item+" Data=\"" + the_tool + "\" />"
					+"\r\n\t\t<Personal>"
					+"\r\n"+DataPerson.MarkupOut(false)
					+"\t\t</Personal>"
					+"\r\n\t\t<In>"
					+"\r\n"+DataIn.MarkupOut(false)
					+"\t\t</In>"
					+"\r\n\t\t<Out>"
					+"\r\n"+DataOut.MarkupOut(false)
					+"\t\t</Out>"
					+"\r\n\t\t<Option>"
					+"\r\n"+DataOption.MarkupOut(false)
					+"\t\t</Option>"
					+"\r\n\t</Parameter>"
					;

				the_input=MyXMLText.Collapse(the_input+"\r\n</Data>\r\n");

				// The hash covers the collapsed input followed by the key, so it must come after
				// Collapse; the key itself is not sent.
				string md5_check=Convert.ToBase64String(
					(new MD5CryptoServiceProvider()).ComputeHash(
					(new UTF8Encoding()).GetBytes(the_input+the_key)));

				XmlDocument ResDoc=new XmlDocument();
				
				ManagerObj my_server=proxy_setup.GetManager();
				my_server.Parent=Parent;
				my_server.Url=the_url;
				my_server.Timeout=the_timeout;
				ResDoc.LoadXml(my_server.Service(the_input,md5_check));

				//エラーならExceptionを生成
				if(ResDoc["Data"]["Error"]!=null) throw new Exception(
					ResDoc["Data"]["Error"].GetAttribute("Data"));

				string the_buf=string.Empty;
				// The file content is the first text child of the File element, read as base64.
				XmlNodeList the_list=ResDoc["Data"]["File"].ChildNodes;
				int the_num=the_list.Count;
				for(int the_int=0;the_int<the_num;the_int++)
				{
					if(the_list[the_int].NodeType==XmlNodeType.Text)
					{
						the_buf=the_list[the_int].Value;
						break;
					}
				}

				byte[] temp_byte=Convert.FromBase64String(the_buf);
				string temp_name=Path.GetTempFileName();
				try
				{
					using(FileStream temp_file=new FileStream(temp_name,FileMode.Create,FileAccess.Write))
					{
						temp_file.Write(temp_byte,0,temp_byte.Length);
						temp_file.Close();
					}

					// The graph is reset before loading; the temporary file is deleted even when
					// reading fails.
					TheGraph.Reset();
					TheGraph.FileIn(temp_name);
				}
				finally
				{
					File.Delete(temp_name);
				}
			}
			catch(Exception e)
			{
				// Any failure, including an error returned by the service, is rethrown with only
				// its message, prefixed with the base name.
				throw new Exception(a_base+"Load.Service - "+e.Message);
			}
		}
	}
}
