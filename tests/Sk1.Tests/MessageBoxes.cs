using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Sk1.Tests
{
    /// <summary>
    /// Runs code that may show MessageBox.Show and closes every box it shows, returning their
    /// texts, so that a test under Xvfb never waits for a click.
    /// </summary>
    public static class MessageBoxes
    {
        public static List<string> Capture(Action action)
        {
            List<string> shown = new List<string>();
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    foreach (Form form in new List<Form>(EnumerateForms()))
                    {
                        if (form.GetType().Name.Contains("MessageBox"))
                        {
                            shown.Add(TextOf(form));
                            form.Close();
                        }
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        private static IEnumerable<Form> EnumerateForms()
        {
            foreach (Form form in Application.OpenForms) yield return form;
        }

        private static string TextOf(Form form)
        {
            var field = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            return field != null ? (string)field.GetValue(form) : form.Text;
        }
    }
}
