using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.IO;
using Microsoft.VisualBasic;
using Pelbeza;

namespace DataAccess
{
	/// <summary>
	/// Builds and checks license codes, and keeps the licensing rows of ProgramInfo and DealerInfo
	/// in step with an autoexec.lic import file.
	/// </summary>
	public class daLicensing
	{
		#region declarations
		private string _classCode;
		public string ClassCode
		{
			get { return _classCode; }
			set { _classCode = value; }
		}
		#endregion

		#region public methods
		/// <summary>
		/// Decodes the older code layout. Character 11 picks one of ten digit layouts, three
		/// letters are turned back into digits, and the date is accepted only if the embedded ID
		/// matches the stored ClassID and the check digit matches.
		/// </summary>
		public DateTime GetExpirationDate_OldMethod(string decryptedString)
		{
			string inStr = decryptedString;
			// 05/20/1951 is the result for every rejected or unreadable code, so callers treat it
			// as "not licensed".
			DateTime expirationDate = NullHandler.ToDateMin("05/20/1951");

			string splitPosition = "";

			daLicensing licensing = new daLicensing();

			if (string.IsNullOrEmpty(inStr))
			{
				// An empty argument falls back to the stored ClassCode, read through a separate
				// instance.
				inStr = licensing.GetClassCode();
			}

			inStr = NullHandler.LetterOrDigitsOnly(inStr);

			splitPosition = Strings.Mid(inStr, 11, 1);

			int numberOne = 0;
			int numberTwo = 0;
			int numberThree = 0;

			// Strings.Mid is 1-based and returns an empty string past the end, so a short code
			// yields empty letters, which ConvertLetterToNumber turns into the bare seed. Any
			// character other than 0 to 8, including 9, takes the default layout.
			switch (splitPosition)
			{
				case "0":
					numberOne = ConvertLetterToNumber(Strings.Mid(inStr, 3, 1), -4);
					numberTwo = ConvertLetterToNumber(Strings.Mid(inStr, 7, 1), -1);
					numberThree = ConvertLetterToNumber(Strings.Mid(inStr, 9, 1), -7);
					break;
				case "1":
					numberOne = ConvertLetterToNumber(Strings.Mid(inStr, 1, 1), -10);
					numberTwo = ConvertLetterToNumber(Strings.Mid(inStr, 5, 1), -8);
					numberThree = ConvertLetterToNumber(Strings.Mid(inStr, 9, 1), -3);
					break;
				case "2":
					numberOne = ConvertLetterToNumber(Strings.Mid(inStr, 4, 1), -4);
					numberTwo = ConvertLetterToNumber(Strings.Mid(inStr, 6, 1), -10);
					numberThree = ConvertLetterToNumber(Strings.Mid(inStr, 10, 1), -6);
					break;
				case "3":
					numberOne = ConvertLetterToNumber(Strings.Mid(inStr, 2, 1), -9);
					numberTwo = ConvertLetterToNumber(Strings.Mid(inStr, 5, 1), -1);
					numberThree = ConvertLetterToNumber(Strings.Mid(inStr, 8, 1), -7);
					break;
				case "4":
					numberOne = ConvertLetterToNumber(Strings.Mid(inStr, 5, 1), -5);
					numberTwo = ConvertLetterToNumber(Strings.Mid(inStr, 8, 1), -6);
					numberThree = ConvertLetterToNumber(Strings.Mid(inStr, 9, 1), -5);
					break;
				case "5":
					numberOne = ConvertLetterToNumber(Strings.Mid(inStr, 3, 1), -2);
					numberTwo = ConvertLetterToNumber(Strings.Mid(inStr, 6, 1), -5);
					numberThree = ConvertLetterToNumber(Strings.Mid(inStr, 9, 1), -10);
					break;
				case "6":
					numberOne = ConvertLetterToNumber(Strings.Mid(inStr, 6, 1), -3);
					numberTwo = ConvertLetterToNumber(Strings.Mid(inStr, 7, 1), -9);
					numberThree = ConvertLetterToNumber(Strings.Mid(inStr, 12, 1), -4);
					break;
				case "7":
					numberOne = ConvertLetterToNumber(Strings.Mid(inStr, 1, 1), -2);
					numberTwo = ConvertLetterToNumber(Strings.Mid(inStr, 2, 1), -10);
					numberThree = ConvertLetterToNumber(Strings.Mid(inStr, 6, 1), -1);
					break;
				case "8":
					numberOne = ConvertLetterToNumber(Strings.Mid(inStr, 4, 1), -3);
					numberTwo = ConvertLetterToNumber(Strings.Mid(inStr, 8, 1), -3);
					numberThree = ConvertLetterToNumber(Strings.Mid(inStr, 12, 1), -8);
					break;
				default:
					numberOne = ConvertLetterToNumber(Strings.Mid(inStr, 3, 1), -5);
					numberTwo = ConvertLetterToNumber(Strings.Mid(inStr, 7, 1), -2);
					numberThree = ConvertLetterToNumber(Strings.Mid(inStr, 12, 1), -8);
					break;
			}

			// Each number replaces the letter it came from, as text. A negative or two-digit value
			// lengthens the string and shifts every later position read below.
			switch (splitPosition)
			{
				case "0":
					inStr = Strings.Mid(inStr, 1, 2) + numberOne + Strings.Mid(inStr, 4, 3) + numberTwo + Strings.Mid(inStr, 8, 1) + numberThree + Strings.Mid(inStr, 10, 3);
					break;
				case "1":
					inStr = numberOne + Strings.Mid(inStr, 2, 3) + numberTwo + Strings.Mid(inStr, 6, 3) + numberThree + Strings.Mid(inStr, 10, 3);
					break;
				case "2":
					inStr = Strings.Mid(inStr, 1, 3) + numberOne + Strings.Mid(inStr, 5, 1) + numberTwo + Strings.Mid(inStr, 7, 3) + numberThree + Strings.Mid(inStr, 11, 2);
					break;
				case "3":
					inStr = Strings.Mid(inStr, 1, 1) + numberOne + Strings.Mid(inStr, 3, 2) + numberTwo + Strings.Mid(inStr, 6, 2) + numberThree + Strings.Mid(inStr, 9, 4);
					break;
				case "4":
					inStr = Strings.Mid(inStr, 1, 4) + numberOne + Strings.Mid(inStr, 6, 2) + numberTwo + numberThree + Strings.Mid(inStr, 10, 3);
					break;
				case "5":
					inStr = Strings.Mid(inStr, 1, 2) + numberOne + Strings.Mid(inStr, 4, 2) + numberTwo + Strings.Mid(inStr, 7, 2) + numberThree + Strings.Mid(inStr, 10, 3);
					break;
				case "6":
					inStr = Strings.Mid(inStr, 1, 5) + numberOne + numberTwo + Strings.Mid(inStr, 8, 4) + numberThree;
					break;
				case "7":
					inStr = numberOne.ToString() + numberTwo + Strings.Mid(inStr, 3, 3) + numberThree + Strings.Mid(inStr, 7, 6);
					break;
				case "8":
					inStr = Strings.Mid(inStr, 1, 3) + numberOne + Strings.Mid(inStr, 5, 3) + numberTwo + Strings.Mid(inStr, 9, 3) + numberThree;
					break;
				default:
					inStr = Strings.Mid(inStr, 1, 2) + numberOne + Strings.Mid(inStr, 4, 3) + numberTwo + Strings.Mid(inStr, 8, 4) + numberThree;
					break;
			}

			// Five scattered digits form a number. Its layout-specific offset and divisor give a
			// value that, less 1012, must equal the stored ClassID.
			string date_pt_1 = Strings.Mid(inStr, 4, 1) + Strings.Mid(inStr, 3, 1) + Strings.Mid(inStr, 12, 1) + Strings.Mid(inStr, 6, 1) + Strings.Mid(inStr, 10, 1);

			double date_pt_2 = NullHandler.ToDouble(date_pt_1);
			switch (splitPosition)
			{
				case "0":
					// Math.Round with no mode rounds a .5 result to the nearest even number.
					date_pt_2 = Math.Round((date_pt_2 - 13) / 6, 0);
					break;
				case "1":
					date_pt_2 = Math.Round((date_pt_2 - 407) / 9, 0);
					break;
				case "2":
					date_pt_2 = Math.Round((date_pt_2 - 392) / 5, 0);
					break;
				case "3":
					date_pt_2 = Math.Round((date_pt_2 - 169) / 7, 0);
					break;
				case "4":
					date_pt_2 = Math.Round((date_pt_2 - 1504) / 8, 0);
					break;
				case "5":
					date_pt_2 = Math.Round((date_pt_2 / 3) - 160, 0);
					break;
				case "6":
					date_pt_2 = Math.Round((date_pt_2 / 4) - 27, 0);
					break;
				case "7":
					date_pt_2 = Math.Round((date_pt_2 / 5) - 279, 0);
					break;
				case "8":
					date_pt_2 = Math.Round((date_pt_2 / 6) - 12, 0);
					break;
				default:
					date_pt_2 = Math.Round((date_pt_2 / 8) - 16, 0);
					break;
			}

			// The six digits read here carry the date, and their CalcModulus10 check digit must
			// equal the layout digit.
			string dateResult = Strings.Mid(inStr, 2, 1)
			                    + Strings.Mid(inStr, 8, 1)
			                    + Strings.Mid(inStr, 5, 1)
			                    + Strings.Mid(inStr, 9, 1)
			                    + Strings.Mid(inStr, 7, 1)
			                    + Strings.Mid(inStr, 1, 1);

			date_pt_2 = date_pt_2 - 1012;
			string classID = UtilityCode.DecryptString(licensing.GetClassID(), "ENCRYPTION_KEY");

			if (date_pt_2 == NullHandler.ToInt32(classID))
			{
				if (NullHandler.ToInt32(splitPosition) != CalcModulus10(dateResult))
				{
				}
				else
				{
					//decrypt the value
					double date_pt_3 = NullHandler.ToDouble(dateResult);
					// Worked example: 200000 becomes ((200000 + 39) / 2 - 400) / 2 = 49809.75,
					// which rounds to 49810 and is then padded to five digits and reordered to
					// positions 3, 1, 5, 2, 4.
					date_pt_3 = date_pt_3 + 39;
					date_pt_3 = date_pt_3 / 2;
					date_pt_3 = date_pt_3 - 400;
					date_pt_3 = date_pt_3 / 2;
					date_pt_3 = Math.Round(date_pt_3, 0);
					dateResult = date_pt_3.ToString();
					dateResult = dateResult.PadLeft(5, Convert.ToChar("0"));
					dateResult = Strings.Mid(dateResult, 3, 1) +
						           Strings.Mid(dateResult, 1, 1) +
						           Strings.Mid(dateResult, 5, 1) +
						           Strings.Mid(dateResult, 2, 1) +
						           Strings.Mid(dateResult, 4, 1);

					date_pt_3 = NullHandler.ToDouble(dateResult);
					// The reordered number is read as an OLE Automation date, a count of days from
					// 30 December 1899.
					expirationDate = DateTime.FromOADate(date_pt_3);

					TimeSpan ts = System.DateTime.Today.Subtract(expirationDate);
					// A date more than 1000 days in the past is treated as invalid, not as
					// expired.
					if (ts.Days > 1000)
					{
						expirationDate = NullHandler.ToDateMin("05/20/1951");
					}
				}
			}

			return expirationDate;
		}

