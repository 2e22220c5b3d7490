using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace Library
{
	/// <summary>
	/// This class provides a chart of named series over a run of integer columns (ages), drawn
	/// with PlotGraph: DataAdd adds a series (style 1 line, 2 area, 3 bar) over columns
	/// xFrom..xTo, SetValue fills it, AutoColumn and AutoRow fit the axes to the data, and
	/// Draw(w,h) gives the picture. The title is centred on TitleX with its top at TitleY, the
	/// legend block has its top-right corner at LegendX, LegendY (fractions of the picture);
	/// Layout holds those four as text. FileOut and FileIn save and restore the whole graph.
	/// </summary>
	public class Graph
	{
		public const int StyleLine = 1;
		public const int StyleArea = 2;
		public const int StyleBar = 3;

		public string Name;
		public string Description;
		public float TitleX;
		public float TitleY;
		public float LegendX;
		public float LegendY;
		public Color ColorOfMask;
		public Color ColorOfLabel;
		public Color ColorOfLegend;
		public Color ColorOfTitle;
		public Color ColorOfBase;

		/// <summary>
		/// Where the title and the legend were last drawn, in chart units (for the viewer)
		/// </summary>
		public RectangleF TitleArea;
		public RectangleF LegendArea;

		private Color BackFrom;
		private Color BackTo;
		private string[] Title;
		private float TitleSize;
		private ArrayList Series;
		private int ColumnFrom;
		private int ColumnTo;
		private int ColumnStep;
		private double RowMax;
		private double RowStep;

		private const float LabelSize = 0.04F;
		private const float LegendSize = 0.03F;
		private const float LineWide = 0.01F;

		private class GraphSeries
		{
			public string Name;
			public int From;
			public int To;
			public Color TheColor;
			public int Style;
			public double[] Values;
		}

		public Graph()
		{
			Reset();
			return;
		}

		/// <summary>
		/// Empties the graph and sets the default (screen) colours
		/// </summary>
		public void Reset()
		{
			Name = String.Empty;
			Description = String.Empty;
			TitleX = 0.5F;
			TitleY = 0.05F;
			LegendX = 0.8F;
			LegendY = 0.1F;
			ColorOfMask = Color.Empty;
			ColorOfLabel = Color.White;
			ColorOfLegend = Color.White;
			ColorOfTitle = Color.White;
			ColorOfBase = Color.Gray;
			BackFrom = Color.Black;
			BackTo = Color.Black;
			Title = new string[0];
			TitleSize = 0.05F;
			Series = new ArrayList();
			ColumnFrom = 0;
			ColumnTo = 0;
			ColumnStep = 1;
			RowMax = 1.0;
			RowStep = 1.0;
			TitleArea = RectangleF.Empty;
			LegendArea = RectangleF.Empty;
			return;
		}

		/// <summary>
		/// "TitleX,TitleY,LegendX,LegendY"; text that does not hold four numbers changes nothing
		/// </summary>
		public string Layout
		{
			get
			{
				return String.Join(",",new string[]
					{
						TitleX.ToString("R",CultureInfo.InvariantCulture),
						TitleY.ToString("R",CultureInfo.InvariantCulture),
						LegendX.ToString("R",CultureInfo.InvariantCulture),
						LegendY.ToString("R",CultureInfo.InvariantCulture)
					});
			}
			set
			{
				string[] part = (value == null) ? new string[0] : value.Split(',');
				if (part.Length != 4)
					return;
				float[] f = new float[4];
				for (int i=0; i<4; i++)
				{
					if (!float.TryParse(part[i].Trim(),NumberStyles.Float,CultureInfo.InvariantCulture,out f[i]))
						return;
				}
				TitleX = f[0];
				TitleY = f[1];
				LegendX = f[2];
				LegendY = f[3];
			}
		}

		/// <summary>
		/// Fills the backdrop from the first colour at the top to the second at the bottom
		/// </summary>
		public void BackdropFade(Color color_top,Color color_bottom)
		{
			BackFrom = color_top;
			BackTo = color_bottom;
			return;
		}

		/// <summary>
		/// Sets the title lines and their font size (a fraction of the picture height)
		/// </summary>
		public void TitleText(string[] lines,float size)
		{
			Title = (string[])lines.Clone();
			TitleSize = size;
			return;
		}

		/// <summary>
		/// Adds an empty series over the columns x_from..x_to
		/// </summary>
		public void DataAdd(string series,int x_from,int x_to,Color the_color,int style)
		{
			GraphSeries s = new GraphSeries();
			s.Name = series;
			s.From = x_from;
			s.To = Math.Max(x_from,x_to);
			s.TheColor = the_color;
			s.Style = style;
			s.Values = new double[s.To-s.From+1];
			for (int i=0; i<s.Values.Length; i++)
				s.Values[i] = Double.NaN;
			Series.Add(s);
			return;
		}

		/// <summary>
		/// Sets the value of the named series at column x
		/// </summary>
		public void SetValue(string series,int x,double value)
		{
			GraphSeries s = Find(series);
			if (s == null)
				throw new Exception("Graph.SetValue - Series \""+series+"\" not found");
			if ((x < s.From) || (x > s.To))
				throw new Exception("Graph.SetValue - Column "+x.ToString()+" is outside series \""+series+"\"");
			s.Values[x-s.From] = value;
			return;
		}

		private GraphSeries Find(string series)
		{
			foreach (GraphSeries s in Series)
			{
				if (s.Name == series)
					return s;
			}
			return null;
		}

		/// <summary>
		/// Fits the columns to the series and labels about ten of them
		/// </summary>
		public void AutoColumn()
		{
			if (Series.Count == 0)
			{
				ColumnFrom = 0;
				ColumnTo = 0;
				ColumnStep = 1;
				return;
			}
			ColumnFrom = Int32.MaxValue;
			ColumnTo = Int32.MinValue;
			foreach (GraphSeries s in Series)
			{
				ColumnFrom = Math.Min(ColumnFrom,s.From);
				ColumnTo = Math.Max(ColumnTo,s.To);
			}
			ColumnStep = (int)Math.Max(1.0,NiceStep((ColumnTo-ColumnFrom+1)/10.0));
			return;
		}

		/// <summary>
		/// Fits the rows (from zero) to the largest value and labels about five of them
		/// </summary>
		public void AutoRow()
		{
			double max = 0.0;
			foreach (GraphSeries s in Series)
			{
				foreach (double v in s.Values)
				{
					if (!Double.IsNaN(v) && (v > max))
						max = v;
				}
			}
			if (max <= 0.0)
			{
				RowMax = 1.0;
				RowStep = 1.0;
				return;
			}
			RowStep = NiceStep(max/5.0);
			RowMax = Math.Ceiling(max/RowStep)*RowStep;
			return;
		}

		/// <summary>
		/// The smallest of 1, 2, 5 times a power of ten that is at least the given step
		/// </summary>
		private static double NiceStep(double raw)
		{
			if (raw <= 0.0)
				return 1.0;
			double mag = Math.Pow(10.0,Math.Floor(Math.Log10(raw)));
			double norm = raw/mag;
			if (norm <= 1.0)
				return mag;
			if (norm <= 2.0)
				return 2.0*mag;
			if (norm <= 5.0)
				return 5.0*mag;
			return 10.0*mag;
		}

		/// <summary>
		/// Draws the graph into a new picture of the given size
		/// </summary>
		public Bitmap Draw(int w,int h)
		{
			Bitmap picture = new Bitmap(Math.Max(1,w),Math.Max(1,h));
			using (Graphics g = Graphics.FromImage(picture))
			{
				g.Clear((ColorOfMask.A != 0) ? ColorOfMask : BackFrom);
				Chart(w,h).Draw(g);
			}
			return picture;
		}

		/// <summary>
		/// Builds the chart items of the picture with PlotGraph
		/// </summary>
		private ChartList Chart(int w,int h)
		{
			ChartList chart = new ChartList(w,h);

			PlotGraph.Backdrop(chart,BackFrom);
			((ChartPath)chart.List[chart.List.Count-1]).Fade = BackTo;

			int count = ColumnTo-ColumnFrom+1;

			//rows: grid and axis in the base colour, labels in the label colour
			PlotList rows = new PlotList();
			rows.TheColor = ColorOfBase;
			rows.FSize = LabelSize;
			for (int i=0; (i*RowStep) <= RowMax*1.000001; i++)
			{
				double v = i*RowStep;
				rows.Add(new PlotData((float)(v/RowMax),v.ToString("#,##0",CultureInfo.InvariantCulture)));
			}
			int first = chart.List.Count;
			PlotGraph.YAxis(chart,rows);
			LabelColor(chart,first,ColorOfLabel);

			//series: fills from the last added to the first, so the first stands in front,
			//then the lines over them in order
			for (int i=Series.Count-1; i>=0; i--)
			{
				GraphSeries s = (GraphSeries)Series[i];
				if (s.Style != StyleLine)
					Plot(chart,s,count);
			}
			foreach (GraphSeries s in Series)
			{
				if (s.Style == StyleLine)
					Plot(chart,s,count);
			}

			//columns
			PlotList cols = new PlotList();
			cols.TheColor = ColorOfBase;
			cols.FSize = LabelSize;
			for (int i=0; i<count; i++)
			{
				int x = ColumnFrom+i;
				cols.Add(((x % ColumnStep) == 0) ? new PlotData(x.ToString()) : new PlotData());
			}
			first = chart.List.Count;
			PlotGraph.XAxis(chart,cols);
			LabelColor(chart,first,ColorOfLabel);

			//title lines, centred on TitleX from TitleY down
			TitleArea = RectangleF.Empty;
			float fy = TitleY;
			foreach (string line in Title)
			{
				ChartText text = new ChartText();
				text.TheColor = ColorOfTitle;
				text.FSize = TitleSize;
				text.FStyle = FontStyle.Bold;
				text.Text = line;
				text.ThePoint = new PointF(TitleX,fy);
				text.XAlign = ChartXAlign.Center;
				chart.Add(text);
				RectangleF rect = text.GetRect(chart);
				TitleArea = TitleArea.IsEmpty ? rect : RectangleF.Union(TitleArea,rect);
				fy += TitleSize*1.2F;
			}

			//legend block, its top-right corner at LegendX, LegendY
			LegendArea = RectangleF.Empty;
			float text_w = 0.0F;
			foreach (GraphSeries s in Series)
				text_w = Math.Max(text_w,chart.Measure("Microsoft Sans Serif",FontStyle.Regular,LegendSize,s.Name).Width);
			for (int i=0; i<Series.Count; i++)
			{
				GraphSeries s = (GraphSeries)Series[i];
				PlotList plot = new PlotList();
				plot.TheColor = s.TheColor;
				plot.FSize = LegendSize;
				PointF p = new PointF(LegendX-text_w,LegendY+i*LegendSize*1.3F);
				PlotGraph.Legend(chart,plot,s.Name,ColorOfLegend,p);
				RectangleF rect = new RectangleF(p.X-LegendSize/chart.Ratio,p.Y,text_w+LegendSize/chart.Ratio,LegendSize*1.3F);
				LegendArea = LegendArea.IsEmpty ? rect : RectangleF.Union(LegendArea,rect);
			}

			return chart;
		}

		/// <summary>
		/// Plots one series as a line, area or bar over all columns; columns without a value are gaps
		/// </summary>
		private void Plot(ChartList chart,GraphSeries s,int count)
		{
			PlotList plot = new PlotList();
			plot.TheColor = s.TheColor;
			plot.FSize = LabelSize;
			for (int i=0; i<count; i++)
			{
				int x = ColumnFrom+i;
				double v = ((x >= s.From) && (x <= s.To)) ? s.Values[x-s.From] : Double.NaN;
				if (Double.IsNaN(v))
					plot.Add(new PlotData());
				else
					plot.Add(new PlotData(0.0F,(float)Math.Max(0.0,Math.Min(1.0,v/RowMax))));
			}
			switch (s.Style)
			{
				case StyleLine:
					PlotGraph.Line(chart,plot,LineWide);
					break;
				case StyleBar:
					PlotGraph.Bar(chart,plot);
					break;
				default:
					PlotGraph.Area(chart,plot);
					break;
			}
			return;
		}

		private static void LabelColor(ChartList chart,int first,Color the_color)
		{
			for (int i=first; i<chart.List.Count; i++)
			{
				if (chart.List[i] is ChartText)
					((ChartText)chart.List[i]).TheColor = the_color;
			}
			return;
		}

		/// <summary>
		/// Saves the graph to a file (markup of a Packet under the root "Graph")
		/// </summary>
		public void FileOut(string path)
		{
			Packet p = new Packet();
			p["Name"] = Name;
			p["Description"] = Description;
			p["Layout"] = Layout;
			p["ColorOfMask"] = ColorOfMask.ToArgb();
			p["ColorOfLabel"] = ColorOfLabel.ToArgb();
			p["ColorOfLegend"] = ColorOfLegend.ToArgb();
			p["ColorOfTitle"] = ColorOfTitle.ToArgb();
			p["ColorOfBase"] = ColorOfBase.ToArgb();
			p["BackFrom"] = BackFrom.ToArgb();
			p["BackTo"] = BackTo.ToArgb();
			p["TitleSize"] = TitleSize.ToString("R",CultureInfo.InvariantCulture);
			for (int i=0; i<Title.Length; i++)
				p["Title",i] = Title[i];
			p["ColumnFrom"] = ColumnFrom;
			p["ColumnTo"] = ColumnTo;
			p["ColumnStep"] = ColumnStep;
			p["RowMax"] = RowMax.ToString("R",CultureInfo.InvariantCulture);
			p["RowStep"] = RowStep.ToString("R",CultureInfo.InvariantCulture);
			for (int i=0; i<Series.Count; i++)
			{
				GraphSeries s = (GraphSeries)Series[i];
				Packet q = new Packet();
				q["Name"] = s.Name;
				q["From"] = s.From;
				q["To"] = s.To;
				q["Color"] = s.TheColor.ToArgb();
				q["Style"] = s.Style;
				for (int j=0; j<s.Values.Length; j++)
					q["Value",j] = s.Values[j].ToString("R",CultureInfo.InvariantCulture);
				p["Series",i] = q;
			}
			TextFile.Write(path,"<Graph>"+p.MarkupOut(false)+"</Graph>\r\n");
			return;
		}

		/// <summary>
		/// Restores a graph saved by FileOut
		/// </summary>
		public void FileIn(string path)
		{
			Packet p = new Packet();
			p.MarkupIn(TextFile.Read(path),"Graph");
			Reset();
			Name = p.GetString("Name");
			Description = p.GetString("Description");
			Layout = p.GetString("Layout");
			ColorOfMask = Color.FromArgb(p.GetInt32("ColorOfMask"));
			ColorOfLabel = Color.FromArgb(p.GetInt32("ColorOfLabel"));
			ColorOfLegend = Color.FromArgb(p.GetInt32("ColorOfLegend"));
			ColorOfTitle = Color.FromArgb(p.GetInt32("ColorOfTitle"));
			ColorOfBase = Color.FromArgb(p.GetInt32("ColorOfBase"));
			BackFrom = Color.FromArgb(p.GetInt32("BackFrom"));
			BackTo = Color.FromArgb(p.GetInt32("BackTo"));
			TitleSize = Single.Parse(p.GetString("TitleSize"),CultureInfo.InvariantCulture);
			Title = new string[p.SizeArray("Title")];
			for (int i=0; i<Title.Length; i++)
				Title[i] = MyConvert.ToString(p["Title",i]);
			ColumnFrom = p.GetInt32("ColumnFrom");
			ColumnTo = p.GetInt32("ColumnTo");
			ColumnStep = p.GetInt32("ColumnStep");
			RowMax = Double.Parse(p.GetString("RowMax"),CultureInfo.InvariantCulture);
			RowStep = Double.Parse(p.GetString("RowStep"),CultureInfo.InvariantCulture);
			int n = p.SizeArray("Series");
			for (int i=0; i<n; i++)
			{
				Packet q = p.GetPacket("Series",i);
				DataAdd(q.GetString("Name"),q.GetInt32("From"),q.GetInt32("To"),
					Color.FromArgb(q.GetInt32("Color")),q.GetInt32("Style"));
				GraphSeries s = (GraphSeries)Series[i];
				for (int j=0; j<s.Values.Length; j++)
					s.Values[j] = Double.Parse(MyConvert.ToString(q["Value",j]),CultureInfo.InvariantCulture);
			}
			return;
		}
	}
}
