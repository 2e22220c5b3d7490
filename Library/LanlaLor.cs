/*
 * Holds small static helpers. AutoType trims a string, builds a bitmask from the kinds of
 * characters it contains, maps that mask to a type name, and converts the text through MyConvert.
 * WinAPI wraps user32 and gdi32 imports, copying each call's data between private native-layout
 * structs and the public Win* classes. WinUtility uses those wrappers to pump one window message
 * at a time, sending certain keys to a chosen window. PersonName joins name parts into display
 * strings, adding a period after one-letter parts.
 */
using System;
using System.Runtime.InteropServices;

namespace Library
{
    /// <summary>
    /// Guesses what kind of value a piece of text holds and converts the text to that kind of
    /// value, or back to text.
    /// </summary>
    public class AutoType
    {
        /// <summary>
        /// Returns one of "String", "Boolean", "Int64", "Decimal" or "DateTime", with "String" as
        /// the fallback for anything that does not match a recognised mask exactly. Only tabs and
        /// spaces are trimmed, and only by moving indices, so the scan never copies the string. A
        /// null text throws at the Length read.
        /// </summary>
        public static string Test(string text)
        {
            string type = "String";

            int iEnd = text.Length;

            int iStart = 0;

            for (; iStart < iEnd; iStart++)
            {
                char ch = text[iStart];
                if (ch != '\t' && ch != ' ') break;
            }

            // Empty text, or text made only of blanks, stops here as "String".
            if (iStart >= iEnd)
                return (type);

            // The loop cannot pass iStart, and iStart holds a non-blank character, so iEnd ends on
            // the last non-blank character and the range iStart..iEnd is inclusive and non-empty.
            for (iEnd = iEnd - 1; iEnd > iStart; iEnd--)
            {
                char ch = text[iEnd];
                if (ch != '\t' && ch != ' ') break;
            }

            // check simple stuff
            int mode = 0;
            for (int i = iStart; i <= iEnd; i++)
            {
                char ch = text[i];
                switch (ch)
                {
                    // number mode
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        mode |= 2;
                        break;
                    case '+':
                        // A sign is accepted only as the first character, while mode is still 0.
                        // In "5+" the '+' sets 128, and the text stays a String.
                        if (mode == 0) mode |= 4;
                        else         mode |= 128;
                        break;
                    case '-':
                        if (mode == 0) mode |= 8;
                        else         mode |= 128;
                        break;
                    case '.':
                        // A point is accepted only when everything before it is digits with at
                        // most one leading sign, so a second point or a point after letters sets
                        // 128. For example, "-.5" gives 8, then 24, then 26 (0x1A), which maps to
                        // Decimal, while "1.2.3" becomes 18 and then gains 128.
                        if (mode == 0 || mode == 2 || mode == 4 || mode == 6 || mode == 8 || mode == 10) mode |= 16;
                        else         mode |= 128;
                        break;
                    case '/':
                        // '/' and ':' are counted wherever they appear and however often. Whether
                        // they form a real date or time is left to the parse tests below.
                        mode |= 32;
                        break;
                    case ':':
                        mode |= 64;
                        break;
                    // not-allowed
                    case '!':
                    case '"':
                    case '#':
                    case '$':
                    case '%':
                    case '&':
                    case '\'':
                    case '(':
                    case ')':
                    case '*':
                    case ',':
                    case ';':
                    case '<':
                    case '=':
                    case '>':
                    case '?':
                    case '@':
                    case '[':
                    case '\\':
                    case ']':
                    case '^':
                    case '_':
                    case '{':
                    case '|':
                    case '}':
                    case '~':
                        mode |= 128;
                        break;
                    case '\t':
                    case ' ':
                        // Only inner blanks reach this case, because leading and trailing ones
                        // were excluded from the scanned range.
                        mode |= 256;
                        break;
                    case '\n':
                    case '\v':
                    case '\x000C':
                    case '\r':
                    case '\x000E':
                    case '\x000F':
                    case '\x0010':
                    case '\x0011':
                    case '\x0012':
                    case '\x0013':
                    case '\x0014':
                    case '\x0015':
                    case '\x0016':
                    case '\x0017':
                    case '\x0018':
                    case '\x0019':
                    case '\x001A':
                    case '\x001B':
                    case '\x001C':
                    case '\x001D':
                    case '\x001E':
                    case '\x001F':
                    // The listed control codes fall through to default along with all unlisted
                    // characters. Anything below space, listed or not, sets 512. Letters,
                    // non-ASCII characters and printable symbols not listed above, such as '`',
                    // set 1.
                    default:
                        if (ch < ' ') // control-codes
                        {
                            mode |= 512;
                        }
                        else
                        {
                            mode |= 1;
                        }
                        break;
                }
            }

            // Only exact masks are matched, so any 128 or 512 bit, or a mix such as letters with
            // digits (0x03), falls out as "String". A lone "+" (4) or "." (16) also has no case.
            switch (mode) // mask of modes
            {
                // Mask 1 means letters or other printables only. The word is compared
                // case-insensitively with bool's "True" and "False", so "TRUE" becomes Boolean and
                // "yes" stays String.
                case ( 0x0001 ): // a-z
                    {
                        // Boolean?
                       string word = text.Substring(iStart, iEnd - iStart + 1);
                        if (String.Compare(word, bool.FalseString, true) == 0 ||
                            String.Compare(word, bool.TrueString, true) == 0)
                        {
                            type = "Boolean";
                        }
                        break;
                    }
                // Digits with at most one leading sign.
                case ( 0x0002 ): // 0-9
                case ( 0x0006 ): // 0-9+
                case ( 0x000A ): // 0-9-
                    {
                        type = "Int64";
                        break;
                    }
                // Digits with one point and at most one leading sign.
                case ( 0x0012 ): // 0-9.
                case ( 0x0016 ): // 0-9.+
                case ( 0x001A ): // 0-9.-
                    {
                        type = "Decimal";
                        break;
                    }
                // Timestamp?
                case ( 0x0022 ): // 0-9/
                    {
                        if (ParseTest.DateOnly(text, System.Globalization.CultureInfo.InvariantCulture) ||
                            ParseTest.DateOnly(text, new System.Globalization.CultureInfo("en-US", false)))
                        {
                            type = "DateTime";
                        }
                        break;
                    }
                case ( 0x0042 ): // 0-9:
                // 0x143 is digits, colon, an inner blank and letters. For example, "10:30 PM" sets
                // 2, 64, 256 and 1.
                case ( 0x0143 ): // 0-9: a-z
                {
                    if (ParseTest.TimeOnly(text, System.Globalization.CultureInfo.InvariantCulture) ||
                        ParseTest.TimeOnly(text, new System.Globalization.CultureInfo("en-US", false)))
                    {
                        type = "DateTime";
                    }
                    break;
                }
                // 0x162 is a slash-separated date, a blank and a time. 0x163 adds letters, such as
                // an AM/PM designator. Both are checked against the culture's general date/time
                // patterns.
                case ( 0x0162 ): // 0-9/: 
                case ( 0x0163 ): // 0-9/: a-z
                {
                    if (ParseTest.DateTime(text, System.Globalization.CultureInfo.InvariantCulture) ||
                        ParseTest.DateTime(text, new System.Globalization.CultureInfo("en-US", false)))
                    {
                        type = "DateTime";
                    }
                    break;
                }
            }
            return (type);
        }