		/// <summary>
		/// Decodes a code made by GetLicenseCode. A null code throws, and a code shorter than 12
		/// characters makes Substring throw; GetDaysLeft turns either into -1000.
		/// </summary>
		public DateTime GetExpirationDate(string codeString)
		{
			DateTime expirationDate = NullHandler.ToDateMin("05/20/1951");

			// Drops positions 1, 6, 10 and 14, which GetLicenseCode fills with random characters,
			// leaving 12 characters.
			if (codeString.Length == 16)
			{
				//remove hyphens
				codeString = codeString.Substring(0, 1)
							+ codeString.Substring(2, 4)					//skip first hyphen
							+ codeString.Substring(7, 3)					//skip second hyphen
							+ codeString.Substring(11, 3)
							+ codeString.Substring(15, 1);
			}

			//first we will throw out any potential "O's" or "I's" that may have been typed in (rather than 0 and 1).
			//let's go ahead and convert those to zero and one just in case.
			codeString = codeString.Replace("O", "0");
			codeString = codeString.Replace("I", "1");

			//first we will get the 'classid' which is scrambled up from the get go.
			string classIDcode = codeString.Substring(3, 2) + codeString.Substring(10, 2);
			// Positions 3-4 and 10-11 hold the dealer ID plus 1173 as four digits. The result is
			// compared as an unpadded integer string, so a stored ID with leading zeros never
			// matches.
			int classIDInt = NullHandler.ToInt32(classIDcode);

			//subtract 1173 to get our classId
			classIDInt = classIDInt - 1173;

			//convert it back to string
			string classIDString = classIDInt.ToString();

			//then we get the month
			string expMonth = codeString.Substring(1, 2);
			// An unrecognised month code falls through to January.
			string formattedExpMonth = "01";

			switch (expMonth)
			{
                case "9J":
                    formattedExpMonth = "01";
                    break;
                case "Y9":
                    formattedExpMonth = "02";
                    break;
                case "G6":
                    formattedExpMonth = "03";
                    break;
                case "81":
                    formattedExpMonth = "04";
                    break;
                case "3K":
                    formattedExpMonth = "05";
                    break;
                case "EE":
                    formattedExpMonth = "06";
                    break;
                case "X8":
                    formattedExpMonth = "07";
                    break;
                case "3A":
                    formattedExpMonth = "08";
                    break;
                case "H6":
                    formattedExpMonth = "09";
                    break;
                case "W2":
                    formattedExpMonth = "10";
                    break;
                case "U4":
                    formattedExpMonth = "11";
                    break;
                case "B6":
                    formattedExpMonth = "12";
                    break;
			}

			//let's get our day now
			string expDay = codeString.Substring(6, 2);

			//now the year
			string expYear = "2013";
			// An unknown year letter falls through to 2013. This table must stay the exact inverse
			// of the one in GetLicenseCode.
			string yearCode = codeString.Substring(5, 1);

			switch (yearCode)
			{
                case "A":
                    expYear = "2013";
                    break;
                case "B":
                    expYear = "2019";
                    break;
                case "C":
                    expYear = "2028";
                    break;
                case "D":
                    expYear = "2016";
                    break;
                case "E":
                    expYear = "2017";
                    break;
                case "F":
                    expYear = "2018";
                    break;
                case "G":
                    expYear = "2014";
                    break;
                case "H":
                    expYear = "2020";
                    break;
                case "1":
                    expYear = "2021";
                    break;
                case "J":
                    expYear = "2022";
                    break;
                case "K":
                    expYear = "2023";
                    break;
                case "L":
                    expYear = "2024";
                    break;
                case "M":
                    expYear = "2025";
                    break;
                case "N":
                    expYear = "2026";
                    break;
                case "0":
                    expYear = "2027";
                    break;
                case "P":
                    expYear = "2015";
                    break;
                case "Q":
                    expYear = "2029";
                    break;
                case "R":
                    expYear = "2030";
                    break;
                case "S":
                    expYear = "2031";
                    break;
                case "T":
                    expYear = "2032";
                    break;
                case "U":
                    expYear = "2033";
                    break;
                case "V":
                    expYear = "2034";
                    break;
                case "W":
                    expYear = "2035";
                    break;
                case "X":
                    expYear = "2036";
                    break;
                case "Y":
                    expYear = "2037";
                    break;
                case "Z":
                    expYear = "2038";
                    break;
			}

			//next we find out if it is a accouting client
			int accountingFlagPos = 6;

			// Position 9 holds R for an accounting client. The flag enters the checksum as 9 for R
			// and 6 for anything else.
			string accountingString = codeString.Substring(9, 1);

			if (accountingString == "R")
			{
				accountingFlagPos = 9;
			}

			//now we get where the checksum begins (number)
			string checkSum = codeString.Substring(0, 1);
			// Position 0 is the checksum's tens digit as a letter, P=1 to X=9; any other character
			// reads as 1.
			string checkSumNum = "1";

            switch (checkSum)
            {
                case "P":
                    checkSumNum = "1";
                    break;
                case "Q":
                    checkSumNum = "2";
                    break;
                case "R":
                    checkSumNum = "3";
                    break;
                case "S":
                    checkSumNum = "4";
                    break;
                case "T":
                    checkSumNum = "5";
                    break;
                case "U":
                    checkSumNum = "6";
                    break;
                case "V":
                    checkSumNum = "7";
                    break;
                case "W":
                    checkSumNum = "8";
                    break;
                case "X":
                    checkSumNum = "9";
                    break;
            }

			//now the second checksum digit
			string tempString = codeString.Substring(8, 1);

			// The tens digit comes from position 0 and the units digit from position 8.
			string checkSumCode = checkSumNum + tempString;
			int checkSumInt = NullHandler.ToInt32(checkSumCode);

			string date = formattedExpMonth + "-" + expDay + "-" + expYear;

			// The date is built month first as text, e.g. 03-15-2024.
			expirationDate = NullHandler.ToDateMin(date);

			//now a quick check to see that this was valid
			int checkSumCalc = NullHandler.ToInt32(formattedExpMonth) + NullHandler.ToInt32(expDay) + NullHandler.ToInt32(expYear) + accountingFlagPos - 2000;
			// Example: March 15 2024 for an accounting client gives 3 + 15 + 2024 + 9 - 2000 = 51,
			// so position 0 must be T and position 8 must be 1. Both the ID and the checksum must
			// match, or the fallback date is returned.
			if (classIDString == UtilityCode.DecryptString(GetClassID(), "ENCRYPTION_KEY"))
			{
				if (checkSumCalc == checkSumInt)
				{
				}
				else
				{
					expirationDate = NullHandler.ToDateMin("05/20/1951");
				}
			}
			else
			{
				expirationDate = NullHandler.ToDateMin("05/20/1951");
			}

			return expirationDate;
		}

