/*
 * Converts illustration records between a flat, string-valued table row and a Packet that groups
 * fields into nested sub-packets, and renders such a Packet as tagged text. Pull routes a
 * TableBasic through ModuleData.FromTable and copies three top-level fields. It then builds
 * product, describe, three I/O and preview sub-packets and attaches them under Data-prefixed keys
 * at the end. Markup fetches those sub-packets by the same keys and writes flat elements plus
 * base64 blocks inside a wrapper named after the caller's extension.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Library;

using DataNetModule;

namespace DataNetUtil
{
    public class TableIll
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
            // Handle non-hierarchical fields.
            // 
            p["FormType"    ] = d.GetField("FormType"    );
            p["FormName"    ] = d.GetField("FormName"    );
            p["Comment"     ] = d.GetField("Comment"     );

            // Handle data product packet.
            // 
            Packet p_product = new Packet();
            p_product["CompanyIndex" ] = d.GetField("CompanyIndex" );
            p_product["CompanyName"  ] = d.GetField("CompanyName"  );
            p_product["ProductIndex" ] = d.GetField("ProductIndex" );
            p_product["ProductName"  ] = d.GetField("ProductName"  );
            p_product["ProductClass" ] = d.GetField("ProductClass" );
            p_product["ProductType"  ] = d.GetField("ProductType"  );
            p_product["ProductApp"   ] = d.GetField("ProductApp"   );

            // Handle data describe packet.
            // 
            Packet p_describe = new Packet();
            p_describe["Description" ] = d.GetField("Description" );

            // Handle data I/O packets.
            // 
            Packet p_in = new Packet();
            // Each I/O field is parsed by MarkupIn with the root name Packet into a separate
            // sub-packet.
            p_in.MarkupIn(d.GetField("DataIn"), "Packet");

            Packet p_out = new Packet();
            p_out.MarkupIn(d.GetField("DataOut"), "Packet");

            Packet p_optprint = new Packet();
            p_optprint.MarkupIn(d.GetField("DataOptPrint"), "Packet");

            // Handle data preview packet.
            // 
            Packet p_preview = new Packet();

            // Canvas is stored as decoded base64 bytes, and IsSigned is read only when canvas text
            // is present. A row without a canvas leaves the preview packet with neither key.
            string gtext = d.GetField("TheCanvas");
            if ( gtext.Length > 0 )
            {
                p_preview["Canvas"  ] = System.Convert.FromBase64String(gtext);
                p_preview["IsSigned"] = (bool)d.GetField("IsSigned");
            }

            gtext = d.GetField("TheGraphs");
            if ( gtext.Length > 0 )
            {
                // The graphs field holds tab-separated base64 strings, each decoded into
                // successive Graphs entries; "AQ==\tAg==" gives Graphs[0] = {0x01} and Graphs[1] =
                // {0x02}.
                string[] graphs = gtext.Split('\t');
                for ( int k=0, gkount=graphs.Length; k < gkount; k++ )
                {
                    p_preview["Graphs", k] = System.Convert.FromBase64String(graphs[k]);
                }
            }

            // These key names are the ones Markup reads back with GetPacket.
            p["DataProduct" ] = p_product;
            p["DataDescribe"] = p_describe;
            p["DataIn"      ] = p_in;
            p["DataOut"     ] = p_out;
            p["DataOptPrint"] = p_optprint;
            p["DataPreview" ] = p_preview;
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

            result += "<Illustration." + extension + ">\r\n";

            // Extract packets.
            // 
            Packet p_product   = p.GetPacket("DataProduct" );
            Packet p_describe  = p.GetPacket("DataDescribe");
            Packet p_in        = p.GetPacket("DataIn"      );
            Packet p_out       = p.GetPacket("DataOut"     );
            Packet p_optprint  = p.GetPacket("DataOptPrint");
            Packet p_preview   = p.GetPacket("DataPreview" );
            
            // Generate start date for just this markup file.
            // 
            result += "\t<DateActivity Data=\"" + Library.MyConvert.ToString(System.DateTime.Today) + "\" />\r\n";

            // Append non-data fields.
            // 
            result += "\t<FormType Data=\"" + MyXMLEscape.Out(p.GetString("FormType")) + "\" />\r\n";
            result += "\t<FormName Data=\"" + MyXMLEscape.Out(p.GetString("FormName")) + "\" />\r\n";
            result += "\t<Comment Data=\"" + MyXMLEscape.Out(p.GetString("Comment" )) + "\" />\r\n";

            // Append the description string.
            // 
            result += "\t<Description Data=\"" + MyXMLEscape.Out(p_describe.GetString("Description")) + "\" />\r\n";
       
            // Append the product packet. 
            // 
            result += "\t<CompanyIndex Data=\"" + MyXMLEscape.Out(p_product.GetString("CompanyIndex")) + "\" />\r\n";
            result += "\t<CompanyName Data=\"" + MyXMLEscape.Out(p_product.GetString("CompanyName" )) + "\" />\r\n";
            result += "\t<ProductIndex Data=\"" + MyXMLEscape.Out(p_product.GetString("ProductIndex")) + "\" />\r\n";
            result += "\t<ProductName Data=\"" + MyXMLEscape.Out(p_product.GetString("ProductName" )) + "\" />\r\n";
            result += "\t<ProductClass Data=\"" + MyXMLEscape.Out(p_product.GetString("ProductClass")) + "\" />\r\n";
            result += "\t<ProductType Data=\"" + MyXMLEscape.Out(p_product.GetString("ProductType" )) + "\" />\r\n";
            result += "\t<ProductApp Data=\"" + MyXMLEscape.Out(p_product.GetString("ProductApp"  )) + "\" />\r\n";

            // Append packets.
            // 
            result += "\t<DataIn>\r\n";
            // Each I/O packet is rendered with MarkupOut(false), wrapped in a Packet root, UTF-8
            // encoded and then base64 encoded, so the text sits inside the element without needing
            // escaping.
            result += System.Convert.ToBase64String(new UTF8Encoding().GetBytes("<Packet>\r\n" + p_in.MarkupOut(false) + "</Packet>\r\n"));
            result += "\r\n";
            result += "\t</DataIn>\r\n";

            result += "\t<DataOut>\r\n";
            result += System.Convert.ToBase64String(new UTF8Encoding().GetBytes("<Packet>\r\n" + p_out.MarkupOut(false) + "</Packet>\r\n"));
            result += "\r\n";
            result += "\t</DataOut>\r\n";

            result += "\t<DataOptPrint>\r\n";
            result += System.Convert.ToBase64String(new UTF8Encoding().GetBytes("<Packet>\r\n" + p_optprint.MarkupOut(false) + "</Packet>\r\n"));
            result += "\r\n";
            result += "\t</DataOptPrint>\r\n";

            // Append data preview stuffs.
            // 
            if ( p_preview.TestValue("Canvas") )
            {
                byte[] canvas = p_preview.GetFile("Canvas");
                if ( canvas.Length > 0 )
                {
                    result += "\t<TheCanvas>\r\n";
                    // The canvas is base64 encoded twice: bytes {0x01} become "AQ==", whose UTF-8
                    // bytes become "QVE9PQ==" in the output.
                    result += System.Convert.ToBase64String(new UTF8Encoding().GetBytes(System.Convert.ToBase64String(canvas)));
                    result += "\r\n";
                    result += "\t</TheCanvas>\r\n";

                    result += "\t<IsSigned Data=\"" + Library.MyConvert.ToString( p_preview.GetBoolean("IsSigned") ) + "\" />\r\n";
                }
            }

            // NOTE: Tab isn't a bad seperator here since we encode as base64.
            // 
            string gstring = String.Empty;
            if ( p_preview.TestArray("Graphs") )
            {
                for ( int gkount=p_preview.SizeArray("Graphs"), k=0; k < gkount; k++ )
                {
                    // Empty graphs are skipped, so positions can shift; entries {A, empty, B} are
                    // written as A and B only and would come back as Graphs[0] and Graphs[1].
                    byte[] graph = p_preview.GetFile("Graphs", k);
                    if ( graph.Length > 0 )
                    {
                        // A tab is added only between entries, never leading or trailing.
                        if ( gstring.Length > 0 )
                        {
                            gstring += "\t";
                        }
                        gstring += System.Convert.ToBase64String(graph);
                    }
                }
            }
            // The joined list is UTF-8 encoded and base64 encoded again, and the element is
            // omitted when no graph had bytes.
            if ( gstring.Length > 0 )
            {
                result += "\t<TheGraphs>\r\n";
                result += System.Convert.ToBase64String(new UTF8Encoding().GetBytes(gstring));
                result += "\r\n";
                result += "\t</TheGraphs>\r\n";
            }

            result += "</Illustration." + extension + ">\r\n";

            return result;
        }
     }
}