        /// <summary>
        /// Classifies first and then converts, so the result's runtime type follows Test's choice.
        /// </summary>
        public static object Data(string text)
        {
            return (Data(text, Test(text)));
        }

        /// <summary>
        /// Accepts more type names than Test produces: Int16, Int32, Single and Double are also
        /// handled. Any unrecognised name returns the text itself, unconverted.
        /// </summary>
        public static object Data(string text, string type)
        {
            object data = null;
            switch (type)
            {
                case "String":
                    data = text;
                    break;
                case "Int16":
                    data = MyConvert.ToInt16(text);
                    break;
                case "Int32":
                    data = MyConvert.ToInt32(text);
                    break;
                case "Int64":
                    data = MyConvert.ToInt64(text);
                    break;
                case "Single":
                    data = MyConvert.ToSingle(text);
                    break;
                case "Double":
                    data = MyConvert.ToDouble(text);
                    break;
                case "Decimal":
                    data = MyConvert.ToDecimal(text);
                    break;
                case "Boolean":
                    data = MyConvert.ToBoolean(text);
                    break;
                case "DateTime":
                    data = MyConvert.ToDateTime(text);
                    break;
                default:
                    data = text;
                    break;
            }
            return (data);
        }

        public static string Text(object data)
        {
            return (MyConvert.ToString(data));
        }

