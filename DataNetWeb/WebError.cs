/*
 * Records an exception in an error log under the RPath folder, which Library.AssemblyInfo supplies
 * when a WebError is constructed.
 */
using System;
using Library;

namespace DataNetWeb
{
    public class WebError
    {
        string RPath;
        string RName;
        public WebError()
        {
            AssemblyInfo AInfo = new Library.AssemblyInfo();
            RPath = AInfo.RPath;
            RName = RPath + DataNetWeb.RFile;
        }

        public void AppendLog(Exception err)
        {
            string filename = RPath + Library.MyErrorLog.DefaultFile;
            MyErrorLog frmerr = new MyErrorLog();
            // The same file is read first and written back after Append, so the write follows the
            // loaded log plus err.
            frmerr.FileRead(filename);
            frmerr.Append(err);
            frmerr.FileWrite(filename);
        }
    }
}