		/// <summary>
		/// Builds a 16-character code from the checksum letter, month code, dealer ID, year letter,
		/// day, checksum digit and accounting flag. Today's date is mixed in, and positions 1, 6,
		/// 10 and 14 hold random characters.
		/// </summary>
		public string GetLicenseCode(string dealerID, DateTime expirationDate, string accountingFlag)
		{
			string licenseCode = "";

			//get our month
			int monthInt = expirationDate.Month;
			string expirationMonth = monthInt.ToString().PadLeft(2, '0');
			string monthValue = "9J";

			switch (expirationMonth)
			{
                case "01":
                    monthValue = "9J";
                    break;
                case "02":
                    monthValue = "Y9";
                    break;
                case "03":
                    monthValue = "G6";
                    break;
                case "04":
                    monthValue = "81";
                    break;
                case "05":
                    monthValue = "3K";
                    break;
                case "06":
                    monthValue = "EE";
                    break;
                case "07":
                    monthValue = "X8";
                    break;
                case "08":
                    monthValue = "3A";
                    break;
                case "09":
                    monthValue = "H6";
                    break;
                case "10":
                    monthValue = "W2";
                    break;
                case "11":
                    monthValue = "U4";
                    break;
                case "12":
                    monthValue = "B6";
                    break;
			}

			//get our dealer ID
			int dealerIDInt = NullHandler.ToInt32(dealerID);

			//get our encrypted dealer ID
			int classIDEncrypted = dealerIDInt + 1173;
			// Dealer IDs from 0 to 8826 keep the sum at four digits. A larger ID gives five
			// digits, and the split below drops the last one.
			string classIDEncryptedString = classIDEncrypted.ToString().PadLeft(4, '0');

			//get first and second dealer ID and move them to the end later.
			string dealerIDFirstTwoCharacters = classIDEncryptedString.Substring(0, 2);
			string dealerIDLastTwoCharacters = classIDEncryptedString.Substring(2, 2);

			//get our year
			int expYearInt = expirationDate.Year;

			// Years outside 2013-2038 fall through to A, which decodes as 2013.
			string expYearValue = "A";

			switch (expYearInt)
			{
                case 2013:
                    expYearValue = "A";
                    break;
                case 2014:
                    expYearValue = "G";
                    break;
                case 2015:
                    expYearValue = "P";
                    break;
                case 2016:
                    expYearValue = "D";
                    break;
                case 2017:
                    expYearValue = "E";
                    break;
                case 2018:
                    expYearValue = "F";
                    break;
                case 2019:
                    expYearValue = "B";
                    break;
                case 2020:
                    expYearValue = "H";
                    break;
                case 2021:
                    expYearValue = "I";
                    break;
                case 2022:
                    expYearValue = "J";
                    break;
                case 2023:
                    expYearValue = "K";
                    break;
                case 2024:
                    expYearValue = "L";
                    break;
                case 2025:
                    expYearValue = "M";
                    break;
                case 2026:
                    expYearValue = "N";
                    break;
                case 2027:
                    expYearValue = "O";
                    break;
                case 2028:
                    expYearValue = "C";
                    break;
                case 2029:
                    expYearValue = "Q";
                    break;
                case 2030:
                    expYearValue = "R";
                    break;
                case 2031:
                    expYearValue = "S";
                    break;
                case 2032:
                    expYearValue = "T";
                    break;
                case 2033:
                    expYearValue = "U";
                    break;
                case 2034:
                    expYearValue = "V";
                    break;
                case 2035:
                    expYearValue = "W";
                    break;
                case 2036:
                    expYearValue = "X";
                    break;
                case 2037:
                    expYearValue = "Y";
                    break;
                case 2038:
                    expYearValue = "Z";
                    break;
			}

			//get our day
			int expDayInt = expirationDate.Day;
			string expDayValue = expDayInt.ToString().PadLeft(2, '0');

			//see if it is an accounting client
			string accountingFlagValue = "R";

			// Only the exact text "No" marks a non-accounting client; anything else, including
			// null, gives R.
			if (accountingFlag == "No")
			{
				accountingFlagValue = "T";
			}

			int accountingFlagPos = 6;

			if (accountingFlagValue == "R")
			{
				accountingFlagPos = 9;
			}

			//for the checksum, we will add it all together and shorten it up
			int checkSumInt = monthInt + expDayInt + expYearInt + accountingFlagPos - 2000;

			//get the first number and create the variable for it
			int checkSumRight = NullHandler.ToInt32(checkSumInt.ToString().Substring(0, 1));

			// For years 2013-2038 the sum lies between 21 and 90, so it always has two digits. The
			// letter here and the digit below are its tens and units; 51 gives T and 1.
			string checkSumLetter = "P";

            switch (checkSumRight)
            {
                case 1:
                    checkSumLetter = "P";
                    break;
                case 2:
                    checkSumLetter = "Q";
                    break;
                case 3:
                    checkSumLetter = "R";
                    break;
                case 4:
                    checkSumLetter = "S";
                    break;
                case 5:
                    checkSumLetter = "T";
                    break;
                case 6:
                    checkSumLetter = "U";
                    break;
                case 7:
                    checkSumLetter = "V";
                    break;
                case 8:
                    checkSumLetter = "W";
                    break;
                case 9:
                    checkSumLetter = "X";
                    break;
            }

			//get the second number
			string checkSumFirstNumber = checkSumInt.ToString().Substring(1, 1);

			//now let's put it all together so we can scramble it up
			licenseCode = checkSumLetter
											+ monthValue
											+ dealerIDFirstTwoCharacters
											+ expYearValue
											+ expDayValue
											+ checkSumFirstNumber
											+ accountingFlagValue
											+ dealerIDLastTwoCharacters;

			//add todays month
			string todaysMonth = System.DateTime.Today.Month.ToString().PadLeft(2, Convert.ToChar("0"));
			string todaysDay = System.DateTime.Today.Day.ToString().PadLeft(2, Convert.ToChar("0"));
			// Year minus 2000 is two digits only for years 2010 to 2099.
			string todaysYear = (System.DateTime.Today.Year - 2000).ToString();

			// Inserts today's month, year and day into the 12 characters, giving 16. The last two
			// of the 12 characters are not carried over.
			licenseCode = licenseCode.Substring(0, 2)
										+ todaysMonth
										+ licenseCode.Substring(2, 5)
										+ todaysYear
										+ licenseCode.Substring(7, 3)
										+ todaysDay;

			//now let's scramble the damn thing up
			licenseCode = licenseCode.Substring(0, 1)
										+ GetRandomCharacter(1)
										+ licenseCode.Substring(1, 4)
										+ GetRandomCharacter(1)
										+ licenseCode.Substring(5, 3)
										+ GetRandomCharacter(1)
										+ licenseCode.Substring(8, 3)
										+ GetRandomCharacter(1)
										+ licenseCode.Substring(11, 1);

			// Only the first 12 of those 16 characters are kept, with a random character inserted
			// at positions 1, 6, 10 and 14, the ones GetExpirationDate drops.
			return licenseCode.ToUpper();       //upper case just in case
		}

