/*
 * A hidden control that holds the language document of the forms a form opens, so that their texts
 * travel in the opening form's language document. Add(Type) builds the listed form once through its
 * language constructor (one XmlElement argument, which pushes the form's texts with
 * LangManager.PushControl) into this document; the opening form hands Document.DocumentElement to
 * the form it shows, which pulls its texts from there.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Library
{
	public class CtrlLangDocument : Control
	{
		private XmlDocument document;

		public CtrlLangDocument()
		{
			this.document = LangManager.NewDocument;
			this.Visible = false;
		}

		public XmlDocument Document
		{
			get {
				return this.document;
			}
			set {
				this.document = value;
			}
		}

		public void Add(Type t)
		{
			ConstructorInfo c = t.GetConstructor(new Type[] { typeof(XmlElement) });
			if (c == null) {
				throw new Exception("Library.CtrlLangDocument - \"" + t.FullName + "\" has no language constructor");
			}
			object o = c.Invoke(new object[] { this.document.DocumentElement });
			if (o is IDisposable) {
				((IDisposable)o).Dispose();
			}
		}

		public void Add(Type[] types)
		{
			foreach (Type t in types) {
				this.Add(t);
			}
		}
	}
}
