/*
 * Copies visible text between user-interface trees and an XML language document. In that document
 * each named control becomes an element of the same name, holding its text in a Text attribute and
 * nested as the controls nest. Push methods walk ASP.NET Web controls, WPF elements or Windows
 * Forms controls and attach an element only when it got a Text attribute or children, so branches
 * without text leave nothing behind. Pull methods find the child element by the control's name and
 * write the text back. For WPF, HookWindowsElement must first fill a LangTextList, because
 * PullWindowsElement gives text to those list items rather than to the elements.
 */
using System;
using System.Collections;
using System.Xml;
using System.Windows;
using System.Windows.Forms;
using Library;

namespace Library
{
    /// <summary>
    /// All members are static. Each Push or Pull call takes the parent XML element first and uses
    /// e_parent.OwnerDocument to create children, so e_parent must belong to a document. Control
    /// names become element names, so a name that is not a valid XML name makes CreateElement throw
    /// an XmlException.
    /// </summary>
    public class LangManager
    {
        /// <summary>
        /// Name of the root element that NewDocument creates and that PullControl gives the
        /// document it builds for a CtrlLangDocument.
        /// </summary>
        public static String MarkupRoot
        {
            get
            {
                return "Language";
            }
        }

        /// <summary>
        /// Builds a new document on every read. It holds an XML declaration (version 1.0, encoding
        /// iso-8859-1, with the empty standalone value omitted) followed by an empty root element
        /// named MarkupRoot, appended in that order.
        /// </summary>
        public static XmlDocument NewDocument
        {
            get
            {
                XmlDocument lang = new XmlDocument();

                lang.AppendChild(lang.CreateXmlDeclaration("1.0", "iso-8859-1", String.Empty));
                lang.AppendChild(lang.CreateElement(MarkupRoot));

                return lang;
            }
        }

        /// <summary>
        /// Appends a child named n whose Text attribute is t. An empty name writes nothing, while
        /// an empty t still writes the element with an empty Text. n must not be null, since its
        /// Length is read.
        /// </summary>
        public static void PushText(XmlElement e_parent, String n, String t)
        {
            if (n.Length > 0)
            {
                XmlElement e = e_parent.OwnerDocument.CreateElement(n);
                e.SetAttribute("Text", t);
                e_parent.AppendChild(e);
            }
        }