		private string GetRandomCharacter(int length)
		{
			string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ0123456789";
			char[] stringChars = new char[length];

			for (int i = 0; i < length; i++)
			{
				// This uses the shared static rand, and Random is not thread-safe, so calls must
				// stay on one thread.
				stringChars[i] = chars[rand.Next(chars.Length)];
			}

			return new string(stringChars);
		}
		#endregion

		#region private methods
		/// <summary>
		/// Maps a 20-letter alphabet without F, I, L, O, Q and S to 0-19 and adds the seed. Any
		/// other text, including an empty string, yields the seed alone.
		/// </summary>
		private int ConvertLetterToNumber(string letter, int seed)
		{
			int retValue = 0;

            switch (letter)
            {
                case "A":
                    retValue = 0;
                    break;
                case "B":
                    retValue = 1;
                    break;
                case "C":
                    retValue = 2;
                    break;
                case "D":
                    retValue = 3;
                    break;
                case "E":
                    retValue = 4;
                    break;
                case "G":
                    retValue = 5;
                    break;
                case "H":
                    retValue = 6;
                    break;
                case "J":
                    retValue = 7;
                    break;
                case "K":
                    retValue = 8;
                    break;
                case "M":
                    retValue = 9;
                    break;
                case "N":
                    retValue = 10;
                    break;
                case "P":
                    retValue = 11;
                    break;
                case "R":
                    retValue = 12;
                    break;
                case "T":
                    retValue = 13;
                    break;
                case "U":
                    retValue = 14;
                    break;
                case "V":
                    retValue = 15;
                    break;
                case "W":
                    retValue = 16;
                    break;
                case "X":
                    retValue = 17;
                    break;
                case "Y":
                    retValue = 18;
                    break;
                case "Z":
                    retValue = 19;
                    break;
            }
			retValue = retValue + seed;
			return retValue;
		}

