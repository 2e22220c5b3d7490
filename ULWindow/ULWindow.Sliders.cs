namespace ULWindow
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Resources;
	using Library;

	/// <summary>
	/// Interaction logic for the Insurance Overview window.
	/// </summary>
	public partial class ULWindow : ProdWindow
	{
		/// <summary>
		/// This is used to provide settings for the money slider.
		/// </summary>
		private class MySlideAmount
		{
			/// <summary>
			/// The set of available values.
			/// </summary>
			public decimal[] Steps;

			/// <summary>
			/// Provides a way to initialize this object to show zero amounts.
			/// </summary>
			public MySlideAmount()
			{
				Steps = new decimal[0];
			}

			/// <summary>
			/// Receives a minimum and maximum value and prepares a slider table.
			/// </summary>
			/// <param name="Min">The minimum dollar amount.</param>
			/// <param name="Max">The maximum dollar amount.</param>
			public MySlideAmount(decimal Min, decimal Max)
			{
				// When the bounds are unusual. I haven't seen min > max, but
				// this code doesn't like it and won't work. So this bit of code
				// has effectively deactivated the slider.
				if (Min < Max)
				{
				int MaxElements = 50;
				decimal[] All =
				{
					0.01m, 0.05m, 0.10m, 0.50m,
					1.00m, 5.00m, 10.00m, 50.00m,
					100.00m, 500.00m, 1000.00m, 5000.00m,
					10000.00m, 50000.00m, 100000.00m
				};
				// At the lowest resolution, we want to see enough money to get to the top
				// in a reasonable number of drags. On the other hand, we want it to be easy to
				// select the right number for the first digit.

				// At higher resolutions, we know everything will be rounded at least to the
				// second digit. It's part of this program's spec. The risk is that if we present
				// a lower resolution in this slider than the amount actually displayed, the
				// result could cause some surprises in the use experience.

				foreach(decimal Unit in All)
				{
					decimal Bottom = (Math.Truncate(Min/Unit)+1)*Unit;
					// When the chosen size of (granularity being used here) exceeds
					// the size of the range between Min and Max, slide from Min to Max.
					if (Bottom < Max)
					{
					// Units are moderate, and are based on whole numbers divided
					// by 10^N.
					// Find an even number greater than Min.
					// Find an even number less than Max.
					decimal Top = Math.Truncate((Max - new decimal(.001))/Unit)*Unit;
					if (Bottom < Top)
					{
					int Modes = (int)Math.Min(Math.Truncate((Top - Bottom)/Unit), MaxElements) - 1;
					// We have rounded clean values to work with, as probable goal quantities.
					// However, these are only touchpoints on a longer trip. The user knows this,
					// and has no appetite to wait for unnecessary stops on the way from Min to Max.
					// So be careful that the count of stops does not exceed a reasonable
					// slider stroke length for desktop use. If we find one that fits, use it.

					// Space for Min, Bottom, stops between Bottom and Top, space for Top, space for Max.
					int NeededSize = 0;
					NeededSize++; // Min
					NeededSize++; // Bottom
					NeededSize += Modes; // to Top
					NeededSize++; // Top
					NeededSize++; // Max
					if (NeededSize <= MaxElements)
					{
					Steps = new decimal[NeededSize];
					int k = 0;
					Steps[k++] = Min;
					Steps[k++] = Bottom;
					for (int i=0;i<Modes;i++)
					{
						Steps[k++] = Bottom + ((i+1) * Unit);
					}
					Steps[k++] = Top;
					Steps[k++] = Max;
					return;
					}
					}
					else
					{
						// when Bottom is the higher of Bottom|Top, and Bottom < Max.
						Steps = new decimal[3];
						Steps[0] = Min;
						Steps[1] = Bottom;
						Steps[2] = Max;
						return;
					}
					}
					else
					{
					// When the units size exceeds the range Min..Max, we can't make a slider
					// that shows increments. At best we can make just one slide, from Min to Max.
					Steps = new decimal[2];
					Steps[0] = Min;
					Steps[1] = Max;
					return;
					}
				}
				// No unit gives a table that fits, so slide from Min to Max.
				Steps = new decimal[2];
				Steps[0] = Min;
				Steps[1] = Max;
				}
				else
				{
					// Insanity has broken out. Abort mission.
					Steps = new decimal[1];
					Steps[0] = Min;
				}
			}

			/// <summary>
			/// A common interface to perform the tedious slider setup.
			/// </summary>
			/// <param name="s">The slider to set up.</param>
			public void Hook(Slider s)
			{
				s.Minimum = 0;
				s.Maximum = Steps.Length - 1;
				if (s.Minimum == s.Maximum)
				{
					s.IsEnabled = false;
				}
				else
				{
					s.IsEnabled = true;
				}
				s.Tag = this;
			}

			/// <summary>
			/// Receive a number from 0 for lowest value to NumSteps-1
			/// for highest value, and send back the proper money amount.
			/// </summary>
			/// <param name="Index">An index from 0..NumSteps-1</param>
			/// <returns>A money amount assigned to this index.</returns>
			public decimal Value(int Index)
			{
				return(Steps[Index]);
			}

			/// <summary>
			/// Find the index closest to the given value.
			/// </summary>
			/// <param name="Value">
			/// A selected amount which may not exist in the table.
			/// </param>
			/// <returns>
			/// An index to a number close to the given value.
			/// </returns>
			public int Index(decimal Value)
			{
				decimal Difference = 0m;
				int Pick = -1;
				for (int i=0;i<Steps.Length;i++)
				{
					decimal Another = Math.Abs(Steps[i] - Value);
					if (i == 0)
					{
						Difference = Another;
						Pick = i;
					}
					else if (Difference > Another)
					{
						Difference = Another;
						Pick = i;
					}
				}
				return(Pick);
			}
		}

		/// <summary>
		/// This is used to provide settings for the age slider.
		/// </summary>
		private class MySlideAge
		{
			/// <summary>
			/// The lowest available age.
			/// </summary>
			public int Min;

			/// <summary>
			/// The highest available age.
			/// </summary>
			public int Max;

			/// <summary>
			/// Provides a way to initialize this object to show zero amounts.
			/// </summary>
			public MySlideAge()
			{
				Min = 0;
				Max = 0;
			}

			/// <summary>
			/// Receives a minimum and maximum value and prepares a slider definition.
			/// </summary>
			/// <param name="Min">The minimum age.</param>
			/// <param name="Max">The maximum age.</param>
			public MySlideAge(int Min,int Max)
			{
				this.Min = Min;
				this.Max = Max;
			}

			/// <summary>
			/// A common interface to perform the tedious slider setup.
			/// </summary>
			/// <param name="s">The slider to set up.</param>
			public void Hook(Slider s)
			{
				s.Minimum = 0;
				s.Maximum = Max - Min;
				if (s.Minimum == s.Maximum)
				{
					s.IsEnabled = false;
				}
				else
				{
					s.IsEnabled = true;
				}
				s.Tag = this;
			}

			/// <summary>
			/// Receive a number from 0 for lowest value to NumSteps-1
			/// for highest value, and send back the proper age.
			/// </summary>
			/// <param name="Index">An index from 0..NumSteps-1</param>
			/// <returns>An age value assigned to this index.</returns>
			public int Value(int Index)
			{
				return(Min + Index);
			}

			/// <summary>
			/// Find the index closest to the given value.
			/// </summary>
			/// <param name="Value">
			/// A selected age.
			/// </param>
			/// <returns>
			/// An index to a number close to the given value.
			/// </returns>
			public int Index(int Value)
			{
				return(Value - Min);
			}
		}

		/// <summary>
		/// Actions that can be handled at the time we hit the OK
		/// button. Use None for when the user may set things up
		/// any way they wish.
		/// </summary>
		private enum MyAction
		{
			None=0,
			Update
		}
	}
}