        /// <summary>
        /// Reads the Text attribute of the first child element named n. Returns String.Empty when n
        /// is empty, no such child exists or the child has no Text, so the caller cannot tell a
        /// missing entry from empty text.
        /// </summary>
        public static String PullText(XmlElement e_parent, String n)
        {
            String t = String.Empty;
            if (n.Length > 0)
            {
                XmlElement e = e_parent[n];
                if (e != null)
                {
                    if (e.HasAttribute("Text"))
                    {
                        t = e.GetAttribute("Text");
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// Creates an element named n, lets the table write into it through Push, and attaches it
        /// only if Push added child nodes. An empty table or an empty name leaves e_parent
        /// unchanged.
        /// </summary>
        public static void PushStrTable(XmlElement e_parent, LangStrTable t, String n)
        {
            if (n.Length > 0)
            {
                XmlElement e = e_parent.OwnerDocument.CreateElement(n);
                t.Push(e);
                if (e.ChildNodes.Count > 0)
                {
                    e_parent.AppendChild(e);
                }
            }
        }

        /// <summary>
        /// Hands the first child element named n to the table's Pull. When the name is empty or the
        /// element is absent, Pull is not called and the table is left untouched.
        /// </summary>
        public static void PullStrTable(XmlElement e_parent, LangStrTable t, String n)
        {
            if (n.Length > 0)
            {
                XmlElement e = e_parent[n];
                if (e != null)
                {
                    t.Pull(e);
                }
            }
        }

        /// <summary>
        /// Uses the control's ID as the element name. A control without an ID is skipped together
        /// with all of its children.
        /// </summary>
        public static XmlElement PushWebUI(XmlElement e_parent, System.Web.UI.Control c)
        {
            return PushWebUI(e_parent, c, c.ID);
        }

        /// <summary>
        /// Stores the Text of button, check box, label, link button and radio button controls, then
        /// pushes every child control under this element by the child's own ID, whatever the
        /// parent's type. Returns the created element even when it was not attached for lack of
        /// content, and returns null when n is null or empty.
        /// </summary>
        public static XmlElement PushWebUI(XmlElement e_parent, System.Web.UI.Control c, String n)
        {
            XmlElement e = null;
            // A Web control's ID is null when none was set, hence the null check before reading
            // Length.
            if (n != null && n.Length > 0)
            {
                e = e_parent.OwnerDocument.CreateElement(n);
                if (c is System.Web.UI.WebControls.Button)
                {
                    System.Web.UI.WebControls.Button cast = (System.Web.UI.WebControls.Button)c;
                    // Text is trimmed before storing, so whitespace-only text is not stored. For
                    // example, a Label with ID lblName and text " Name " becomes an element
                    // lblName with Text "Name".
                    string t = cast.Text.Trim();
                    if (t.Length > 0)
                    {
                        e.SetAttribute("Text", t);
                    }
                }
                else if (c is System.Web.UI.WebControls.CheckBox)
                {
                    System.Web.UI.WebControls.CheckBox cast = (System.Web.UI.WebControls.CheckBox)c;
                    string t = cast.Text.Trim();
                    if (t.Length > 0)
                    {
                        e.SetAttribute("Text", t);
                    }
                }
                else if (c is System.Web.UI.WebControls.Label)
                {
                    System.Web.UI.WebControls.Label cast = (System.Web.UI.WebControls.Label)c;
                    string t = cast.Text.Trim();
                    if (t.Length > 0)
                    {
                        e.SetAttribute("Text", t);
                    }
                }
                else if (c is System.Web.UI.WebControls.LinkButton)
                {
                    System.Web.UI.WebControls.LinkButton cast = (System.Web.UI.WebControls.LinkButton)c;
                    string t = cast.Text.Trim();
                    if (t.Length > 0)
                    {
                        e.SetAttribute("Text", t);
                    }
                }
                else if (c is System.Web.UI.WebControls.RadioButton)
                {
                    System.Web.UI.WebControls.RadioButton cast = (System.Web.UI.WebControls.RadioButton)c;
                    string t = cast.Text.Trim();
                    if (t.Length > 0)
                    {
                        e.SetAttribute("Text", t);
                    }
                }
                // Children are visited for any control type, so text inside plain containers is
                // still collected, nested under the container's ID.
                foreach (System.Web.UI.Control n_c in c.Controls)
                {
                    PushWebUI(e, n_c);
                }
                // Attached only when this control or a descendant produced text, so the element
                // returned below may be detached.
                if (e.Attributes.Count > 0 || e.ChildNodes.Count>0)
                {
                    e_parent.AppendChild(e);
                }
            }
            return e;
        }

        /// <summary>
        /// Counterpart of PushWebUI(e_parent, c); it looks up the element by the control's ID.
        /// </summary>
        public static XmlElement PullWebUI(XmlElement e_parent, System.Web.UI.Control c)
        {
            return PullWebUI(e_parent, c, c.ID);
        }

        /// <summary>
        /// Writes the Text attribute back, untrimmed, into the same five control types that
        /// PushWebUI reads. When no element matches n, neither this control nor any of its
        /// descendants changes. A matching element without Text leaves the control's text as it is
        /// but is still searched for the children. Returns the found element or null.
        /// </summary>
        public static XmlElement PullWebUI(XmlElement e_parent, System.Web.UI.Control c, String n)
        {
            XmlElement e = null;
            if (n != null && n.Length > 0)
            {
                e = e_parent[n];
                if (e != null)
                {
                    if (c is System.Web.UI.WebControls.Button)
                    {
                        System.Web.UI.WebControls.Button cast = (System.Web.UI.WebControls.Button)c;
                        if (e.HasAttribute("Text"))
                        {
                            cast.Text = e.GetAttribute("Text");
                        }
                    }
                    else if (c is System.Web.UI.WebControls.CheckBox)
                    {
                        System.Web.UI.WebControls.CheckBox cast = (System.Web.UI.WebControls.CheckBox)c;
                        if (e.HasAttribute("Text"))
                        {
                            cast.Text = e.GetAttribute("Text");
                        }
                    }
                    else if (c is System.Web.UI.WebControls.Label)
                    {
                        System.Web.UI.WebControls.Label cast = (System.Web.UI.WebControls.Label)c;
                        if (e.HasAttribute("Text"))
                        {
                            cast.Text = e.GetAttribute("Text");
                        }
                    }
                    else if (c is System.Web.UI.WebControls.LinkButton)
                    {
                        System.Web.UI.WebControls.LinkButton cast = (System.Web.UI.WebControls.LinkButton)c;
                        if (e.HasAttribute("Text"))
                        {
                            cast.Text = e.GetAttribute("Text");
                        }
                    }
                    else if (c is System.Web.UI.WebControls.RadioButton)
                    {
                        System.Web.UI.WebControls.RadioButton cast = (System.Web.UI.WebControls.RadioButton)c;
                        if (e.HasAttribute("Text"))
                        {
                            cast.Text = e.GetAttribute("Text");
                        }
                    }
                    // Each child is read from inside e by its own ID, so the XML must nest the
                    // same way the controls do.
                    foreach (System.Web.UI.Control n_c in c.Controls)
                    {
                        PullWebUI(e, n_c);
                    }
                }
            }
            return e;
        }

        /// <summary>
        /// Uses the element's Name. Elements with an empty Name are skipped together with
        /// everything beneath them.
        /// </summary>
        public static XmlElement PushWindowsElement(XmlElement e_parent, FrameworkElement c)
        {
            return PushWindowsElement(e_parent, c, c.Name);
        }

        /// <summary>
        /// The type tests are separate ifs rather than an else chain, so an element of several of
        /// these types passes through each test, and a later SetAttribute replaces an earlier Text.
        /// For a HeaderedContentControl such as a GroupBox, which is also a ContentControl, with
        /// Header "Options" and Content "x", Text ends up as "x". If the Content is instead a Grid,
        /// Text stays "Options" and the Grid is pushed as a child under its own Name.
        /// </summary>
        public static XmlElement PushWindowsElement(XmlElement e_parent, FrameworkElement c, String n)
        {
            XmlElement e = null;
            if (n.Length > 0)
            {
                e = e_parent.OwnerDocument.CreateElement(n);
                if (c is System.Windows.Window)
                {
                    System.Windows.Window cast = (System.Windows.Window)c;
                    // Window titles and TextBlock text are stored only when non-empty, whereas
                    // string headers and contents below are stored even when empty.
                    if (cast.Title.Length > 0)
                    {
                        e.SetAttribute("Text", cast.Title);
                    }
                }
                if (c is System.Windows.Controls.TextBlock)
                {
                    System.Windows.Controls.TextBlock cast = (System.Windows.Controls.TextBlock)c;
                    if (cast.Text.Length > 0)
                    {
                        e.SetAttribute("Text", cast.Text);
                    }
                }
                if (c is System.Windows.Controls.HeaderedContentControl)
                {
                    System.Windows.Controls.HeaderedContentControl cast = (System.Windows.Controls.HeaderedContentControl)c;
                    object obj = cast.Header;
                    if (obj is String)
                    {
                        e.SetAttribute("Text", (String)obj);
                    }
                    if (obj is FrameworkElement)
                    {
                        PushWindowsElement(e, (FrameworkElement)obj);
                    }
                }
                if (c is System.Windows.Controls.ContentControl)
                {
                    System.Windows.Controls.ContentControl cast = (System.Windows.Controls.ContentControl)c;
                    object obj = cast.Content;
                    if (obj is String)
                    {
                        e.SetAttribute("Text", (String)obj);
                    }
                    if (obj is FrameworkElement)
                    {
                        PushWindowsElement(e, (FrameworkElement)obj);
                    }
                }
                if (c is System.Windows.Controls.HeaderedItemsControl)
                {
                    System.Windows.Controls.HeaderedItemsControl cast = (System.Windows.Controls.HeaderedItemsControl)c;
                    object obj = cast.Header;
                    if (obj is String)
                    {
                        e.SetAttribute("Text", (String)obj);
                    }
                    if (obj is FrameworkElement)
                    {
                        PushWindowsElement(e, (FrameworkElement)obj);
                    }
                }
                // Only items that are themselves FrameworkElements are visited; plain strings or
                // other data items in Items are skipped.
                if (c is System.Windows.Controls.ItemsControl)
                {
                    System.Windows.Controls.ItemsControl cast = (System.Windows.Controls.ItemsControl)c;
                    if (cast.Items != null)
                    {
                        IEnumerable enumerable = (IEnumerable)cast.Items;
                        foreach (object obj in enumerable)
                        {
                            if (obj is FrameworkElement)
                            {
                                PushWindowsElement(e, (FrameworkElement)obj);
                            }
                        }
                    }
                }
                // Panel children are visited in Children order, and UIElements that are not
                // FrameworkElements are skipped.
                if (c is System.Windows.Controls.Panel)
                {
                    System.Windows.Controls.Panel cast = (System.Windows.Controls.Panel)c;
                    if (cast.Children != null)
                    {
                        foreach(UIElement t in cast.Children)
                        {
                            if (t is FrameworkElement)
                            {
                                PushWindowsElement(e, (FrameworkElement)t);
                            }
                        }
                    }
                }
                // Attached only with content but returned either way; the result is null only when
                // n is empty.
                if (e.Attributes.Count > 0 || e.ChildNodes.Count > 0)
                {
                    e_parent.AppendChild(e);
                }
            }
            return e;
        }

        /// <summary>
        /// Uses the element's Name. This must run over the same tree before PullWindowsElement, so
        /// that the list holds an item for each named element that carries text.
        /// </summary>
        public static void HookWindowsElement(LangTextList list, FrameworkElement c)
        {
            HookWindowsElement(list, c, c.Name);
        }

        /// <summary>
        /// Adds a LangTextItem for the element under name n in the same cases where
        /// PushWindowsElement writes Text. Because the tests are independent, an element whose
        /// Header and Content are both strings is added twice under one name. The list is flat:
        /// nested elements are registered by their own Name with no record of their XML parent. An
        /// element with an empty Name blocks its whole subtree.
        /// </summary>
        public static void HookWindowsElement(LangTextList list, FrameworkElement c, String n)
        {
            if (n.Length > 0)
            {
                if (c is System.Windows.Window)
                {
                    System.Windows.Window cast = (System.Windows.Window)c;
                    if (cast.Title.Length > 0)
                    {
                        list.Add(new LangTextItem(c, n));
                    }
                }
                if (c is System.Windows.Controls.TextBlock)
                {
                    System.Windows.Controls.TextBlock cast = (System.Windows.Controls.TextBlock)c;
                    if (cast.Text.Length > 0)
                    {
                        list.Add(new LangTextItem(c, n));
                    }
                }
                if (c is System.Windows.Controls.HeaderedContentControl)
                {
                    System.Windows.Controls.HeaderedContentControl cast = (System.Windows.Controls.HeaderedContentControl)c;
                    object obj = cast.Header;
                    if (obj is String)
                    {
                        list.Add(new LangTextItem(c, n));
                    }
                    if (obj is FrameworkElement)
                    {
                        HookWindowsElement(list, (FrameworkElement)obj);
                    }
                }
                if (c is System.Windows.Controls.ContentControl)
                {
                    System.Windows.Controls.ContentControl cast = (System.Windows.Controls.ContentControl)c;
                    object obj = cast.Content;
                    if (obj is String)
                    {
                        list.Add(new LangTextItem(c, n));
                    }
                    if (obj is FrameworkElement)
                    {
                        HookWindowsElement(list, (FrameworkElement)obj);
                    }
                }
                if (c is System.Windows.Controls.HeaderedItemsControl)
                {
                    System.Windows.Controls.HeaderedItemsControl cast = (System.Windows.Controls.HeaderedItemsControl)c;
                    object obj = cast.Header;
                    if (obj is String)
                    {
                        list.Add(new LangTextItem(c, n));
                    }
                    if (obj is FrameworkElement)
                    {
                        HookWindowsElement(list, (FrameworkElement)obj);
                    }
                }
                if (c is System.Windows.Controls.ItemsControl)
                {
                    System.Windows.Controls.ItemsControl cast = (System.Windows.Controls.ItemsControl)c;
                    if (cast.Items != null)
                    {
                        IEnumerable enumerable = (IEnumerable)cast.Items;
                        foreach (object obj in enumerable)
                        {
                            if (obj is FrameworkElement)
                            {
                                HookWindowsElement(list, (FrameworkElement)obj);
                            }
                        }
                    }
                }
                if (c is System.Windows.Controls.Panel)
                {
                    System.Windows.Controls.Panel cast = (System.Windows.Controls.Panel)c;
                    if (cast.Children != null)
                    {
                        foreach (UIElement t in cast.Children)
                        {
                            if (t is FrameworkElement)
                            {
                                HookWindowsElement(list, (FrameworkElement)t);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the element's Name both to find its XML element and to find its LangTextItem.
        /// </summary>
        public static XmlElement PullWindowsElement(LangTextList list, XmlElement e_parent, FrameworkElement c)
        {
            return PullWindowsElement(list, e_parent, c, c.Name);
        }

        /// <summary>
        /// Checks the types in the reverse order of PushWindowsElement: containers first, then
        /// header and content, then TextBlock and Window text. Text goes to list[n], the item
        /// registered under the same name by HookWindowsElement, and only when the XML element has
        /// a Text attribute and such an item exists. This method assigns no text to the element
        /// directly. If no child element named n exists, the whole subtree is left as it is.
        /// Returns the found element or null.
        /// </summary>
        public static XmlElement PullWindowsElement(LangTextList list, XmlElement e_parent, FrameworkElement c, String n)
        {
            XmlElement e = null;
            if (n.Length > 0)
            {
                e = e_parent[n];
                if (e != null)
                {
                    if (c is System.Windows.Controls.Panel)
                    {
                        System.Windows.Controls.Panel cast = (System.Windows.Controls.Panel)c;
                        if (cast.Children != null)
                        {
                            foreach (UIElement t in cast.Children)
                            {
                                if (t is FrameworkElement)
                                {
                                    PullWindowsElement(list, e, (FrameworkElement)t);
                                }
                            }
                        }
                        // After the children are pulled, queues a measure of the panel with a zero
                        // Size through its Dispatcher's BeginInvoke, so the measure runs later on
                        // the dispatcher's thread instead of inside this walk.
                        Action action = () => { cast.Measure(new Size()); };
                        cast.Dispatcher.BeginInvoke(action, null);
                    }
                    if (c is System.Windows.Controls.ItemsControl)
                    {
                        System.Windows.Controls.ItemsControl cast = (System.Windows.Controls.ItemsControl)c;
                        if (cast.Items != null)
                        {
                            IEnumerable enumerable = (IEnumerable)cast.Items;
                            foreach (object obj in enumerable)
                            {
                                if (obj is FrameworkElement)
                                {
                                    PullWindowsElement(list, e, (FrameworkElement)obj);
                                }
                            }
                        }
                        // The same queued measure as for panels, issued after the items have been
                        // pulled.
                        Action action = () => { cast.Measure(new Size()); };
                        cast.Dispatcher.BeginInvoke(action, null);
                    }
                    if (c is System.Windows.Controls.HeaderedItemsControl)
                    {
                        Action action = null;
                        System.Windows.Controls.HeaderedItemsControl cast = (System.Windows.Controls.HeaderedItemsControl)c;
                        object obj = cast.Header;
                        // Text is applied only when the header is a plain string at pull time. A
                        // header that is an element is instead pulled by its own name below.
                        if (obj is String)
                        {
                            if (e.HasAttribute("Text"))
                            {
                                LangTextItem item = list[n];
                                if (item != null)
                                {
                                    item.Text = e.GetAttribute("Text");
                                }
                            }
                        }
                        if (obj is FrameworkElement)
                        {
                            FrameworkElement fe = (FrameworkElement)obj;
                            PullWindowsElement(list, e, fe);
                            if (action == null)
                            {
                                action = () => { cast.Measure(new Size()); };
                            }
                            // The measure is queued only when the header is an element, and only
                            // after that element has been pulled.
                            cast.Dispatcher.BeginInvoke(action, null);
                        }
                    }
                    // A HeaderedContentControl also passes this ContentControl block, so for such
                    // a control both this block and the next can set list[n].Text from the same
                    // attribute.
                    if (c is System.Windows.Controls.ContentControl)
                    {
                        Action action = null;
                        System.Windows.Controls.ContentControl cast = (System.Windows.Controls.ContentControl)c;
                        object obj = cast.Content;
                        if (obj is String)
                        {
                            if (e.HasAttribute("Text"))
                            {
                                LangTextItem item = list[n];
                                if (item != null)
                                {
                                    item.Text = e.GetAttribute("Text");
                                }
                            }
                        }
                        if (obj is FrameworkElement)
                        {
                            FrameworkElement fe = (FrameworkElement)obj;
                            PullWindowsElement(list, e, fe);
                            if(action == null)
                            {
                                action = () => { cast.Measure(new Size()); };
                            }
                            cast.Dispatcher.BeginInvoke(action, null);
                        }
                    }
                    if (c is System.Windows.Controls.HeaderedContentControl)
                    {
                        Action action = null;
                        System.Windows.Controls.HeaderedContentControl cast = (System.Windows.Controls.HeaderedContentControl)c;
                        object obj = cast.Header;
                        if (obj is String)
                        {
                            if (e.HasAttribute("Text"))
                            {
                                LangTextItem item = list[n];
                                if (item != null)
                                {
                                    item.Text = e.GetAttribute("Text");
                                }
                            }
                        }
                        if (obj is FrameworkElement)
                        {
                            FrameworkElement fe = (FrameworkElement)obj;
                            PullWindowsElement(list, e, fe);
                            if (action == null)
                            {
                                action = () => { cast.Measure(new Size()); };
                            }
                            cast.Dispatcher.BeginInvoke(action, null);
                        }
                    }
                    // TextBlock and Window text is applied last, from the same Text attribute that
                    // Push wrote for them.
                    if (c is System.Windows.Controls.TextBlock)
                    {
                        if (e.HasAttribute("Text"))
                        {
                            LangTextItem item = list[n];
                            if (item != null)
                            {
                                item.Text = e.GetAttribute("Text");
                            }
                        }
                    }
                    if (c is System.Windows.Window)
                    {
                        if (e.HasAttribute("Text"))
                        {
                            LangTextItem item = list[n];
                            if (item != null)
                            {
                                item.Text = e.GetAttribute("Text");
                            }
                        }
                    }
                }
            }
            return e;
        }

        /// <summary>
        /// Uses the control's Name. An unnamed control is skipped along with its children.
        /// </summary>
        public static void PushControl(XmlElement e_parent, Control c)
        {
            PushControl(e_parent, c, c.Name);
        }

        /// <summary>
        /// The else-if chain takes one branch per control, so order matters: in Windows Forms
        /// TabPage derives from Panel, and it must be tested before the Panel branch for its Text
        /// to be stored. Forms, tab pages and group boxes store their Text and push their children.
        /// Plain panels push children only. Buttons, check boxes, labels, link labels and radio
        /// buttons store Text only.
        /// </summary>
        public static void PushControl(XmlElement e_parent, Control c, String n)
        {
            if (n.Length > 0)
            {
                XmlElement e = e_parent.OwnerDocument.CreateElement(n);
                if ((c is Form) || (c is TabPage) || (c is GroupBox))
                {
                    if (c.Text.Length > 0)
                    {
                        e.SetAttribute("Text", c.Text);
                    }
                    // Sorting by TabIndex makes element order follow tab order. PullControl does
                    // not need this order because it finds elements by name.
                    ArrayList list = MyControls.SortedList(c);
                    foreach (Control n_c in list)
                    {
                        PushControl(e, n_c);
                    }
                }
                else if (c is Panel)
                {
                    ArrayList list = MyControls.SortedList(c);
                    foreach (Control n_c in list)
                    {
                        PushControl(e, n_c);
                    }
                }
                else if ((c is Button) || (c is CheckBox) || (c is Label) || (c is LinkLabel) || (c is RadioButton))
                {
                    if (c.Text.Length > 0)
                    {
                        e.SetAttribute("Text", c.Text);
                    }
                }
                else if ( c is TabControl)
                {
                    TabControl cast = (TabControl)c;
                    // Tab pages are pushed in TabPages order, each by its own Name, and each is
                    // handled by the first branch.
                    foreach (TabPage n_c in cast.TabPages)
                    {
                        PushControl(e, n_c);
                    }
                }
                else if ((c is MenuStrip) || (c is ContextMenuStrip))
                {
                    // MenuStrip and ContextMenuStrip both derive from ToolStrip, so one cast
                    // serves both; MyToolStrip writes only the named menu items.
                    ToolStrip cast = (ToolStrip)c;
                    if(cast.Items.Count > 0)
                    {
                        MyToolStrip.PushItems(e, cast);
                    }
                }
                else if (c is CtrlEditOutlay)
                {
                    CtrlEditOutlay cast = (CtrlEditOutlay) c;
                    // The control's LangTable writes its own content into e.
                    cast.LangTable.Push(e);
                }
                else if(c is CtrlStringTable)
                {
                    CtrlStringTable cast = (CtrlStringTable)c;
                    // The child elements of the string table's XML root are imported as deep
                    // copies into e, so later edits to the language document do not reach the
                    // table's XML.
                    XmlDocument copy_from = cast.Table.Xml;
                    XmlElement copy_from_root = copy_from.DocumentElement;

                    LangUtility.CopyContent(copy_from_root, e);
                }
                else if (c is CtrlLangDocument)
                {
                    CtrlLangDocument cast = (CtrlLangDocument)c;
                    // Same copy for the root of the control's language document.
                    XmlElement copy_from_root = cast.Document.DocumentElement;

                    
                    LangUtility.CopyContent(copy_from_root, e);
                }
                // Attached only when some branch produced a Text attribute or child elements.
                // Control types outside the chain, such as text boxes, leave no element.
                if (e.Attributes.Count > 0 || e.ChildNodes.Count>0)
                {
                    e_parent.AppendChild(e);
                }
            }
        }

        /// <summary>
        /// Uses the control's Name to find its element.
        /// </summary>
        public static void PullControl(XmlElement e_parent, Control c)
        {
            PullControl(e_parent, c, c.Name);
        }

        /// <summary>
        /// Uses the same branches as PushControl, reading instead of writing. Children are visited
        /// in Controls order, which works because each child is found by name. A missing element
        /// leaves the control and all its children unchanged, and a present element without Text
        /// leaves that control's Text as it is.
        /// </summary>
        public static void PullControl(XmlElement e_parent, Control c, String n)
        {
            if (n.Length > 0)
            {
                XmlElement e = e_parent[n];
                if (e != null)
                {
                    if ( (c is Form) || (c is TabPage) || (c is GroupBox))
                    {
                        if (e.HasAttribute("Text"))
                        {
                            c.Text = e.GetAttribute("Text");
                        }
                        foreach (Control n_c in c.Controls)
                        {
                            PullControl(e, n_c);
                        }
                    }
                    else if (c is Panel)
                    {
                        foreach (Control n_c in c.Controls)
                        {
                            PullControl(e, n_c);
                        }
                    }
                    else if ((c is Button) || (c is CheckBox) || (c is Label) || (c is LinkLabel) || (c is RadioButton))
                    {
                        if (e.HasAttribute("Text"))
                        {
                            c.Text = e.GetAttribute("Text");
                        }
                    }
                    else if (c is TabControl)
                    {
                        TabControl cast = (TabControl)c;
                        foreach (TabPage n_c in cast.TabPages)
                        {
                            PullControl(e, n_c);
                        }
                    }
                    else if ((c is MenuStrip) || (c is ContextMenuStrip))
                    {
                        ToolStrip cast = (ToolStrip)c;
                        // Called even when the strip has no items; the loop in PullItems then does
                        // nothing.
                        MyToolStrip.PullItems(e, cast);
                    }
                    else if (c is CtrlEditOutlay)
                    {
                        CtrlEditOutlay cast = (CtrlEditOutlay)c;
                        cast.LangTable.Pull(e);
                    }
                    else if (c is CtrlStringTable)
                    {
                        CtrlStringTable cast = (CtrlStringTable)c;

                        // Builds a new document with a root named StringTable.MarkupRoot, imports
                        // the stored child elements into that root, and replaces the table's XML
                        // with it. The root is created by paste_to, so it can receive imported
                        // nodes before it is appended as the document element.
                        XmlDocument paste_to = new XmlDocument();
                        XmlElement to = paste_to.CreateElement(StringTable.MarkupRoot);
                        LangUtility.CopyContent(e, to);
                        paste_to.AppendChild(to);

                        cast.Table.Xml = paste_to;
                    }
                    else if (c is CtrlLangDocument)
                    {
                        CtrlLangDocument cast = (CtrlLangDocument)c;

                        // Same as the CtrlStringTable branch, but the root is named
                        // LangManager.MarkupRoot and the result replaces the control's Document.
                        // Unlike NewDocument, this document has no XML declaration.
                        XmlDocument paste_to = new XmlDocument();
                        XmlElement to = paste_to.CreateElement(LangManager.MarkupRoot);
                        LangUtility.CopyContent(e, to);
                        paste_to.AppendChild(to);

                        cast.Document = paste_to;
                    }
                }
            }
        }

        /// <summary>
        /// Helper for PushControl that orders a control's children by TabIndex.
        /// </summary>
        protected class MyControls
        {
            /// <summary>
            /// Copies c_parent.Controls into a new ArrayList and bubble-sorts the copy by ascending
            /// TabIndex, leaving the Controls collection as it was. A swap happens only when
            /// TabIndex is strictly greater, so controls with equal TabIndex keep their Controls
            /// order. For TabIndex values 2, 0, 1: with i=2, j=0 swaps them to 0, 2, 1 and j=1
            /// swaps them to 0, 1, 2; with i=1 nothing changes.
            /// </summary>
            public static ArrayList SortedList(Control c_parent)
            {
                ArrayList list = new ArrayList();
                foreach (Control c in c_parent.Controls)
                {
                    list.Add(c);
                }
                // Each pass moves the largest remaining TabIndex to position i. Empty or
                // single-item lists skip the loop.
                for (int i = list.Count - 1; i > 0; i--)
                {
                    for (int j = 0; j < i; j++)
                    {
                        Control a = (Control)list[j];
                        Control b = (Control)list[j + 1];
                        if (a.TabIndex > b.TabIndex)
                        {
                            list[j] = b;
                            list[j + 1] = a;
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Writes and reads the Text of named menu items, recursing into their drop-down menus.
        /// </summary>
        protected class MyToolStrip
        {
            /// <summary>
            /// Writes only ToolStripMenuItem entries that have a name, so separators, other item
            /// kinds and unnamed items are skipped along with their submenus. Each item's element
            /// nests the elements of its drop-down items and is attached only if it got Text or
            /// children. For example, an item File with Text "File" and a child Open gives an
            /// element File with Text "File" containing an element Open.
            /// </summary>
            public static void PushItems(XmlElement e_parent, ToolStrip c)
            {
                foreach (ToolStripItem item in c.Items)
                {
                    if (item is ToolStripMenuItem)
                    {
                        ToolStripMenuItem cast = (ToolStripMenuItem) item;
                        if (cast.Name.Length > 0)
                        {
                            XmlElement e = e_parent.OwnerDocument.CreateElement(cast.Name);
                            if (cast.Text.Length > 0)
                            {
                                e.SetAttribute("Text", cast.Text);
                            }
                            if (cast.DropDown.Items.Count > 0)
                            {
                                PushItems(e, cast.DropDown);
                            }
                            if (e.Attributes.Count > 0 || e.ChildNodes.Count>0)
                            {
                                e_parent.AppendChild(e);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Counterpart of PushItems. Each named menu item takes its Text from the first child
            /// element of e_parent with its name, and its drop-down items are then read from inside
            /// that element. An item with no element keeps its text, and its submenu is not
            /// visited.
            /// </summary>
            public static void PullItems(XmlElement e_parent, ToolStrip c)
            {
                foreach (ToolStripItem item in c.Items)
                {
                    if (item is ToolStripMenuItem)
                    {
                        ToolStripMenuItem cast =(ToolStripMenuItem) item;
                        if (cast.Name.Length > 0)
                        {
                            XmlElement e = e_parent[cast.Name];
                            if (e != null)
                            {
                                if (e.HasAttribute("Text"))
                                {
                                    cast.Text = e.GetAttribute("Text");
                                }
                                if (cast.DropDown.Items.Count > 0)
                                {
                                    PullItems(e, cast.DropDown);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