		/// <summary>
		/// Inverse of ConvertLetterToNumber, without the seed; numbers outside 0-19 give an empty
		/// string.
		/// </summary>
		private string ConvertNumberToLetter(int number)
		{
			string letter = "";

            switch (number)
            {
                case 0:
                    letter = "A";
                    break;
                case 1:
                    letter = "B";
                    break;
                case 2:
                    letter = "C";
                    break;
                case 3:
                    letter = "D";
                    break;
                case 4:
                    letter = "E";
                    break;
                case 5:
                    letter = "G";
                    break;
                case 6:
                    letter = "H";
                    break;
                case 7:
                    letter = "J";
                    break;
                case 8:
                    letter = "K";
                    break;
                case 9:
                    letter = "M";
                    break;
                case 10:
                    letter = "N";
                    break;
                case 11:
                    letter = "P";
                    break;
                case 12:
                    letter = "R";
                    break;
                case 13:
                    letter = "T";
                    break;
                case 14:
                    letter = "U";
                    break;
                case 15:
                    letter = "V";
                    break;
                case 16:
                    letter = "W";
                    break;
                case 17:
                    letter = "X";
                    break;
                case 18:
                    letter = "Y";
                    break;
                case 19:
                    letter = "Z";
                    break;
            }

			return letter;
		}

