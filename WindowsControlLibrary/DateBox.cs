/*
 * A date-entry user control made of a text box that filters keystrokes, a calendar button and a
 * MonthCalendar that pops up below the box. Text is accepted if DateTime.TryParse reads it as a
 * date on or after 1 January 1901, or if it is 6 or 8 bare digits that can be read as month, day
 * and year. Other text makes Validating keep focus in the box and reset it to today. The handlers
 * share state through textBox1.Text, which each of them reads and rewrites. The _validKey flag
 * carries each key's verdict from KeyDown to KeyPress.
 */
using DataAccess;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace WindowsControlLibrary
{
    public partial class DateBox : UserControl
    {

        #region member properties

        /// <summary>
        /// Set by textBox1_KeyDown and read by textBox1_KeyPress for the same keystroke, because
        /// KeyDown fires first. Setting Handled in KeyDown does not stop the character from being
        /// inserted, so this flag is what lets KeyPress discard it.
        /// </summary>
        private bool _validKey = false;

        #endregion member properties


        /// <summary>
        /// Raw text of the inner box with no parsing on get or set; a value set here is only
        /// checked when the box next raises Validating.
        /// </summary>
        public string TextDate
        {
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }

        public DateBox()
        {
            InitializeComponent();

            this.CausesValidation = true;

            this.textBox1.Validating += new CancelEventHandler(textBox1_Validating);

        }

        /// <summary>
        /// Accepts text of exactly 6 or 8 characters that are all digits, whose first pair is a
        /// month from 1 to 12 and whose second pair is a day from 1 to 31. The remaining digits are
        /// the year and are not checked. For example, "023124" passes (month 2, day 31), and the
        /// TryParse in textBox1_Validating is what rejects it.
        /// </summary>
        private bool ConvertSixDigitsToDateCheck(string str)
        {
            bool valid = false;
            if (str.Length == 6)
            {
                if (MakeIntoDigitsString(str) == str)
                {
                    Int16 month = Convert.ToInt16(str.Substring(0, 2));
                    Int16 day = Convert.ToInt16(str.Substring(2, 2));
                    if (month >= 1 && month <= 12 && day >= 1 && day <= 31)
                    {
                        valid = true;
                    }
                }
            }
            else if (str.Length == 8)
            {
                if (MakeIntoDigitsString(str) == str)
                {
                    Int16 month = Convert.ToInt16(str.Substring(0, 2));
                    Int16 day = Convert.ToInt16(str.Substring(2, 2));
                    if (month >= 1 && month <= 12 && day >= 1 && day <= 31)
                    {
                        valid = true;
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// Keeps only the characters 0-9 in their order, so "03/15/24" gives "031524" and text with
        /// no digits gives an empty string.
        /// </summary>
        public static string MakeIntoDigitsString(string str)
        {
            string retString = string.Empty;
            int i = 0;
            while (i <= str.Length - 1)
            {
                if (str[i] >= '0' && str[i] <= '9')
                {
                    retString = retString + str.Substring(i, 1);
                }
                i++;
            }

            return retString;
        }

        public static int Asc(string thisCharacter)
        {
            return Convert.ToInt16(thisCharacter);
        }

        /// <summary>
        /// True when the text parses under the current culture and is not earlier than 1 January
        /// 1901, so that day itself counts. Any exception is shown in a message box and the method
        /// returns false.
        /// </summary>
        private bool IsDate(string value)
        {
            try
            {
                bool valid = false;
                DateTime dt;
                if (DateTime.TryParse(value, out dt))
                {
                    if (dt >= DateTime.Parse("01/01/1901"))
                    {
                        valid = true;
                    }
                }
                return valid;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// GoodDateString runs first so the two Parse calls cannot throw. The box stays disabled
        /// until monthCalendar1_DateSelected re-enables it. BringToFront lets the calendar, which
        /// sits below the box inside this control, draw over neighbouring controls.
        /// </summary>
        private void calendarButton_Click(object sender, EventArgs e)
        {
            textBox1.Text = GoodDateString(textBox1.Text);
            textBox1.Enabled = false;
            monthCalendar1.Visible = true;
            this.BringToFront();
            monthCalendar1.SelectionStart = DateTime.Parse(textBox1.Text);
            monthCalendar1.SelectionEnd = DateTime.Parse(textBox1.Text);
        }

        private void DateBox_Load(object sender, EventArgs e)
        {
            // The calendar starts hidden, and only the calendar button shows it.
            monthCalendar1.Visible = false;
        }

        /// <summary>
        /// Runs when focus leaves the box; setting e.Cancel keeps focus here.
        /// </summary>
        private void textBox1_Validating(object sender, CancelEventArgs e)
        {
            string tempString = textBox1.Text;

            // Empty text cancels without changing the text, so the box cannot be left blank.
            if (string.IsNullOrEmpty(tempString))
            {
                e.Cancel = true;
            }

            else
            {
                // Text that already counts as a date is left exactly as typed, with no
                // reformatting.
                if (!IsDate(tempString))
                {
                    if (ConvertSixDigitsToDateCheck(tempString) == true)
                    {
                        string newDateString = string.Empty;
                        // Inserts slashes after the month and day pairs; the length is known to be
                        // 6 or 8 here. For example, "031524" becomes "03/15/24" and "12312024"
                        // becomes "12/31/2024", which is then shown in the culture's short date
                        // form.
                        newDateString = DateBox.MyLeft(tempString, 2) + "/" + tempString.Substring(2, 2) + "/" + tempString.Substring(4);
                        DateTime parsedDate;
                        if (DateTime.TryParse(newDateString, out parsedDate))
                        {
                            textBox1.Text = parsedDate.ToShortDateString();
                        }
                        else
                        {
                            // The digit pattern passed but is not a real date, as with "023124":
                            // beep, reset to today and keep focus.
                            Console.Beep();
                            textBox1.Text = DateTime.Today.ToString("MM/dd/yy");
                            e.Cancel = true;
                        }
                    }
                    else
                    {
                        // Neither a date nor a digit pattern: beep, reset to today and keep focus.
                        Console.Beep();
                        textBox1.Text = DateTime.Today.ToString("MM/dd/yy");
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// GoodDateString keeps the Parse from throwing. When the calendar's new start is in a
        /// different month from the text, for example after paging, the text follows the selection;
        /// a change within the same month leaves the text alone.
        /// </summary>
        private void monthCalendar1_DateChanged(object sender, DateRangeEventArgs e)
        {
            textBox1.Text = GoodDateString(textBox1.Text);
            if (e.Start.Month != DateTime.Parse(textBox1.Text).Month)
            {
                textBox1.Text = monthCalendar1.SelectionStart.ToShortDateString();
            }
        }

        /// <summary>
        /// Falls back to today first so the Parse cannot throw. If the chosen day's month matches
        /// the text's month, the choice is written as "MM/dd/yy", the calendar closes and Tab moves
        /// focus on. Otherwise only the text changes and the calendar stays open.
        /// </summary>
        private void monthCalendar1_DateSelected(object sender, DateRangeEventArgs e)
        {
            textBox1.Enabled = true;

            if (!IsDate(textBox1.Text))
                textBox1.Text = DateTime.Today.ToShortDateString();
            if (e.Start.Month == DateTime.Parse(textBox1.Text).Month)
            {
                textBox1.Text = monthCalendar1.SelectionStart.ToString("MM/dd/yy");
                monthCalendar1.Visible = false;
                this.SendToBack();
                SendKeys.Send("{TAB}");
            }
            else
            {
                textBox1.Text = monthCalendar1.SelectionStart.ToShortDateString();
            }
        }

        /// <summary>
        /// Returns the first len characters; an empty string is returned unchanged.
        /// </summary>
        private static string MyLeft(string str, int len)
        {
            if (str.Length > 0)
                return str.Substring(0, len);
            else
                return str;
        }

        private static string MyRight(string str, int len)
        {
            if (len > 0)
            {
                if (len > str.Length)
                {
                    len = str.Length;
                }
                return str.Substring(str.Length - len, len);
            }
            else
                return str;
        }

        /// <summary>
        /// Returns the input unchanged when it parses, and today's short date otherwise; callers
        /// use it so a later DateTime.Parse of the text cannot throw.
        /// </summary>
        public string GoodDateString(string thisString)
        {
            string newDateString;
            DateTime dt;

            if (DateTime.TryParse(thisString, out dt))
            {
                newDateString = thisString;
            }
            else
            {
                newDateString = DateTime.Today.ToShortDateString();
            }
            return newDateString;
        }

        /// <summary>
        /// Decides for each key whether the following KeyPress may insert a character; any key not
        /// listed is marked invalid.
        /// </summary>
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            DateTime dt, dt2;

            // Down and Up move focus forward and back by simulating Tab and Shift+Tab.
            if (e.KeyCode == Keys.Down)
            {
                _validKey = true;
                SendKeys.Send("{TAB}");
            }
            else if (e.KeyCode == Keys.Up)
            {
                _validKey = true;
                SendKeys.Send("+{TAB}");
            }
            else if (e.KeyCode == Keys.Enter)
            {
                _validKey = true;
                // Stops the Enter character reaching the box before Tab moves focus on.
                e.SuppressKeyPress = true;
                SendKeys.Send("{TAB}");
            }
            else if (e.KeyCode == Keys.Add)
            {
                // Numpad plus steps the date one day forward, so 3/15/2024 becomes 3/16/2024, and
                // the whole text is selected so the next digit typed replaces it. Text that does
                // not parse is left as it is.
                _validKey = true;
                e.SuppressKeyPress = true;
                if (DateTime.TryParse(textBox1.Text, out dt2))
                {
                    dt = DateTime.Parse(textBox1.Text);
                    dt = dt.AddDays(1);
                    textBox1.Text = dt.ToShortDateString();
                    textBox1.SelectionStart = 0;
                    textBox1.SelectionLength = textBox1.Text.Length;
                }
            }
            else if (e.KeyCode == Keys.Subtract)
            {
                _validKey = true;
                e.SuppressKeyPress = true;
                if (DateTime.TryParse(textBox1.Text, out dt2))
                {
                    dt = DateTime.Parse(textBox1.Text);
                    dt = dt.AddDays(-1);
                    textBox1.Text = dt.ToShortDateString();
                    textBox1.SelectionStart = 0;
                    textBox1.SelectionLength = textBox1.Text.Length;
                }
            }
            else if (e.KeyValue >= (int)Keys.D0 && e.KeyValue <= (int)Keys.D9)
            {
                // Digits from the top row and from the numpad are both allowed.
                _validKey = true;
            }
            else if (e.KeyValue >= (int)Keys.NumPad0 && e.KeyValue <= (int)Keys.NumPad9)
            {
                _validKey = true;
            }
            else if (e.KeyCode == Keys.Left)
            {
                _validKey = true;
                // Selects the character before the caret, so the next digit typed overwrites it.
                if (textBox1.SelectionStart > 0)
                {
                    textBox1.SelectionStart = textBox1.SelectionStart - 1;
                    textBox1.SelectionLength = 1;
                }
            }
            else if (e.KeyCode == Keys.Right)
            {
                _validKey = true;
            }
            else if (e.KeyCode == Keys.Delete)
            {
                _validKey = true;
            }
            else if (e.KeyCode == Keys.Home)
            {
                _validKey = true;
            }
            else if (e.KeyCode == Keys.End)
            {
                _validKey = true;
            }
            else
            {
                _validKey = false;
                // Handled alone does not block the character; clearing the flag is what makes
                // KeyPress drop it.
                e.Handled = true;
            }

        }

        /// <summary>
        /// Backspace and '/' fall into KeyDown's else branch, so they are re-allowed here; any
        /// other character whose KeyDown cleared the flag is discarded.
        /// </summary>
        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 8)  //backspace
            {
                _validKey = true;
            }
            if (e.KeyChar == 47) // '/'
            {
                _validKey = true;
            }
            if (!_validKey)
            {
                e.Handled = true;
            }
        }

        private void BeepInvalidDate()
        {
            Console.Beep(50, 200);
            Console.Beep(50, 200);
        }
    }
}
