/*
 * Stand-in for the updater program NETUpdate.exe that the web service hands out and the launcher
 * (FormMain.DoUpdate) or AppUpdate.Invoke start with "<timeout> <url> <gate> <key> <group>\<build>
 * [<swap>]". It installs nothing: it records the arguments it got (NETUpdate.Args beside itself,
 * one per line), asks the service for Update/ProgramData with them, and writes NETUpdate.XML beside
 * itself the way the launcher reads it at start: <NETUpdate><Parameter>base64 of the tab-separated
 * timeout, url, gate, key, group\build</Parameter></NETUpdate>, with <ErrorLog> (the failure) when
 * the service could not be reached or refused the call, so that the launcher offers to try again.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Library;

namespace Stubs
{
    public class NETUpdate
    {
        public static int Main(string[] args)
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            File.WriteAllLines(Path.Combine(here, "NETUpdate.Args"), args);

            XmlDocument xml = new XmlDocument();
            XmlElement root = xml.CreateElement("NETUpdate");
            xml.AppendChild(root);
            string error = null;

            if (args.Length < 5)
            {
                error = "Expected <timeout> <url> <gate> <key> <group>\\<build>";
            }
            else
            {
                XmlElement parameter = xml.CreateElement("Parameter");
                parameter.InnerText = Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Join("\t", args, 0, 5)));
                root.AppendChild(parameter);
                try
                {
                    string data = "<Data><Gate Data=\"" + MyXMLEscape.Out(args[2]) + "\" /><Service Data=\"Update\" /><Command Data=\"ProgramData\" /><Parameter></Parameter></Data>";
                    string key = Convert.ToBase64String(new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(data + args[3])));
                    ManagerSoap soap = new ManagerSoap();
                    soap.Url = args[1];
                    soap.Timeout = MyConvert.ToInt32(args[0]);
                    XmlDocument reply = new XmlDocument();
                    reply.LoadXml(soap.Service(data, key));
                    if (reply["Data"]["Error"] != null)
                        error = reply["Data"]["Error"].GetAttribute("Data");
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            }

            if (error != null)
            {
                XmlElement log = xml.CreateElement("ErrorLog");
                log.InnerText = error;
                root.AppendChild(log);
            }
            xml.Save(Path.Combine(here, "NETUpdate.XML"));
            return (error != null) ? 1 : 0;
        }
    }
}