        /// <summary>
        /// Each method reports only whether ParseExact accepts the text under the given culture.
        /// The parsed value is discarded, and any exception becomes false.
        /// </summary>
        class ParseTest
        {
            public static bool DateOnly(string text, System.Globalization.CultureInfo info)
            {
                bool status = false;
                try
                {
                    // "d" is the culture's short-date pattern. AllowWhiteSpaces lets leading,
                    // inner and trailing blanks through.
                    System.DateTime.ParseExact(text, new string[] { "d" }, info, System.Globalization.DateTimeStyles.AllowWhiteSpaces);

                    status = true;
                }
                catch
                {
                }
                return (status);
            }

            public static bool TimeOnly(string text, System.Globalization.CultureInfo info)
            {
                bool status = false;
                try
                {
                    // "t" and "T" are the culture's short and long time patterns, so a time with
                    // or without seconds passes.
                    System.DateTime.ParseExact(text, new string[] { "t", "T" }, info, System.Globalization.DateTimeStyles.AllowWhiteSpaces);

                    status = true;
                }
                catch
                {
                }
                return (status);
            }

            public static bool DateTime(string text, System.Globalization.CultureInfo info)
            {
                bool status = false;
                try
                {
                    // "g" and "G" are a short date followed by a short or a long time.
                    System.DateTime.ParseExact(text, new string[] { "g", "G" }, info, System.Globalization.DateTimeStyles.AllowWhiteSpaces);

                    status = true;
                }
                catch
                {
                }
                return (status);
            }
        }
    }

    /// <summary>
    /// Wraps user32 and gdi32 calls behind static methods. Callers see only IntPtr, int, bool and
    /// the public Win* classes; the DllImport signatures and native structs stay private.
    /// </summary>
    public class WinAPI
    {
        private static IntPtr FindWindow(string lpClassName, string lpWindowName)
        {
            return (User32.FindWindow(lpClassName, lpWindowName));
        }

        public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
        {
            return (User32.ShowWindow(hWnd, nCmdShow));
        }

        public static bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint)
        {
            return (User32.MoveWindow(hWnd, X, Y, nWidth, nHeight, bRepaint));
        }

        public static IntPtr GetForegroundWindow()
        {
            return (User32.GetForegroundWindow());
        }

        public static IntPtr GetActiveWindow()
        {
            return (User32.GetActiveWindow());
        }

        public static IntPtr SetActiveWindow(IntPtr hWnd)
        {
            return (User32.SetActiveWindow(hWnd));
        }

        public static IntPtr GetWindow(IntPtr hWnd, int uCmd)
        {
            return (User32.GetWindow(hWnd, uCmd));
        }

