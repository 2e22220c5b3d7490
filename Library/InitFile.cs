/*
 * Holds settings as trimmed string pairs in a sorted table and moves them between that table, text
 * of name=value lines, and window geometry. Every typed getter reads through TokenGet and converts
 * with MyConvert, MyDrawing or a comma split. Every typed TokenSet formats its value and funnels
 * into the string TokenSet, which trims and checks new names. FileLoad and FileSave use the disk
 * or, when Parent is set, one value of the parent named after the file's base name; FileText
 * parses and ToString formats. The Form and Window load and save methods handle window bounds and
 * state under fixed keys.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using System.Collections;  //SortedList


namespace Library {
    public class InitFile {
        /// <summary>
        /// When non-null, FileLoad and FileSave read and write a token of this object instead of a
        /// file on disk.
        /// </summary>
        public   InitFile     Parent;
        /// <summary>
        /// Keys map to string values and stay sorted, so List and ToString yield them in key order;
        /// only TokenSet adds entries.
        /// </summary>
        private  SortedList   Token;

        public InitFile() {
            Parent = null;
            Token = new SortedList();
        }

        /// <summary>
        /// Letters A-Z and a-z and the underscore are allowed anywhere, and digits only after the
        /// first character: "Win_2" passes, while "2Win", "Win-2", "Win 2" and "" fail; a null name
        /// throws on Length.
        /// </summary>
        public static bool IsNameValid(string n) {
            bool invalid = false;

            int count = n.Length;
            if (count == 0) {
                invalid = true;
            } else {
                for (int i = 0;  i < count;  ++i) {
                    char c = n[i];
                    if (c >= 'A'  &&  c <= 'Z') {
                        continue;
                    } else if (c >= 'a'  &&  c <= 'z') {
                        continue;
                    } else if (c == '_') {
                        continue;
                    } else if (i > 0  &&  c >= '0'  &&  c <= '9') {
                        continue;
                    } else {
                        invalid = true;
                        break;
                    }
                }
            }
            return !invalid;
        }

//Read

        public string GetString(string tkey) {
            // A missing key gives the empty string, not null.
            string tdata;

            tdata = TokenGet(tkey);
            return tdata;
        }

        /// <summary>
        /// Like every typed getter below, a missing key hands the empty string to the converter, so
        /// the result then depends on MyConvert or MyDrawing.
        /// </summary>
        public Int16 GetInt16(string tkey) {
            string tdata;
            Int16 value;

            tdata = TokenGet(tkey);
            value = MyConvert.ToInt16(tdata);
            return value;
        }

        public Int32 GetInt32(string tkey) {
            string tdata;
            Int32 value;

            tdata = TokenGet(tkey);
            value = MyConvert.ToInt32(tdata);
            return value;
        }

        public Int64 GetInt64(string tkey) {
            string tdata;
            Int64 value;

            tdata = TokenGet(tkey);
            value = MyConvert.ToInt64(tdata);
            return value;
        }

        public float GetSingle(string tkey) {
            string tdata;
            float value;

            tdata = TokenGet(tkey);
            value = MyConvert.ToSingle(tdata);
            return value;
        }

        public double GetDouble(string tkey) {
            string tdata;
            double value;

            tdata = TokenGet(tkey);
            value = MyConvert.ToDouble(tdata);
            return value;
        }

        public decimal GetDecimal(string tkey) {
            string tdata;
            decimal value;

            tdata = TokenGet(tkey);
            value = MyConvert.ToDecimal(tdata);
            return value;
        }

        public bool GetBoolean(string tkey) {
            string tdata;
            bool value;

            tdata = TokenGet(tkey);
            value = MyConvert.ToBoolean(tdata);
            return value;
        }

        public DateTime GetDateTime(string tkey) {
            string tdata;
            DateTime value;

            tdata = TokenGet(tkey);
            value = MyConvert.ToDateTime(tdata);
            return value;
        }

        public Color GetColor(string tkey) {
            string tdata;
            Color value;

            tdata = TokenGet(tkey);
            value = MyDrawing.ToColor(tdata);
            return value;
        }

        public System.Drawing.Point GetPoint(string tkey) {
            string tdata;
            System.Drawing.Point value;

            tdata = TokenGet(tkey);
            value = MyDrawing.ToPoint(tdata);
            return value;
        }

        public PointF GetPointF(string tkey) {
            string tdata;
            PointF value;

            tdata = TokenGet(tkey);
            value = MyDrawing.ToPointF(tdata);
            return value;
        }

        public System.Drawing.Size GetSize(string tkey) {
            string tdata;
            System.Drawing.Size value;

            tdata = TokenGet(tkey);
            value = MyDrawing.ToSize(tdata);
            return value;
        }

        public SizeF GetSizeF(string tkey) {
            string tdata;
            SizeF value;

            tdata = TokenGet(tkey);
            value = MyDrawing.ToSizeF(tdata);
            return value;
        }

        public Rectangle GetRectangle(string tkey) {
            string tdata;
            Rectangle value;

            tdata = TokenGet(tkey);
            value = MyDrawing.ToRectangle(tdata);
            return value;
        }

        public RectangleF GetRectangleF(string tkey) {
            string tdata;
            RectangleF value;

            tdata = TokenGet(tkey);
            value = MyDrawing.ToRectangleF(tdata);
            return value;
        }

        /// <summary>
        /// Reads "x,y". A missing key splits into one part, and any count other than two throws
        /// into the catch, so the point stays (0,0); if Y fails to convert after X succeeded, X
        /// keeps its value.
        /// </summary>
        public System.Windows.Point GetWinPoint(string tkey) {
            string    tpair;
            string[]  tword;
            System.Windows.Point     value = new System.Windows.Point();

            tpair = TokenGet(tkey);
            try {
                tword = tpair.Split(new char[]{','});
                if (tword.Length == 2) {
                    value.X = MyConvert.ToDouble(tword[0]);
                    value.Y = MyConvert.ToDouble(tword[1]);
                } else {
                    throw(new Exception("Invalid format"));
                }
            } catch {
                //ignore
            }
            return value;
        }

        /// <summary>
        /// Same "width,height" rule; the Size setters also reject negative values, and that
        /// exception is absorbed too, leaving zeros in the fields not yet set.
        /// </summary>
        public System.Windows.Size GetWinSize(string tkey) {
            string    tpair;
            string[]  tword;
            System.Windows.Size      value = new System.Windows.Size();

            tpair = TokenGet(tkey);
            try {
                tword = tpair.Split(new char[]{','});
                if (tword.Length == 2) {
                    value.Width = MyConvert.ToDouble(tword[0]);
                    value.Height = MyConvert.ToDouble(tword[1]);
                } else {
                    throw(new Exception("Invalid format"));
                }
            } catch {
                //ignore
            }
            return value;
        }

        /// <summary>
        /// Needs four parts in the order TokenSet(Rect) writes them: x, y, width, height.
        /// </summary>
        public Rect GetWinRect(string tkey) {
            string    tpair;
            string[]  tword;
            Rect      value = new Rect();

            tpair = TokenGet(tkey);
            try {
                tword = tpair.Split(new char[]{','});
                if (tword.Length == 4) {
                    value.X = MyConvert.ToDouble(tword[0]);
                    value.Y = MyConvert.ToDouble(tword[1]);
                    value.Width = MyConvert.ToDouble(tword[2]);
                    value.Height = MyConvert.ToDouble(tword[3]);
                } else {
                    throw(new Exception("Invalid format"));
                }
            } catch {
                //ignore
            }
            return value;
        }


//Read List

        public string[] List() {
            // Keys are joined with tabs and split back. IsNameValid rejects tabs in keys, so the
            // split yields one entry per key in sorted order, and an empty table returns an empty
            // array rather than one empty name.
            string tname = string.Empty;
            int count = Token.Count;
            int i;

            if (count > 0) {
                for (i = 0;  i < count;  ++i) {
                    if (i > 0) {
                        tname += '\t';
                    }
                    tname += (string)Token.GetKey(i);
                }
            }

            string[] value = new string[0];
            if (tname.Length > 0) {
                value = tname.Split(new char[]{'\t'});
            }
            return value;
        }


//Single-Read

        public bool Exists(string tkey) {
            // The key is trimmed before lookup, so " WinPos " finds "WinPos"; a null key throws on
            // Trim.
            string  name = tkey.Trim();
            int     id;
            bool    bl;

            id = Token.IndexOfKey(name);
            if (id == -1) {
                bl = false;
            } else {
                bl = true;
            }
            return bl;
        }

        /// <summary>
        /// Throws when the key is missing and otherwise returns it unchanged, so it can wrap the
        /// key passed to a getter.
        /// </summary>
        public string TokenAssert(string tkey) {
            if (!Exists(tkey)) {
                throw(new Exception("Library.InitFile - Key \"" + tkey + "\" not found"));
            }
            return tkey;
        }


//Single-Read-Write

        public void TokenClear() {
            Token.Clear();
        }

        /// <summary>
        /// Removing a key that is not present does nothing.
        /// </summary>
        public void TokenClear(string tkey) {
            string  name = tkey.Trim();
            int     id;

            id = Token.IndexOfKey(name);
            if (id != -1) {
                Token.RemoveAt(id);
            }
        }

        /// <summary>
        /// Trims the key and returns the stored string, or the empty string when the key is absent;
        /// all getters and the indexer read through here.
        /// </summary>
        public string TokenGet(string tkey) {
            string  name = tkey.Trim();
            string  value = string.Empty;
            int     id;

            id = Token.IndexOfKey(name);
            if (id != -1) {
                value = (string)Token.GetByIndex(id);
            }
            return value;
        }

        /// <summary>
        /// Both key and value are trimmed, so surrounding spaces in a value are lost; a null key or
        /// value throws on Trim.
        /// </summary>
        public void TokenSet(string tkey, string tdata) {
            string  name = tkey.Trim();
            string  data = tdata.Trim();
            int     id;

            // An existing key is overwritten without revalidation, since it passed IsNameValid
            // when it was added. Only new keys are checked, and an invalid one throws with the
            // trimmed name in the message.
            id = Token.IndexOfKey(name);
            if (id != -1) {
                Token.SetByIndex(id, data);
            } else {
                if (IsNameValid(name)) {
                    Token.Add(name, data);
                } else {
                    throw(new Exception("Library.InitFile - Invalid key \"" + name + "\""));
                }
            }
        }

        /// <summary>
        /// Each typed overload here and below formats the value and goes through the string
        /// TokenSet, so the same trimming and name checks apply.
        /// </summary>
        public void TokenSet(string tkey, Int16 tdata) {
            string  data;

            data = MyConvert.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, Int32 tdata) {
            string  data;

            data = MyConvert.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, Int64 tdata) {
            string  data;

            data = MyConvert.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, float tdata) {
            string  data;

            data = MyConvert.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, double tdata) {
            string  data;

            data = MyConvert.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, decimal tdata) {
            string  data;

            data = MyConvert.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, bool tdata) {
            string  data;

            data = MyConvert.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, DateTime tdata) {
            string  data;

            data = MyConvert.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, Color tdata) {
            string  data;

            data = MyDrawing.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, System.Drawing.Point tdata) {
            string  data;

            data = MyDrawing.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, PointF tdata) {
            string  data;

            data = MyDrawing.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, System.Drawing.Size tdata) {
            string  data;

            data = MyDrawing.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, SizeF tdata) {
            string  data;

            data = MyDrawing.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, Rectangle tdata) {
            string  data;

            data = MyDrawing.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, RectangleF tdata) {
            string  data;

            data = MyDrawing.ToString(tdata);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, System.Windows.Point tdata) {
            string  data;

            // Written as "x,y" so GetWinPoint can split it back on the comma.
            data = MyConvert.ToString(tdata.X) + ',' + MyConvert.ToString(tdata.Y);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, System.Windows.Size tdata) {
            string  data;

            data = MyConvert.ToString(tdata.Width) + ',' + MyConvert.ToString(tdata.Height);
            TokenSet(tkey, data);
        }

        public void TokenSet(string tkey, Rect tdata) {
            string  data;

            // The order x, y, width, height matches the four parts GetWinRect expects.
            data = MyConvert.ToString(tdata.X) + ',' + MyConvert.ToString(tdata.Y) + ',' +
                MyConvert.ToString(tdata.Width) + ',' + MyConvert.ToString(tdata.Height);
            TokenSet(tkey, data);
        }


//Read Window

        public void FormLoad(Form f) {
            // Uses a FormSize with its defaults (minimum size, factor 1, no ratio) for forms with
            // no stored size.
            FormSize    s = new FormSize();
            FormLoad(f, s);
        }

        /// <summary>
        /// Steps run in a fixed order: pick a base area, compute and clamp the size, then compute
        /// and clamp the position using that size. Both are applied with SetBounds, and only then
        /// is the form maximized, so the normal bounds are set before the state changes.
        /// </summary>
        public void FormLoad(Form f, FormSize s) {
            Rectangle   screen;
            Rectangle   window = Rectangle.Empty;
            System.Drawing.Size        size;
            System.Drawing.Point       posn;
            bool        bl;

            //Work area of screen
            screen = Screen.GetWorkingArea(f.Bounds);
            //window is base-size for window-size calculations
            bl = false;
            // With no owner, or an owner whose Tag is the string "Splash" in any letter case, the
            // base area is the whole working area; otherwise it is the owner's client area in
            // screen coordinates.
            if (f.Owner == null) {
                bl = true;
            } else if (f.Owner.Tag is string  &&  string.Compare((string)f.Owner.Tag, "Splash", true) == 0) {
                bl = true;
            }
            if (bl) {
                window = screen;
            } else {
                window.Location = f.Owner.PointToScreen(System.Drawing.Point.Empty);
                window.Size = f.Owner.ClientSize;
            }
            //Calculate size
            size = new System.Drawing.Size(f.Width, f.Height);
            // Only FormBorderStyle.Sizable takes a stored or computed size; every other style,
            // SizableToolWindow included, keeps the form's current Width and Height.
            switch (f.FormBorderStyle) {
                case FormBorderStyle.Sizable:  //resizable border
                    if (Exists("WinSize")) {
                        size = GetSize("WinSize");
                    } else {
                        size = s.GetSize(f.MinimumSize, window.Size);
                    }
                    break;
                default:  //fixed border
                    break;
            }
            // The screen limit is applied first and the minimum size second, so MinimumSize wins
            // when it is larger than the working area.
            if (size.Width > screen.Width) {
                size.Width = screen.Width;
            }
            if (size.Height > screen.Height) {
                size.Height = screen.Height;
            }
            if (size.Width < f.MinimumSize.Width) {
                size.Width = f.MinimumSize.Width;
            }
            if (size.Height < f.MinimumSize.Height) {
                size.Height = f.MinimumSize.Height;
            }
            //Calculate position
            posn = System.Drawing.Point.Empty;
            // The two centered start positions are recomputed each time; any other start position
            // uses the stored WinPos or centers on the base area.
            switch (f.StartPosition) {
                case FormStartPosition.CenterScreen:
                    posn.X = screen.X + (screen.Width - size.Width)/2;
                    posn.Y = screen.Y + (screen.Height - size.Height)/2;
                    break;
                case FormStartPosition.CenterParent:
                    posn.X = window.X + (window.Width - size.Width)/2;
                    posn.Y = window.Y + (window.Height - size.Height)/2;
                    break;
                default:
                    if (Exists("WinPos")) {
                        posn = GetPoint("WinPos");
                    } else {
                        posn.X = window.X + (window.Width - size.Width)/2;
                        posn.Y = window.Y + (window.Height - size.Height)/2;
                    }
                    break;
            }
            // Right and bottom overflow is pulled back before the left and top checks, so a form
            // wider than the screen ends at screen.Left: with a working area from 0 to 1024 and
            // width 1100, X goes to -76 and then to 0.
            if (posn.X + size.Width > screen.Right) {
                posn.X = screen.Right - size.Width;
            }
            if (posn.Y + size.Height > screen.Bottom) {
                posn.Y = screen.Bottom - size.Height;
            }
            if (posn.X < screen.Left) {
                posn.X = screen.Left;
            }
            if (posn.Y < screen.Top) {
                posn.Y = screen.Top;
            }
            f.SetBounds(posn.X, posn.Y, size.Width, size.Height);
            //Window state
            if (f.MinimizeBox  ||  f.MaximizeBox) {
                if (Exists("WinState")) {
                    int ws = GetInt32("WinState");
                    if (ws == 1) {  //Maximized
                        f.WindowState = FormWindowState.Maximized;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the same keys under the same conditions that FormLoad reads them, so the two stay
        /// in step.
        /// </summary>
        public void FormSave(Form f) {
            System.Drawing.Size        size;
            System.Drawing.Point       posn;
            WinWINDOWPLACEMENT wp;

            size = f.Size;
            posn = f.Location;
            // While minimized or maximized, Size and Location describe that state, so the restored
            // bounds come from the window placement's normal rectangle instead: width is right
            // minus left and height is bottom minus top.
            if (f.WindowState == FormWindowState.Minimized  ||  f.WindowState == FormWindowState.Maximized) {
                wp = new WinWINDOWPLACEMENT();
                WinAPI.GetWindowPlacement(f.Handle, wp);
                size = new System.Drawing.Size(wp.rcNormalPosition.right - wp.rcNormalPosition.left, wp.rcNormalPosition.bottom - wp.rcNormalPosition.top);
                posn = new System.Drawing.Point(wp.rcNormalPosition.left, wp.rcNormalPosition.top);
            }
            if (f.FormBorderStyle == FormBorderStyle.Sizable) {
                TokenSet("WinSize", size);
            }
            switch (f.StartPosition) {
                case FormStartPosition.CenterScreen:
                case FormStartPosition.CenterParent:
                    break;
                default:
                    TokenSet("WinPos", posn);
                    break;
            }
            // The codes are 1 for maximized, -1 for minimized and 0 for normal.
            if (f.MinimizeBox  ||  f.MaximizeBox) {
                switch (f.WindowState) {
                    case FormWindowState.Maximized:  TokenSet("WinState", 1); break;   //Maximized
                    case FormWindowState.Minimized:  TokenSet("WinState", -1); break;  //Minimized
                    default:                         TokenSet("WinState", 0); break;   //Normal
                }
            }
        }

        public void WindowLoad(Window w) {
            // Default WindowSize: minimum size, factor 1, no ratio.
            WindowSize  s = new WindowSize();
            WindowLoad(w, s);
        }

        /// <summary>
        /// WPF counterpart of FormLoad in device-independent units, using the primary screen with
        /// its origin at 0,0 in place of a working area. It uses its own keys, WindowSize,
        /// WindowLocation and WindowState, so it shares no stored values with the Forms pair.
        /// </summary>
        public void WindowLoad(Window w, WindowSize s) {
            System.Windows.Size        screen;
            System.Windows.Size        size;
            System.Windows.Point       posn;
            bool        bl;

            //Size of screen
            screen = new System.Windows.Size();
            screen.Width = SystemParameters.PrimaryScreenWidth;
            screen.Height = SystemParameters.PrimaryScreenHeight;
            //Calculate size
            switch (w.ResizeMode) {
                case ResizeMode.CanResize:          //resizable border; Maximize-Minimize-Close buttons
                case ResizeMode.CanResizeWithGrip:  //resizable border; Maximize-Minimize-Close buttons; size grip
                    size = new System.Windows.Size();
                    if (Exists("WindowSize")) {
                        size = GetWinSize("WindowSize");
                    } else {
                        System.Windows.Size    p_base = new System.Windows.Size();
                        System.Windows.Size    p_min = new System.Windows.Size();

                        bl = false;
                        // The base size is the full primary screen without an owner, and the
                        // owner's outer Width and Height with one, unlike FormLoad, which uses the
                        // owner's client area.
                        if (w.Owner == null) {
                            bl = true;
                        }
                        if (bl) {
                            p_base.Width = screen.Width;
                            p_base.Height = screen.Height;
                        } else {
                            p_base.Width = w.Owner.Width;
                            p_base.Height = w.Owner.Height;
                        }
                        p_min.Width = w.MinWidth;
                        p_min.Height = w.MinHeight;
                        size = s.GetWinSize(p_min, p_base);
                    }
                    // Same clamp order as FormLoad: the screen limit first, then MinWidth and
                    // MinHeight, which win when larger.
                    if (size.Width > screen.Width) {
                        size.Width = screen.Width;
                    }
                    if (size.Height > screen.Height) {
                        size.Height = screen.Height;
                    }
                    if (size.Width < w.MinWidth) {
                        size.Width = w.MinWidth;
                    }
                    if (size.Height < w.MinHeight) {
                        size.Height = w.MinHeight;
                    }
                    w.Width = size.Width;
                    w.Height = size.Height;
                    break;
            }
            //Calculate position
            posn = new System.Windows.Point();
            switch (w.WindowStartupLocation) {
                case WindowStartupLocation.CenterScreen:
                    posn.X = (screen.Width - w.Width)/2.0;
                    posn.Y = (screen.Height - w.Height)/2.0;
                    break;
                case WindowStartupLocation.CenterOwner:
                    // CenterOwner falls back to centering on the screen when there is no owner;
                    // with one, it centers on the owner's restore position using the owner's
                    // current Width and Height.
                    if (w.Owner == null) {
                        posn.X = (screen.Width - w.Width)/2.0;
                        posn.Y = (screen.Height - w.Height)/2.0;
                    } else {
                        posn.X = w.Owner.RestoreBounds.X + (w.Owner.Width - w.Width)/2.0;
                        posn.Y = w.Owner.RestoreBounds.Y + (w.Owner.Height - w.Height)/2.0;
                    }
                    break;
                default:
                    if (Exists("WindowLocation")) {
                        posn = GetWinPoint("WindowLocation");
                    } else {
                        if (w.Owner == null) {
                            posn.X = (screen.Width - w.Width)/2.0;
                            posn.Y = (screen.Height - w.Height)/2.0;
                        } else {
                            posn.X = w.Owner.RestoreBounds.X + (w.Owner.Width - w.Width)/2.0;
                            posn.Y = w.Owner.RestoreBounds.Y + (w.Owner.Height - w.Height)/2.0;
                        }
                    }
                    break;
            }
            // Clamped against the primary screen with the far edges checked first, so a window
            // wider than the screen lands at X 0.
            if (posn.X > screen.Width - w.Width) {
                posn.X = screen.Width - w.Width;
            }
            if (posn.Y > screen.Height - w.Height) {
                posn.Y = screen.Height - w.Height;
            }
            if (posn.X < 0.0) {
                posn.X = 0.0;
            }
            if (posn.Y < 0.0) {
                posn.Y = 0.0;
            }
            w.Left = posn.X;
            w.Top = posn.Y;
            //Window state
            if (Exists("WindowState")) {
                int     ws = GetInt32("WindowState");
                if (ws == 1) {  //Maximized
                    w.WindowState = System.Windows.WindowState.Maximized;
                }
            }
        }

        /// <summary>
        /// RestoreBounds gives the normal size and location even while the window is maximized or
        /// minimized, so those are what is stored. They are written through the comma overloads
        /// that WindowLoad reads back.
        /// </summary>
        public void WindowSave(Window w) {
            switch (w.ResizeMode) {
                case ResizeMode.CanResize:          //resizable border; Maximize-Minimize-Close buttons
                case ResizeMode.CanResizeWithGrip:  //resizable border; Maximize-Minimize-Close buttons; size grip
                    TokenSet("WindowSize", w.RestoreBounds.Size);
                    break;
            }
            switch (w.WindowStartupLocation) {
                case WindowStartupLocation.CenterScreen:
                case WindowStartupLocation.CenterOwner:
                    break;
                default:
                    TokenSet("WindowLocation", w.RestoreBounds.Location);
                    break;
            }
            switch (w.WindowState) {
                case System.Windows.WindowState.Maximized:  TokenSet("WindowState", 1); break;   //Maximized
                case System.Windows.WindowState.Minimized:  TokenSet("WindowState", -1); break;  //Minimized
                default:                                    TokenSet("WindowState", 0); break;   //Normal
            }
        }


//Read-Write

        public void FileLoad(string fname) {
            // Without a Parent, a missing file leaves the text empty, and FileText still clears
            // the table, so loading a missing file empties it.
            string  text = string.Empty;

            if (Parent == null) {
                if (File.Exists(fname)) {
                    FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
                    int n = (int)fs.Length;
                    byte[] bb = new byte[n];
                    fs.Read(bb, 0, n);
                    fs.Close();
                    UTF8Encoding u8c = new UTF8Encoding();
                    text = u8c.GetString(bb, 0, n);
                }
            } else {
                // With a Parent, the key is the name between the last path separator and the last
                // dot: "main.ini" gives "main", and "a.b\c" gives "c" because a dot before the
                // separator is ignored.
                int  p1 = fname.LastIndexOfAny(new char[] { '\\', Path.DirectorySeparatorChar });
                int  p2 = fname.LastIndexOf('.');
                if (p2 <= p1) {
                    p2 = fname.Length;
                }
                string  tkey = fname.Substring(p1+1, p2-p1-1);
                text = Parent.TokenGet(tkey);
            }
            FileText(text);
        }

        public void FileText(string text) {
            // The table is cleared before parsing, so an exception midway leaves only the pairs
            // read so far.
            TokenClear();

            string name = string.Empty;
            string value = string.Empty;
            // State 0 wants a name, 1 wants "=", and 2 wants a value that must be the last word on
            // its line; after each word is read, EndOfLine tells whether that word ended the line.
            int state = 0;  //Looking for name
            TextParse parse = new TextParse();
            parse.FileText(text);
            while (!parse.EndOfFile) {
                int line = parse.LineNumber;
                TextParseWord word = parse.NextWord();
                switch (state) {
                    case 0:  //Looking for name
                        // A name alone on a line is rejected.
                        if (parse.EndOfLine) {
                            throw(new Exception("Library.InitFile - Invalid format in line " + line.ToString()));
                        }
                        name = word.text;
                        state = 1;
                        break;
                    case 1:  //Looking for '='
                        if (string.Compare(word.text, "=", true) == 0) {
                            // "name =" ending the line stores an empty value, since value was
                            // reset after the previous pair.
                            if (parse.EndOfLine) {
                                try {
                                    // TokenSet validates the name, and its error message gets the
                                    // line number appended here.
                                    TokenSet(name, value);
                                } catch (Exception ex) {
                                    throw(new Exception(ex.Message + " in line " + line.ToString()));
                                }
                                name = string.Empty;
                                value = string.Empty;
                                state = 0;
                            } else {
                                state = 2;
                            }
                        } else {
                            throw(new Exception("Library.InitFile - Invalid format in line " + line.ToString()));
                        }
                        break;
                    case 2:  //Looking for value
                        if (parse.EndOfLine) {
                            value = word.text;
                            try {
                                TokenSet(name, value);
                            } catch (Exception ex) {
                                throw(new Exception(ex.Message + " in line " + line.ToString()));
                            }
                            name = string.Empty;
                            value = string.Empty;
                            state = 0;
                        } else {
                            // More than one word after "=" is rejected.
                            throw(new Exception("Library.InitFile - Invalid format in line " + line.ToString()));
                        }
                        break;
                }
            }
        }

        public void FileSave(string fname) {
            // The text is produced by ToString, one line per key.
            string  text = ToString();
            FileStream fs;
            UTF8Encoding u8c;
            byte[] bb;
            int n;

            // Without a Parent, the file is created or overwritten as UTF-8. With one, the whole
            // text becomes a single value of the parent, which must itself be saved to reach the
            // disk, and the parent's TokenSet trims the final line break off.
            if (Parent == null) {
                fs = new FileStream(fname, FileMode.Create, FileAccess.Write);
                u8c = new UTF8Encoding();
                bb = u8c.GetBytes(text);
                n = bb.Length;
                fs.Write(bb, 0, n);
                fs.Close();
            } else {
                // Same base-name rule as FileLoad, so a load and a save with the same name use the
                // same parent key.
                int  p1 = fname.LastIndexOfAny(new char[] { '\\', Path.DirectorySeparatorChar });
                int  p2 = fname.LastIndexOf('.');
                if (p2 <= p1) {
                    p2 = fname.Length;
                }
                string tkey = fname.Substring(p1+1, p2-p1-1);
                Parent.TokenSet(tkey, text);
            }
        }

        /// <summary>
        /// Reading a missing key yields the empty string; writing a new key checks the name and may
        /// throw.
        /// </summary>
        public string this[string tkey] {
            get {
                return TokenGet(tkey);
            }
            set {
                TokenSet(tkey, value);
            }
        }

        public override string ToString() {
            string line = string.Empty;
            int count = Token.Count;
            int i;

            for (i = 0;  i < count;  ++i) {
                // Each pair becomes name=value plus CR LF, in key order, with the value passed
                // through TextParse.Escape with a double quote.
                line += (string)Token.GetKey(i) + "=" + TextParse.Escape((string)Token.GetByIndex(i), '"') + "\r\n";
            }
            return line;
        }

        /// <summary>
        /// Moves f_from to f_to when the target is free. If the target already exists, the source
        /// is deleted and the target kept, and a missing source does nothing; the table is not
        /// touched.
        /// </summary>
        public void FileMove(string f_from, string f_to) {
            if (File.Exists(f_from)) {
                if (!File.Exists(f_to)) {
                    File.Move(f_from, f_to);
                } else {
                    File.Delete(f_from);
                }
            }
        }
    }
}
