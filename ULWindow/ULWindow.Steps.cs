/*
 * Runs the window's chain of dependent calculation steps: guidelines, the guideline test, values,
 * and then the summary ledger, graph and printed preview that are built from those values. Most Do
 * methods first call the step they depend on, pull and check form input, call the calculation or
 * print engine, and only then set their Valid flag, so a step reruns only when its result is
 * stale. Each engine call goes either to a service or to a local invocation, depending on p_mode.
 * A Validation exception sends the user to the tab and control at fault and leaves the flag false.
 * The No methods run the other way, clearing a flag and then the flags of the steps built on it.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;
using Validation = Library.Validation;
using System.Windows.Input;

using Library;

#endregion

namespace ULWindow
{
  // //////////////////////////////////////////////////
  // //////////////////////////////////////////////////
  //
  public partial class ULWindow : ProdWindow
  {
    // ////////////////////////////////////////////////
    // FRONT END PROCEDURES
    // ////////////////////////////////////////////////


    // COMMAND
    // Guideline information.

    private bool DoGuide()
    {
      // Trace entry and exit bracket every command here; the indent is saved below so a Validation
      // exception that unwinds out of nested calls can put the trace depth back.
      DoTrace.In();
      DoTrace.Tag("DoGuide()");

      // Short-circuit order matters: DoProduct is reached only when guidelines are stale and
      // lock_guide is zero, and when any test fails the current ValidGuide is returned unchanged.
      if( (!ValidGuide) && (lock_guide==0) && DoProduct() )
      {
        // Set before validation, so even an attempt that fails validation marks the quote as
        // changed.
        QuoteDirty=true;

        // Restored after a Validation exception, because unwinding out of the Pull calls can leave
        // the indent at whatever depth it had reached.
        int trace_indent=DoTrace.indent;
        bool validation=false;

        try
        {
          // These calls run in order and fill DataPerson and GuideIn from the form; the first one
          // to throw Validation stops the rest and supplies the tab and control to show.
          PullDataDescribe(false);
          PullDataPerson(false);
          PullGuideIn(false);
        }
        catch(Validation err)
        {
          validation=true;
          DoTrace.Tag("VALIDATION - " + err.Message);
          DoTrace.indent=trace_indent;

          // The failing control's tab is selected before Focus is called on the control; an empty
          // message moves focus without showing a box.
          TabMain.SelectedItem=err.WindowTab;
          err.WindowControl.Focus();
          if( err.Message.Length>0 )
          {
            string heading=lang_table["ValidHeading"];
            MyMessageBox.Show(this,err.Message,heading,
              MessageBoxButton.OK,MessageBoxImage.Exclamation,
              GetFontScale(),GetLangElement());
          }

          // When the control at fault is a Button, a Click event is raised on it so that the
          // button's own click handler runs as if the user had pressed it.
          if(err.WindowControl is Button)
          {
            RoutedEventArgs click_event=
              new RoutedEventArgs(Button.ClickEvent);
            err.WindowControl.RaiseEvent(click_event);
          }
        }

        if( !validation )
        {
          GuidelineHide();
          Cursor=Cursors.Wait;
          // In service mode the request carries the URL, timeout, gate and key; otherwise the
          // calculation object named by the profile's ObjCalc entry is invoked under RPath. Both
          // run the Guidelines operation and fill GuideOut.
          if( p_mode == ProxyMode.Service )
          {
            ProdCalcLoad.Service(this,p_setup,ServiceURL,ServiceTimeout,ServiceGate,ServiceKey,ProdIndex,DataPerson,GuideIn,GuideOut,"Guidelines");
          }
          else
          {
            ProdCalcLoad.Invoke(RPath,Profile.GetString("ObjCalc"),Profile,DataPerson,GuideIn,GuideOut,"Guidelines");
          }
          Cursor=null;

          // GuidelineShow is called only after a calculation has run.
          GuidelineShow();

          // Set only after a successful calculation, so a validation failure leaves guidelines
          // stale and the next call retries.
          ValidGuide=true;
        }
      }

      DoTrace.Out();
      return(ValidGuide);
    }


    // COMMAND
    // Guideline test.

    private bool DoComply()
    {
      DoTrace.In();
      DoTrace.Tag("DoComply()");

      // DoGuide runs first, so a stale guideline result is recalculated before the test, and a
      // failed guideline step stops this one.
      if( (!ValidComply) && DoGuide() )
      {
        // Only the increase option runs the test; any other choice marks compliance valid without
        // calling the engine.
        if( RadioComplyIncrease.IsChecked==true )
        {
          int trace_indent=DoTrace.indent;
          bool validation=false;

          try
          {
            PullComplyIn(false);
          }
          catch(Validation err)
          {
            validation=true;
            DoTrace.Tag("VALIDATION - " + err.Message);
            DoTrace.indent=trace_indent;

            TabMain.SelectedItem=err.WindowTab;
            err.WindowControl.Focus();
            if( err.Message.Length>0 )
            {
              string heading=lang_table["ValidHeading"];
              MyMessageBox.Show(this,err.Message,heading,
                MessageBoxButton.OK,MessageBoxImage.Exclamation,
                GetFontScale(),GetLangElement());
            }

            if(err.WindowControl is Button)
            {
              RoutedEventArgs click_event=
                new RoutedEventArgs(Button.ClickEvent);
              err.WindowControl.RaiseEvent(click_event);
            }
          }

          if( !validation )
          {
            Cursor=Cursors.Wait;
            if( p_mode == ProxyMode.Service )
            {
              ProdCalcLoad.Service(this,p_setup,ServiceURL,ServiceTimeout,ServiceGate,ServiceKey,ProdIndex,DataPerson,ComplyIn,ComplyOut,"GuidelineTest");
            }
            else
            {
              ProdCalcLoad.Invoke(RPath,Profile.GetString("ObjCalc"),Profile,DataPerson,ComplyIn,ComplyOut,"GuidelineTest");
            }
            Cursor=null;

            // A false Test result starts GuidelineFind. In local mode it reports progress to the
            // meter, and the finally block closes the meter and clears the cursor even if the find
            // throws.
            if( ComplyOut.GetBoolean("Test") == false )
            {
              QuoteDirty=true;

              Cursor=Cursors.Wait;
              PopupMeter meter=new PopupMeter(UIThunk.WindowToForm(this),GetFontScale());
              try
              {
                if( p_mode == ProxyMode.Service )
                {
                  ProdCalcLoad.Service(this,p_setup,ServiceURL,ServiceTimeout,ServiceGate,ServiceKey,ProdIndex,DataPerson,ComplyIn,ComplyOut,"GuidelineFind");
                }
                else
                {
                  ProdCalcLoad.Invoke(RPath,Profile.GetString("ObjCalc"),Profile,DataPerson,ComplyIn,ComplyOut,"GuidelineFind",
                    new CallbackProdCalcProgress(meter.CallbackProgress));
                }
              }
              finally
              {
                meter.MeterOff();
                Cursor=null;
              }

              // Copies the found per-age values into DBA and DBO for indexes AgeStart to
              // AgeStop-1; with AgeStart 35 and AgeStop 100, indexes 35 to 99 (65 entries) are
              // copied.
              for( int i=AgeStart; i<AgeStop; i++ )
              {
                DBA[i]=ComplyOut.GetDecimal("DBA",i);
                DBO[i]=ComplyOut.GetInt32("DBO",i);
              }
              FixArrayDB();
              ShowArrayDB();

              // ValidGuide is still true at this point, so this call recalculates only if
              // FixArrayDB or ShowArrayDB cleared it.
              DoGuide();
            }

            // Set whether or not the find ran, once the test call has completed.
            ValidComply=true;
          }
        }
        else
        {
          ValidComply=true;
        }
      }

      DoTrace.Out();
      return(ValidComply);
    }


    // COMMAND
    // Find values.

    private void DoFind(int f_type,int f_basis,int t_type,int t_age,decimal t_amount,Packet data_in,Packet data_out)
    {
      DoTrace.In();
      DoTrace.Tag("DoFind()");

      // The find parameters are written into the caller's packets before the Find operation runs.
      // Unlike the other commands, no Valid flag is checked or set and no form validation takes
      // place.
      data_in[ "FindType"   ]=f_type;
      data_in[ "FindBasis"  ]=f_basis;
      data_in[ "TargType"   ]=t_type;
      data_in[ "TargAge"    ]=t_age;
      data_in[ "TargAmount" ]=t_amount;

      Cursor=Cursors.Wait;
      if( p_mode == ProxyMode.Service )
      {
        ProdCalcLoad.Service(this,p_setup,ServiceURL,ServiceTimeout,ServiceGate,ServiceKey,ProdIndex,DataPerson,data_in,data_out,"Find");
      }
      else
      {
        ProdCalcLoad.Invoke(RPath,Profile.GetString("ObjCalc"),Profile,DataPerson,data_in,data_out,"Find");
      }
      Cursor=null;

      DoTrace.Out();
    }


    // COMMAND
    // Calculate values.

    private bool DoValue()
    {
      DoTrace.In();
      DoTrace.Tag("DoValue()");

      // DoComply pulls in the whole chain before it (guidelines, product), so a values run always
      // follows current guideline and compliance results.
      if( (!ValidValue) && DoComply() )
      {
        QuoteDirty=true;

        int trace_indent=DoTrace.indent;
        bool validation=false;

        try
        {
          PullDataIn(false);
        }
        catch(Validation err)
        {
          validation=true;
          DoTrace.Tag("VALIDATION - " + err.Message);
          DoTrace.indent=trace_indent;

          TabMain.SelectedItem=err.WindowTab;
          err.WindowControl.Focus();
          if( err.Message.Length>0 )
          {
            string heading=lang_table["ValidHeading"];
            MyMessageBox.Show(this,err.Message,heading,
              MessageBoxButton.OK,MessageBoxImage.Exclamation,
              GetFontScale(),GetLangElement());
          }

          if(err.WindowControl is Button)
          {
            RoutedEventArgs click_event=
              new RoutedEventArgs(Button.ClickEvent);
            err.WindowControl.RaiseEvent(click_event);
          }
        }

        if( !validation )
        {
          // The debug flag travels with the inputs so the engine can return debug text, which is
          // shown after the run.
          DataIn[ "Debug" ]=DoDebug;

          Cursor=Cursors.Wait;
          if( p_mode == ProxyMode.Service )
          {
            ProdCalcLoad.Service(this,p_setup,ServiceURL,ServiceTimeout,ServiceGate,ServiceKey,ProdIndex,DataPerson,DataIn,DataOut,"Values");
          }
          else
          {
            ProdCalcLoad.Invoke(RPath,Profile.GetString("ObjCalc"),Profile,DataPerson,DataIn,DataOut,"Values");
          }
          Cursor=null;

          // Set before the graph list is rebuilt, so the graph and debug steps below run against a
          // values result that is already marked valid.
          ValidValue=true;

          // Creat array of graph name tags

          string[] name={};

          // The Length check matters because splitting an empty string yields one empty name; with
          // it, an empty GraphList produces no graphs, while "A,B" produces two.
          string graphs=DataOut.GetString("GraphList");
          if( graphs.Length>0 )
          {
            name=graphs.Split(',');
          }

          // Populate array of graphs to be created

          GraphList.Clear();
          // The list is cleared and rebuilt, with one new Graph per name filled by GraphInvoke, in
          // the order the names were given.
          foreach(string text in name)
          {
            Graph graph=new Graph();
            GraphInvoke(text,graph);
            GraphList.Add(graph);
          }

          // Create radio options for graphs to be created

          RadioNameTagList(ControlGraph(),name);

          // Show debug output of the calculation

          if( DoDebug )
          {
            // The modal debug form opens only when debugging is on and the engine returned some
            // text.
            string debug=DataOut.GetString("Debug");
            if( debug.Length>0 )
            {
              FormDebug form=new FormDebug(GetFontScale());
              form.Init.Parent=Init;
              form.FileLoad(debug);
              form.ShowDialog(UIThunk.WindowToForm(this));
            }
          }
        }
      }

      DoTrace.Out();
      return(ValidValue);
    }


    // COMMAND
    // Calculate summary values for benefits.

    private bool DoSummary()
    {
      DoTrace.In();
      DoTrace.Tag("DoSummary()");

      // The summary depends only on DoValue; the ledger is cleared and suspended here and resumed
      // once every cell is written.
      if( (!ValidSummary) && DoValue() )
      {
        LedgerSummary.Reset();
        LedgerSummary.Suspend();
        LedgerSummary.CanScrollV=true;
        LedgerSummary.CanScrollH=true;
        LedgerSummary.HotTracking=true;
        LedgerSummary.TipActive=true;

        float scale=GetFontScale();

        // SUMMARY VALUES

        LedgerSummary.FontName=LedgerSummary.Font.Name;
        // Font sizes scale the ledger's base font: 3x for the title, 2x for the rate lines, 1.5x
        // for the table. A base of 8 at scale 1.0 gives 24, 16 and 12, truncated to int.
        LedgerSummary.FontSize=(int)(LedgerSummary.Font.Size*scale*3f);
        LedgerSummary.FontBold=false;
        LedgerSummary.CellAlignX=1;
        // The title spans all ten ledger columns in the first row.
        LedgerSummary[ 1,1 ]=ProdName + " " + lang_table["LedgerSummaryValues"];
        LedgerSummary.SetSpan(1,1,10,1);

        LedgerSummary.FontName=LedgerSummary.Font.Name;
        LedgerSummary.FontSize=(int)(LedgerSummary.Font.Size*scale*2f);
        LedgerSummary.FontBold=false;
        // The guaranteed rate spans columns 5 to 7, above the guaranteed columns, and the
        // illustrated rate spans columns 8 to 10.
        LedgerSummary[ 5,3 ]=lang_table["LedgerSummaryGuaranteed"]+" - "+
          TextForm.SetPercent(DataOut.GetDecimal("GRate"),3);
        LedgerSummary.SetSpan(5,3,3,1);

        {
          string s="";
          decimal rate=DataOut.GetDecimal("IRate");
          s+=TextForm.SetPercent(rate,3);
          // With a bonus, the illustrated label shows the base rate and then the rate plus
          // BRBRate; for example, 0.04 and 0.005 show the formatted 0.04 followed by the formatted
          // 0.045.
          if( DataOut.GetBoolean("HasBRB") )
          {
            decimal brb=DataOut.GetDecimal("BRBRate");
            s+=" / ";
            s+=TextForm.SetPercent(rate+brb,3);
          }
          LedgerSummary[ 8,3 ]=lang_table["LedgerSummaryIllustrated"]+" - "+s;
        }
        LedgerSummary.SetSpan(8,3,3,1);

        // LEDGER VALUES

        LedgerSummary.FontName=LedgerSummary.Font.Name;
        LedgerSummary.FontSize=(int)(LedgerSummary.Font.Size*scale*1.5f);
        LedgerSummary.FontBold=true;
        // Column headings use two rows, 5 and 6. Rows 2 and 4 are sized to the font size as
        // spacers, and HeadingSize 6 makes the data start at row 7.
        LedgerSummary[  1,6 ]= lang_table[ "LedgerSummaryAge" ];
        LedgerSummary[  2,6 ]= lang_table[ "LedgerSummaryYear" ];
        LedgerSummary[  3,5 ]= lang_table[ "LedgerSummaryAnnual" ];
        LedgerSummary[  3,6 ]= lang_table[ "LedgerSummaryPremium" ];
        LedgerSummary[  4,5 ]= lang_table[ "LedgerSummaryAnnual" ];
        LedgerSummary[  4,6 ]= lang_table[ "LedgerSummaryWithdrawal" ];
        LedgerSummary[  5,5 ]= lang_table[ "LedgerSummaryAccount" ];
        LedgerSummary[  5,6 ]= lang_table[ "LedgerSummaryValue" ];
        LedgerSummary[  6,5 ]= lang_table[ "LedgerSummarySurrender" ];
        LedgerSummary[  6,6 ]= lang_table[ "LedgerSummaryValue" ];
        LedgerSummary[  7,5 ]= lang_table[ "LedgerSummaryDeath" ];
        LedgerSummary[  7,6 ]= lang_table[ "LedgerSummaryBenefit" ];
        LedgerSummary[  8,5 ]= lang_table[ "LedgerSummaryAccount" ];
        LedgerSummary[  8,6 ]= lang_table[ "LedgerSummaryValue" ];
        LedgerSummary[  9,5 ]= lang_table[ "LedgerSummarySurrender" ];
        LedgerSummary[  9,6 ]= lang_table[ "LedgerSummaryValue" ];
        LedgerSummary[ 10,5 ]= lang_table[ "LedgerSummaryDeath" ];
        LedgerSummary[ 10,6 ]= lang_table[ "LedgerSummaryBenefit" ];
        LedgerSummary.YSize(1,LedgerSummary.YAuto(1));
        LedgerSummary.YSize(2,LedgerSummary.FontSize);
        LedgerSummary.YSize(3,LedgerSummary.YAuto(3));
        LedgerSummary.YSize(4,LedgerSummary.FontSize);
        LedgerSummary.YSize(5,LedgerSummary.YAuto(5));
        LedgerSummary.YSize(6,LedgerSummary.YAuto(6));
        LedgerSummary.HeadingSize=6;

        LedgerSummary.FontName=LedgerSummary.Font.Name;
        LedgerSummary.FontSize=(int)(LedgerSummary.Font.Size*scale*1.5f);
        LedgerSummary.FontBold=false;

        // Row r follows the year offset t. With start 35, the first data row is row 7 and shows
        // age 36 and year 1.
        int start=DataOut.GetInt32("AgeStart");
        int stop=DataOut.GetInt32("AgeStop");
        int glapse=DataOut.GetInt32("GLapse");
        int ilapse=DataOut.GetInt32("ILapse");
        for( int i=start; i<stop; i++ )
        {
          int t=i-start;
          int r=LedgerSummary.HeadingSize+1+t;

          LedgerSummary.CellAlignX=1;
          LedgerSummary[  1,r ]=(i+1).ToString();
          LedgerSummary[  2,r ]=(t+1).ToString();

          LedgerSummary.CellAlignX=2;
          LedgerSummary[  3,r ]=TextForm.SetReal(DataOut.GetDecimal("AP",i),0);
          LedgerSummary[  4,r ]=TextForm.SetReal(DataOut.GetDecimal("AW",i),0);
          // Guaranteed columns are filled only when glapse is -1 or not yet passed; after the
          // guaranteed lapse age those cells stay blank.
          if( (glapse==-1) || (glapse>=i) )
          {
            LedgerSummary[  5,r ]=TextForm.SetReal(DataOut.GetDecimal("GAV",i),0);
            LedgerSummary[  6,r ]=TextForm.SetReal(DataOut.GetDecimal("GSV",i),0);
            LedgerSummary[  7,r ]=TextForm.SetReal(DataOut.GetDecimal("GDB",i),0);
          }
          LedgerSummary[  8,r ]=TextForm.SetReal(DataOut.GetDecimal("IAV",i),0);
          LedgerSummary[  9,r ]=TextForm.SetReal(DataOut.GetDecimal("ISV",i),0);
          LedgerSummary[ 10,r ]=TextForm.SetReal(DataOut.GetDecimal("IDB",i),0);

          // Every fifth year gets half a line of extra height, which groups the rows in fives.
          if( (t+1)%5==0 )
          {
            LedgerSummary.YSize(r,LedgerSummary.YAuto(r)+LedgerSummary.FontSize/2);
          }
          else
          {
            LedgerSummary.YSize(r,LedgerSummary.YAuto(r));
          }

          // The table ends with the illustrated lapse age, even if stop is later.
          if( i==ilapse )
          {
            break;
          }
        }

        // Column widths are scaled with the font: 30 units for age and year and 80 for each money
        // column.
        LedgerSummary.XSize(1,(int)(30f*scale));
        LedgerSummary.XSize(2,(int)(30f*scale));
        LedgerSummary.XSize(3,(int)(80f*scale));
        LedgerSummary.XSize(4,(int)(80f*scale));
        LedgerSummary.XSize(5,(int)(80f*scale));
        LedgerSummary.XSize(6,(int)(80f*scale));
        LedgerSummary.XSize(7,(int)(80f*scale));
        LedgerSummary.XSize(8,(int)(80f*scale));
        LedgerSummary.XSize(9,(int)(80f*scale));
        LedgerSummary.XSize(10,(int)(80f*scale));

        LedgerSummary.Resume();

        ValidSummary=true;
      }

      DoTrace.Out();
      return(ValidSummary);
    }


    // COMMAND
    // Calculate values for a specific graph.

    private bool DoGraphMake()
    {
      DoTrace.In();
      DoTrace.Tag("DoGraphMake()");

      // Graphs depend on values, not on the summary, so a graph can be made without building the
      // ledger.
      if( (!ValidGraphMake) && DoValue() )
      {

        // Identify graph to be created

        string name=RadioNameTagGet(ControlGraph());
        // With no graph selected, ValidGraphMake stays false, and DoGraphShow therefore displays
        // nothing.
        if( name.Length > 0 )
        {

          // Locate the pre-existing graph

          bool found=false;

          foreach(Graph graph in GraphList)
          {
            // Names are matched without regard to case, and the first match in GraphList wins.
            if( string.Compare(name,graph.Name,true)==0 )
            {
              TheGraph=graph;
              found=true;
              break;
            }
          }

          // Create a new graph if it does not exist

          if( !found )
          {
            // A name that is not in the list gets an empty Graph, so TheGraph is never left
            // holding a stale graph.
            TheGraph=new Graph();
          }

          // Show a description of the graph

          TextGraphDescription.Text=TheGraph.Description;

          ValidGraphMake=true;

        }
      }

      DoTrace.Out();
      return(ValidGraphMake);
    }


    // COMMAND
    // Display a graph.

    private bool DoGraphShow()
    {
      DoTrace.In();
      DoTrace.Tag("DoGraphShow()");

      // Display follows DoGraphMake, so a changed graph selection rebuilds TheGraph before it is
      // drawn.
      if( (!ValidGraphShow) && DoGraphMake() )
      {
        GraphDisplay();

        ValidGraphShow=true;
      }

      DoTrace.Out();
      return(ValidGraphShow);
    }


    // COMMAND
    // Create JPEG preview of output.

    private bool DoOutput()
    {
      DoTrace.In();
      DoTrace.Tag("DoOutput()");

      // Output needs current values, and it also requires agent and client names, which are
      // checked below before any print option is read.
      if( (!ValidOutput) && DoValue() )
      {
        QuoteDirty=true;

        int trace_indent=DoTrace.indent;
        bool validation=false;

        try
        {
          // Each missing name throws a Validation that names the first-name text box, which is
          // where the user is sent.
          if( DataPerson.GetString("AgentName").Length == 0 )
          {
            throw new Validation(lang_table["ValidAgentName"],TextAgentNameFirst);
          }
          if( DataPerson.GetString("ClientName").Length == 0 )
          {
            throw new Validation(lang_table["ValidClientName"],TextClientNameFirst);
          }
          PullDataOptPrint(false);
        }
        catch(Validation err)
        {
          validation=true;
          DoTrace.Tag("VALIDATION - " + err.Message);
          DoTrace.indent=trace_indent;

          TabMain.SelectedItem=err.WindowTab;
          err.WindowControl.Focus();
          if( err.Message.Length>0 )
          {
            string heading=lang_table["ValidHeading"];
            MyMessageBox.Show(this,err.Message,heading,
              MessageBoxButton.OK,MessageBoxImage.Exclamation,
              GetFontScale(),GetLangElement());
          }

          if(err.WindowControl is Button)
          {
            RoutedEventArgs click_event=
              new RoutedEventArgs(Button.ClickEvent);
            err.WindowControl.RaiseEvent(click_event);
          }
        }

        if( !validation )
        {
          TheCanvas.Reset();

          bool print_valid=false;
          // Printing runs only if some option whose key starts with Page equals 1. Otherwise the
          // canvas stays empty, but the preview data is still pulled and the output is marked
          // valid.
          string[] option=DataOptPrint.ListValue();
          foreach(string index in option)
          {
            if( index.StartsWith("Page") )
            {
              if( DataOptPrint.GetInt32(index) == 1 )
              {
                print_valid=true;
                break;
              }
            }
          }
          if( print_valid )
          {
            Cursor=Cursors.Wait;
            if( p_mode == ProxyMode.Service )
            {
              ProdPrintLoad.Service(this,p_setup,ServiceURL,ServiceTimeout,ServiceGate,ServiceKey,ProdIndex,"JPEG",DataPerson,DataIn,DataOut,DataOptPrint,TheCanvas);
            }
            else
            {
              ProdPrintLoad.Invoke(RPath,Profile.GetString("ObjPrint"),Profile,DataPerson,DataIn,DataOut,DataOptPrint,TheCanvas);
            }
            Cursor=null;
          }

          PullDataPreview(false);

          ValidOutput=true;
        }
      }

      DoTrace.Out();
      return(ValidOutput);
    }


    // COMMAND
    // Create JPEG preview of output.

    private bool DoPreview()
    {
      DoTrace.In();
      DoTrace.Tag("DoPreview()");

      if( (!ValidPreview) && DoOutput() )
      {
        // The drawing resolution comes from PreviewOutput for the canvas's widest page, and it is
        // set on the canvas before rendering.
        int resolution=PreviewOutput.PixelPerInch(TheCanvas.PageMaxWidth/1440.0M);
        TheCanvas.DrawResolution=resolution;

        Cursor=Cursors.Wait;
        TheCanvas.ToPreview(PreviewOutput);
        Cursor=null;

        ValidPreview=true;
      }

      DoTrace.Out();
      return(ValidPreview);
    }


    // SUPPORT ROUTINES

    // COMMAND
    // Reset verification

    private void NoCompany()
    {
      // Each No method clears its own flag and then calls the next one only if that flag was set,
      // so the cascade stops at the first step already invalid. This holds because a step can only
      // be valid when the step before it is.
      QuoteDirty=true;

      if( ValidCompany )
      {
        ValidCompany=false;
        NoProduct();
      }
    }

    private void NoProduct()
    {
      QuoteDirty=true;

      if( ValidProduct )
      {
        ValidProduct=false;
        NoGuide();
      }
    }

    private void NoGuide()
    {
      QuoteDirty=true;

      if( ValidGuide )
      {
        ValidGuide=false;
        NoComply();
      }
    }

    private void NoComply()
    {
      QuoteDirty=true;

      if( ValidComply )
      {
        ValidComply=false;
        NoValue();
      }
    }

    /// <summary>
    /// Values fan out to three dependants: the summary, the graph and the output, each cleared on
    /// its own.
    /// </summary>
    private void NoValue()
    {
      QuoteDirty=true;

      if( ValidValue )
      {
        ValidValue=false;
        NoSummary();
        NoGraphMake();
        NoOutput();
      }
    }

    /// <summary>
    /// Unlike most No methods, this one leaves QuoteDirty unchanged; it only empties the ledger.
    /// </summary>
    private void NoSummary()
    {
      if( ValidSummary )
      {
        ValidSummary=false;
        LedgerSummary.Reset();
      }
    }

    private void NoGraphMake()
    {
      QuoteDirty=true;

      if( ValidGraphMake )
      {
        ValidGraphMake=false;
        // TheGraph is replaced with an empty Graph, and the displayed graph is then disposed
        // through NoGraphShow.
        TheGraph=new Graph();
        NoGraphShow();
      }
    }

    private void NoGraphShow()
    {
      if( ValidGraphShow )
      {
        ValidGraphShow=false;
        GraphDispose();
      }
    }

    private void NoOutput()
    {
      QuoteDirty=true;

      if( ValidOutput )
      {
        ValidOutput=false;
        // The canvas is cleared before the preview is reset, so both the print result and its
        // image go stale together.
        TheCanvas.Reset(string.Empty);
        NoPreview();
      }
    }

    private void NoPreview()
    {
      if( ValidPreview )
      {
        ValidPreview=false;
        PreviewOutput.Reset();
      }
    }

    /// <summary>
    /// Only traces; it is called from DoGuide before a guideline calculation.
    /// </summary>
    private void GuidelineHide()
    {
      DoTrace.In();
      DoTrace.Tag("GuidelineHide()");

      DoTrace.Out();
    }

  } // END - public partial class ULWindow
} // END - namespace ULWindow
