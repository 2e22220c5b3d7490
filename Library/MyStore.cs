using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Library
{
    /// <summary>
    /// The user's stored case files of one kind (FileDir: "Storage", "Agent", "Client") in the
    /// per-user folder of TheGate and TheBuild. Its dialogs are WinForms; owner is a Form or a WPF
    /// Window (the form active then stands for it).
    /// </summary>
    public class MyStore
    {
        public string TheGate;
        public string TheBuild;
        public string FileDir;
        /// <summary>
        /// The columns of the picker: "heading\tTag/Key" shows that key of the stored packet so
        /// tagged; a heading alone shows the file's name.
        /// </summary>
        public ArrayList Columns;
        /// <summary>
        /// Whether the store keeps a default (DefName, loaded into every new case).
        /// </summary>
        public bool CanDef;
        public string DefName;

        public MyStore()
        {
            TheGate = String.Empty;
            TheBuild = String.Empty;
            FileDir = String.Empty;
            Columns = new ArrayList();
            CanDef = false;
            DefName = String.Empty;
        }

        public string PathToStore
        {
            get
            {
                string path = WorkPath.FolderGate(WorkPathType.User, TheGate);
                if (TheBuild.Length > 0)
                    path = WorkPath.FolderBuild(WorkPathType.User, TheGate, TheBuild);
                return path + FileDir + Path.DirectorySeparatorChar;
            }
        }

        public void Make()
        {
            Directory.CreateDirectory(PathToStore);
        }

        /// <summary>
        /// The names of the stored files, sorted.
        /// </summary>
        private string[] List()
        {
            if (!Directory.Exists(PathToStore))
                return new string[0];
            string[] files = Directory.GetFiles(PathToStore, "*" + FileStore.Extension);
            for (int i = 0; i < files.Length; i++)
                files[i] = Path.GetFileNameWithoutExtension(files[i]);
            Array.Sort(files, StringComparer.CurrentCultureIgnoreCase);
            return files;
        }

        /// <summary>
        /// One picker row of a stored file: its value for each column.
        /// </summary>
        private string[] Row(string name)
        {
            string[] row = new string[Columns.Count];
            ArrayList list = null;
            try { list = FileStore.Load(PathToStore, name); } catch { }
            for (int c = 0; c < Columns.Count; c++)
            {
                string[] part = ((string)Columns[c]).Split('\t');
                row[c] = name;
                if (part.Length < 2)
                    continue;
                row[c] = String.Empty;
                string[] path = part[1].Split('/');
                if (list == null || path.Length < 2)
                    continue;
                foreach (Packet p in list)
                {
                    if (p.Tag is string && String.Compare(((string)p.Tag).Trim(), path[0], true) == 0)
                        row[c] = p.GetString(path[1]);
                }
            }
            return row;
        }

        /// <summary>
        /// Lets the user pick a stored file; its name, or an empty string.
        /// </summary>
        public string Select(object owner, InitFile init, XmlElement lang, float fontscale)
        {
            Form f = NewForm("FormStoreSelect", "Open", lang, fontscale);
            ListView view = new ListView();
            view.Name = "ListStore";
            view.View = View.Details;
            view.FullRowSelect = true;
            view.MultiSelect = false;
            view.HideSelection = false;
            view.Dock = DockStyle.Fill;
            if (Columns.Count == 0)
                view.Columns.Add("Name", 200);
            foreach (string column in Columns)
                view.Columns.Add(column.Split('\t')[0], 140);
            foreach (string name in List())
            {
                ListViewItem item = new ListViewItem(Columns.Count == 0 ? new string[] { name } : Row(name));
                item.Tag = name;
                view.Items.Add(item);
            }
            if (view.Items.Count > 0)
                view.Items[0].Selected = true;
            view.DoubleClick += delegate { f.DialogResult = DialogResult.OK; };
            f.Controls.Add(view);
            view.BringToFront();
            if (f.ShowDialog(OwnerForm(owner)) == DialogResult.OK && view.SelectedItems.Count > 0)
                return (string)view.SelectedItems[0].Tag;
            return String.Empty;
        }

        /// <summary>
        /// Asks the user for a name to store under; the name filtered, or an empty string.
        /// </summary>
        public string NameTag(object owner, InitFile init, XmlElement lang, float fontscale)
        {
            Form f = NewForm("FormStoreName", "Save As", lang, fontscale);
            TextBox text = new TextBox();
            text.Name = "TextName";
            text.Dock = DockStyle.Top;
            f.Controls.Add(text);
            f.ClientSize = new Size(f.ClientSize.Width, text.Height + 40);
            f.ActiveControl = text;
            if (f.ShowDialog(OwnerForm(owner)) == DialogResult.OK)
                return FileStore.Filter(text.Text).Trim();
            return String.Empty;
        }

        /// <summary>
        /// The stored file's packets; an empty list (after a message) when it cannot be read.
        /// </summary>
        public ArrayList Load(object owner, InitFile init, XmlElement lang, float fontscale, string name)
        {
            try
            {
                return FileStore.Load(PathToStore, name);
            }
            catch (Exception x)
            {
                MessageBox.Show(OwnerForm(owner), x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return new ArrayList();
            }
        }

        public void Save(object owner, InitFile init, XmlElement lang, float fontscale, string name, ArrayList packets)
        {
            try
            {
                Make();
                FileStore.Save(PathToStore, name, packets);
            }
            catch (Exception x)
            {
                MessageBox.Show(OwnerForm(owner), x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies every stored file into one backup file the user names.
        /// </summary>
        public void Backup(object owner, InitFile init, XmlElement lang, float fontscale)
        {
            SaveFileDialog d = new SaveFileDialog();
            d.Filter = "Backup (*.NETBackup)|*.NETBackup";
            d.FileName = FileDir + ".NETBackup";
            if (init.Exists("StoreBackup"))
                d.InitialDirectory = init.GetString("StoreBackup");
            if (d.ShowDialog(OwnerForm(owner)) == DialogResult.OK)
            {
                init.TokenSet("StoreBackup", Path.GetDirectoryName(d.FileName));
                BackupTo(d.FileName);
            }
        }

        /// <summary>
        /// Puts back the stored files of a backup file the user picks (same names are replaced).
        /// </summary>
        public void Restore(object owner, InitFile init, XmlElement lang, float fontscale)
        {
            OpenFileDialog d = new OpenFileDialog();
            d.Filter = "Backup (*.NETBackup)|*.NETBackup";
            if (init.Exists("StoreBackup"))
                d.InitialDirectory = init.GetString("StoreBackup");
            if (d.ShowDialog(OwnerForm(owner)) == DialogResult.OK)
            {
                try
                {
                    RestoreFrom(d.FileName);
                }
                catch (Exception x)
                {
                    MessageBox.Show(OwnerForm(owner), x.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// A backup file: root Backup, Name(i) and File(i) for each stored file.
        /// </summary>
        public void BackupTo(string file)
        {
            Packet backup = new Packet();
            string[] names = List();
            for (int i = 0; i < names.Length; i++)
            {
                backup["Name", i] = names[i];
                backup["File", i] = File.ReadAllBytes(PathToStore + names[i] + FileStore.Extension);
            }
            File.WriteAllText(file, "<Backup>\r\n" + backup.MarkupOut(false) + "</Backup>\r\n");
        }

        public void RestoreFrom(string file)
        {
            Packet backup = new Packet();
            backup.MarkupIn(File.ReadAllText(file), "Backup");
            Make();
            for (int i = 0, n = backup.SizeArray("Name"); i < n; i++)
            {
                string name = FileStore.Filter((string)backup["Name", i]);
                File.WriteAllBytes(PathToStore + name + FileStore.Extension, backup.GetFile("File", i));
            }
        }

        private static Form NewForm(string name, string caption, XmlElement lang, float fontscale)
        {
            Form f = new Form();
            f.Name = name;
            f.Text = caption;
            f.FormBorderStyle = FormBorderStyle.Sizable;
            f.StartPosition = FormStartPosition.CenterParent;
            f.MinimizeBox = false;
            f.MaximizeBox = false;
            f.ShowInTaskbar = false;
            f.ClientSize = new Size(560, 300);
            FlowLayoutPanel push = new FlowLayoutPanel();
            push.FlowDirection = FlowDirection.RightToLeft;
            push.Dock = DockStyle.Bottom;
            push.Height = 34;
            Button cancel = new Button();
            cancel.Name = "PushCancel";
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            Button ok = new Button();
            ok.Name = "PushOK";
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            push.Controls.Add(cancel);
            push.Controls.Add(ok);
            f.Controls.Add(push);
            f.AcceptButton = ok;
            f.CancelButton = cancel;
            if (fontscale > 0f && fontscale != 1f)
                f.Font = new Font(f.Font.FontFamily, f.Font.Size * fontscale);
            if (lang != null)
                LangManager.PullControl(lang, f);
            return f;
        }

        private static Form OwnerForm(object owner)
        {
            if (owner == null || owner is Form)
                return (Form)owner;
            return WindowForm(owner);
        }

        // Apart from OwnerForm: a runtime without WPF fails a whole method that names a WPF type.
        private static Form WindowForm(object owner)
        {
            return UIThunk.WindowToForm(owner as System.Windows.Window);
        }
    }
}
