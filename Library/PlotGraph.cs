using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Library
{
	/// <summary>
	/// This class provides a static method library for a general purpose plotting graph:
	/// PlotGraph.Backdrop() provides the unit square backdrop area for the graph
	/// PlotGraph.XAxis() provides a specialized x-axis plotting container for the graph
	/// PlotGraph.YAxis() provides a specialized y-axis plotting container for the graph
	/// PlotGraph.Bar() provides a bar-graph chart given specialized plotting containers
	/// PlotGraph.Line() provides a line-graph chart given specialized plotting containers
	/// PlotGraph.Area() provides an area-graph chart given specialized plotting containers
	/// PlotGraph.Pie() provides a pie-graph chart given specialized plotting containers
	/// PlotGraph.Legend() provides an automatic legend indicator for the given graph
	/// </summary>
	public class PlotGraph
	{
		/// <summary>
		/// Plot area in unit-square chart coordinates: x 0.20..0.80, y 0.25..0.85. Every chart,
		/// axis and legend method positions against it, so changing it moves all of them together.
		/// </summary>
		public static RectangleF PlotRect = new RectangleF(0.20F,0.25F,0.60F,0.60F);

		/// <summary>
		/// This function provides a basic background of the given color for the plotting chart.
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="the_color">the color</param>
		public static void Backdrop(ChartList chart,Color the_color)
		{
			//create the background square
			ChartPath GraphBack = new ChartPath();
			GraphBack.TheColor = the_color;

			GraphBack.Path.StartFigure();
			GraphBack.Path.AddRectangle(new RectangleF(0.0F,0.0F,1.0F,1.0F));
			GraphBack.Path.CloseFigure();

			chart.Add(GraphBack);
			return;
		}

		/// <summary>
		/// This function provides a bottom x-axis through the given rectangle area.
		/// The default axis WILL be drawn.
		/// The default step gap will be zero.
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters with labels</param>
		public static void XAxis(ChartList chart,PlotList plot)
		{
			XAxis(chart,plot,true);
			return;
		}

		/// <summary>
		/// This function provides a bottom x-axis through the given rectangle area.
		/// The default step gap will be zero.
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters with labels</param>
		/// <param name="axis">to specify whether the axis should be drawn</param>
		public static void XAxis(ChartList chart,PlotList plot,bool axis)
		{
			XAxis(chart,plot,axis,false);
			return;
		}
		
		/// <summary>
		/// This function provides a bottom x-axis through the given rectangle area
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters with labels</param>
		/// <param name="axis">to specify whether the axis should be drawn</param>
		/// <param name="step">to specify whether the x-axis labels should be stepped</param>
		public static void XAxis(ChartList chart,PlotList plot,bool axis,bool step)
		{
			RectangleF base_rect = PlotRect;
			// The horizontal inflate is divided by chart.Ratio so the 0.0125 margin has the same
			// visual size on both axes. With Ratio 2.0 that is 0.00625 across and 0.0125 down.
			base_rect.Inflate(0.0125F/chart.Ratio,0.0125F);

			if (axis)
			{
				//draw the XAxis line
				ChartLine line = new ChartLine();
				line.TheColor = plot.TheColor;
				line.Alpha = plot.Alpha;
				line.Gamma = plot.Gamma;
				line.Shadow = plot.Shadow;

				line.Add(new PointF(base_rect.X,base_rect.Y+base_rect.Height));
				line.Add(new PointF(base_rect.X+base_rect.Width,base_rect.Y+base_rect.Height));

				chart.Add(line);
			}
			int i,count;
			count = plot.Count;
			if (count > 0)
			{
				RectangleF plot_rect = PlotRect;

				for (i=0; i<count; i++)
				{
					PlotData plot_data = plot[i];
					if (plot_data != null)
					{
						if (plot_data.Label.Length > 0)
						{
							float fx = 0.0F;
							float fy = 0.0F;

							// Labels sit at slot centres, matching Line and Area points. With
							// count 4 the slot width is 0.15, so label 1 lands at 0.20 + 0.15 +
							// 0.075 = 0.425.
							fx = plot_rect.X + plot_rect.Width/count*i + plot_rect.Width/count*0.5F;
							fy = base_rect.Y + base_rect.Height;
							if (step)
							{
								// Odd-indexed labels drop by one font size so neighbouring labels
								// alternate rows and do not overlap.
								if ((i % 2) == 1)
									fy += plot.FSize;
							}

							ChartText text = new ChartText();
							text.TheColor = plot.TheColor;
							text.Alpha = plot.Alpha;
							text.Gamma = plot.Gamma;
							text.Shadow = plot.Shadow;
							text.FName = plot.FName;
							text.FStyle = plot.FStyle;
							text.FSize = plot.FSize;
							text.Text = plot_data.Label;
							text.ThePoint = new PointF(fx+plot_data.Offset.X,fy+plot_data.Offset.Y);
							text.XAlign = ChartXAlign.Center;
							text.YAlign = ChartYAlign.Top;

							chart.Add(text);

							// The measured label rectangle is written back into the caller's
							// PlotData for later layout use.
							plot_data.Rect = text.GetRect(chart);
						}
					}
				}
			}

			return;
		}

		/// <summary>
		/// This function provides a left y-axis through the given rectangle area.
		/// The default axis side will be the left.
		/// The default axis WILL be drawn.
		/// The default grid WILL be drawn.
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters with labels</param>
		public static void YAxis(ChartList chart,PlotList plot)
		{
			YAxis(chart,plot,PlotSide.Left);
			return;
		}

		/// <summary>
		/// This function provides a y-axis on the given side of the given rectangle area.
		/// The default axis WILL be drawn.
		/// The default grid WILL be drawn.
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters with labels</param>
		/// <param name="side">the axis side PlotSide.Left or PlotSide.Right from the generic enumeration</param>
		public static void YAxis(ChartList chart,PlotList plot,PlotSide side)
		{
			YAxis(chart,plot,side,true);
			return;
		}

		/// <summary>
		/// This function provides a y-axis on the given side of the given rectangle area.
		/// The default grid WILL be drawn.
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters with labels</param>
		/// <param name="side">the axis side PlotSide.Left or PlotSide.Right from the generic enumeration</param>
		/// <param name="axis">to specify whether the axis should be drawn</param>
		public static void YAxis(ChartList chart,PlotList plot,PlotSide side,bool axis)
		{
			YAxis(chart,plot,side,axis,true);
			return;
		}

		/// <summary>
		/// This function provides a y-axis on the given side of the given rectangle area
		/// The default justification will be right.
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters with labels</param>
		/// <param name="side">the axis side PlotSide.Left or PlotSide.Right from the generic enumeration</param>
		/// <param name="axis">to specify whether the axis should be drawn</param>
		/// <param name="grid">to specify whether the grid should be drawn</param>
		public static void YAxis(ChartList chart,PlotList plot,PlotSide side,bool axis,bool grid)
		{
			YAxis(chart,plot,side,axis,grid,PlotJustify.Right);
			return;
		}

		/// <summary>
		/// This function provides a y-axis on the given side of the given rectangle area
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters with labels</param>
		/// <param name="side">the axis side PlotSide.Left or PlotSide.Right from the generic enumeration</param>
		/// <param name="axis">to specify whether the axis should be drawn</param>
		/// <param name="grid">to specify whether the grid should be drawn</param>
		/// <param name="justify">the label justify justify PlotJustify.Left or PlotJustify.Right  from the generic enumeration</param>
		public static void YAxis(ChartList chart,PlotList plot,PlotSide side,bool axis,bool grid,PlotJustify justify)
		{
			int count;

			//remove all unlabeled data
			plot = plot.Clone();
			count = plot.List.Count;
			// Walking from the end keeps indices valid while entries are removed. Null entries and
			// entries with empty labels are both dropped.
			while (count > 0)
			{
				bool is_label = false;

				PlotData plot_data = (PlotData)plot.List[count-1];
				if (plot_data != null)
				{
					if (plot_data.Label.Length > 0)
						is_label = true;
				}

				if (!is_label)
					plot.List.RemoveAt(count-1);

				count--;
			}

			//sort the list based upon value
			if (plot.List.Count > 0)
			{
				// Bubble sort ascending by To, so labels are laid out from the bottom of the axis
				// upward. The stacking check in the label loop depends on that order.
				count = plot.List.Count - 1;
				while (count > 0)
				{
					for (int i=0; i<count; i++)
					{
						PlotData mark_i = (PlotData)plot.List[i+0];
						PlotData mark_j = (PlotData)plot.List[i+1];

						// A strict comparison keeps equal values in their original relative order.
						if (mark_i.To > mark_j.To)
						{
							plot.List[i+0] = mark_j;
							plot.List[i+1] = mark_i;
						}
					}
					count--;
				}
			}

			RectangleF base_rect = PlotRect;
			base_rect.Inflate(0.0125F/chart.Ratio,0.0125F);

			//measure the largest label size
			SizeF measure_size = SizeF.Empty;
			// Every remaining entry is non-null and labelled, so count here equals the number of
			// labels that will be drawn.
			count = plot.Count;
			if (count > 0)
			{
				for (int i=0; i<count; i++)
				{
					PlotData plot_data = plot[i];
					if (plot_data != null)
					{
						if (plot_data.Label.Length > 0)
						{
							SizeF temp_size = chart.Measure(plot.FName,plot.FStyle,plot.FSize,plot_data.Label);

							if (measure_size.Width < temp_size.Width)
								measure_size.Width = temp_size.Width;
							if (measure_size.Height < temp_size.Height)
								measure_size.Height = temp_size.Height;
						}
					}
				}
			}

			float fx,fy;
			float tx,sx;
			ChartXAlign align_x;

			fx = 0.0F;
			switch (side)
			{
				case PlotSide.Left:
					fx = base_rect.X;
					break;
				case PlotSide.Right:
					fx = base_rect.X+base_rect.Width;
					break;
			}
			sx = 0.0F;
			align_x = ChartXAlign.Left;
			switch (side)
			{
				case PlotSide.Left:
					switch (justify)
					{
						case PlotJustify.Left:
							// Left justification on the left side moves the start leftward by the
							// widest label, so all labels line up on their left edges.
							sx = base_rect.X - measure_size.Width;
							align_x = ChartXAlign.Left;
							break;
						case PlotJustify.Right:
							sx = base_rect.X;
							align_x = ChartXAlign.Right;
							break;
					}
					break;
				case PlotSide.Right:
					switch (justify)
					{
						case PlotJustify.Left:
							sx = base_rect.X + base_rect.Width;
							align_x = ChartXAlign.Left;
							break;
						case PlotJustify.Right:
							// Right justification on the right side moves the anchor outward by
							// the widest label width, so labels line up on their right edges.
							sx = base_rect.X + base_rect.Width + measure_size.Width;
							align_x = ChartXAlign.Right;
							break;
					}
					break;
			}

			if (axis)
			{
				//draw the YAxis lines
				ChartLine line = new ChartLine();
				line.TheColor = plot.TheColor;
				line.Alpha = plot.Alpha;
				line.Gamma = plot.Gamma;
				line.Shadow = plot.Shadow;

				line.Add(new PointF(fx,base_rect.Y+base_rect.Height));
				line.Add(new PointF(fx,base_rect.Y));

				chart.Add(line);
			}

			//draw the YAxis labels
			if (count > 0)
			{
				RectangleF plot_rect = PlotRect;

				// The starting value is half a font below the plot bottom, so the first label's
				// limit works out to exactly the plot bottom.
				float prev_y = plot_rect.Y + plot_rect.Height + plot.FSize*0.5F;
				for (int i=0; i<count; i++)
				{
					PlotData plot_data = plot[i];
					if (plot_data != null)
					{
						if (plot_data.Label.Length > 0)
						{
							tx = sx;
							// To maps 0..1 onto the plot from bottom to top. To 0.5 with the
							// default rect gives y = 0.25 + 0.60 - 0.30 = 0.55.
							fy = plot_rect.Y + plot_rect.Height - plot_rect.Height*plot_data.To;
							if (grid)
							{
								// No grid line is drawn at zero, because it would lie over the
								// x-axis.
								if (plot_data.To != 0.0F)
								{
									//draw the grid line
									ChartLine grid_line = new ChartLine();
									grid_line.TheColor = plot.TheColor;
									grid_line.Alpha = plot.Alpha;
									grid_line.Gamma = plot.Gamma;
									grid_line.Shadow = plot.Shadow;

									grid_line.Add(new PointF(base_rect.X,fy));
									grid_line.Add(new PointF(base_rect.X+base_rect.Width,fy));

									chart.Add(grid_line);
								}
							}

							ChartText text = new ChartText();
							text.TheColor = plot.TheColor;
							text.Alpha = plot.Alpha;
							text.Gamma = plot.Gamma;
							text.Shadow = plot.Shadow;
							text.FName = plot.FName;
							text.FStyle = plot.FStyle;
							text.FSize = plot.FSize;
							text.Text = plot_data.Label;
							// Math.Min keeps each label at or above half a font over the previous
							// label's top edge, so close values push labels upward instead of
							// overlapping them.
							text.ThePoint = new PointF(tx+plot_data.Offset.X,Math.Min(fy,prev_y-plot.FSize*0.5F)+plot_data.Offset.Y);
							text.XAlign = align_x;
							text.YAlign = ChartYAlign.Center;

							chart.Add(text);

							plot_data.Rect = text.GetRect(chart);

							// This is the top of the label just drawn, used as the limit for the
							// next one.
							prev_y = plot_data.Rect.Y;
						}
					}
				}
			}

			return;
		}

		/// <summary>
		/// This function provides a bar-graph chart given a list of plotting data
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters</param>
		public static void Bar(ChartList chart,PlotList plot)
		{
			int count;
			count = plot.Count;
			if (count > 0)
			{
				RectangleF plot_rect = PlotRect;

				int i;
				for (i=0; i<count; i++)
				{
					PlotData plot_data = plot[i];
					if (plot_data != null)
					{
						bool is_plot = false;

						// Entries with zero span get no bar and no label, though they still take
						// up a slot.
						if (plot_data.Span != 0.0F)
							is_plot = true;

						if (is_plot)
						{
							float bx,by;

							// Each bar starts at the left edge of its slot and fills 85% of the
							// slot width, which leaves a gap between bars.
							bx = plot_rect.X + plot_rect.Width/count*i;
							by = plot_rect.Y + plot_rect.Height - plot_rect.Height*plot_data.To;

							float pw,ph;

							pw = plot_rect.Width/count*0.85F;
							// The bar runs downward from To by Span, so its bottom edge is at
							// From.
							ph = plot_rect.Height*plot_data.Span;

							ChartPath path = new ChartPath();
							path.TheColor = plot.TheColor;
							path.Alpha = plot.Alpha;
							path.Gamma = plot.Gamma;
							path.Shadow = plot.Shadow;

							path.Path.StartFigure();
							path.Path.AddLine(bx,by,bx+pw,by);
							path.Path.AddLine(bx+pw,by,bx+pw,by+ph);
							path.Path.AddLine(bx+pw,by+ph,bx,by+ph);
							path.Path.CloseFigure();

							chart.Add(path);

							if (plot_data.Label.Length > 0)
							{
								ChartText text = new ChartText();
								text.TheColor = plot.TheColor;
								text.Alpha = plot.Alpha;
								text.Gamma = plot.Gamma;
								text.Shadow = plot.Shadow;
								text.FName = plot.FName;
								text.FStyle = plot.FStyle;
								text.FSize = plot.FSize;
								text.Text = plot_data.Label;
								// The label sits centred above the top of the bar.
								text.ThePoint = new PointF(bx+pw/2.0F+plot_data.Offset.X,by+plot_data.Offset.Y);
								text.XAlign = ChartXAlign.Center;
								text.YAlign = ChartYAlign.Bottom;

								chart.Add(text);

								plot_data.Rect = text.GetRect(chart);
							}
						}
					}
				}
			}

			return;
		}

		/// <summary>
		/// This function provides a line-graph chart given a list of plotting data
		/// The default DashStyle will be solid and no nodes will be drawn.
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters</param>
		/// <param name="wide">the line width</param>
		public static void Line(ChartList chart,PlotList plot,float wide)
		{
			Line(chart,plot,wide,DashStyle.Solid,LineCap.Flat,LineCap.Flat,PlotNode.None);
			return;
		}
		
		/// <summary>
		/// This function provides a line-graph chart given a list of plotting data
		/// The default LineCaps will be flat and no nodes will be drawn.
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters</param>
		/// <param name="wide">the line width</param>
		/// <param name="dash">the DashStyle DashStyle from the generic enumeration</param>
		public static void Line(ChartList chart,PlotList plot,float wide,DashStyle dash)
		{
			Line(chart,plot,wide,dash,LineCap.Flat,LineCap.Flat,PlotNode.None);
			return;
		}

		/// <summary>
		/// This function provides a line-graph chart given a list of plotting data
		/// The default DashStyle will be solid.
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters</param>
		/// <param name="wide">the line width</param>
		/// <param name="cap_start">the LineCap flat style from the generic enumeration</param>
		/// <param name="cap_stop">the LineCap flat style from the generic enumeration</param>
		public static void Line(ChartList chart,PlotList plot,float wide,LineCap cap_start,LineCap cap_stop)
		{
			Line(chart,plot,wide,DashStyle.Solid,cap_start,cap_stop,PlotNode.None);
			return;
		}

		/// <summary>
		/// This function provides a line-graph chart given a list of plotting data
		/// The default DashStyle will be solid and the default LineCaps will be flat.
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters</param>
		/// <param name="wide">the line width</param>
		/// <param name="node">the plotting node</param>
		public static void Line(ChartList chart,PlotList plot,float wide,PlotNode node)
		{
			Line(chart,plot,wide,DashStyle.Solid,LineCap.Flat,LineCap.Flat,node);
			return;
		}

		/// <summary>
		/// This function provides a line-graph chart given a list of plotting data
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters</param>
		/// <param name="wide">the line width</param>
		/// <param name="dash">the DashStyle DashStyle from the generic enumeration</param>
		/// <param name="cap_start">the LineCap flat style from the generic enumeration</param>
		/// <param name="cap_stop">the LineCap flat style from the generic enumeration</param>
		/// <param name="node">the plotting node</param>
		public static void Line(ChartList chart,PlotList plot,float wide,DashStyle dash,LineCap cap_start,LineCap cap_stop,PlotNode node)
		{
			int count;
			count = plot.Count;
			if (count > 0)
			{
				RectangleF plot_rect = PlotRect;
				ArrayList node_list = new ArrayList();
				ArrayList text_list = new ArrayList();

				ChartLine line = null;

				int i;
				for (i=0; (i<count); i++)
				{
					PlotData plot_data = plot[i];
					if (plot_data != null)
					{
						bool is_plot = false;

						// A zero span breaks the line unless the lead-in or lead-out options
						// bridge it. With no open line, plot[i-1] is never read, so i == 0 is not
						// indexed backward.
						if (plot_data.Span == 0.0F)
						{
							//handle zero spans by checking previous and following plot span (lead-in and lead-out options)
							if (line != null)
							{
								// A line is open only when an earlier entry was plotted, so i is
								// at least 1 here. A null at i-1 would already have closed the
								// line, so prev_plot is non-null.
								PlotData prev_plot = plot[i-1];
								if (prev_plot.Span == 0.0F)
								{
									//ignore lead-over behavior for non-plotted elements
									chart.Add(line);
									line = null;
								}
								else if ((plot.Option & PlotList.OptLeadOut) != 0)
								{
									//lead-over the gap from previous data with lead-out option
									is_plot = true;
								}
								else
								{
									chart.Add(line);
									line = null;
								}
							}

							// Lead-in starts a new line at this zero-span point when the next
							// point has data. It is only checked once no line is open.
							if ((line == null) && ((i+1) < count))
							{
								PlotData next_plot = plot[i+1];
								if (next_plot != null)
								{
									if ((next_plot.Span != 0.0F) && ((plot.Option & PlotList.OptLeadIn) != 0))
									{
										//lead-in to the gap with next data with lead-in option
										is_plot = true;
									}
								}
							}
						}
						else
						{
							is_plot = true;
						}

						if (is_plot)
						{
							if (line == null)
							{
								line = new ChartLine();
								line.TheColor = plot.TheColor;
								line.Alpha = plot.Alpha;
								line.Gamma = plot.Gamma;
								line.Shadow = plot.Shadow;
								line.Dash = dash;
								line.CapStart = cap_start;
								line.CapStop = cap_stop;
								line.Wide = wide;
							}

							float lx,ly,nx,ny;
							lx = plot_rect.X + plot_rect.Width/count*i + plot_rect.Width/count*0.5F;
							ly = plot_rect.Y + plot_rect.Height - plot_rect.Height*plot_data.To;

							float lw;
							// The flat-upper option adds a horizontal step one slot wide ending at
							// this point. At i == 0 the step is cut to 40% of a slot so it stays
							// inside the plot's left edge.
							if ((plot_data.Option & PlotData.OptFlatUpper) != 0)
							{
								lw = plot_rect.Width/count;
								if (i == 0)
									lw *= 0.4F;

								line.Add(new PointF(lx - lw,ly));
							}

							line.Add(new PointF(lx,ly));

							if (node != PlotNode.None)
							{
								//draw the plotting node
								ChartPath node_path = new ChartPath();
								node_path.TheColor = plot.TheColor;
								node_path.Alpha = plot.Alpha;
								node_path.Gamma = plot.Gamma;
								node_path.Shadow = plot.Shadow;

								node_path.Path.StartFigure();

								// Node half-size is the line width, with x scaled by chart.Ratio
								// so a circle stays round on a non-square canvas.
								nx = wide/chart.Ratio;
								ny = wide;
								switch (node)
								{
									case PlotNode.Circle:
										node_path.Path.AddEllipse(lx-nx,ly-ny,nx*2.0F,ny*2.0F);
										break;
									case PlotNode.Square:
										//turn into area equivalent square
										float sqr = (float)Math.Sqrt(Math.PI)/2.0F;
										nx *= sqr;
										ny *= sqr;

										node_path.Path.AddLine(lx-nx,ly-ny,lx+nx,ly-ny);
										node_path.Path.AddLine(lx+nx,ly-ny,lx+nx,ly+ny);
										node_path.Path.AddLine(lx+nx,ly+ny,lx-nx,ly+ny);
										break;
									case PlotNode.Diamond:
										//turn into area equivalent diamond
										float dmd = (float)Math.Sqrt(Math.PI/2.0);
										nx *= dmd;
										ny *= dmd;

										node_path.Path.AddLine(lx-nx,ly,lx,ly-ny);
										node_path.Path.AddLine(lx,ly-ny,lx+nx,ly);
										node_path.Path.AddLine(lx+nx,ly,lx,ly+ny);
										break;
								}

								node_path.Path.CloseFigure();

								node_list.Add(node_path);
							}

							if (plot_data.Label.Length > 0)
							{
								ChartText text = new ChartText();
								text.TheColor = plot.TheColor;
								text.Alpha = plot.Alpha;
								text.Gamma = plot.Gamma;
								text.Shadow = plot.Shadow;
								text.FName = plot.FName;
								text.FStyle = plot.FStyle;
								text.FSize = plot.FSize;
								text.Text = plot_data.Label;
								// The label is raised by the line width so it sits clear of the
								// stroke.
								text.ThePoint = new PointF(lx+plot_data.Offset.X,ly-wide+plot_data.Offset.Y);
								text.XAlign = ChartXAlign.Center;
								text.YAlign = ChartYAlign.Bottom;

								text_list.Add(text);

								plot_data.Rect = text.GetRect(chart);
							}
						}
					}
					else
					{
						if (line != null)
						{
							//terminate on invalid plot data
							chart.Add(line);
							line = null;
						}
					}
				}

				if (line != null)
				{
					chart.Add(line);
				}

				// Nodes and labels are gathered during the loop and added after all lines, so they
				// are drawn on top of every line segment.
				if (node_list.Count > 0)
					chart.List.InsertRange(chart.List.Count,node_list);

				if (text_list.Count > 0)
					chart.List.InsertRange(chart.List.Count,text_list);
			}
			return;
		}

		/// <summary>
		/// This function provides an area-graph chart given a list of plotting data
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters</param>
		public static void Area(ChartList chart,PlotList plot)
		{
			int count;
			count = plot.Count;
			if (count > 0)
			{
				RectangleF plot_rect = PlotRect;
				ArrayList text_list = new ArrayList();

				// The polygon is built from both ends: From points are pushed to the front and To
				// points appended to the back. The closed shape runs along the upper edge and back
				// along the lower edge.
				ArrayList list = new ArrayList();

				int i;
				for (i=0; (i<count); i++)
				{
					PlotData plot_data = plot[i];
					if (plot_data != null)
					{
						bool is_plot = false;

						if (plot_data.Span == 0.0F)
						{
							//handle zero spans by checking previous and following plot span (lead-in and lead-out options)
							if (list.Count > 0)
							{
								PlotData prev_plot = plot[i-1];
								if (prev_plot.Span == 0.0F)
								{
									ChartPath path = new ChartPath();
									path.TheColor = plot.TheColor;
									path.Alpha = plot.Alpha;
									path.Gamma = plot.Gamma;
									path.Shadow = plot.Shadow;

									//check around blank region
									if (list.Count < 4)
									{
										PointF a0 = (PointF)list[0];
										PointF a1 = (PointF)list[list.Count-1];

										//flat gap region
										float lw = plot_rect.Width/count*0.4F;

										list.Clear();
										list.Add(new PointF(a0.X,a0.Y));
										list.Add(new PointF(a0.X-lw,a0.Y));
										list.Add(new PointF(a1.X-lw,a1.Y));
										list.Add(new PointF(a1.X,a1.Y));
									}

									path.Path.StartFigure();
									path.Path.AddPolygon((PointF[])list.ToArray(typeof(PointF)));
									path.Path.CloseFigure();

									chart.Add(path);

									list.Clear();
								}
								else if ((plot.Option & PlotList.OptLeadOut) != 0)
								{
									//lead-over the gap from previous data with lead-out option
									is_plot = true;
								}
								else
								{
									ChartPath path = new ChartPath();
									path.TheColor = plot.TheColor;
									path.Alpha = plot.Alpha;
									path.Gamma = plot.Gamma;
									path.Shadow = plot.Shadow;

									//check around blank region
									if (list.Count < 4)
									{
										PointF a0 = (PointF)list[0];
										PointF a1 = (PointF)list[list.Count-1];

										//flat gap region
										float lw = plot_rect.Width/count*0.4F;

										list.Clear();
										list.Add(new PointF(a0.X,a0.Y));
										list.Add(new PointF(a0.X-lw,a0.Y));
										list.Add(new PointF(a1.X-lw,a1.Y));
										list.Add(new PointF(a1.X,a1.Y));
									}

									path.Path.StartFigure();
									path.Path.AddPolygon((PointF[])list.ToArray(typeof(PointF)));
									path.Path.CloseFigure();

									chart.Add(path);

									list.Clear();
								}
							}

							if ((list.Count == 0) && ((i+1) < count))
							{
								PlotData next_plot = plot[i+1];
								if (next_plot != null)
								{
									if ((next_plot.Span != 0.0F) && ((plot.Option & PlotList.OptLeadIn) != 0))
									{
										//lead-in to the gap with next data with lead-in option
										is_plot = true;
									}
								}
							}
						}
						else
						{
							is_plot = true;
						}

						if (is_plot)
						{
							PointF p0;
							// p0 is the lower edge of the area at From, and p1 below is the upper
							// edge at To.
							p0 = new PointF(plot_rect.X + plot_rect.Width/count*i + plot_rect.Width/count*0.5F,plot_rect.Y + plot_rect.Height - plot_rect.Height*plot_data.From);

							float lw;
							if ((plot_data.Option & PlotData.OptFlatLower) != 0)
							{
								lw = plot_rect.Width/count;
								if (i == 0)
									lw *= 0.4F;

								//add before
								list.Insert(0,new PointF(p0.X - lw,p0.Y));
							}
							list.Insert(0,p0);

							PointF p1;
							p1 = new PointF(plot_rect.X + plot_rect.Width/count*i + plot_rect.Width/count*0.5F,plot_rect.Y + plot_rect.Height - plot_rect.Height*plot_data.To);

							if ((plot_data.Option & PlotData.OptFlatUpper) != 0)
							{
								lw = plot_rect.Width/count;
								if (i == 0)
									lw *= 0.4F;

								//add afterwards
								list.Add(new PointF(p1.X - lw,p1.Y));
							}
							list.Add(p1);

							if (plot_data.Label.Length > 0)
							{
								ChartText text = new ChartText();
								text.TheColor = plot.TheColor;
								text.Alpha = plot.Alpha;
								text.Gamma = plot.Gamma;
								text.Shadow = plot.Shadow;
								text.FName = plot.FName;
								text.FStyle = plot.FStyle;
								text.FSize = plot.FSize;
								text.Text = plot_data.Label;
								text.ThePoint = new PointF(p1.X+plot_data.Offset.X,p1.Y+plot_data.Offset.Y);
								text.XAlign = ChartXAlign.Center;
								text.YAlign = ChartYAlign.Bottom;

								text_list.Add(text);

								plot_data.Rect = text.GetRect(chart);
							}
						}
					}
					else
					{
						// A null entry closes the current polygon, the same way the gaps above do.
						if (list.Count > 0)
						{
							ChartPath path = new ChartPath();
							path.TheColor = plot.TheColor;
							path.Alpha = plot.Alpha;
							path.Gamma = plot.Gamma;
							path.Shadow = plot.Shadow;

							//check around blank region
							if (list.Count < 4)
							{
								PointF a0 = (PointF)list[0];
								PointF a1 = (PointF)list[list.Count-1];

								//flat gap region
								float lw = plot_rect.Width/count*0.4F;

								list.Clear();
								list.Add(new PointF(a0.X,a0.Y));
								list.Add(new PointF(a0.X-lw,a0.Y));
								list.Add(new PointF(a1.X-lw,a1.Y));
								list.Add(new PointF(a1.X,a1.Y));
							}

							path.Path.StartFigure();
							path.Path.AddPolygon((PointF[])list.ToArray(typeof(PointF)));
							path.Path.CloseFigure();

							chart.Add(path);

							list.Clear();
						}
					}
				}

				if (list.Count > 0)
				{
					ChartPath path = new ChartPath();
					path.TheColor = plot.TheColor;
					path.Alpha = plot.Alpha;
					path.Gamma = plot.Gamma;
					path.Shadow = plot.Shadow;

					//check around blank region
					if (list.Count < 4)
					{
						PointF a0 = (PointF)list[0];
						PointF a1 = (PointF)list[list.Count-1];

						//flat gap region
						float lw = plot_rect.Width/count*0.4F;

						list.Clear();
						list.Add(new PointF(a0.X,a0.Y));
						list.Add(new PointF(a0.X-lw,a0.Y));
						list.Add(new PointF(a1.X-lw,a1.Y));
						list.Add(new PointF(a1.X,a1.Y));
					}

					path.Path.StartFigure();
					path.Path.AddPolygon((PointF[])list.ToArray(typeof(PointF)));
					path.Path.CloseFigure();

					chart.Add(path);

					list.Clear();
				}

				// Labels are added after all filled polygons so no later fill can cover them.
				if (text_list.Count > 0)
					chart.List.InsertRange(chart.List.Count,text_list);
			}
			return;
		}


		/// <summary>
		/// This function provides a pie-graph chart given a list of plotting data,
		/// using default plot rectangle enclosure from this class
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters</param>
		public static void Pie(ChartList chart,PlotList plot)
		{
			Pie(chart,plot,PlotRect);
			return;
		}

		/// <summary>
		/// This function provides a pie-graph chart given a list of plotting data
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters</param>
		/// <param name="rect">the plot rectangle enclosure</param>
		public static void Pie(ChartList chart,PlotList plot,RectangleF rect)
		{
			int count;

			count = plot.Count;
			if (count > 0)
			{
				RectangleF base_rect = RectangleF.Empty;

				// Fit the largest circle in rect. Width is measured in y units times chart.Ratio,
				// so a round pie needs a width of height / Ratio.
				float ratio = rect.Width/rect.Height;
				// Too wide a rect is centred horizontally at full height, and otherwise centred
				// vertically at full width.
				if (ratio > 1.0F/chart.Ratio)
				{
					float pfh = rect.Height/chart.Ratio;

					base_rect.X = rect.X + (rect.Width-pfh)/2.0F;
					base_rect.Y = rect.Y;
					base_rect.Width = pfh;
					base_rect.Height = rect.Height;
				}
				else
				{
					float pfw = rect.Width*chart.Ratio;

					base_rect.X = rect.X;
					base_rect.Y = rect.Y + (rect.Height-pfw)/2.0F;
					base_rect.Width = rect.Width;
					base_rect.Height = pfw;
				}

				int i;
				for (i=0; i<count; i++)
				{
					PlotData plot_data = plot[i];
					if (plot_data != null)
					{
						bool is_plot = false;

						if (plot_data.Span != 0.0F)
							is_plot = true;

						if (is_plot)
						{
							//convert to degrees
							float fbegin,ffinish,fstretch;
							// From and To are fractions of a full turn: 0.25 is 90 degrees. GDI+
							// measures angles clockwise from the positive x-axis.
							fbegin = (float)(360.0F*plot_data.From);
							ffinish = (float)(360.0F*plot_data.To);
							fstretch = (float)(360.0F*plot_data.Span);

							RectangleF pie_rect = new RectangleF(base_rect.X,base_rect.Y,base_rect.Width,base_rect.Height);

							if ((plot_data.Option & PlotData.OptBreakout) != 0)
							{
								//move the pie in the direction of the center
								float frad,fw,fh,fx,fy;

								// A slice with the breakout option is moved outward along its
								// mid-angle by 20% of the radius.
								frad = (float)((fbegin + ffinish)/2.0F*Math.PI/180.0F);
								fw = pie_rect.Width/2.0F*0.20F;
								fh = pie_rect.Height/2.0F*0.20F;

								fx = fw*(float)Math.Cos(frad);
								fy = fh*(float)Math.Sin(frad);

								pie_rect.X += fx;
								pie_rect.Y += fy;
							}

							ChartPath pie = new ChartPath();
							pie.TheColor = plot.TheColor;
							pie.Alpha = plot.Alpha;
							pie.Gamma = plot.Gamma;
							pie.Shadow = plot.Shadow;

							pie.Path.StartFigure();
							//angles are strangely left to right
							pie.Path.AddPie(pie_rect.X,pie_rect.Y,pie_rect.Width,pie_rect.Height,fbegin,fstretch);
							pie.Path.CloseFigure();

							chart.Add(pie);

							if (plot_data.Label.Length > 0)
							{
								//find the plot data center point
								float fmid,fdw,fdh,ftx,fty;

								fmid = (float)((fbegin + ffinish)/2.0F*Math.PI/180.0F);
								// Labels are placed at 1.2 times the radius along the mid-angle,
								// just outside the slice.
								fdw = pie_rect.Width/2.0F*1.2F;
								fdh = pie_rect.Height/2.0F*1.2F;

								ftx = pie_rect.X + pie_rect.Width/2.0F + fdw*(float)Math.Cos(fmid);
								fty = pie_rect.Y + pie_rect.Height/2.0F + fdh*(float)Math.Sin(fmid);

								ChartText text = new ChartText();
								text.TheColor = plot.TheColor;
								text.Alpha = plot.Alpha;
								text.Gamma = plot.Gamma;
								text.Shadow = plot.Shadow;
								text.FName = plot.FName;
								text.FStyle = plot.FStyle;
								text.FSize = plot.FSize;
								text.Text = plot_data.Label;
								text.ThePoint = new PointF(ftx+plot_data.Offset.X,fty+plot_data.Offset.Y);
								text.XAlign = ChartXAlign.Center;
								text.YAlign = ChartYAlign.Center;

								chart.Add(text);

								plot_data.Rect = text.GetRect(chart);
							}
						}
					}
				}
			}

			return;
		}

		/// <summary>
		/// This function provides a legend on the chart for the given PlotList
		/// </summary>
		/// <param name="chart">the graphing chart reference</param>
		/// <param name="plot">the plotting parameters</param>
		/// <param name="label">the legend label</param>
		/// <param name="the_color">the color</param>
		/// <param name="the_point">the position</param>
		public static void Legend(ChartList chart,PlotList plot,string label,Color the_color,PointF the_point)
		{
			ChartText text = new ChartText();
			text.Text = label;
			text.TheColor = the_color;
			text.Shadow = plot.Shadow;
			text.FName = plot.FName;
			text.FStyle = plot.FStyle;
			text.FSize = plot.FSize;
			text.ThePoint = the_point;

			chart.Add(text);

			ChartPath legend = new ChartPath();
			legend.TheColor = plot.TheColor;
			legend.Alpha = plot.Alpha;
			legend.Gamma = plot.Gamma;
			legend.Shadow = plot.Shadow;

			float fw,fh,sw,sh;
			float fx,fy;

			// The swatch is one font size square in visual terms, with its width scaled by
			// chart.Ratio. It is placed one font width left of the text point.
			fw = text.FSize/chart.Ratio;
			fh = text.FSize;

			sw = fw*0.85F;
			sh = fh*0.85F;

			fx = text.ThePoint.X - fw;
			// The swatch is 85% of full size and shifted down by the leftover 15%, so its bottom
			// edge lines up with one font height below the text point.
			fy = text.ThePoint.Y + (fh-sh);

			legend.Path.StartFigure();
			legend.Path.AddRectangle(new RectangleF(fx,fy,sw,sh));
			legend.Path.CloseFigure();

			chart.Add(legend);
		}
	}

	/// <summary>
	/// This class provides a list for general plotting parameters
	/// </summary>
	[Serializable()]
	public class PlotList
	{
		/// <summary>
		/// These are bit flags for Option and may be combined: lead-in extends a line or area into
		/// a gap when the next entry has data, and lead-out carries it into a gap from the previous
		/// entry.
		/// </summary>
		public static int OptLeadIn  = 1;
		public static int OptLeadOut = 2;

		public ArrayList List;
		public Color TheColor;
		public float Alpha;
		public float Gamma;
		public bool Shadow;
		public string FName;
		public FontStyle FStyle;
		public float FSize;
		public int Option;

		public PlotList()
		{
			List = new ArrayList();
			TheColor = Color.Empty;
			Alpha = 1.0F;
			Gamma = 1.0F;
			Shadow = false;
			FName = "Microsoft Sans Serif";
			FStyle = FontStyle.Regular;
			// The font size is in unit-square coordinates, so 0.05 is 5% of the chart height.
			FSize = 0.05F;
			Option = 0;
			return;
		}

		/// <summary>
		/// The list count
		/// </summary>
		public int Count
		{
			get {return List.Count;}
		}

		/// <summary>
		/// The list indexer
		/// </summary>
		public PlotData this[int i]
		{
			get {return (PlotData)List[i];}
		}

		/// <summary>
		/// Clears the list
		/// </summary>
		public void Clear()
		{
			List.Clear();
			return;
		}

		/// <summary>
		/// Adds to the list
		/// </summary>
		public int Add(PlotData data)
		{
			return List.Add(data);
		}

		/// <summary>
		/// Makes a copy of the list and no more
		/// </summary>
		public PlotList Clone()
		{
			PlotList clone = new PlotList();
			foreach (PlotData data in List)
			{
				clone.List.Add(data == null ? null : data.Clone());
			}
			clone.TheColor = TheColor;
			clone.Alpha = Alpha;
			clone.Gamma = Gamma;
			clone.Shadow = Shadow;
			clone.FName = String.Copy(FName);
			clone.FStyle = FStyle;
			clone.FSize = FSize;
			clone.Option = Option;
			return clone;
		}
	}

	/// <summary>
	/// This class provides an plotting entity used for representing data
	/// </summary>
	[Serializable()]
	public class PlotData
	{
		/// <summary>
		/// Breakout applies to pie charts. FlatUpper and FlatLower add horizontal steps on line and
		/// area charts.
		/// </summary>
		public static int OptBreakout = 1;
		public static int OptFlatUpper = 16;
		public static int OptFlatLower = 32;

		/// <summary>
		/// From and To are fractions of the plot height (0..1), or of a full turn for pies.
		/// </summary>
		public float From;
		public float To;
		public GraphicsPath Path;
		public string Label;
		public PointF Offset;
		public RectangleF Rect;
		public int Option;

		public PlotData()
		{
			From = 0.0F;
			To = 0.0F;
			Path = new GraphicsPath();
			Label = String.Empty;
			Offset = PointF.Empty;
			Rect = RectangleF.Empty;
			Option = 0;
		}

		public PlotData(float Data)
		{
			From = 0.0F;
			To = Data;
			Path = new GraphicsPath();
			Label = String.Empty;
			Offset = PointF.Empty;
			Rect = RectangleF.Empty;
			Option = 0;
		}

		public PlotData(float Data,string Label)
		{
			From = 0.0F;
			To = Data;
			Path = new GraphicsPath();
			this.Label = Label;
			Offset = PointF.Empty;
			Rect = RectangleF.Empty;
			Option = 0;
		}

		public PlotData(float From,float To)
		{
			this.From = From;
			this.To = To;
			Path = new GraphicsPath();
			Label = String.Empty;
			Offset = PointF.Empty;
			Rect = RectangleF.Empty;
			Option = 0;
		}

		public PlotData(float From,float To,string Label)
		{
			this.From = From;
			this.To = To;
			Path = new GraphicsPath();
			this.Label = Label;
			Offset = PointF.Empty;
			Rect = RectangleF.Empty;
			Option = 0;
		}

		public PlotData(string Label)
		{
			From = 0.0F;
			To = 0.0F;
			Path = new GraphicsPath();
			this.Label = Label;
			Offset = PointF.Empty;
			Rect = RectangleF.Empty;
			Option = 0;
		}

		/// <summary>
		/// Exposes the plot value span
		/// </summary>
		public float Span
		{
			// A zero span means no data for bars, pies and line or area gaps. A negative span
			// draws downward from To.
			get {return To - From;}
		}

		/// <summary>
		/// Makes a copy of the data and no more
		/// </summary>
		public PlotData Clone()
		{
			PlotData clone = new PlotData();
			clone.From = From;
			clone.To = To;
			clone.Path.Dispose();
			clone.Path = (GraphicsPath)Path.Clone();
			clone.Label = String.Copy(Label);
			clone.Offset = new PointF(Offset.X,Offset.Y);
			clone.Rect = new RectangleF(Rect.X,Rect.Y,Rect.Width,Rect.Height);
			clone.Option = Option;
			return clone;
		}
	}

	//. chart rendering modes
	public enum ChartRender
	{
		Fill,
		Draw
	}

	//. chart text horizontal alignment
	public enum ChartXAlign
	{
		Left,
		Center,
		Right
	}

	//. chart text vertical alignment
	public enum ChartYAlign
	{
		Top,
		Center,
		Bottom
	}

	//. y-axis label justification modes
	public enum PlotJustify
	{
		Left,
		Right
	}

	//. y-axis side options
	public enum PlotSide
	{
		Left,
		Right
	}

	//. plot graph nodes at each coordinate
	public enum PlotNode
	{
		None,
		Circle,
		Square,
		Diamond
	}
}