		/// <summary>
		/// Check digit over the digits of thisString. Counting from the left, every second digit is
		/// doubled and the digits of the product are added; the other digits are added as they are.
		/// The result is 10 minus the last digit of the total, or 0 when that digit is 0. Example:
		/// "123456" gives 1 + 4 + 3 + 8 + 5 + (1 + 2) = 24, so 6.
		/// </summary>
		private int CalcModulus10(string thisString)
		{
			int retValue = 0;
			int evenOdd = 0;
			string tempValue = "";

			for (int i = 1; i <= thisString.Length; i++)
			{
				evenOdd++;

				if (evenOdd == 2)
				{
					tempValue = (NullHandler.ToInt32(Strings.Mid(thisString, i, 1)) * 2).ToString();

					if (tempValue.Length > 1)
					{
						retValue = retValue + NullHandler.ToInt32(Strings.Mid(tempValue, 1, 1)) + NullHandler.ToInt32(Strings.Mid(tempValue, 2, 1));
					}
					else
					{
						retValue = retValue + NullHandler.ToInt32(tempValue);
					}
					evenOdd = 0;
				}
				else
				{
					retValue = retValue + NullHandler.ToInt32(Strings.Mid(thisString, i, 1));
				}
			}

			if (UtilityCode.Right(retValue.ToString(), 1) == "0")
			{
				retValue = 0;
			}
			else
			{
				// retValue cancels out, leaving 10 minus the last digit, always 1 to 9.
				retValue = retValue + 10 - NullHandler.ToInt32(UtilityCode.Right(retValue.ToString(), 1)) - retValue;
			}

			return retValue;
		}

