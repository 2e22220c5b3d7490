/*
 * Two folder helpers: FileCache deletes files older than a keep period, at most once per wait
 * days, and records the last run date in an InitFile stored inside the cache folder. FileTemp
 * empties a temporary folder and hands out unused "~hex.TMP" names. Every constructor creates its
 * folder, and both clear methods ignore files that cannot be deleted.
 */
using System;
using System.IO;

namespace Library
{
    /// <summary>
    /// ファイルキャッシュ
    /// </summary>
    public class FileCache
    {
        /// <summary>
        /// Expected to end with a directory separator, because file names are appended to it
        /// directly.
        /// </summary>
        public string path;
        /// <summary>
        /// Minimum number of days between two clears that actually delete files.
        /// </summary>
        public int wait;

        /// <summary>
        /// ファイルキャッシュコンストラクタ
        /// </summary>
        /// <param name="path">キャッシュ用のフォルダ</param>
        public FileCache( string path )
        {
            // キャッシュフォルダ
            this.path = path;
            Directory.CreateDirectory( path );
            // 消去待機時間(day/1回/1day)
            wait = 1;
        }

        /// <summary>
        /// ファイルキャッシュコンストラクタ
        /// </summary>
        /// <param name="path">キャッシュ用のフォルダ</param>
        /// <param name="wait">消去待機時間(day/1回/1day)</param>
        public FileCache( string path, int wait )
        {
            // キャッシュフォルダ
            this.path = path;
            Directory.CreateDirectory( path );
            // 消去待機時間(day/1回/1day)
            this.wait = wait;
        }

        /// <summary>
        /// キャッシュのクリア
        /// </summary>
        public void FileClear()
        {
            FileClear( 0 );
        }

        /// <summary>
        /// キャッシュのクリア
        /// </summary>
        /// <param name="keep">保存期間(day/date)</param>
        public void FileClear( int keep )
        {
            // 呼出側ファイル/親フォルダ名を取得
            int ia = path.LastIndexOf( Path.DirectorySeparatorChar );
            // Finds the name of the last folder in path, so path must end with a separator.
            // Example: "C:\app\Cache\" gives "Cache", and cin becomes "C:\app\Cache\Cache.Init".
            int ib = path.LastIndexOf( Path.DirectorySeparatorChar, ia - 1 );
            string cin = Path.GetFullPath( path + path.Substring( ib + 1, ia - ib - 1 ) + ".Init" );
            InitFile init = new InitFile();
            if ( File.Exists( cin ) ) {
                init.FileLoad( cin );
            }

            bool work = true;
            if ( init.Exists( "FileClear" ) ) {
                DateTime dat = init.GetDateTime( "FileClear" ).Date;
                // A run on day D with wait 1 blocks further clears until D+1. A wait of 0 or less
                // never blocks.
                if ( dat.AddDays( wait ) > DateTime.Today ) work = false;
            }
            if ( !work ) return;

            string[] file = Directory.GetFiles( path, "*.*" );
            for ( int i = 0, number = file.Length; i < number; i++ ) {
                // 初期化ファイルの場合はスキップする
                if ( String.Compare( file[i], cin, true ) == 0 ) continue;
                DateTime dat = File.GetCreationTime( file[i] );
                // A file is kept only while creation date plus keep is after today. With keep 0,
                // every file is deleted, including those created today.
                if ( dat.Date.AddDays( keep ) > DateTime.Today ) continue;

                // ぶっ飛ばす
                try {
                    File.Delete( file[i] );
                }
                catch {
                    // A file that cannot be deleted is left in place and tried again on a later
                    // run.
                    ;
                }
            }
            // 消去チェック日の記録
            init.TokenSet( "FileClear", DateTime.Today );
            // The date is saved even if some deletes failed, so the next attempt waits another
            // wait days.
            init.FileSave( cin );
        } // FileClear
    } // FileCache

    // --------------------------------------------------------

    /// <summary>
    /// ファイルテンポラリ
    /// </summary>
    public class FileTemp
    {
        public string path;

        /// <summary>
        /// ファイルテンポラリクラスコンストラクタ
        /// </summary>
        /// <param name="gate">work</param>
        /// <param name="build">ビルドフォルダ</param>
        public FileTemp( string gate, string build )
        {
            // テンポラリフォルダ
            path = WorkPath.FolderBuild( WorkPathType.Local, gate, build ) + "Temp" + Path.DirectorySeparatorChar;
            // The folder is the build folder plus "Temp" and a trailing separator.
            Directory.CreateDirectory( path );
        }

        /// <summary>
        /// ファイルテンポラリクラスコンストラクタ
        /// </summary>
        /// <param name="path">テンポラリフォルダ</param>
        public FileTemp( string path )
        {
            // テンポラリフォルダ
            this.path = path;
            Directory.CreateDirectory( path );
        }

        /// <summary>
        /// テンポラリの初期化
        /// </summary>
        public void FileClear()
        {
            // Deletes every file directly in the folder and leaves subfolders alone.
            string[] file = Directory.GetFiles( path, "*.*" );
            for ( int i = 0, number = file.Length; i < number; i++ ) {
                try {
                    File.Delete( file[i] );
                }
                catch {
                    ;
                }
            }
        }

        public string GetPath()
        {
            return ( path );
        }


        /// <summary>
        /// テンポラリ用のファイル名取得
        /// </summary>
        public string GetFileName()
        {
            string fileName = string.Empty;
            string[] file = Directory.GetFiles( path, "*.*" );
            // Candidates are "~0", "~1", … "~A", in hexadecimal. A candidate is rejected if any
            // existing file's base name merely starts with it, so "~1" is skipped when "~1F.TMP"
            // exists.
            for ( int i = 0; i < Int32.MaxValue; i++ ) {
                string name = "~" + i.ToString( "X" );
                bool match = false;
                for ( int j = 0, number = file.Length; j < number; j++ ) {
                    string mn = Path.GetFileNameWithoutExtension( file[j] );
                    if ( mn.StartsWith( name ) ) {
                        match = true; // マッチ
                        break;
                    }
                }
                if ( !match ) {
                    fileName = path + name + ".TMP";
                    try {
                        // An empty file is created to reserve the name; if that fails because the
                        // file exists, the next number is tried.
                        FileStream f = new FileStream( fileName, FileMode.Create, FileAccess.Write );
                        f.Close();
                    }
                    catch {
                        if ( File.Exists( fileName ) ) continue;
                        // Any failure other than an existing file makes the method return an empty
                        // string.
                        fileName = string.Empty;
                    }
                    break;
                }
            }
            return fileName;
        }
    } // FileTemp
} // Library
