/*
 * Drives the DateBox and DateBoxEntry controls hosted in a shown form. Typing is done by setting
 * the inner text box, and validation goes through ValidateChildren, whose result tells whether the
 * control let focus go. Keystrokes are simulated by calling the protected OnKeyDown and OnKeyPress
 * handlers through reflection, in the order a real keystroke uses. Expected dates go through
 * ToShortDateString and so follow the current culture, while a reset to today is compared in the
 * fixed MM/dd/yy form.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DataAccess;
using WindowsControlLibrary;
using Xunit;

namespace Sk1.Tests
{
    public class DateBoxTests
    {
        /// <summary>
        /// Shows the form so the control is live for validation, then finds the inner box by name;
        /// the cast fails if no child named textBox1 exists.
        /// </summary>
        private static TextBox Inner(Form form, Control dateBox)
        {
            form.Controls.Add(dateBox);
            form.Show();
            return (TextBox)dateBox.Controls["textBox1"];
        }

        /// <summary>
        /// Raises KeyDown and, unless that suppresses it, KeyPress on the inner box, as a keystroke
        /// reaches it; true when the character would be typed.
        /// </summary>
        private static bool Key(TextBox text, Keys key, char c)
        {
            KeyEventArgs down = new KeyEventArgs(key);
            Raise(text, "OnKeyDown", down);
            if (down.SuppressKeyPress) return false;
            KeyPressEventArgs press = new KeyPressEventArgs(c);
            Raise(text, "OnKeyPress", press);
            return !press.Handled;
        }

        private static void Raise(Control control, string method, EventArgs e)
        {
            // The handlers are protected on Control, so they are found by name and invoked on the
            // text box; the call dispatches to any override and raises the event to the box's
            // handlers.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        private static string Day(int year, int month, int day)
        {
            return new DateTime(year, month, day).ToShortDateString();
        }

        [Fact]
        public void DateBoxTurnsTypedDigitsIntoADate()
        {
            using (Form form = new Form())
            {
                DateBox dateBox = new DateBox();
                TextBox text = Inner(form, dateBox);
                Assert.NotNull(dateBox.Controls["calendarButton"].BackgroundImage);

                // Six digits are read as MMddyy, so 031525 becomes March 15, 2025.
                text.Text = "031525";
                Assert.True(form.ValidateChildren());
                Assert.Equal(Day(2025, 3, 15), dateBox.TextDate);
                // Eight digits carry a four-digit year.
                text.Text = "07041976";
                Assert.True(form.ValidateChildren());
                Assert.Equal(Day(1976, 7, 4), dateBox.TextDate);
            }
        }

        [Fact]
        public void DateBoxHoldsFocusOnEmptyOrImpossibleText()
        {
            using (Form form = new Form())
            {
                TextBox text = Inner(form, new DateBox());
                text.Text = "";
                // Empty text fails validation and is left empty.
                Assert.False(form.ValidateChildren());
                Assert.Equal("", text.Text);
                // Month 13 is impossible, so validation fails and the text is replaced with today.
                text.Text = "139925";
                Assert.False(form.ValidateChildren());
                Assert.Equal(DateTime.Today.ToString("MM/dd/yy"), text.Text);
            }
        }

        [Fact]
        public void BothBoxesResetADayTheMonthLacksToToday()
        {
            foreach (Control dateBox in new Control[] { new DateBox(), new DateBoxEntry() })
            {
                using (Form form = new Form())
                {
                    TextBox text = Inner(form, dateBox);
                    bool valid = true;
                    // April has 30 days, so April 31 fails in both controls without a message box,
                    // and the text is reset to today.
                    text.Text = "043125";
                    Assert.Empty(MessageBoxes.Capture(() => valid = form.ValidateChildren()));
                    Assert.False(valid);
                    Assert.Equal(DateTime.Today.ToString("MM/dd/yy"), text.Text);
                }
            }
        }

        [Fact]
        public void PlusAndMinusStepTheDateAndOnlyDateKeysType()
        {
            using (Form form = new Form())
            {
                TextBox text = Inner(form, new DateBox());
                text.Text = "12/31/2025";
                // The plus key steps the date by one day across the year end and is not typed
                // itself; the new date is then fully selected.
                Assert.False(Key(text, Keys.Add, '+'));
                Assert.Equal(Day(2026, 1, 1), text.Text);
                Assert.Equal(text.Text.Length, text.SelectionLength);
                // Two minus steps from January 1, 2026 give December 30, 2025.
                Key(text, Keys.Subtract, '-');
                Key(text, Keys.Subtract, '-');
                Assert.Equal(Day(2025, 12, 30), text.Text);

                // Digits from both the top row and the keypad, the slash and backspace are let
                // through; letters and the OemMinus key are not.
                Assert.True(Key(text, Keys.D5, '5'));
                Assert.True(Key(text, Keys.NumPad5, '5'));
                Assert.True(Key(text, Keys.OemQuestion, '/'));
                Assert.True(Key(text, Keys.Back, '\b'));
                Assert.False(Key(text, Keys.A, 'a'));
                Assert.False(Key(text, Keys.OemMinus, '-'));
            }
        }

        [Fact]
        public void DateBoxEntryRefusesADateOnOrBeforeTheLockDate()
        {
            using (Form form = new Form())
            {
                DateBoxEntry dateBox = new DateBoxEntry();
                TextBox text = Inner(form, dateBox);
                bool valid = true;
                var shown = MessageBoxes.Capture(() => daDealerInfo.SetLockDate(new DateTime(2001, 6, 30)));
                Assert.Empty(shown);

                // A date equal to the lock date is refused: the text resets to today and exactly
                // one message names the closing date.
                text.Text = "063001";
                shown = MessageBoxes.Capture(() => valid = form.ValidateChildren());
                Assert.False(valid);
                Assert.Equal(DateTime.Today.ToString("MM/dd/yy"), text.Text);
                Assert.StartsWith("Books closed at " + Day(2001, 6, 30), Assert.Single(shown));

                // The day after the lock date passes with no message.
                text.Text = "07012001";
                shown = MessageBoxes.Capture(() => valid = form.ValidateChildren());
                Assert.True(valid);
                Assert.Empty(shown);
                Assert.Equal(Day(2001, 7, 1), dateBox.TextDate);

                // Unlike DateBox, this control replaces empty text with today, again with no
                // message.
                text.Text = "";
                shown = MessageBoxes.Capture(() => valid = form.ValidateChildren());
                Assert.False(valid);
                Assert.Empty(shown);
                Assert.Equal(DateTime.Today.ToString("MM/dd/yy"), text.Text);
            }
        }
    }
}
