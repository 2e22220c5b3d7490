/*
 * Client proxy for one SOAP web method, Service, which takes two strings and returns a string. The
 * synchronous call and the BeginService/EndService pair both pass the arguments in order through
 * the base class's invoke machinery. Each reads the answer from the first element of the result
 * array.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Library {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "ManagerSoap", Namespace = "http://www.telnovio.net/Service/")]
    public class ManagerSoap :System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        public ManagerSoap() {
            this.Url = "http://www.telnovio.net/Service/Service.asmx";
            // The timeout is in milliseconds, so each call may wait up to 60 seconds.
            this.Timeout = 60000;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.telnovio.net/Service/Service", RequestNamespace = "http://www.im" +
            "agisoft.net/Service/", ResponseNamespace = "http://www.telnovio.net/Service/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Service(string Data, string Key) {
            // The argument order must match the method's parameters: Data first, then Key.
            object[] results = this.Invoke("Service", new object[] {
                        Data,
                        Key});
            return ((string)(results[0]));
        }

        public System.IAsyncResult BeginService(string Data, string Key, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Service", new object[] {
                        Data,
                        Key}, callback, asyncState);
        }
        
        /// <summary>
        /// Takes the IAsyncResult returned by BeginService and waits for the call to finish if it
        /// has not yet done so.
        /// </summary>
        public string EndService(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
    }
}
