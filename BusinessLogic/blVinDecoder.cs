/*
 * Validates a VIN string and looks up vehicle data for it from a YearMakeModels table. VinCheck
 * normalises the string, checks its length and last four characters, then recomputes the weighted
 * check digit. On a match it fills Year from the tenth character and Make from the database.
 * GetModel and GetSeries narrow the lookup further, each taking the values chosen at the previous
 * level, and return their lists without storing them.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections;
using Pelbeza;
namespace BusinessLogic
{
	public class blVinDecoder
	{
		/// <summary>
		/// Set by VinCheck only when the check digit matches; after a failed check it keeps its
		/// previous value.
		/// </summary>
		private short _year;
		private ArrayList _make;
		/// <summary>
		/// Nothing in this class assigns _model or _series except their property setters.
		/// </summary>
		private ArrayList _model;
		private ArrayList _series;

		public short Year
		{
			get{	return this._year;}
			set{	this._year = value;	}
		}
		public ArrayList Make
		{
			get{	return this._make;}
			set{	this._make = value;	}
		}
		public ArrayList Model
		{
			get{	return this._model;}
			set{	this._model = value;	}
		}
		public ArrayList Series
		{
			get{	return this._series;}
			set{	this._series = value;	}
		}
		public blVinDecoder()
		{

		}
		public bool VinCheck(string thisVin)
		{
			//---------- BEGIN "I TO 1" CODE ---------------
			bool passed = true;
			// Each character is uppercased and I, O and Q are mapped to 1, 0 and 0, so the letter
			// tables below only ever see normalised characters.
			string newVin = string.Empty;
			foreach (char c in thisVin)
			{
				char c1 = char.ToUpper(c);

				if (c1 == 'I')
				{
					newVin += "1";
				}
				else if (c1 == 'O')
				{
					newVin += "0";
				}
				else if (c1 == 'Q')
				{
					newVin += "0";
				}
				else
				{
					newVin += c1;
				}
			}

			thisVin = newVin;
			//---------- END "I TO 1" CODE ---------------

			int startposition = 13;

			// Substring(13, 4) reads indices 13 to 16, so at least 17 characters are required;
			// longer strings are accepted, but characters after index 16 are never read.
			if (thisVin.Length >= 17)
			{
				string lastFour = thisVin.Substring(startposition, 4);

				foreach (char c1 in lastFour)
				{
					if (!char.IsNumber(c1))
						passed = false;
				}
			}
			else
			{
				passed = false;
			}

			if (passed == true)
			{
				int total = 0;
				// Walks exactly the first 17 characters, adding each character's value times its
				// position weight. Position 9 weighs zero because it holds the check digit being
				// verified.
				for (int i = 0; i <= 16; i++)
				{
					int n;
					//transliterate the character to its numeric value
					switch(thisVin.Substring(i,1))
					{
						case "A": n=1;break;
						case "B": n=2;break;
						case "C": n=3;break;
						case "D": n=4;break;
						case "E": n=5;break;
						case "F": n=6;break;
						case "G": n=7;break;
						case "H": n=8;break;
						case "J": n=1;break;
						case "K": n=2;break;
						case "L": n=3;break;
						case "M": n=4;break;
						case "N": n=5;break;
						case "O": n=6;break;
						case "P": n=7;break;
						case "R": n=9;break;
						case "S": n=2;break;
						case "T": n=3;break;
						case "U": n=4;break;
						case "V": n=5;break;
						case "W": n=6;break;
						case "X": n=7;break;
						case "Y": n=8;break;
						case "Z": n=9;break;
						// Characters not in the letter table, normally digits, are converted by
						// NullHandler.ToInt32.
						default: n=NullHandler.ToInt32(thisVin.Substring(i,1));break;
					}
					int j = 0; 
					//multiply by weighting factor
					switch (i+1)
					{
						case 1: j=n*8;break;
						case 2: j=n*7;break;
						case 3: j=n*6;break;
						case 4: j=n*5;break;
						case 5: j=n*4;break;
						case 6: j=n*3;break;
						case 7: j=n*2;break;
						case 8: j=n*10;break;
							//the ninth position is zero because it is the check digit
						case 9: j=0;break;
						case 10: j=n*9;break;
						case 11: j=n*8;break;
						case 12: j=n*7;break;
						case 13: j=n*6;break;
						case 14: j=n*5;break;
						case 15: j=n*4;break;
						case 16: j=n*3;break;
						case 17: j=n*2;break;
					}
					//total and add it to itself
					total += j;
				}
				//Take the sum total from this and divide it by 11
				int total1 = NullHandler.ToInt32(total/11);
				//And take the whole number it gives you and plug it into the
				//following formula total minus(total for 11*whole number),
				//This gives you remainder of the total and eleven.
				int remainder = total - (total1 * 11);
				//this remainder is the check digit
				string check = remainder.ToString();
				// The remainder is total mod 11, ranging from 0 to 10. For example, a total of 351
				// gives 351/11 = 31, then 351 - 341 = 10, which becomes "X".
				if (check == "10") check = "X";

				// Index 8 is the ninth character. On a match the year is set first because GetMake
				// queries by that year.
				if (thisVin.Substring(8,1) != check)passed = false;
				else
				{
					this._year = this.GetYear(thisVin);

					this._make = this.GetMake(this._year);
				}
			}
			return passed;
		}
		public short GetYear(string vin)
		{
			short year = 0;

			// Index 9 is the tenth character. A character not in the table leaves year at 0, and
			// VinCheck then queries makes for year 0.
			switch(vin.Substring(9,1))
			{
				case "2":year=2002;break;
				case "3":year=2003;break;
				case "4":year=2004;break;
				case "5":year=2005;break;
				case "6":year=2006;break;
				case "7":year=2007;break;
				case "8":year=2008;break;
				case "9":year=2009;break;
				case "A":year=2010;break;
				case "B":year=2011;break;
				case "C":year=2012;break;
				case "D":year=2013;break;
				case "E":year=2014;break;
				case "F":year=2015;break;
				case "G":year=2016;break;
				case "H":year=2017;break;
				case "J":year=2018;break;
				case "K":year=2019;break;
				case "L":year=2020;break;
				case "M":year=2021;break;
				case "N":year=2022;break;
				case "P":year=2023;break;
				case "R":year=2024;break;
				case "S":year=2025;break;
				case "T":year=2026;break;
				case "V":year=2027;break;
				case "W":year=2028;break;
				case "X":year=2029;break;
				case "Y":year=2030;break;
				// The codes repeat every 30 years; this table keeps the 2001 to 2030 cycle.
				case "1":year=2001;break;
			}
			return year;

		}

		public ArrayList GetMake(short thisYear)
		{
			ArrayList returnArray = new ArrayList();
			// The year is appended as a number, so the query returns the distinct makes listed for
			// that one year.
			string strSQL = "SELECT DISTINCT [Make] FROM YearMakeModels WHERE Year =" + thisYear;
			SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
			try
			{
				myConnection.Open();
				SqlCommand cmd = new SqlCommand(strSQL, myConnection);
				// CloseConnection makes dr.Close() also close myConnection.
				SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

				while (dr.Read())
				{
					returnArray.Add(dr["Make"].ToString());
				}
				dr.Close();
			}
			catch (Exception e)
			{
				// Errors are shown in a message box rather than thrown, so the caller gets
				// whatever rows were read before the failure, possibly none.
				MessageBox.Show(e.Message);
			}
			return returnArray;
		}

		public ArrayList GetModel(short thisYear, string thisMake)
		{
			ArrayList returnArray = new ArrayList();
			string strSQL = "SELECT DISTINCT [Model] FROM YearMakeModels WHERE Year =" + thisYear + " AND Make = @Make";
			SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
			try
			{
				myConnection.Open();
				SqlCommand cmd = new SqlCommand(strSQL, myConnection);
				// A null make is sent as an empty string, which matches only rows whose Make is
				// empty.
				cmd.Parameters.AddWithValue("@Make", (object)thisMake ?? string.Empty);
				SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

				while (dr.Read())
				{
					returnArray.Add(dr["Model"].ToString());
				}
				dr.Close();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
			return returnArray;
		}

		public ArrayList GetSeries(short thisYear, string thisMake, string thisModel)
		{
			ArrayList returnArray = new ArrayList();
			// Same pattern as GetModel, narrowed by both make and model; null arguments become
			// empty strings.
			string strSQL = "SELECT DISTINCT [Series] FROM YearMakeModels WHERE Year =" + thisYear + " AND Make = @Make AND Model = @Model";
			SqlConnection myConnection = new SqlConnection(UtilityCode.GetConnectionString());
			try
			{
				myConnection.Open();
				SqlCommand cmd = new SqlCommand(strSQL, myConnection);
				cmd.Parameters.AddWithValue("@Make", (object)thisMake ?? string.Empty);
				cmd.Parameters.AddWithValue("@Model", (object)thisModel ?? string.Empty);
				SqlDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

				while (dr.Read())
				{
					returnArray.Add(dr["Series"].ToString());
				}
				dr.Close();
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
			}
			return returnArray;
		}
	}
}
