/*
 * Builds the list of database definitions stored under the resource location r_name. When
 * Connect.XML loads, its Database elements are tried in order and the first one whose optional
 * GetIP host resolves supplies a File name, loaded with ".Init" appended. Otherwise every
 * Database*.Init entry in the directory is parsed. Items stay sorted by their Title.
 */
using System;
using System.IO;
using System.Net;
using System.Collections;
using System.Xml;
using System.Text;
using System.Windows.Forms;
using Library;

namespace DataNetSatellite
{
  /// <summary>
  /// Pairs a resource file name with its parsed init contents; its display text is the init's Title
  /// value.
  /// </summary>
  public class StorageItem
  {
    public string   i_name;
    public InitFile i_file;
    public StorageItem()                               { i_name=String.Empty; i_file=new InitFile(); }
    public StorageItem(string i_name,InitFile i_file)  { this.i_name=i_name;  this.i_file=i_file;    }
    public override string ToString()                  { return(i_file.GetString("Title")); }
  }

  public class StorageList
  {
    public ArrayList  list;
    public StorageList()                               { list=new ArrayList(); }
    public int Count                                   { get { return(list.Count); }}
    public StorageItem this[int i]                     { get { return((StorageItem)list[i]); }}
    public void Clear()                                { list.Clear(); }
    /// <summary>
    /// Inserts before the first item whose title compares greater, so equal titles keep arrival
    /// order. For example, adding "C" to "B","D" returns index 1.
    /// </summary>
    public int Add(StorageItem item)
    { string s1=item.ToString();  int i;
      for (i=0; i<list.Count; i++)
      { string s2=list[i].ToString();
        if (String.Compare(s1,s2)<0) break;
      }
      list.Insert(i,item);  return(i);
    }
  }


  public class DataNetConnect
  {
    public static StorageList GetStorageList(string r_name)
    { StorageList store=new StorageList();
      ResLoad res=new ResLoad();

      XmlDocument xmlDoc=null;
      // Any load failure is swallowed and leaves xmlDoc null, which sends control to the directory
      // listing.
      try { xmlDoc=res.LoadXML(r_name+"|Connect.XML"); } catch {} // On errors will get a simple list below

      if (xmlDoc==null)   // There isn't a custom sequence, use a directory listing
      { string path=r_name;
        ResFile resFile=new ResFile();
        ResFileDir dir=resFile.GetDir(path);
        foreach (ResFileDirEntry entry in dir.Directory)
        { string fn=entry.Name.ToUpper();
          // Both tests run on the upper-cased name, so the match ignores case.
          if (!fn.StartsWith("DATABASE") || !fn.EndsWith(".INIT")) continue;
          string text=res.LoadString(path+"|"+entry.Name);
          InitFile init=new InitFile();  init.FileText(text);
          store.Add(new StorageItem(entry.Name,init));
        }
        // Only this path throws on an empty result; the XML path can return an empty list.
        if (store.Count==0) throw new Exception("No database definitions found \"Database*.Init\"");
      }
      else
      { 
        XmlElement root=xmlDoc.DocumentElement;  // 'Connect' element
        if (root!=null)
        { foreach (XmlNode node in root.ChildNodes)
          { if (node.NodeType==XmlNodeType.Element && String.Compare(node.Name,"Database",true)==0)
            { XmlElement element=(XmlElement)node;
              bool okay=false;
              if (element.HasAttribute("GetIP"))  // Test if this extension is available
              {
                // The resolved addresses are discarded; only whether resolution throws matters.
                try { Dns.GetHostAddresses(element.GetAttribute("GetIP"));  okay=true; } catch {}
              }
              else okay=true;
              if (okay)
              { if (element.HasAttribute("File"))
                { string name=element.GetAttribute("File")+".Init";
                  string text=res.LoadString(r_name+"|"+name);
                  InitFile init=new InitFile();  init.FileText(text);
                  store.Add(new StorageItem(name,init));
                  // Stops at the first usable entry, so the XML path yields at most one item.
                  break;
                }
                else throw new Exception("\"File\" parameter missing in connection sequence");
              }
            }
          }
        }
        else throw new Exception("Invalid connection sequence");
      }
      return(store);
    }
  }
}
