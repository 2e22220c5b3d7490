using System;
using System.Xml;
using Library;

namespace DataNetUtil
{
    /// <summary>
    /// One login (when, from where) and how it revises a record's Stats markup:
    /// &lt;Login Count DateFirst DateLast Source DatePrevious SourcePrevious/&gt;.
    /// </summary>
    public class StatLogin
    {
        public DateTime TheDate;
        public string TheSource;

        public StatLogin(DateTime the_date, string the_source)
        {
            TheDate = the_date;
            TheSource = the_source;
        }

        /// <summary>
        /// Counts the login in the Login element under stats (made when missing); the login it
        /// replaces becomes the previous one.
        /// </summary>
        public void Revise(XmlElement stats)
        {
            XmlElement login = stats["Login"];
            if (login == null)
            {
                login = stats.OwnerDocument.CreateElement("Login");
                stats.AppendChild(login);
                login.SetAttribute("DateFirst", MyConvert.ToString(TheDate));
            }
            if (login.HasAttribute("DateLast"))
            {
                login.SetAttribute("DatePrevious", login.GetAttribute("DateLast"));
                login.SetAttribute("SourcePrevious", login.GetAttribute("Source"));
            }
            login.SetAttribute("Count", MyConvert.ToString(MyConvert.ToInt64(login.GetAttribute("Count")) + 1));
            login.SetAttribute("DateLast", MyConvert.ToString(TheDate));
            login.SetAttribute("Source", TheSource);
        }
    }
}
