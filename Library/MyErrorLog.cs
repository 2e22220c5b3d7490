using System;
using System.IO;
using System.Xml;

namespace Library
{
    /// <summary>
    /// A log of errors kept as an XML file: &lt;ErrorLog&gt; with one &lt;Error Date Type
    /// Message&gt; element a fault, its stack trace as text, newest last. Read it, append, write it
    /// back.
    /// </summary>
    public class MyErrorLog
    {
        /// <summary>
        /// The log's file name in a program folder.
        /// </summary>
        public static string DefaultFile = "ErrorLog.XML";

        private XmlDocument doc;

        public MyErrorLog()
        {
            doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("ErrorLog"));
        }

        /// <summary>
        /// Takes the entries of the file; a missing file leaves the log empty.
        /// </summary>
        public void FileRead(string file_name)
        {
            if (File.Exists(file_name))
            {
                XmlDocument d = new XmlDocument();
                d.XmlResolver = null;
                d.LoadXml(TextFile.Read(file_name));
                if (d.DocumentElement == null || d.DocumentElement.Name != "ErrorLog")
                    throw new Exception("Library.MyErrorLog - \"" + file_name + "\" is not an error log");
                doc = d;
            }
        }

        /// <summary>
        /// Adds the error and the errors inside it, outermost first.
        /// </summary>
        public void Append(Exception err)
        {
            XmlElement e = doc.CreateElement("Error");
            e.SetAttribute("Date", MyConvert.ToString(DateTime.Now));
            e.SetAttribute("Type", err.GetType().FullName);
            string message = err.Message;
            for (Exception inner = err.InnerException; inner != null; inner = inner.InnerException)
                message += " {" + inner.Message + "}";
            e.SetAttribute("Message", message);
            e.AppendChild(doc.CreateTextNode((err.StackTrace == null) ? string.Empty : err.StackTrace));
            doc.DocumentElement.AppendChild(e);
        }

        public void FileWrite(string file_name)
        {
            TextFile.Write(file_name, doc.OuterXml);
        }
    }
}
