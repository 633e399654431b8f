using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Package.SQLPackage
{
	public class MessageBoxIcon : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Dispose never releases this icon, so whoever assigns it keeps ownership.
		/// </summary>
		private System.Drawing.Icon m_Icon;
		public System.Drawing.Icon Icon {
			get { return m_Icon; }
			// No repaint happens here; a new icon appears only on the next paint.
			set { m_Icon = value; }
		}

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public MessageBoxIcon()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Name = "MeesageBoxIcon";
			this.Size = new System.Drawing.Size(56, 40);
			this.Load += new System.EventHandler(this.MeesageBoxIcon_Load);

			this.Paint+=new PaintEventHandler(OnPaint);
		}
		#endregion

		private void MeesageBoxIcon_Load(object sender, System.EventArgs e)
		{
		
		}

		private void OnPaint(object sender, PaintEventArgs e)
		{
			if (Icon != null) 
			{
				// Drawn at its own size from the top-left corner; with no icon the area stays
				// blank.
				e.Graphics.DrawIcon(Icon, 0, 0);
			}
		}
	}
}
