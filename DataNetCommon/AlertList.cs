/*
 * Keeps alert items in the order set by their Compare results and renders them three ways: an XML
 * element tree, a plain markup string, and a tilde-token layout string for a hint. Import, XmlIn
 * and the markup parser all add through Add, so every entry point keeps that order. Level and Hint
 * map each item's date to a WarnList band to pick an index or an icon. Loading appends to what is
 * already held, so Clear must come first to replace the contents.
 */
namespace DataNetCommon {
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Collections;
	using System.Xml;
	using Library;

	//=======================================================================
	public class AlertList {

		// AlertList
		public ArrayList TheList;

		//-------------------------------------------------------------------
		public static string MarkupRoot { get { return "Alert"; } }

		//-------------------------------------------------------------------
		public AlertList() {
			TheList=new ArrayList();
		}

		//-------------------------------------------------------------------
		public AlertItem this[int i] { get { return (AlertItem)TheList[i]; } }
		public int Count { get { return TheList.Count; } }

		//-------------------------------------------------------------------
		public void Clear() {
			TheList.Clear();
		}

		//-------------------------------------------------------------------
		// Sort by date
		//-------------------------------------------------------------------
		public int Add(AlertItem TheItem) {
			int i,c;
			c=TheList.Count;
			for (i=0; i < c; i++) {
				if (((AlertItem)TheList[i]).Compare(TheItem) > 0) break;
			}
			TheList.Insert(i,TheItem);
			return i;
		}

		//-------------------------------------------------------------------
		public void Import(AlertList TheAlert) {
			int i, c;

			c=TheAlert.Count;
			for (i=0; i < c; i++) {
				Add(TheAlert[i]);
			}
		}

		//-------------------------------------------------------------------
		public int Level(WarnList TheWarn) {
			// return the warn list index of the alert band
			int i,c;
			// Stays -1 for an empty list; otherwise it is FindBand's result, which may itself be
			// -1.
			i=-1;
			c=TheList.Count;
			if (c > 0) {

				// only need to look at the first item, it is the nearest...
				i=TheWarn.FindBand(((AlertItem)TheList[0]).TheDate);
			}
			return i;
		}

