/*
 * Runs a print handler in one of two ways. Invoke loads a named assembly from a directory, checks
 * that its class of the same name derives from ProdPrint, and calls its DoPrint with the profile,
 * the four packets and the canvas. Service and ServiceForm instead send the packets as collapsed
 * XML, with a keyed hash, to a web service and load the returned base64 file into the canvas.
 * Invoke gathers any failure into one message and throws it only after its resolve handler is
 * detached; Service converts a WPF owner and hands everything to ServiceForm.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Xml;

namespace Library {
  /// <summary>
  /// Load_and_Service_method
  /// </summary>
  public class ProdPrintLoad {
    /// <summary>
    /// Load_Service_method
    /// </summary>
    /// <param name="a_dir"></param>
    /// <param name="a_name"></param>
    /// <param name="Profile"></param>
    /// <param name="DataPerson"></param>
    /// <param name="DataIn"></param>
    /// <param name="DataOut"></param>
    /// <param name="DataOption"></param>
    /// <param name="TheCanvas"></param>
    public static void Invoke(
      string a_dir,
      string a_name,
      ProdProfile Profile,
      Packet DataPerson,
      Packet DataIn,
      Packet DataOut,
      Packet DataOption,
      Canvas TheCanvas) {

      // Empty means success; each failure branch sets this, and the exception is raised only at
      // the end.
      string e = string.Empty;
      // Example: a_dir "C:\P\" and a_name "Lab" give "C:\P\Lab.DLL"; a_dir is joined as is, so it
      // must end with a separator.
      string d = a_dir + a_name + ".DLL";
      // The class is looked up with namespace and class name both equal to a_name, e.g. "Lab.Lab".
      string c = a_name + "." + a_name;
      // While the handler is attached, dependencies the runtime cannot find are resolved through
      // ar, which is given a_dir.
      AssemblyResolve ar = new AssemblyResolve(a_dir);

      AppDomain.CurrentDomain.AssemblyResolve +=
        new ResolveEventHandler(ar.EventHandler);

      try {
        Assembly a = AssemblyUtility.Get(d);
        Type t = a.GetType(c);

        if (t == null) {
          e = "Cannot find class \"" + a_name + "\" in file \"" + d + "\"";
        } else {
          // Only a direct subclass passes, because the immediate base type's full name is
          // compared; a class derived from another ProdPrint subclass is rejected.
          if (t.BaseType.FullName == "Library.ProdPrint") {
            // Fields and method are found by name through reflection because the type is only
            // known at run time.
            FieldInfo Version = t.GetField("VNum");
            FieldInfo Comment = t.GetField("Comment");
            FieldInfo RPath = t.GetField("RPath");
            MethodInfo mi = t.GetMethod("DoPrint");

            try {
              object o = Activator.CreateInstance(t);

              // Gives the instance the directory it was loaded from before DoPrint runs.
              RPath.SetValue(o, a_dir);

              try {
                object[] param = new object[] {
                  Profile,
                  DataPerson,
                  DataIn,
                  DataOut,
                  DataOption,
                  TheCanvas };

                // Reflection wraps exceptions thrown by DoPrint, which is why the handler below
                // reports the base exception's message.
                mi.Invoke(o, param);

              } catch (Exception x) {
                // The message includes the instance's own Comment and VNum so the failing handler
                // and its version can be identified.
                e = "Error in class \"" + a_name +
                  "\" (" + Comment.GetValue(o).ToString() +
                  " Version " + Version.GetValue(o).ToString() +
                  ") {" + x.GetBaseException().Message + "}";
              }
            } catch (Exception x) {
              e = "Cannot make class \"" + a_name + "\" {" + x.Message + "}";
            }
          } else {
            e = "Class \"" + a_name + "\" was not derived from Library.ProdPrint";
          }
        }
      } catch (Exception x) {
        e = "Cannot load file \"" + d + "\" {" + x.Message + "}";
      }

      // A new delegate for the same object and method compares equal to the one added, so this
      // detaches it; every path reaches here because all failures above are caught.
      AppDomain.CurrentDomain.AssemblyResolve -=
        new ResolveEventHandler(ar.EventHandler);

      // All failure kinds reach the caller as one plain Exception prefixed with the method name.
      if (e.Length > 0) throw new Exception("ProdPrintLoad.Invoke - " + e);
    }

    /// <summary>
    /// Service method
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="proxy_setup"></param>
    /// <param name="the_url"></param>
    /// <param name="the_timeout"></param>
    /// <param name="the_gate"></param>
    /// <param name="the_key"></param>
    /// <param name="the_product"></param>
    /// <param name="the_type"></param>
    /// <param name="DataPerson"></param>
    /// <param name="DataIn"></param>
    /// <param name="DataOut"></param>
    /// <param name="DataOption"></param>
    /// <param name="TheCanvas"></param>
    public static void Service(
      Window owner,
      ProxySetup proxy_setup,
      string the_url,
      int the_timeout,
      string the_gate,
      string the_key,
      string the_product,
      string the_type,
      Packet DataPerson,
      Packet DataIn,
      Packet DataOut,
      Packet DataOption,
      Canvas TheCanvas) {

      // Converts the WPF owner so that the shared WinForms path can be used.
      Form owner_form = UIThunk.WindowToForm(owner);

      ServiceForm(owner_form, proxy_setup, the_url, the_timeout,
        the_gate, the_key, the_product, the_type,
        DataPerson, DataIn, DataOut, DataOption, TheCanvas);
    }

    /// <summary>
    /// Service method for a WinForms owner (its own name, so that Mono binds it without WPF)
    /// </summary>
    /// <param name="owner"></param>
    /// <param name="proxy_setup"></param>
    /// <param name="the_url"></param>
    /// <param name="the_timeout"></param>
    /// <param name="the_gate"></param>
    /// <param name="the_key"></param>
    /// <param name="the_product"></param>
    /// <param name="the_type"></param>
    /// <param name="DataPerson"></param>
    /// <param name="DataIn"></param>
    /// <param name="DataOut"></param>
    /// <param name="DataOption"></param>
    /// <param name="TheCanvas"></param>
    public static void ServiceForm(
      Form owner,
      ProxySetup proxy_setup,
      string the_url,
      int the_timeout,
      string the_gate,
      string the_key,
      string the_product,
      string the_type,
      Packet DataPerson,
      Packet DataIn,
      Packet DataOut,
      Packet DataOption,
      Canvas TheCanvas) {

      // Any failure, including an Error reply from the service, is rethrown below with the method
      // name prefixed and only the original message kept.
      try {
        string the_service = "Product";
        string the_command = "ObjectCanvas";

        string the_param;
        string the_hash;
        XmlDocument xml_doc;
        ManagerObj web_serv;
        string the_text;
        XmlNodeList nodes;
        int lp, max;
        byte[] the_bytes;
        string the_temp_name;
        FileStream the_temp;

        // construct the_param
        the_param =
          "<Data>" +
          "\r\n\t<Gate Data=\"" + the_gate + "\" />" +
          "\r\n\t<Service Data=\"" + the_service + "\" />" +
          "\r\n\t<Command Data=\"" + the_command + "\" />" +
          "\r\n\t<Parameter>" +
          "\r\n\t\t<Product Data=\"" + the_product + "\" />" +
          "\r\n\t\t<Type Data=\"" + the_type + "\" />" +
          "\r\n\t\t<Personal>\r\n" + DataPerson.MarkupOut(false) + "\t\t</Personal>" +
          "\r\n\t\t<In>\r\n" + DataIn.MarkupOut(false) + "\t\t</In>" +
          "\r\n\t\t<Out>\r\n" + DataOut.MarkupOut(false) + "\t\t</Out>" +
          "\r\n\t\t<Option>\r\n" + DataOption.MarkupOut(false) + "\t\t</Option>" +
          "\r\n\t</Parameter>" +
          "\r\n</Data>\r\n";
        //... collapse the_param...
        the_param = MyXMLText.Collapse(the_param);

        // construct the_hash
        the_hash = Convert.ToBase64String(
          new MD5CryptoServiceProvider().ComputeHash(
            new UTF8Encoding().GetBytes(the_param + the_key)));
        
        // now we can call the web service
        xml_doc = new XmlDocument();
        // The proxy setup supplies the manager object; its parent, URL and timeout are set before
        // the request is sent.
        web_serv = proxy_setup.GetManager();
        web_serv.Parent = owner;
        web_serv.Url = the_url;
        web_serv.Timeout = the_timeout;
        // The hash is the base64 MD5 of the UTF-8 bytes of the collapsed parameter text followed
        // by the_key, so only the hash derived from the key is sent.
        xml_doc.LoadXml(web_serv.Service(the_param, the_hash));
        // A reply whose Data element has an Error child becomes an exception carrying that child's
        // Data attribute.
        if (xml_doc["Data"]["Error"] != null)
          throw new Exception(xml_doc["Data"]["Error"].GetAttribute("Data"));

        // collect "data"
        the_text = string.Empty;
        // Only the first text child of Data/File is used; child nodes of any other kind are
        // skipped.
        nodes = xml_doc["Data"]["File"].ChildNodes;
        // lp holds the child count and max is the running index.
        for (lp = nodes.Count, max = 0; max < lp; max++) {
          // is this <File><text>?
          if (nodes[max].NodeType != XmlNodeType.Text)
            continue;

          // this is the base64 binary
          the_text = nodes[max].Value;
          break;
        }

        // If no text child was found, the_text stays empty, this yields an empty array, and an
        // empty file is written.
        the_bytes = Convert.FromBase64String(the_text);
        the_temp_name = Path.GetTempFileName();
        try {
          // The bytes go to a temporary file because the canvas loads from a path.
          the_temp = new FileStream(
            the_temp_name, FileMode.Create, FileAccess.Write);
          try {
            the_temp.Write(the_bytes, 0, the_bytes.Length);
          } finally {
            // Closed before FileIn so the file is complete and no longer held open.
            the_temp.Close();
          }

          TheCanvas.FileIn(the_temp_name);
        } finally {
          // The temporary file is deleted whether or not loading succeeds.
          File.Delete(the_temp_name);
        }
      } catch (Exception x) {
        throw new Exception("ProdPrintLoad.Service - " + x.Message);
      }
    }
  }
}
