using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using WindowsControlLibrary;

namespace DateControls
{
    /// <summary>
    /// Shows DateBox, DateBoxEntry (which checks dates against the lock date in the database) and
    /// the packager's MessageBoxIcon on one form. Given a file name, it saves the drawn window
    /// there as a PNG (copied from the screen) and closes.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The boxes hold the focus on an empty date, so they start with today's.
            string today = DateTime.Today.ToString("MM/dd/yy");
            Form form = new Form { Text = "Date controls", ClientSize = new Size(480, 270) };
            form.Controls.Add(new Label { Text = "DateBox", Location = new Point(10, 8), AutoSize = true });
            form.Controls.Add(new DateBox { Location = new Point(10, 28), TextDate = today });
            form.Controls.Add(new Label { Text = "DateBoxEntry", Location = new Point(245, 8), AutoSize = true });
            form.Controls.Add(new DateBoxEntry { Location = new Point(245, 28), TextDate = today });
            form.Controls.Add(new Package.SQLPackage.MessageBoxIcon { Icon = SystemIcons.Information, Location = new Point(10, 225) });
            if (args.Length > 0)
            {
                form.Shown += delegate
                {
                    Application.DoEvents();
                    Rectangle area = form.RectangleToScreen(form.ClientRectangle);
                    using (Bitmap picture = new Bitmap(area.Width, area.Height))
                    {
                        using (Graphics graphics = Graphics.FromImage(picture))
                        {
                            graphics.CopyFromScreen(area.Location, Point.Empty, area.Size);
                        }
                        picture.Save(args[0], ImageFormat.Png);
                    }
                    form.Close();
                };
            }
            Application.Run(form);
        }
    }
}