		//-------------------------------------------------------------------
		public string Hint(WarnList TheWarn,AlertHintFormat TheFormat) {
			// Builds ~Name,args~ tokens for fonts, tabs, line breaks and inline images: a title,
			// an underlined header row, then one row per alert led by its band icon. Each column
			// starts past the widest text measured for it plus 10 pixels.
			string TheResult=string.Empty;
			int i,b,c,x0,x1,x2,w0,w1,w2;
			int W=12,H=12;
			AlertItem sched;

			// calculate size of image column
			c=TheWarn.Count;
			// One Base64 icon per warn band, indexed like the WarnList, so a FindBand result picks
			// a row's icon.
			string[] strs=new string[c];
			for (i=0; i < c; i++) {
				// create bitmap
				Bitmap Data=new Bitmap(W,H);
				TheWarn[i].Draw(new Rectangle(0,0,W,H),Data);
				// Locked as 32-bit ARGB so the copied block is W*H*4 bytes, 576 for 12x12, which
				// is emitted later with W and H in the ImageData token.
				BitmapData bmd=Data.LockBits(new Rectangle(Point.Empty,Data.Size),ImageLockMode.ReadOnly,PixelFormat.Format32bppArgb);
				byte[] pixels=(byte[])Pointer.GetByte(bmd.Scan0,W*H*4);
				strs[i] =System.Convert.ToBase64String(pixels);
				Data.UnlockBits(bmd); Data.Dispose();
			}

			// format engine measuring space
			Bitmap wk0=new Bitmap(1,1);
			Graphics gr0=Graphics.FromImage(wk0);

			// measure title
			Font f;
			string enh0="~Font,Microsoft Sans Serif,14,true,false,false~";
			string ttl0="Alert:";
			// measure subtitle
			string enh1="~Font,Microsoft Sans Serif,12,false,true,false~";

			f=new Font("Microsoft Sans Serif",12.0f,FontStyle.Underline,GraphicsUnit.Pixel);
			string sub0="Date";
			w0=gr0.MeasureString(sub0,f).ToSize().Width;
			string sub1="Item";
			w1=gr0.MeasureString(sub1,f).ToSize().Width;
			string sub2="Description";
			w2=gr0.MeasureString(sub2,f).ToSize().Width;
			f.Dispose();

			// measure list
			string enh2="~Font,Microsoft Sans Serif,11,false,false,false~";
			f=new Font("Microsoft Sans Serif",11.0f,FontStyle.Regular,GraphicsUnit.Pixel);
			// Stops at the first alert with no band, as the output loops do, so alerts left out of
			// the hint never widen a column.
			c=TheList.Count;
			for (i=0; i < c; i++) {
				sched=(AlertItem)TheList[i];
				b=TheWarn.FindBand(sched.TheDate);
				if (b == -1) break;
				w0=Math.Max(w0,gr0.MeasureString(sched.TheDate.ToString("d"),f).ToSize().Width);
				w1=Math.Max(w1,gr0.MeasureString(sched.TheTag,f).ToSize().Width);
				w2=Math.Max(w2,gr0.MeasureString(sched.TheMessage,f).ToSize().Width);
			}
			f.Dispose();
			gr0.Dispose();
			wk0.Dispose();

			// calculate coordinates
			x0=10;	// image
			// The icon sits at 10, the date after the 12-pixel icon and a 4-pixel gap at 26, and
			// the next column after the widest date plus 10, so a 60-pixel date puts it at 96. A
			// format that matches neither case returns an empty string.
			switch(TheFormat) {
			case AlertHintFormat.Short:
				x1=x0;	// title
				x2=x0+W+4;	// subtitles
				x0=x0+W+4+w0+10;
				TheResult+="~YTab,-4~"+enh0+ttl0+"~CRLF~";
				TheResult+="~YTab,-2~"+enh1;
				TheResult+="~XTab,"+x2+"~"+sub0;
				TheResult+="~XTab,"+x0+"~"+sub2;
				TheResult+="~CRLF~";
				TheResult+="~YTab,-2~"+enh2;
				c=TheList.Count;
				for (i=0; i < c; i++) {
					sched=(AlertItem)TheList[i];
					b=TheWarn.FindBand(sched.TheDate);
					// The first alert with no band ends the hint, which drops it and every later
					// alert.
					if (b == -1) break;
					TheResult+="~XTab,"+x1+"~"+"~ImageData,"+((int)W).ToString()+","+((int)H).ToString()+","+strs[b]+"~";
					TheResult+="~XTab,"+x2+"~"+sched.TheDate.ToString("d");
					TheResult+="~XTab,"+x0+"~"+sched.TheMessage;
					TheResult+="~CRLF~";
				}
				break;
			case AlertHintFormat.Long:
				x1=x0;	// title
				x2=x0+W+4;	// subtitles
				x0=x0+W+4+w0+10;
				// Long adds the tag column, so the message moves past the widest tag plus 10.
				int x3=x0+w1+10;
				TheResult+="~YTab,-4~"+enh0+ttl0+"~CRLF~";
				TheResult+="~YTab,-2~"+enh1;
				TheResult+="~XTab,"+x2+"~"+sub0;
				TheResult+="~XTab,"+x0+"~"+sub1;
				TheResult+="~XTab,"+x3+"~"+sub2;
				TheResult+="~CRLF~";
				TheResult+="~YTab,-2~"+enh2;
				c=TheList.Count;
				for (i=0; i < c; i++) {
					sched=(AlertItem)TheList[i];
					b=TheWarn.FindBand(sched.TheDate);
					if (b == -1) break;
					TheResult+="~XTab,"+x1+"~"+"~ImageData,"+((int)W).ToString()+","+((int)H).ToString()+","+strs[b]+"~";
					TheResult+="~XTab,"+x2+"~"+sched.TheDate.ToString("d");
					TheResult+="~XTab,"+x0+"~"+sched.TheTag;
					TheResult+="~XTab,"+x3+"~"+sched.TheMessage;
					TheResult+="~CRLF~";
				}
				break;
			}

			return TheResult;
		}

		//-------------------------------------------------------------------
		public void XmlOut(XmlElement e_root) {
			// Appends one wrapper under e_root with a child per item in list order; an empty list
			// still writes an empty wrapper.
			XmlElement e_list=e_root.OwnerDocument.CreateElement(MarkupRoot);
			int i,c;
			AlertItem TheItem;
			XmlElement e_item;

			c=TheList.Count;
			for (i=0; i < c; i++) {
				TheItem=(AlertItem)TheList[i];
				e_item=e_list.OwnerDocument.CreateElement(AlertItem.MarkupRoot);
				e_item.SetAttribute("Date",MyConvert.ToString(TheItem.TheDate));
				e_item.SetAttribute("Tag",TheItem.TheTag);
				e_item.SetAttribute("Message",TheItem.TheMessage);
				e_list.AppendChild(e_item);
			}
			e_root.AppendChild(e_list);
		}

