/*
 * Moves the preview's signature canvas and graphs between the DataPreview packet and the window,
 * but only in Original or Actual mode. Both directions go through a temporary file, because the
 * canvas and Graph objects load from and save to files. PullDataPreview saves each object to the
 * file and stores its bytes. PushDataPreview writes the stored bytes to the file and loads the
 * object back from it.
 */
using System;
using System.IO;
using System.Windows.Controls;
using Library;

namespace ULWindow
{
    public partial class ULWindow
    {
        void PushDataPreview()
        {
            if
            (
                Mode==ProdWindowMode.Original ||
                Mode==ProdWindowMode.Actual
            )
            {
                // The canvas is reset first. A stored canvas that is empty, or that throws while
                // loading, leaves it reset, because the catch is empty.
                string temp_file=Path.GetTempFileName();
                TheCanvas.Reset();
                if (DataPreview.TestValue("Canvas"))
                {
                    byte[] cnvs_temp=DataPreview.GetFile("Canvas");
                    if (cnvs_temp.Length>0)
                    {
                        RawFile.Write(temp_file,cnvs_temp);
                        try
                        {
                            TheCanvas.Reset();
                            TheCanvas.FileIn(temp_file);
                        }
                        catch
                        {
                        }
                        File.Delete(temp_file);
                    }
                }

                // Graph names are gathered into a comma string and split afterwards. With no
                // readable graph the name list is empty, not a list holding one empty name.
                string st_glist=string.Empty;
                GraphList.Clear();
                if (DataPreview.TestArray("Graphs"))
                {
                    int j=DataPreview.SizeArray("Graphs");
                    for (int i=0;i<j;i++)
                    {
                        // Empty entries and graphs that throw on load are skipped, so GraphList
                        // can hold fewer graphs than the stored array.
                        byte[] grph_temp=DataPreview.GetFile("Graphs",i);
                        if (grph_temp.Length>0)
                        {
                            RawFile.Write(temp_file,grph_temp);
                            try
                            {
                                Graph g=new Graph();
                                g.FileIn(temp_file);
                                GraphList.Add(g);
                                if (st_glist.Length>0) st_glist+=",";
                                st_glist+=g.Name;
                            }
                            catch
                            {
                            }
                            File.Delete(temp_file);
                        }
                    }
                }

                File.Delete(temp_file);

                string[] glist=new string[0];
                if (st_glist.Length>0)
                {
                    glist=st_glist.Split(',');
                }
                RadioNameTagList(ControlGraph(),glist);
            }
        }

        void PullDataPreview(bool mute)
        {
            if
            (
                Mode==ProdWindowMode.Original ||
                Mode==ProdWindowMode.Actual
            )
            {
                // DataPreview is reset only in these two modes; in any other mode it keeps its
                // contents.
                DataPreview.Reset();
                string temp_file=Path.GetTempFileName();

                // Capture image
                TheCanvas.ImageType="JPEG";
                TheCanvas.FileOut(temp_file);
                DataPreview["Canvas"]=RawFile.Read(temp_file);
                File.Delete(temp_file);
                // The signed state of the canvas is stored next to its JPEG bytes.
                DataPreview["IsSigned"]=IsSigned(TheCanvas);


                // Capture each graph
                int j=GraphList.Count;
                for (int i=0;i<j;i++)
                {
                    Graph g=(Graph)GraphList[i];
                    g.FileOut(temp_file);
                    // Graph i goes to index i of Graphs, so the stored order matches GraphList.
                    DataPreview["Graphs",i]=RawFile.Read(temp_file);
                    File.Delete(temp_file);
                }
            }
        }
    }
}
