/*
 * Converts application form records between a string-valued table row and a Packet, and renders
 * such a Packet as tagged text. Pull routes a TableBasic through ModuleData.FromTable and copies
 * up to six named fields into the packet. Markup reads those same keys back and writes one element
 * per key inside a wrapper named after the caller's extension.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Library;

using DataNetModule;

namespace DataNetUtil
{
    public class TableApp
    {
        // ===========================================================
        // PULL PARSE
        // ===========================================================

        // Long pull manual operation when working wit raw data produced in Excel. This
        // pull is necessary because the Excel tables are represented with strings rather
        // than true, typed, values. 
        public static void Pull(Packet p, TableBasic t)
        {
            Pull(p, ModuleData.FromTable(t));
        }

        public static void Pull(Packet p, ModuleData d)
        {
            p["CurrencyCode" ] = d.GetField("CurrencyCode" );
            p["FormName"     ] = d.GetField("FormName"     );
            p["FormTitle"    ] = d.GetField("FormTitle"    );

            // FormData is stored only when the field text is non-empty, as its UTF-8 bytes, so an
            // empty field leaves any FormData value already in the packet untouched.
            string ftext = d.GetField("FormData");
            if ( ftext.Length > 0 )
            {
                p["FormData"] = new UTF8Encoding().GetBytes(ftext);
            }

            p["ContractType"] = d.GetField("ContractType");
            // LockState is the only field converted to a number here, and Markup reads it back
            // with GetInt64.
            p["LockState"   ] = (long)d.GetField("LockState");
        }

        // ===========================================================
        // MARKUP GENERATION
        // ===========================================================

        public static string Markup(
            Packet  p,
            string  extension
            )
        {
            string  result  = String.Empty;

            // The wrapper name carries the extension, so extension "x" gives <Application.x> and
            // </Application.x>; each child line is tab-indented and ends in CRLF.
            result += "<Application." + extension + ">\r\n";

            // Append non-data fields.
            // 
            result += "\t<CurrencyCode Data=\"" + MyXMLEscape.Out(p.GetString("CurrencyCode")) + "\" />\r\n";
            result += "\t<FormName Data=\"" + MyXMLEscape.Out(p.GetString("FormName"    )) + "\" />\r\n";
            result += "\t<FormTitle Data=\"" + MyXMLEscape.Out(p.GetString("FormTitle"   )) + "\" />\r\n";

            // FormData is written as base64 of the stored bytes on its own line and left out
            // entirely when empty; bytes taken from the text "abc" are written as YWJj.
            byte[] fdata = p.GetFile("FormData");
            if ( fdata.Length > 0 )
            {
                result += "\t<FormData>\r\n";
                result += System.Convert.ToBase64String(fdata);
                result += "\r\n";
                result += "\t</FormData>\r\n";
            }

            result += "\t<ContractType Data=\"" + MyXMLEscape.Out(p.GetString("ContractType")) + "\" />\r\n";
            // LockState needs no escaping because it is formatted from a number.
            result += "\t<LockState Data=\"" + Library.MyConvert.ToString(p.GetInt64("LockState")) + "\" />\r\n";

            result += "</Application." + extension + ">\r\n";

            return result;
        }
     }
}
