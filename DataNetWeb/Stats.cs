using System;
using System.Xml;

using Library;
using DataNetUtil;

namespace DataNetWeb  {
    public class Stats  {
        /// <summary>
        /// Create default set of statistics for a login.
        /// </summary>
        /// <param name="t">table that contains statistics</param>
        public static void SetLogin(TableBasic t)  {
            // Records this login with the current local time and source "Website".
            StatLogin login = 
                new StatLogin(DateTime.Now, "Website");
            SetLogin(t, login);
        }
        
        /// <summary>
        /// Create default set of statistics for a login.
        /// </summary>
        /// <param name="t">table that contains statistics</param>
        /// <param name="last_login">last login used to update 
        /// current login</param>
        public static void SetLogin(TableBasic t,
                StatLogin last_login)  {
            XmlDocument doc = new XmlDocument();
            // Reads the existing Stats XML from the row so earlier statistics are kept and
            // revised.
            string old = ((Table)t)["Stats"].GetString();
            if (old.Length > 0)
                try  {
                    doc.LoadXml(old);
                }
                catch  {}
            XmlElement login = doc["Stats"];
            // An empty or unparsed document, or one whose root is not Stats, gets a new Stats
            // root.
            if (login == null)  {
                login = doc.CreateElement("Stats");
                doc.AppendChild(login);
            }
            last_login.Revise(login);
            ((Table)t)["Stats"].MyData 
                = doc.OuterXml;
        }
    }
}