		/// <summary>
		/// Returns the days until expiry, negative once expired. It returns -1000 when the read or
		/// the decoding throws; the initial -1 is always replaced.
		/// </summary>
		public int GetDaysLeft()
		{
			int daysLeft = -1;
			string classID = "";
			string classIDCode = "";

			// A pending autoexec.lic is imported first, so the ClassCode read below reflects it.
			if (File.Exists(Directory.GetCurrentDirectory() + "\\autoexec.lic"))
			{
				this.ReadLicenseFile();
			}

			const string GetClassIDSQL = "SELECT ClassCode FROM ProgramInfo";
			SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
			try
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand(GetClassIDSQL, cn);
				// ExecuteScalar reads only the first row. ClassCode is stored encrypted, as
				// ExtendExpirationDate writes it.
				classID = NullHandler.MyToString(cmd.ExecuteScalar());

				classIDCode = UtilityCode.DecryptString(classID, "ENCRYPTION_KEY");
				daysLeft = GetExpirationDate(classIDCode).Subtract(System.DateTime.Today).Days;
			}
			catch
			{
				daysLeft = -1000;
			}
			finally
			{
				cn.Close();
			}

			return daysLeft;
		}

		/// <summary>
		/// Reports whether ProgramInfo can be queried. The count itself is ignored, and any failure
		/// is shown to the user.
		/// </summary>
		public bool CheckConnection()
		{
			bool retValue = false;
			const string GetClassIDSQL = "SELECT COUNT(*) FROM ProgramInfo";
			SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
			try
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand(GetClassIDSQL, cn);
				NullHandler.ToInt32(cmd.ExecuteScalar());
				retValue = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				cn.Close();
			}

