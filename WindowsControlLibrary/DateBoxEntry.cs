/*
 * A date-entry user control: a keystroke-filtering text box with a pop-up MonthCalendar. It
 * accepts text that parses as a date after 1 January 1901, or 6 or 8 bare digits read as month,
 * day and year. On leaving the box, any date on or before the date from daDealerInfo.GetLockDate()
 * is refused with a message. Empty, unreadable or refused input is reset to today and focus is
 * kept. The handlers share state through textBox1.Text, and _validKey carries each key's verdict
 * from KeyDown to KeyPress.
 */
using DataAccess;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace WindowsControlLibrary
{
    public partial class DateBoxEntry : UserControl
    {

        #region member properties

        /// <summary>
        /// Written by textBox1_KeyDown and read by textBox1_KeyPress for the same keystroke;
        /// KeyDown fires first. Handled in KeyDown does not stop the character, so KeyPress uses
        /// this flag to discard it.
        /// </summary>
        private bool _validKey = false;

        #endregion member properties


        /// <summary>
        /// Raw text of the inner box, not parsed on get or set; a value set here is only checked,
        /// including against the lock date, at the box's next Validating.
        /// </summary>
        public string TextDate
        {
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }

        public DateBoxEntry()
        {
            InitializeComponent();

            this.CausesValidation = true;

            this.textBox1.Validating += new CancelEventHandler(textBox1_Validating);

        }

        /// <summary>
        /// Accepts exactly 6 or 8 characters, all digits, with a month from 1 to 12 then a day from
        /// 1 to 31; the year digits after them are not checked. For example, "023124" passes here
        /// and is rejected later by TryParse.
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
        /// Keeps only the characters 0-9 in order, so "03/15/24" gives "031524".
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
        /// True when the text parses under the current culture and is strictly later than 1 January
        /// 1901, so that day itself fails. An exception is shown in a message box and gives false.
        /// </summary>
        private bool IsDate(string value)
        {
            try
            {
                bool valid = false;
                DateTime dt;
                if (DateTime.TryParse(value, out dt))
                {
                    if (dt > DateTime.Parse("01/01/1901"))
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
        /// GoodDateString runs first so both Parse calls cannot throw. The box stays disabled until
        /// a date is selected. BringToFront lets the calendar below the box draw over neighbouring
        /// controls.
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

        private void DateBoxEntry_Load(object sender, EventArgs e)
        {
            // The calendar starts hidden, and only the button shows it.
            monthCalendar1.Visible = false;
        }

        /// <summary>
        /// Runs as focus leaves the box. Failures set invalid, and the shared block at the end
        /// resets the text to today, puts the caret at the end and keeps focus.
        /// </summary>
        private void textBox1_Validating(object sender, CancelEventArgs e)
        {
            bool invalid = false;

            string tempString = textBox1.Text;

            // Unlike a bad date, empty text beeps and is replaced by today.
            if (string.IsNullOrEmpty(tempString))
            {
                Console.Beep();
                invalid = true;
            }

            else
            {
                if (!IsDate(tempString))
                {
                    if (ConvertSixDigitsToDateCheck(tempString))
                    {
                        string newDateString = string.Empty;
                        // The length is known to be 6 or 8 here: "031524" becomes "03/15/24" and
                        // "12312024" becomes "12/31/2024" before TryParse, and the result is shown
                        // as a short date.
                        newDateString = DateBoxEntry.MyLeft(tempString, 2) + "/" + tempString.Substring(2, 2) + "/" + tempString.Substring(4);
                        DateTime parsedDate;
                        if (DateTime.TryParse(newDateString, out parsedDate))
                        {
                            textBox1.Text = parsedDate.ToShortDateString();
                        }
                        else
                        {
                            Console.Beep();
                            textBox1.Text = DateTime.Today.ToString("MM/dd/yy");
                            invalid = true;
                        }
                    }
                    else
                    {
                        // Neither a date nor a digit pattern: the text is reset to today and focus
                        // is kept. The lock-date check below still runs, now on today's date.
                        Console.Beep();
                        textBox1.Text = DateTime.Today.ToString("MM/dd/yy");
                        textBox1.SelectionStart = textBox1.Text.Length;
                        e.Cancel = true;
                    }
                }

                // Every non-empty outcome is compared with the lock date, including untouched
                // valid text and text reset to today. For example, with a lock date of 3/31/2024,
                // typing "031524" becomes 3/15/2024, which is not later, so the message shows and
                // the shared block resets the text.
                if (DateTime.Parse(textBox1.Text) <= daDealerInfo.GetLockDate())
                {
                    Console.Beep();
                    MessageBox.Show("Books closed at " + daDealerInfo.GetLockDate().ToShortDateString() + ".  Date will be reset to today's date." +
                                        Environment.NewLine + Environment.NewLine + "Go to 'Accounting & Financials / Close Books' to change close date.");
                    invalid = true;
                }
            }
            if (invalid)
            {
                textBox1.Text = DateTime.Today.ToString("MM/dd/yy");
                textBox1.SelectionStart = textBox1.Text.Length;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// GoodDateString keeps Parse from throwing. Only a change into a different month from the
        /// text copies the calendar selection into the box.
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
        /// Falls back to today so the Parse is safe from exceptions. A day in the same month as the
        /// text is committed as "MM/dd/yy", the calendar closes and Tab moves focus on. A day in
        /// another month only updates the text and leaves the calendar open.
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
        /// Returns the first len characters; an empty string comes back unchanged.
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
        /// Returns the input unchanged when it parses and today's short date otherwise, so the
        /// callers' later Parse of the text cannot throw.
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
        /// Sets _validKey for each key; unlisted keys are marked invalid and handled.
        /// </summary>
        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            DateTime dt, dt2;

            // Down and Up move focus by simulated Tab and Shift+Tab.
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
                // Keeps Enter from reaching the box before Tab moves focus on.
                e.SuppressKeyPress = true;
                SendKeys.Send("{TAB}");
            }
            else if (e.KeyCode == Keys.Add)
            {
                _validKey = true;
                // Numpad plus adds a day, so 3/15/2024 becomes 3/16/2024, and selects all the text
                // so a typed digit replaces it; unparsable text is left alone.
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
                // Numpad minus steps back one day the same way.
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
                // Top-row and numpad digits are both allowed.
                _validKey = true;
            }
            else if (e.KeyValue >= (int)Keys.NumPad0 && e.KeyValue <= (int)Keys.NumPad9)
            {
                _validKey = true;
            }
            else if (e.KeyCode == Keys.Left)
            {
                _validKey = true;
                // Selects the character before the caret so typing overwrites it.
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
                // Handled does not block the character; the cleared flag makes KeyPress drop it.
                e.Handled = true;
            }

        }

        /// <summary>
        /// Backspace and '/' reach KeyDown's else branch, so they are re-allowed here; any other
        /// character with a cleared flag is discarded.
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