        /// <summary>
        /// Fills the caller's object and returns true only when the native call succeeds. On
        /// failure lpwndpl is left unchanged. lpwndpl must be non-null, and its nested point and
        /// rect objects must exist, which WinWINDOWPLACEMENT's field initialisers provide.
        /// </summary>
        public static bool GetWindowPlacement(IntPtr hWnd, WinWINDOWPLACEMENT lpwndpl)
        {
            bool status = false;

            WINDOWPLACEMENT wndpl = new WINDOWPLACEMENT();
            // The native GetWindowPlacement requires the length member to hold the structure size
            // before the call.
            wndpl.length = Marshal.SizeOf(wndpl);
            if (User32.GetWindowPlacement(hWnd, ref wndpl))
            {
                lpwndpl.flags               = wndpl.flags;
                lpwndpl.showCmd             = wndpl.showCmd;
                lpwndpl.ptMinPosition.x     = wndpl.ptMinPosition.x;
                lpwndpl.ptMinPosition.y     = wndpl.ptMinPosition.y;
                lpwndpl.ptMaxPosition.x     = wndpl.ptMaxPosition.x;
                lpwndpl.ptMaxPosition.y     = wndpl.ptMaxPosition.y;
                lpwndpl.rcNormalPosition.left   = wndpl.rcNormalPosition.left;
                lpwndpl.rcNormalPosition.top    = wndpl.rcNormalPosition.top;
                lpwndpl.rcNormalPosition.right  = wndpl.rcNormalPosition.right;
                lpwndpl.rcNormalPosition.bottom = wndpl.rcNormalPosition.bottom;
                status = true;
            }
            return (status);
        }

        public static IntPtr GetFocus()
        {
            return (User32.GetFocus());
        }

        public static IntPtr SetFocus(IntPtr hWnd)
        {
            return (User32.SetFocus(hWnd));
        }

        public static IntPtr GetCapture()
        {
            return (User32.GetCapture());
        }

        public static IntPtr SetCapture(IntPtr hWnd)
        {
            return (User32.SetCapture(hWnd));
        }

        public static bool ReleaseCapture()
        {
            return (User32.ReleaseCapture());
        }

        public static bool IsChild(IntPtr hWndParent, IntPtr hWnd)
        {
            return (User32.IsChild(hWndParent, hWnd));
        }