			return retValue;
		}

		public void ReadLicenseFile()
		{
			string text = "";

			//setup our variables for updating the dealer
			string dealerID = "";
			string dealerName = "";
			string dealerDIN = "";
			string dealerStreet = "";
			string dealerAddress2 = "";
			string dealerCity = "";
			string dealerState = "";
			string dealerZip = "";
			string dealerPhone = "";
			string dealerFax = "";
			string dealerWebSite = "";
			string annualLicenseFee = "";
			bool goToAddACost = true;
			string programType = "";
			string classCode = "";

			int addArray = 0;

			string filePath = Directory.GetCurrentDirectory() + "\\autoexec.lic";

			if (File.Exists(filePath))
			{
				StreamReader textReader = null;

				try
				{
					textReader = new StreamReader(filePath);

					while (textReader.Peek() >= 0)
					{
						text = textReader.ReadLine().Trim();
						switch (addArray)
						{
							case 0:
								dealerID = text;
								break;
							case 1:
								dealerName = text;
								break;
							case 2:
								dealerDIN = text;
								break;
							case 3:
								dealerStreet = text;
								break;
							case 4:
								dealerAddress2 = text;
								break;
							case 5:
								dealerCity = text;
								break;
							case 6:
								dealerState = text;
								break;
							case 7:
								dealerZip = text;
								break;
							case 8:
								dealerPhone = text;
								break;
							case 10:
								dealerFax = text;
								break;
							case 11:
								dealerWebSite = text;
								break;
							case 12:
								annualLicenseFee = text;
								break;
							case 13:
								goToAddACost = true;
								break;
							case 14:
								programType = text;
								break;
							case 16:
								classCode = text;
								break;
						}
						addArray++;
					}

					textReader.Close();
					// UpdateDealerInfo shows its own errors and returns normally, so _classCode is
					// set even when the database update failed.
					UpdateDealerInfo(dealerID, dealerName, dealerDIN, dealerStreet, dealerAddress2, dealerCity, dealerState, dealerZip, dealerPhone,
						               dealerFax, dealerWebSite, annualLicenseFee, goToAddACost, programType, classCode);

					_classCode = classCode;
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
				finally
				{
					// The file is deleted even when reading fails, so it is processed at most
					// once.
					File.Delete(Directory.GetCurrentDirectory() + "\\autoexec.lic");
				}
			}
		}

		private void UpdateDealerInfo(string dealerID, string dealerName, string dealerDin, string dealerStreet, string dealerAddress2,
							string dealerCity, string dealerState, string dealerZip, string dealerPhone, string dealerFax, string dealerWebSite,
							string annualLicenseFee, bool goToAddACost, string programType, string classCode)
		{
			// There is no WHERE clause, so every row of DealerInfo is updated, and every row of
			// ProgramInfo below.
			string sQuery = "UPDATE DealerInfo " +
											"SET Name = @Name, Din = @Din," +
											"Street = @Street, Address2 = @Address2," +
											"City = @City, State = @State," +
											"Zip = @Zip, Phone = @Phone," +
											"Fax = @Fax," +
											"WebSiteAddress = @WebSiteAddress";

			SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
			try
			{
				cn.Open();

				SqlCommand cmd = new SqlCommand(sQuery, cn);

				cmd.Parameters.AddWithValue("@Name", dealerName);
				cmd.Parameters.AddWithValue("@Din", dealerDin);
				cmd.Parameters.AddWithValue("@Street", dealerStreet);
				cmd.Parameters.AddWithValue("@Address2", dealerAddress2);
				cmd.Parameters.AddWithValue("@City", dealerCity);
				cmd.Parameters.AddWithValue("@State", dealerState);
				cmd.Parameters.AddWithValue("@Zip", dealerZip);
				cmd.Parameters.AddWithValue("@Phone", dealerPhone);
				cmd.Parameters.AddWithValue("@Fax", dealerFax);
				cmd.Parameters.AddWithValue("@WebSiteAddress", dealerWebSite);

				cmd.ExecuteNonQuery();
				cmd.Dispose();

				//now we will update the programinfo
				sQuery = "UPDATE ProgramInfo SET ClassID = @ClassID, ClassCode = @ClassCode," +
									"ProgramType = @ProgramType, AnnualLicenseFee = @AnnualLicenseFee," +
									"GoToAddACost = @GoToAddACost";

				cmd = new SqlCommand(sQuery, cn);

				// Stores the dealer ID as read from the file. UpdateDealerID stores it through
				// EncryptString, and GetExpirationDate decrypts ClassID before comparing.
				cmd.Parameters.AddWithValue("@ClassID", dealerID);
				cmd.Parameters.AddWithValue("@ClassCode", classCode);
				cmd.Parameters.AddWithValue("@AnnualLicenseFee", annualLicenseFee);
				cmd.Parameters.AddWithValue("@GoToAddACost", goToAddACost);
				cmd.Parameters.AddWithValue("@ProgramType", programType);

				cmd.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				cn.Close();
			}
		}

		public void UpdateDealerID(string dealerID)
		{
			const string SQLInsert = "UPDATE ProgramInfo SET ClassID = @ClassID";
			             
			SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
			try
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand(SQLInsert, cn);
				// ClassID is kept encrypted, and GetExpirationDate decrypts it before comparing.
				cmd.Parameters.AddWithValue("@ClassID", UtilityCode.EncryptString(dealerID, "ENCRYPTION_KEY"));
				cmd.ExecuteNonQuery();
				cmd.Dispose();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				cn.Close();
			}
		}

		public void ExtendExpirationDate(string licenseCode)
		{
			// ClassCode is stored encrypted, and GetDaysLeft decrypts it before decoding.
			string encryptedLicenseCode = UtilityCode.EncryptString(licenseCode, "ENCRYPTION_KEY");

			const string SQLInsert = "UPDATE ProgramInfo SET ClassCode = @ClassCode";
			SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
			try
			{
				cn.Open();
				SqlCommand cmd = new SqlCommand(SQLInsert, cn);
				cmd.Parameters.AddWithValue("@ClassCode", encryptedLicenseCode);
				cmd.ExecuteNonQuery();
				cmd.Dispose();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				cn.Close();
			}
		}

		/// <summary>
		/// Returns the stored ClassCode still encrypted, or an empty string after showing any
		/// error.
		/// </summary>
		public string GetClassCode()
		{
			string retValue = "";
			SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
			try
			{
				cn.Open();

				const string GetValueSql = "SELECT ClassCode FROM ProgramInfo";
				SqlCommand cmd = new SqlCommand(GetValueSql, cn);
				retValue = NullHandler.MyToString(cmd.ExecuteScalar());
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				cn.Close();
			}
			return retValue;
		}

		/// <summary>
		/// Returns the stored ClassID still encrypted, or an empty string after showing any error.
		/// </summary>
		public string GetClassID()
		{
			string retValue = "";
			SqlConnection cn = new SqlConnection(UtilityCode.GetConnectionString());
			try
			{
				cn.Open();

				const string GetValueSql = "SELECT ClassID FROM ProgramInfo";
				SqlCommand cmd = new SqlCommand(GetValueSql, cn);
				retValue = NullHandler.MyToString(cmd.ExecuteScalar());
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				cn.Close();
			}

			return retValue;
		}
		#endregion

		/// <summary>
		/// Seeded once for the type from the clock ticks truncated to int, and shared by all
		/// instances.
		/// </summary>
		private static Random rand = new Random((int)System.DateTime.Now.Ticks);
	}
}
