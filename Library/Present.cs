using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Library {
  /// <summary>
  /// Present class: a slide show (.NETPresent file) and the rules that play it. The file is
  /// &lt;Show Title Module&gt; with an optional &lt;Custom&gt; packet and &lt;Slide Name Title
  /// Enter Leave Go Next End&gt; elements holding &lt;Text&gt; and the inputs &lt;Edit&gt;,
  /// &lt;Choice Items="A|B"&gt; and &lt;Check&gt; (each Key and Label). Enter and Leave name
  /// actions of the External module Module; Go names the DataBank key whose value, when set,
  /// is the next slide (once: the key is emptied as it is read).
  /// </summary>
  public class Present {
    /// <summary>
    /// Title string
    /// </summary>
    public string Title;

    /// <summary>
    /// External module the actions run in ("" when none)
    /// </summary>
    public string Module;

    /// <summary>
    /// Folder of the module (set by the player)
    /// </summary>
    public string RPath;

    /// <summary>
    /// Custom packet (CompanyIndex, ProductIndex filters)
    /// </summary>
    public Packet Custom;

    /// <summary>
    /// Slides (PresentSlide)
    /// </summary>
    public ArrayList Slides;

    /// <summary>
    /// Default constructor
    /// </summary>
    public Present() {
      Title = string.Empty;
      Module = string.Empty;
      RPath = string.Empty;
      Custom = new Packet();
      Slides = new ArrayList();
    }

    /// <summary>
    /// Reads a show file
    /// </summary>
    /// <param name="path"></param>
    public void FileIn(string path) {
      try {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        XmlElement show = doc["Show"];
        if (show == null) throw new Exception("Root \"Show\" not found");

        Title = show.GetAttribute("Title");
        Module = show.GetAttribute("Module");
        Custom = new Packet();
        Slides = new ArrayList();
        foreach (XmlNode node in show.ChildNodes) {
          XmlElement e = node as XmlElement;
          if (e == null) continue;
          if (e.Name == "Custom") Custom.MarkupIn(e.OuterXml, "Custom");
          if (e.Name == "Slide") Slides.Add(SlideIn(e));
        }
      } catch (Exception x) {
        throw new Exception("Present.FileIn - \"" + path + "\" {" + x.Message + "}");
      }
    }

    private static PresentSlide SlideIn(XmlElement e) {
      PresentSlide s = new PresentSlide();
      s.Name = e.GetAttribute("Name");
      s.Title = e.GetAttribute("Title");
      s.Enter = e.GetAttribute("Enter");
      s.Leave = e.GetAttribute("Leave");
      s.Go = e.GetAttribute("Go");
      s.Next = e.GetAttribute("Next");
      s.End = e.GetAttribute("End") == "Yes";
      foreach (XmlNode node in e.ChildNodes) {
        XmlElement f = node as XmlElement;
        if (f == null) continue;
        if (f.Name == "Text") {
          s.Text = TextIn(f.InnerText);
        } else {
          PresentField d = new PresentField();
          d.Kind = f.Name;
          d.Key = f.GetAttribute("Key");
          d.Label = f.GetAttribute("Label");
          if (f.HasAttribute("Items")) d.Items = f.GetAttribute("Items").Split('|');
          s.Fields.Add(d);
        }
      }
      return s;
    }

    // Lines lose their indent and keep their breaks (a paragraph is one line); blank lines at
    // either end go.
    private static string TextIn(string text) {
      string[] line = text.Replace("\r", string.Empty).Split('\n');
      for (int k = 0; k < line.Length; k++) line[k] = line[k].Trim();
      return string.Join(Environment.NewLine, line).Trim();
    }

    /// <summary>
    /// Slide by position
    /// </summary>
    public PresentSlide Slide(int index) {
      return (PresentSlide)Slides[index];
    }

    /// <summary>
    /// Position of the slide named n (-1 when none)
    /// </summary>
    public int Find(string n) {
      for (int k = 0; k < Slides.Count; k++) {
        if (Slide(k).Name == n) return k;
      }
      return -1;
    }

    /// <summary>
    /// True when Next leads on from the slide
    /// </summary>
    public bool HasNext(int index) {
      PresentSlide s = Slide(index);
      if (s.End) return false;
      return s.Go.Length > 0 || s.Next.Length > 0 || index + 1 < Slides.Count;
    }

    /// <summary>
    /// True when Finish may end the show on the slide
    /// </summary>
    public bool CanFinish(int index) {
      return !HasNext(index);
    }

    /// <summary>
    /// Enters the first slide
    /// </summary>
    public int Start(Packet DataBank) {
      if (Slides.Count == 0) throw new Exception("Present.Start - The show has no slides");
      Enter(DataBank, 0);
      return 0;
    }

    /// <summary>
    /// Leaves the slide forward and enters the next one, returning its position
    /// </summary>
    public int Forward(Packet DataBank, int index) {
      PresentSlide s = Slide(index);
      Leave(DataBank, s);

      // A route is used once: the Go key is emptied as it is read.
      string n = string.Empty;
      if (s.Go.Length > 0) {
        n = DataBank.GetString(s.Go);
        DataBank[s.Go] = string.Empty;
      }
      if (n.Length == 0) n = s.Next;
      int k = index + 1;
      if (n.Length > 0) {
        k = Find(n);
        if (k < 0) throw new Exception("Present.Forward - Slide \"" + n + "\" not found");
      }
      if (k >= Slides.Count) throw new Exception("Present.Forward - No slide after \"" + s.Name + "\"");

      Enter(DataBank, k);
      return k;
    }

    /// <summary>
    /// Leaves the last slide (Finish)
    /// </summary>
    public void Finish(Packet DataBank, int index) {
      Leave(DataBank, Slide(index));
    }

    private void Leave(Packet DataBank, PresentSlide s) {
      if (s.Leave.Length > 0) Run(DataBank, s.Leave);
    }

    private void Enter(Packet DataBank, int index) {
      PresentSlide s = Slide(index);
      if (s.Enter.Length > 0) Run(DataBank, s.Enter);
    }

    /// <summary>
    /// Runs an action of the show's module
    /// </summary>
    public void Run(Packet DataBank, string action) {
      if (Module.Length == 0) throw new Exception("Present.Run - The show names no module for \"" + action + "\"");
      ExternalLoad.Invoke(RPath, Module, DataBank, action);
    }

    /// <summary>
    /// The text with each {Key} or {Packet.Key} replaced by its DataBank value
    /// </summary>
    public static string Fill(Packet DataBank, string text) {
      return Regex.Replace(text, @"\{([A-Za-z0-9_]+)(\.([A-Za-z0-9_]+))?\}", delegate(Match m) {
        if (!m.Groups[2].Success) return DataBank.GetString(m.Groups[1].Value);
        Packet p = DataBank[m.Groups[1].Value] as Packet;
        return (p == null) ? string.Empty : p.GetString(m.Groups[3].Value);
      });
    }
  }
}
