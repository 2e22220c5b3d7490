/*
 * Runs one screening step per call, chosen by the action name. Each step reads answers from the
 * DataBank packet. When an answer disqualifies, the step writes a slide name to DataBank's
 * "Next_Slide" and a class number to the "Class" field of the "DataIn" sub-packet. A passing
 * answer writes nothing, so whatever those fields held before stays unchanged. "Setup" seeds the
 * height fields that the "Weight" step later reads.
 */
using System;
using Library;

namespace UL_Class
{
	/// <summary>
	/// Underwriting class calculator
	/// </summary>
	public class UL_Class : Library.External
	{
		public UL_Class() : base()
		{
			// Init version from local Assembly Info
			Library.AssemblyInfo ai = new AssemblyInfo();
			VNum = ai.Version.ToString();
			Comment = ai.Description;
			RPath = ai.RPath;
			// This replaces the assembly version read above, so VNum is always "1" once
			// construction finishes.
			VNum = "1";
		}

		/// <summary>
		/// Execute a module in this library by name.
		/// </summary>
		/// <param name="DataBank">Collection of module arguments</param>
		public override void DoModule(Packet DataBank, string Action)
		{
			// Config is fetched for every action, Setup included. Results go into this
			// sub-packet's "Class", while "Next_Slide" is written on DataBank itself.
			Packet Config = DataBank.GetPacket("DataIn");
			switch(Action)
			{
				// These values are stored as strings because "Weight" reads them back with
				// GetString. Unless the answers overwrite them, "Weight" sees 5 ft 0 in.
				case "Setup":
					// Set default height
					DataBank["HeightFeet"] = "5";
					DataBank["HeightInches"] = "0";
					break;

				case "AgeTest":
					Packet pkPerson = DataBank.GetPacket("DataPerson");
					// Only ages of 17 and below fail, so an age of exactly 18 passes.
					if (pkPerson.GetInt32("ClientAge") < 18)
					{
						DataBank["Next_Slide"] = "No Qualify Age";
						Config["Class"] = 1;
					}
					break;

				case "Tobacco":
					// The flag fails only when it equals 0, and any other value passes. This step
					// alone sets Class to 0 rather than 1.
					if (DataBank.GetInt32("TobaccoYes") == 0 )
					{
						DataBank["Next_Slide"] = "No Qualify Smoker";
						Config["Class"] = 0;
					}
					break;

				case "Weight":
					// Both male and female are set by the same thing.  No
					// fancy calculations needed
					int HeightFeet   = TextForm.GetInt32(DataBank.GetString("HeightFeet"));
					int HeightInches = TextForm.GetInt32(DataBank.GetString("HeightInches"));
					int Weight       = TextForm.GetInt32(DataBank.GetString("Weight"));

					//Since evals are hard to do as code patterns
					//With this form, it can be easily done with a database
					//Or expanded to "male"  and "female" to do each by
					//gender

					if (HeightFeet == 4)
					{
						// Each row sets the highest weight allowed for that height, and anything
						// heavier fails. For example, at 4 ft 9 in, 150 lb is over 149 and fails,
						// while 149 passes. Any height under 4 ft 8 in fails whatever the weight.
						if (HeightInches < 8)
						{
							DataBank["Next_Slide"] = "No Qualify Standard";
							Config["Class"] = 1;
						}
						else if (HeightInches == 8 && Weight > 144)
						{
							DataBank["Next_Slide"] = "No Qualify Standard";
							Config["Class"] = 1;
						}
						else if (HeightInches == 9 && Weight > 149)
						{
							DataBank["Next_Slide"] = "No Qualify Standard";
							Config["Class"] = 1;
						}
						else if (HeightInches == 10 && Weight > 154)
						{
							DataBank["Next_Slide"] = "No Qualify Standard";
							Config["Class"] = 1;
						}
						else if (HeightInches == 11 && Weight > 160)
						{
							DataBank["Next_Slide"] = "No Qualify Standard";
							Config["Class"] = 1;
						}
					}
					else
					{
						// The nested else blocks choose one feet value at a time. A feet value
						// other than 4 to 7 matches no branch, writes nothing and so passes.
						if (HeightFeet == 5)
						{
							// Inch values outside 0 to 11 match no row here and pass. For example,
							// 5 ft 6 in at 201 lb is over 200 and fails.
							if (HeightInches == 0 && Weight > 165)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
							else if (HeightInches == 1 && Weight > 171)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
							else if (HeightInches == 2 && Weight > 177)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
							else if (HeightInches == 3 && Weight > 182)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
							else if (HeightInches == 4 && Weight > 188)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
							else if (HeightInches == 5 && Weight > 194)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
							else if (HeightInches == 6 && Weight > 200)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
							else if (HeightInches == 7 && Weight > 206)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
							else if (HeightInches == 8 && Weight > 212)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
							else if (HeightInches == 9 && Weight > 219)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
							else if (HeightInches == 10 && Weight > 225)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
							else if (HeightInches == 11 && Weight > 231)
							{
								DataBank["Next_Slide"] = "No Qualify Standard";
								Config["Class"] = 1;
							}
						}
						else
						{
							if (HeightFeet == 6)
							{
								// From 6 ft 8 in upward, the answer fails regardless of weight.
								// This test runs before the weight rows.
								if (HeightInches > 7)
								{
									DataBank["Next_Slide"] = "No Qualify Standard";
									Config["Class"] = 1;
								}
								else if (HeightInches == 0 && Weight > 238)
								{
									DataBank["Next_Slide"] = "No Qualify Standard";
									Config["Class"] = 1;
								}
								else if (HeightInches == 1 && Weight > 245)
								{
									DataBank["Next_Slide"] = "No Qualify Standard";
									Config["Class"] = 1;
								}
								else if (HeightInches == 2 && Weight > 251)
								{
									DataBank["Next_Slide"] = "No Qualify Standard";
									Config["Class"] = 1;
								}
								else if (HeightInches == 3 && Weight > 258)
								{
									DataBank["Next_Slide"] = "No Qualify Standard";
									Config["Class"] = 1;
								}
								else if (HeightInches == 4 && Weight > 265)
								{
									DataBank["Next_Slide"] = "No Qualify Standard";
									Config["Class"] = 1;
								}
								else if (HeightInches == 5 && Weight > 272)
								{
									DataBank["Next_Slide"] = "No Qualify Standard";
									Config["Class"] = 1;
								}
								else if (HeightInches == 6 && Weight > 279)
								{
									DataBank["Next_Slide"] = "No Qualify Standard";
									Config["Class"] = 1;
								}
								else if (HeightInches == 7 && Weight > 287)
								{
									DataBank["Next_Slide"] = "No Qualify Standard";
									Config["Class"] = 1;
								}
							}
							else
							{
								// Any 7 ft height fails whatever the inches or weight.
								if (HeightFeet == 7)
								{
									DataBank["Next_Slide"] = "No Qualify Standard";
									Config["Class"] = 1;
								}
							}
						}
					}
					break;

				case "HBP":
					// This and the following yes/no steps share one rule: a flag of 0 fails with
					// "No Qualify Standard" and Class 1, and any other value passes silently.
					if (DataBank.GetInt32("BPYes") == 0 )
					{
						DataBank["Next_Slide"] = "No Qualify Standard";
						Config["Class"] = 1;
					}
					break;


				case "Diabetes":
					if (DataBank.GetInt32("DiabetesYes") == 0 )
					{
						DataBank["Next_Slide"] = "No Qualify Standard";
						Config["Class"] = 1;
					}
					break;


				case "Cancer":
					if (DataBank.GetInt32("CancerYes") == 0 )
					{
						DataBank["Next_Slide"] = "No Qualify Standard";
						Config["Class"] = 1;
					}
					break;

				case "Alcohol":
					if (DataBank.GetInt32("AlcoholYes") == 0 )
					{
						DataBank["Next_Slide"] = "No Qualify Standard";
						Config["Class"] = 1;
					}
					break;

				case "Drugs":
					if (DataBank.GetInt32("DrugsYes") == 0 )
					{
						DataBank["Next_Slide"] = "No Qualify Standard";
						Config["Class"] = 1;
					}
					break;

				case "DWI":
					if (DataBank.GetInt32("DWIYes") == 0 )
					{
						DataBank["Next_Slide"] = "No Qualify Standard";
						Config["Class"] = 1;
					}
					break;

				case "Felon":
					if (DataBank.GetInt32("FelonYes") == 0 )
					{
						DataBank["Next_Slide"] = "No Qualify Standard";
						Config["Class"] = 1;
					}
					break;

				case "PNS":
					// This sets Class 2 every time and leaves "Next_Slide" untouched.
					Config["Class"] = 2;
					break;

				default:
					// Action names must match exactly, since a C# string switch is case-sensitive.
					// Any other name throws, and nothing is written.
					throw new Exception("Unknown action \"" + Action + "\"");
			}
		}
	}
}