        /// <summary>
        /// wParam and lParam are passed as 32-bit ints even though the native parameters are
        /// pointer-sized.
        /// </summary>
        public static int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam)
        {
            return (User32.SendMessage(hWnd, Msg, wParam, lParam));
        }

        public static int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam)
        {
            return (User32.PostMessage(hWnd, Msg, wParam, lParam));
        }

        /// <summary>
        /// Calls the same PostMessage wrapper; no separate import is bound for this name.
        /// </summary>
        public static int PostMessageW(IntPtr hWnd, int Msg, int wParam, int lParam)
        {
            return (PostMessage(hWnd, Msg, wParam, lParam));
        }

        /// <summary>
        /// Blocks until a message for the thread (or for hWnd) arrives. The MSG fields are copied
        /// into lpMsg whatever the result. A false result means WM_QUIT was retrieved.
        /// </summary>
        public static bool GetMessage(WinMSG lpMsg, IntPtr hWnd, int wMsgFilterMin, int wMsgFilterMax)
        {
            MSG msg = new MSG();
            bool status = User32.GetMessage(ref msg, hWnd, wMsgFilterMin, wMsgFilterMax);
            lpMsg.hwnd      = msg.hwnd;
            lpMsg.message   = msg.message;
            lpMsg.wParam    = msg.wParam;
            lpMsg.lParam    = msg.lParam;
            lpMsg.time      = msg.time;
            lpMsg.pt.x      = msg.pt.x;
            lpMsg.pt.y      = msg.pt.y;
            return (status);
        }

        /// <summary>
        /// Returns at once. wRemoveMsg is the native remove flag. The fields are copied whether or
        /// not a message was found, so callers should check the result before reading lpMsg.
        /// </summary>
        public static bool PeekMessage(WinMSG lpMsg, IntPtr hWnd, int wMsgFilterMin, int wMsgFilterMax, int wRemoveMsg)
        {
            MSG msg = new MSG();
            bool status = User32.PeekMessage(ref msg, hWnd, wMsgFilterMin, wMsgFilterMax, wRemoveMsg);
            lpMsg.hwnd      = msg.hwnd;
            lpMsg.message   = msg.message;
            lpMsg.wParam    = msg.wParam;
            lpMsg.lParam    = msg.lParam;
            lpMsg.time      = msg.time;
            lpMsg.pt.x      = msg.pt.x;
            lpMsg.pt.y      = msg.pt.y;
            return (status);
        }

        /// <summary>
        /// Copies lpMsg into a native MSG for the call only. A true result means the dialog has
        /// already handled the message, so it should not also be translated and dispatched.
        /// </summary>
        public static bool IsDialogMessage(IntPtr hDlg, WinMSG lpMsg)
        {
            MSG msg = new MSG();
            msg.hwnd    = lpMsg.hwnd;
            msg.message = lpMsg.message;
            msg.wParam  = lpMsg.wParam;
            msg.lParam  = lpMsg.lParam;
            msg.time    = lpMsg.time;
            msg.pt.x    = lpMsg.pt.x;
            msg.pt.y    = lpMsg.pt.y;
            return (User32.IsDialogMessage(hDlg, ref msg));
        }

        /// <summary>
        /// Copies lpMsg in and back out so that both directions match the native ref parameter.
        /// </summary>
        public static bool TranslateMessage(WinMSG lpMsg)
        {
            MSG msg = new MSG();
            msg.hwnd    = lpMsg.hwnd;
            msg.message = lpMsg.message;
            msg.wParam  = lpMsg.wParam;
            msg.lParam  = lpMsg.lParam;
            msg.time    = lpMsg.time;
            msg.pt.x    = lpMsg.pt.x;
            msg.pt.y    = lpMsg.pt.y;
            bool status = User32.TranslateMessage(ref msg);
            lpMsg.hwnd      = msg.hwnd;
            lpMsg.message   = msg.message;
            lpMsg.wParam    = msg.wParam;
            lpMsg.lParam    = msg.lParam;
            lpMsg.time      = msg.time;
            lpMsg.pt.x      = msg.pt.x;
            lpMsg.pt.y      = msg.pt.y;
            return (status);
        }

        /// <summary>
        /// Copies lpMsg in only. The return value is whatever the target window procedure returned.
        /// </summary>
        public static int DispatchMessage(WinMSG lpMsg)
        {
            MSG msg = new MSG();
            msg.hwnd    = lpMsg.hwnd;
            msg.message = lpMsg.message;
            msg.wParam  = lpMsg.wParam;
            msg.lParam  = lpMsg.lParam;
            msg.time    = lpMsg.time;
            msg.pt.x    = lpMsg.pt.x;
            msg.pt.y    = lpMsg.pt.y;
            return (User32.DispatchMessage(ref msg));
        }

        /// <summary>
        /// Returns a GDI font handle, or zero on failure. The caller owns the handle and must
        /// release it with DeleteObject.
        /// </summary>
        public static IntPtr CreateFont(int nHeight, int nWidth, int nEscapement, int nOrientation, int fnWeight, bool fdwItalic, bool fdwUnderline, bool fdwStrikeOut, int fdwCharSet, int fdwOutputPrecision, int fdwClipPrecision, int fdwQuality, int fdwPitchAndFamily, string lpszFace)
        {
            return (Gdi32.CreateFont(nHeight, nWidth, nEscapement, nOrientation,
                fnWeight, fdwItalic, fdwUnderline, fdwStrikeOut, fdwCharSet, fdwOutputPrecision, fdwClipPrecision, fdwQuality, fdwPitchAndFamily,
                lpszFace));
        }

        public static bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop)
        {
            return (Gdi32.BitBlt(hdcDest, nXDest, nYDest, nWidth, nHeight, hdcSrc, nXSrc, nYSrc, dwRop));
        }

        /// <summary>
        /// No CharSet is given, so strings marshal as ANSI. Because exact spelling is off, the
        /// runtime can bind string-taking functions such as FindWindow to their 'A'-suffixed
        /// exports.
        /// </summary>
        class User32
        {
            [DllImport("User32.dll", EntryPoint = "FindWindow")]
            public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

            [DllImport("User32.dll", EntryPoint = "ShowWindow")]
            public static extern bool   ShowWindow(IntPtr hWnd, int nCmdShow);

            [DllImport("User32.dll", EntryPoint = "MoveWindow")]
            public static extern bool   MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

            [DllImport("User32.dll", EntryPoint = "GetForegroundWindow")]
            public static extern IntPtr GetForegroundWindow();

            [DllImport("User32.dll", EntryPoint = "GetActiveWindow")]
            public static extern IntPtr GetActiveWindow();

            [DllImport("User32.dll", EntryPoint = "SetActiveWindow")]
            public static extern IntPtr SetActiveWindow(IntPtr hWnd);

            [DllImport("User32.dll", EntryPoint = "GetWindow")]
            public static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);

            [DllImport("User32.dll", EntryPoint = "GetWindowPlacement")]
            public static extern bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

            [DllImport("User32.dll", EntryPoint = "GetFocus")]
            public static extern IntPtr GetFocus();

            [DllImport("User32.dll", EntryPoint = "SetFocus")]
            public static extern IntPtr SetFocus(IntPtr hWnd);

            [DllImport("User32.dll", EntryPoint = "GetCapture")]
            public static extern IntPtr GetCapture();

            [DllImport("User32.dll", EntryPoint = "SetCapture")]
            public static extern IntPtr SetCapture(IntPtr hWnd);

            [DllImport("User32.dll", EntryPoint = "ReleaseCapture")]
            public static extern bool ReleaseCapture();

            [DllImport("User32.dll", EntryPoint = "IsChild")]
            public static extern bool IsChild(IntPtr hWndParent, IntPtr hWnd);

            [DllImport("User32.dll", EntryPoint = "SendMessage")]
            public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

            [DllImport("User32.dll", EntryPoint = "PostMessage")]
            public static extern int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

            [DllImport("User32.dll", EntryPoint = "GetMessage")]
            public static extern bool GetMessage(ref MSG lpMsg, IntPtr hWnd, int wMsgFilterMin, int wMsgFilterMax);

            [DllImport("User32.dll", EntryPoint = "PeekMessage")]
            public static extern bool PeekMessage(ref MSG lpMsg, IntPtr hWnd, int wMsgFilterMin, int wMsgFilterMax, int wRemoveMsg);

            [DllImport("User32.dll", EntryPoint = "IsDialogMessage")]
            public static extern bool IsDialogMessage(IntPtr hDlg, ref MSG lpMsg);

            [DllImport("User32.dll", EntryPoint = "TranslateMessage")]
            public static extern bool TranslateMessage(ref MSG lpMsg);

            [DllImport("User32.dll", EntryPoint = "DispatchMessage")]
            public static extern int DispatchMessage(ref MSG lpMsg);
        }

        class Gdi32
        {
            /// <summary>
            /// As with FindWindow, the face-name string is marshaled as ANSI.
            /// </summary>
            [DllImport("Gdi32.dll", EntryPoint = "CreateFont")]
            public static extern IntPtr CreateFont(
                int nHeight,
                int nWidth,
                int nEscapement,
                int nOrientation, 
                int fnWeight,
                bool fdwItalic,
                bool fdwUnderline,
                bool fdwStrikeOut,
                int fdwCharSet,
                int fdwOutputPrecision, 
                int fdwClipPrecision,
                int fdwQuality,
                int fdwPitchAndFamily,
                string lpszFace);

            [DllImport("Gdi32.dll", EntryPoint = "BitBlt")]
            public static extern bool BitBlt(
                IntPtr hdcDest,     // handle to destination DC
                int nXDest,  // x-coord of destination upper-left corner
                int nYDest,  // y-coord of destination upper-left corner
                int nWidth, // width of destination rectangle
                int nHeight, // height of destination rectangle
                IntPtr hdcSrc,      // handle to source DC
                int nXSrc,   // x-coordinate of source upper-left corner
                int nYSrc,   // y-coordinate of source upper-left corner
                int dwRop    // raster operation code
                );
        }

        /// <summary>
        /// Matches the native MSG layout; C# structs are sequential by default. wParam and lParam
        /// are stored as IntPtr so the field offsets are right on both 32- and 64-bit processes.
        /// </summary>
        private struct MSG
        {
            public IntPtr   hwnd;
            public int      message;
            private IntPtr  wParamPtr;
            private IntPtr  lParamPtr;
            public int      time;
            public POINT    pt;

            public int wParam
            {
                // Takes the low 32 bits of the pointer-sized value. For example, 0x100000005 reads
                // back as 5.
                get { return ((int)wParamPtr.ToInt64()); }
                // Widens an int into the pointer-sized field before the struct is handed to native
                // code.
                set { wParamPtr = new IntPtr(value); }
            }

            public int lParam
            {
                get { return ((int)lParamPtr.ToInt64()); }
                set { lParamPtr = new IntPtr(value); }
            }
        }

        private struct POINT
        {
            public int x;
            public int y;
        }

        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Field order follows the native WINDOWPLACEMENT, and length must be set before use.
        /// </summary>
        private struct WINDOWPLACEMENT
        {
            public int      length;
            public int      flags;
            public int      showCmd;
            public POINT    ptMinPosition;
            public POINT    ptMaxPosition;
            public RECT     rcNormalPosition;
        }
    }

    /// <summary>
    /// Message-loop helpers built on WinForms and the WinAPI wrappers.
    /// </summary>
    public class WinUtility
    {
        public static void DoEvents()
        {
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Handles exactly one message per call. GetMessage with a zero window and a 0,0 filter
        /// blocks until any message for the calling thread arrives. If that message targets a
        /// descendant of hWnd and is a key press or release of Tab, Enter, Escape or F1 through
        /// F10, its target is changed to hWnd. The window procedure of hWnd then receives these
        /// keys instead of the focused child. All other messages are translated and dispatched
        /// unchanged.
        /// </summary>
        public static void DoPump(IntPtr hWnd)
        {
            WinMSG msg = new WinMSG();
            WinAPI.GetMessage(msg, IntPtr.Zero, 0, 0);
            // IsChild is true only for descendants, so messages already aimed at hWnd are left as
            // they are.
            if (WinAPI.IsChild(hWnd, msg.hwnd))
            {
                switch (msg.message)
                {
                    case (WinConst.WM_KEYDOWN):
                    case (WinConst.WM_KEYUP):
                        int wParam = msg.wParam;
                        // When wParam is zero, lParam is used as the key code instead.
                        if (wParam == 0)
                        {
                            wParam = msg.lParam;
                        }
                        switch (wParam)
                        {
                            case (WinConst.VK_TAB):
                            case (WinConst.VK_RETURN):
                            case (WinConst.VK_ESCAPE):
                            case (WinConst.VK_F1):
                            case (WinConst.VK_F2):
                            case (WinConst.VK_F3):
                            case (WinConst.VK_F4):
                            case (WinConst.VK_F5):
                            case (WinConst.VK_F6):
                            case (WinConst.VK_F7):
                            case (WinConst.VK_F8):
                            case (WinConst.VK_F9):
                            case (WinConst.VK_F10):
                                msg.hwnd = hWnd;
                                break;
                            default:
                                break;
                        }
                        break;
                    default:
                        break;
                }
            }
            // Translation runs after any retarget, so the character messages generated from a
            // redirected key are posted to hWnd as well.
            WinAPI.TranslateMessage(msg);
            WinAPI.DispatchMessage(msg);
        }
    }

    public class WinPOINT
    {
        public int x;
        public int y;
    }

    public class WinSIZE
    {
        public int cx;
        public int cy;
    }

    public class WinRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    /// <summary>
    /// The nested objects are created up front so GetWindowPlacement can write into them. There is
    /// no length field because the wrapper sets it on the native struct.
    /// </summary>
    public class WinWINDOWPLACEMENT
    {
        public int      flags;
        public int      showCmd;
        public WinPOINT ptMinPosition = new WinPOINT();
        public WinPOINT ptMaxPosition = new WinPOINT();
        public WinRECT  rcNormalPosition = new WinRECT();
    }

    /// <summary>
    /// A reference type, so the wrappers can write message data back into the caller's instance.
    /// wParam and lParam hold only 32 bits.
    /// </summary>
    public class WinMSG
    {
        public IntPtr   hwnd;
        public int      message;
        public int      wParam;
        public int      lParam;
        public int      time;
        public WinPOINT pt = new WinPOINT();
    }

    /// <summary>
    /// Empty strings count as missing parts, and separators are added only when text already
    /// precedes them. Any null argument whose Length is read throws.
    /// </summary>
    public class PersonName
    {
        /// <summary>
        /// Builds prefix, a blank, the full name, then a comma and the suffix. For example, "Dr",
        /// "J", "", "Doe", "Jr" gives NameFull "J. Doe" and then "Dr J. Doe, Jr". A null prefix is
        /// concatenated as empty, but a null suffix throws.
        /// </summary>
        public static string NameFormal(string n_prefix, string n_first, string n_middle, string n_last, string n_suffix)
        {
            string name = String.Empty;
            string part = NameFull(n_first, n_middle, n_last);
            name += n_prefix;
            if (part.Length > 0)
            {
                if (name.Length > 0)
                    name += " ";
                name += part;
            }
            if (n_suffix.Length > 0)
            {
                if (name.Length > 0)
                    name += ", ";
                name += n_suffix;
            }
            return (name);
        }

        /// <summary>
        /// A one-letter first or middle name is treated as an initial and followed by a period. For
        /// example, "J", "Q", "Public" gives "J. Q. Public", and "", "Q", "Doe" gives "Q. Doe".
        /// </summary>
        public static string NameFull(string n_first, string n_middle, string n_last)
        {
            string name = String.Empty;
            name += n_first;
            if (n_first.Length == 1)
                name += ".";
            if (n_middle.Length > 0)
            {
                if (name.Length > 0)
                    name += " ";
                name += n_middle;
                if (n_middle.Length == 1)
                    name += ".";
            }
            if (n_last.Length > 0)
            {
                if (name.Length > 0)
                    name += " ";
                name += n_last;
            }
            return (name);
        }

        /// <summary>
        /// Puts the last name first, then a comma, then the first and middle names, with the same
        /// initial rule as NameFull. For example, "John", "Q", "Doe" gives "Doe, John Q.". With an
        /// empty last name, only "John Q." is returned.
        /// </summary>
        public static string NameFullReverse(string n_first, string n_middle, string n_last)
        {
            string name = String.Empty;
            string part = String.Empty;
            part += n_first;
            if (n_first.Length == 1)
                part += ".";
            if (n_middle.Length > 0)
            {
                if (part.Length > 0)
                    part += " ";
                part += n_middle;
                if (n_middle.Length == 1)
                    part += ".";
            }
            name += n_last;
            if (part.Length > 0)
            {
                if (name.Length > 0)
                    name += ", ";
                name += part;
            }
            return (name);
        }

        /// <summary>
        /// The middle name is added only when the first name is an initial or is empty. For
        /// example, "J", "Robert" gives "J. Robert", but "John", "Robert" gives just "John", and
        /// "", "Robert" gives "Robert".
        /// </summary>
        public static string NameFirst(string n_first, string n_middle)
        {
            string name = String.Empty;
            bool init = false;
            if (n_first.Length > 0)
            {
                name += n_first;
                if (n_first.Length == 1)
                {
                    name += ".";
                    init = true;
                }
            }
            else
                init = true;
            if (init && n_middle.Length > 0)
            {
                if (name.Length > 0)
                    name += " ";
                name += n_middle;
                if (n_middle.Length == 1)
                    name += ".";
            }
            return (name);
        }
    }
}
