using System.Windows;

namespace Library
{
    /// <summary>
    /// The first start of a product: true (once) when the product runs from a new program folder
    /// or as a new build, which the product's settings remember under "StartUp".
    /// </summary>
    public class StartUp
    {
        public static bool Run(Window owner, string rpath, Packet info, InitFile init)
        {
            string mark = rpath + "|" + info.GetString("UpdateBuild");
            if (init.GetString("StartUp") == mark)
                return false;
            init.TokenSet("StartUp", mark);
            return true;
        }
    }
}
