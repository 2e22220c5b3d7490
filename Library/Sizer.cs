/*
 * Scales a form's controls and fonts so the layout keeps its proportions as the form is resized.
 * Reset records a home layout: the form's sizes and font, plus one ControlItem per control found
 * by walking the control tree. While Enable is true, each Resize event computes a grow rate as the
 * form's size relative to its home size. Update then applies that rate to every recorded control's
 * font and bounds, always measured from the home values so repeated resizes do not compound.
 * FontList lets controls share Font objects within one Update.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

namespace Library
{
   public class Sizer
   {
      // extraction
         private Form TheForm;
         /// <summary>
         /// Home sizes of the form as captured by Reset; all scaling is relative to these.
         /// </summary>
         private int XMin;
         private int YMin;
         private int XSize;
         private int YSize;
         private int XClient;
         private int YClient;
         /// <summary>
         /// Home font of the form; Update multiplies FSize by the rate.
         /// </summary>
         public string FName;
         public float  FSize;
         public FontStyle FStyle;
         /// <summary>
         /// Rate last applied by Update; 1 means the home layout.
         /// </summary>
         private float MyGrowRate;
         /// <summary>
         /// One ControlItem per tracked control, parents added before their children.
         /// </summary>
         private ArrayList ControlList;
         /// <summary>
         /// When false, Resize events are ignored.
         /// </summary>
         private bool MyEnable;
         
      // installation
         public Sizer(Form the_form)
         {
            TheForm=the_form;
            // The handler is attached before Reset, but Reset leaves scaling off until Enable is
            // set.
            TheForm.Resize+=new EventHandler(Resize);
            ControlList=new ArrayList();
            Reset();
         }
        
      // properties
         public Size HomeMin
         {
            get{return new Size(XMin,YMin);}
         }

         public Size HomeSize
         {
            get{return new Size(XSize,YSize);}
         }

         public Size HomeClient
         {
            get{return new Size(XClient,YClient);}
         }

         public float GrowRate
         {
            get{return MyGrowRate;}
         }
         
         public bool Enable
         {
            get{return MyEnable;}
            set
            {
               MyEnable=value;
               // Turning scaling on applies the current form size at once rather than waiting for
               // the next resize.
               if(MyEnable)Change();
            }
         }

      // operations
        public void Reset()
        {
           // Takes the current form state as the new home layout and rebuilds the list from
           // scratch.
           XMin=TheForm.MinimumSize.Width;
           YMin=TheForm.MinimumSize.Height;
           XSize=TheForm.Size.Width;
           YSize=TheForm.Size.Height;
           XClient=TheForm.ClientSize.Width;
           YClient=TheForm.ClientSize.Height;
           FName=TheForm.Font.Name;
           FSize=TheForm.Font.SizeInPoints;
           FStyle=TheForm.Font.Style;
           MyGrowRate=1;
           ControlList.Clear();
           int i;
           int n=TheForm.Controls.Count;
           // Append recurses, so nested controls are recorded too.
           for(i=0;i<n;i++)Append(TheForm.Controls[i]);
           MyEnable=false;
        }
        
        public void Reset(Control the_control)
        {
           // The same filters as Append, so only controls that could have been recorded are
           // searched for; the match gets its current layout as its new home.
           if(!object.ReferenceEquals(the_control.TopLevelControl,TheForm))return;
           if(the_control is Splitter)return;
           if(the_control is HScrollBar)return;
           if(the_control is VScrollBar)return;
           foreach(ControlItem C in ControlList)
           {
              if(object.ReferenceEquals(C.TheControl,the_control))
              {
                 C.Reset();
                 break;
              }
           }
        }
        
        public void Remove(Control the_control)
        {
           if(!object.ReferenceEquals(the_control.TopLevelControl,TheForm))return;
           if(the_control is Splitter)return;
           if(the_control is HScrollBar)return;
           if(the_control is VScrollBar)return;
           foreach(ControlItem C in ControlList)
           {
              if(object.ReferenceEquals(C.TheControl,the_control))
              {
              	 int i;
                 int n=the_control.Controls.Count;
                 // Children go first, so no item stays behind for a control inside a removed one.
                 for(i=0;i<n;i++)Remove(the_control.Controls[i]);
                 ControlList.Remove(C);
                 break;
              }
           }
        }
        
        public void Append(Control the_control)
        {
           if(!object.ReferenceEquals(the_control.TopLevelControl,TheForm))return;
           if(the_control is Splitter)return;
           if(the_control is HScrollBar)return;
           if(the_control is VScrollBar)return;
           ControlItem C=new ControlItem(the_control);
           ControlList.Add(C);
           if(MyGrowRate!=1)
           {
              // A control added after scaling starts from its own current layout as home, then is
              // brought straight to the active rate. No FontList is given here, so it gets its own
              // new Font. An inherited font is already scaled, so its home size is taken back to
              // the unscaled one first.
              if(object.ReferenceEquals(the_control.Font,the_control.Parent.Font))
                 C.FSize/=MyGrowRate;
              C.Refont(MyGrowRate,null);
              C.Resize(MyGrowRate);
           }
           int i;
           int n=the_control.Controls.Count;
           // Children are appended after their parent, so Update resizes a parent before its
           // children and their anchor math sees the parent's new client size.
           for(i=0;i<n;i++)Append(the_control.Controls[i]);
        }
        
        public void Update(float grow_rate)
        {
           // A fresh FontList per call, so controls asking for the same name, size and style in
           // this update share one Font.
           FontList F=new FontList();
           float fs=FSize*grow_rate;
           TheForm.Font=F.Find(FName,fs,FStyle);
           int n=ControlList.Count;
           int i;
           for(i=0;i<n;i++)
           {
              ControlItem C=(ControlItem)ControlList[i];
              // Skips items whose control has been moved off this form since it was recorded.
              if(!object.ReferenceEquals(C.TheControl.TopLevelControl,TheForm))
                 continue;
              
              C.Refont(grow_rate,F);
              C.Resize(grow_rate);
           }
           // Stored only after all controls are updated; Change compares against it to skip repeat
           // work.
           MyGrowRate=grow_rate;
        }
        
        private void Change()
        {
           int x=TheForm.Width;
           int y=TheForm.Height;
           // Fits the largest box with the home aspect ratio into the form. Example: home 400x300
           // and form 800x450 gives 450*400/300=600, so x becomes 600 and the rate is 450/300=1.5.
           if(x>(y*XSize)/YSize)x=(y*XSize)/YSize;
           else y=(x*YSize)/XSize;
           
           // Because the box keeps the home ratio, the height ratio equals the width ratio.
           float gr=(float)y/(float)YSize;
           if(MyGrowRate!=gr)Update(gr);
        }
        
        public void FormMin(float grow_rate)
        {
           // Scales the home minimum size; the caller chooses when to apply this.
           int x=(int)(XMin*grow_rate);
           int y=(int)(YMin*grow_rate);
           TheForm.MinimumSize=new Size(x,y);
        }
        
        public void FormSize(float grow_rate)
        {
           // Sets the client area, not the outer size, to the scaled home client size.
           int x=(int)(XClient*grow_rate);
           int y=(int)(YClient*grow_rate);
           TheForm.ClientSize=new Size(x,y);
        }
        
     // events
        private void Resize(object sender, EventArgs e)
        {
           // Every form resize, including those caused by FormSize, goes through Change when
           // enabled.
           if(MyEnable)Change();
        }
        
     // protected
        protected class FontList
        {
           private ArrayList Fonts;

           public FontList()
           {
              Fonts=new ArrayList();
           }
           
           public Font Find(string font_name,float font_size,FontStyle font_style)
           {
              // Linear search: name compared case-insensitively, size and style exactly. A miss
              // adds a new point-sized Font, so the next call with the same request returns that
              // object.
              int n=-1;
              int N=Fonts.Count;
              for(int i=0;i<N;i++)
              {
                 Font f=(Font)Fonts[i];
                 if(
                    (string.Compare(f.Name,font_name,true)==0)&&
                    (f.Size==font_size)&&
                    (f.Style==font_style))
                 {
                    n=i;
                    break;
                 }
              }
              if(n==-1)
              {
                 n=Fonts.Count;
                 Fonts.Add(new Font(font_name,font_size,font_style,GraphicsUnit.Point));
              }
              return (Font)Fonts[n];
           }
        }        
        
        protected class ControlItem
        {
           public Control TheControl;
          
           public int XSize;
           public int YSize;
           public int ELeft;  // Space to left edge
           public int ERight; // Space to right edge
           public int ETop;   // Space to top edge
           public int EBottom;// Space to bottom edge
           public string FName;
           public float  FSize;
           public FontStyle FStyle;
           
           public ControlItem(Control the_control)
           {
              TheControl=the_control;
              Reset();
           }

           /// <summary>
           /// Home geometry is stored as the control's size plus its gap to each edge of the
           /// parent's client area.
           /// </summary>
           public void Reset()
           {
              XSize=TheControl.Width;
              YSize=TheControl.Height;
              ELeft=TheControl.Left;
              // Requires a parent; the right and bottom gaps depend on its client size at this
              // moment.
              Size cs=TheControl.Parent.ClientSize;
              ERight  =cs.Width -XSize-ELeft;
              ETop    =TheControl.Top;
              EBottom =cs.Height-YSize-ETop;
              FName=TheControl.Font.Name;
              FSize=TheControl.Font.SizeInPoints;
              FStyle=TheControl.Font.Style;
           }
           
           public void Refont(float grow_rate,FontList the_fonts)
           {
              float fs=FSize*grow_rate;
              // Without a shared list, each call creates a new Font.
              if(the_fonts==null)
              {
                 TheControl.Font=new Font(FName,fs,FStyle,GraphicsUnit.Point);
              }
              else
              {
                 TheControl.Font=the_fonts.Find(FName,fs,FStyle);
              }
           }
           
           public void Resize(float grow_rate)
           {
              // Docked controls are left to their parent's docking layout.
              if(TheControl.Dock==DockStyle.None)
              {
                 int w=(int)(XSize*grow_rate);
                 int h=(int)(YSize*grow_rate);
                 int L=(int)(ELeft*grow_rate);
                 int R=(int)(ERight*grow_rate);
                 int T=(int)(ETop*grow_rate);
                 int B=(int)(EBottom*grow_rate);

                 // Horizontal placement follows the Left and Right anchor bits; the vertical
                 // switch below does the same with Top and Bottom.
                 AnchorStyles ads
                    =TheControl.Anchor
                    &(AnchorStyles.Left|AnchorStyles.Right);
                 int nx;
                 switch(ads)
                 {
                   case AnchorStyles.Left:
                    nx=L;
                    break;
                    
                   case AnchorStyles.Right:
                    // Keeps the scaled right gap against the parent's current width.
                    nx=TheControl.Parent.ClientSize.Width-R-w;
                    break;
                    
                   case AnchorStyles.Left | AnchorStyles.Right:
                    nx=L;
                    // Stretches between both scaled gaps. Example: gaps 10 and 20, rate 1.5,
                    // parent width 300 gives left 15 and width 300-30-15=255.
                    w=TheControl.Parent.ClientSize.Width-R-L;
                    break;
                    
                   default:
                    // With neither anchor, the control keeps its current center and takes the
                    // scaled width.
                    nx=TheControl.Left+TheControl.Width/2-w/2;
                    break;
                 }
                 
                 ads=TheControl.Anchor
                    &(AnchorStyles.Top|AnchorStyles.Bottom);
                 int ny;
                 switch(ads)
                 {
                   case AnchorStyles.Top:
                    ny=T;
                    break;
                    
                   case AnchorStyles.Bottom:
                    ny=TheControl.Parent.ClientSize.Height-B-h;
                    break;
                    
                   case AnchorStyles.Top | AnchorStyles.Bottom:
                    ny=T;
                    h=TheControl.Parent.ClientSize.Height-B-T;
                    break;
                    
                   default:
                    ny=TheControl.Top+TheControl.Height/2-h/2;
                    break;
                 }
                 
                 // Position and size are applied in one call.
                 TheControl.SetBounds(nx,ny,w,h);
              }
           }
        }
   }
}