		//-------------------------------------------------------------------
		public void XmlIn(XmlElement e_root) {
			// Reads items from every wrapper child whose name matches case-insensitively; other
			// nodes are skipped.
			XmlNodeList nodes=e_root.ChildNodes;
			XmlNode node;
			XmlNodeList nodes1;
			XmlElement e_item;
			DateTime TheDate;
			string TheTag;
			string TheMessage;

			foreach(XmlNode node0 in nodes) {
				node=(XmlNode)node0;
				if (node.NodeType == XmlNodeType.Element) {
					if (string.Compare(node.Name,MarkupRoot,true)		== 0) {
						nodes1 = node.ChildNodes;
						foreach(XmlNode node10 in nodes1) {
							if (node10.NodeType == XmlNodeType.Element) {
								if (string.Compare(node10.Name,AlertItem.MarkupRoot,true) == 0) {
									e_item=(XmlElement)node10;
									// A missing Date, or one that MyConvert turns into zero ticks,
									// becomes today.
									TheDate=DateTime.Today;
									if (e_item.HasAttribute("Date")) {
										TheDate=MyConvert.ToDateTime(e_item.GetAttribute("Date"));
										if (TheDate.Ticks == 0L) TheDate=DateTime.Today;
									}
									TheTag=string.Empty;
									if (e_item.HasAttribute("Tag")) {
										TheTag=e_item.GetAttribute("Tag");
									}
									TheMessage=string.Empty;
									if (e_item.HasAttribute("Message")) {
										TheMessage=e_item.GetAttribute("Message");
									}
									this.Add(new AlertItem(TheTag,TheDate,TheMessage));
								}
							}
						}
					}
				}
			}
		}

		//-------------------------------------------------------------------
		protected class MarkupState {
			/// <summary>
			/// State shared across MarkupItem callbacks: the expected root name and whether that
			/// root is currently open.
			/// </summary>
			public string root;
			public bool open;
			public MarkupState(string r) {
				root=r;
				open=false;
			}
		}

		//-------------------------------------------------------------------
		public string MarkupOut() {
			string t=string.Empty;
			int i,c;
			AlertItem item;

			t+="<"+MarkupRoot+">\r\n";
			c=this.TheList.Count;
			for (i=0; i < c; i++) {
				item=(AlertItem)this.TheList[i];
				t+=item.MarkupOut();
			}
			t+="</"+MarkupRoot+">\r\n";
			return t;
		}

		//-------------------------------------------------------------------
		public void MarkupIn(string t) {
			// Each call starts from a fresh closed state, and the parsed items are added to the
			// current contents.
			MyXML TheXML=new MyXML();
			TheXML.FileText(t);
			TheXML.Parse(new EventMyXMLItem(MarkupItem),new MarkupState(MarkupRoot));
		}

		//-------------------------------------------------------------------
		void MarkupItem(Object user,Object item) {
			// Before the root opens, a start tag must be the root (in any case) or this throws,
			// and other nodes are ignored. Inside the root, each empty item tag becomes an
			// AlertItem through Add, a start tag or any other empty tag throws, and a stop tag
			// closes the root.
			MarkupState TheState=(MarkupState)user;
			string n;
			MyXMLTagStart item0;
			MyXMLTagEmpty item1;

			if (TheState.open) {
				if (item is MyXMLTagStart) {
					item0=(MyXMLTagStart)item;
					throw(new Exception("DataNetModule.AlertList - Markup error {Unexpected element}"));
				} else if (item is MyXMLTagEmpty) {
					item1=(MyXMLTagEmpty)item;
					n=item1.name;
					if (string.Compare(n,AlertItem.MarkupRoot,true) == 0) {
						DateTime TheDate=item1.list.Get("Date",string.Empty,"DateTime").GetDateTime();
						if (TheDate.Ticks == 0) TheDate=DateTime.Today;
						string TheTag=item1.list.Get("Tag",string.Empty,"String").GetString();
						string TheMessage=item1.list.Get("Message",string.Empty,"String").GetString();
						this.Add(new AlertItem(TheTag,TheDate,TheMessage));
					} else {
						throw(new Exception("DataNetModule.AlertList - Markup error {Unexpected element}"));
					}
				} else if (item is MyXMLTagStop) {
					TheState.open=false;
				}
			} else {
				if (item is MyXMLTagStart) {
					item0=(MyXMLTagStart)item;
					n=item0.name;
					if (string.Compare(n,TheState.root,true) == 0) {
						TheState.open=true;
					} else {
						throw(new Exception("DataNetModule.AlertList - Markup error {Invalid root \""+n+"\" (expected \""+TheState.root+"\")}"));
					}
				}
			}
		}
	}
}
