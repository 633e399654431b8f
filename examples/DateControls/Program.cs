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
    /// there as a PNG and closes.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form form = new Form { Text = "Date controls", ClientSize = new Size(320, 150) };
            form.Controls.Add(new Label { Text = "DateBox", Location = new Point(10, 15), AutoSize = true });
            form.Controls.Add(new DateBox { Location = new Point(110, 10) });
            form.Controls.Add(new Label { Text = "DateBoxEntry", Location = new Point(10, 55), AutoSize = true });
            form.Controls.Add(new DateBoxEntry { Location = new Point(110, 50) });
            form.Controls.Add(new Package.SQLPackage.MessageBoxIcon { Icon = SystemIcons.Information, Location = new Point(10, 90) });
            if (args.Length > 0)
            {
                form.Shown += delegate
                {
                    Application.DoEvents();
                    using (Bitmap picture = new Bitmap(form.Width, form.Height))
                    {
                        form.DrawToBitmap(picture, new Rectangle(Point.Empty, form.Size));
                        picture.Save(args[0], ImageFormat.Png);
                    }
                    form.Close();
                };
            }
            Application.Run(form);
        }
    }
}
