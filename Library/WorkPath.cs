/*
 * Builds folder paths as strings ending in a backslash: an application data root, per user or
 * shared, with a fixed subfolder, then nested gate and build subfolders, plus a desktop path. Each
 * deeper method calls the shallower one and appends one segment, so all paths share the same root.
 */
using System;


namespace Library
{
    public enum WorkPathType
    {
        Local,
        Common,
        /// <summary>
        /// User has the same value as Local, so every switch treats it as Local.
        /// </summary>
        User = Local
    }

    //=============================================
    public class WorkPath
    {
        static public string FolderRoot(WorkPathType the_type)
        {
            //- Result
            string Result = String.Empty;

            //- Compute
            switch (the_type)
            {
                case WorkPathType.Local:
                    Result += System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\";
                    break;
                case WorkPathType.Common:
                    Result += System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\";
                    break;
            }
            // An undefined enum value skips both cases, leaving only this relative segment.
            Result += "TelnoVio\\";
            return Result;
        }
        static public string FolderGate(WorkPathType the_type, string the_gate)
        {
            //- Result
            string Result = FolderRoot(the_type);
            // A null or empty gate adds just a backslash.
            Result += the_gate + "\\";
            return Result;
        }
        static public string FolderBuild(WorkPathType the_type, string the_gate, string the_build)
        {
            //- Result
            string Result = FolderGate(the_type, the_gate);
            Result += the_build + "\\";
            return Result;
        }
        static public string Desktop(WorkPathType the_type)
        {
            string Result = System.Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\";

            int val, pos;
            switch (the_type)
            {
                case WorkPathType.Local: break;
                case WorkPathType.Common:
                    // Replaces the folder before Desktop: C:\Users\Name\Desktop\ becomes
                    // C:\Users\All Users\Desktop\. If either search fails, the user's desktop is
                    // returned.
                    val = Result.LastIndexOf("\\Desktop\\");
                    if (val > 0)
                    {
                        pos = Result.LastIndexOf("\\", val - 1);
                        if (pos > 0) Result = Result.Substring(0, pos + 1) + "All Users" + Result.Substring(val);
                    }
                    break;
            }
            return Result;
        }
    }

}
