/*
 * Runs a product calculation in one of two ways. Invoke loads a plug-in locally through
 * BaseGraphLoad, naming the base type "ProdCalc" and the method "DoCalc". Service and ServiceForm
 * instead send the inputs to the Product/ObjectCalc web service. Service only turns its WPF owner
 * into a Form and hands off to ServiceForm. ServiceForm builds an XML request and signs it with an
 * MD5 hash of the request followed by the key. It then calls a manager from ProxySetup and merges
 * the reply's Out element into DataOut.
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

      // Passing null means the plug-in runs with no progress callback.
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

      // The order of this array must match DoCalc's parameter list, because the plug-in is invoked
      // by name with these arguments.
      BaseGraphLoad.Invoke("ProdCalc", "DoCalc", a_dir, a_name,
        new object[] { Profile, DataPerson, DataIn, DataOut, Action }, Progress);
    }

    /// <summary>
    /// Service method: the calculation runs on the service (Product/ObjectCalc)
    /// </summary>
    public static void Service(
      Window owner,
      ProxySetup proxy_setup,
      string the_url,
      int the_timeout,
      string the_gate,
      string the_key,
      string the_product,
      Packet DataPerson,
      Packet DataIn,
      Packet DataOut,
      string Action) {

      // The conversion is kept here, so ServiceForm itself never touches WPF types.
      Form owner_form = UIThunk.WindowToForm(owner);

      ServiceForm(owner_form, proxy_setup, the_url, the_timeout,
        the_gate, the_key, the_product, DataPerson, DataIn, DataOut, Action);
    }

    /// <summary>
    /// Service method for a WinForms owner (its own name, so that Mono binds it without WPF)
    /// </summary>
    public static void ServiceForm(
      Form owner,
      ProxySetup proxy_setup,
      string the_url,
      int the_timeout,
      string the_gate,
      string the_key,
      string the_product,
      Packet DataPerson,
      Packet DataIn,
      Packet DataOut,
      string Action) {

      try {
        string the_service = "Product";
        string the_command = "ObjectCalc";

        // construct the_param
        string the_param =
          "<Data>" +
          "\r\n\t<Gate Data=\"" + the_gate + "\" />" +
          "\r\n\t<Service Data=\"" + the_service + "\" />" +
          "\r\n\t<Command Data=\"" + the_command + "\" />" +
          "\r\n\t<Parameter>" +
          "\r\n\t\t<Product Data=\"" + the_product + "\" />" +
          "\r\n\t\t<Action Data=\"" + Action + "\" />" +
          "\r\n\t\t<Personal>\r\n" + DataPerson.MarkupOut(false) + "\t\t</Personal>" +
          "\r\n\t\t<In>\r\n" + DataIn.MarkupOut(false) + "\t\t</In>" +
          "\r\n\t</Parameter>" +
          "\r\n</Data>\r\n";
        // The hash below is taken over the collapsed text, which is the same string that is sent.
        // Collapsing after hashing would make the two differ.
        the_param = MyXMLText.Collapse(the_param);

        // construct the_hash
        string the_hash = Convert.ToBase64String(
          new MD5CryptoServiceProvider().ComputeHash(
            new UTF8Encoding().GetBytes(the_param + the_key)));

        // now we can call the web service
        XmlDocument xml_doc = new XmlDocument();
        // Each call gets a new manager built from the proxy settings, with this call's owner,
        // address and timeout set on it.
        ManagerObj web_serv = proxy_setup.GetManager();
        web_serv.Parent = owner;
        web_serv.Url = the_url;
        web_serv.Timeout = the_timeout;
        xml_doc.LoadXml(web_serv.Service(the_param, the_hash));
        // A reply with an Error element becomes an exception carrying that element's Data text. A
        // missing Out element fails on the next line and is wrapped the same way.
        if (xml_doc["Data"]["Error"] != null)
          throw new Exception(xml_doc["Data"]["Error"].GetAttribute("Data"));

        // collect the output
        DataOut.MarkupIn(xml_doc["Data"]["Out"].OuterXml, "Out");
      } catch (Exception x) {
        // Only the message is kept. The inner exception and its stack are not attached.
        throw new Exception("ProdCalcLoad.Service - " + x.Message);
      }
    }
  }
}
