using System;
using System.Windows.Forms;

namespace RalneLio
{
	/// <summary>
	/// Report window: MDIParent.CreateReport / CreateReportStats set the report definition,
	/// its parameters and the data sources, then show it.
	/// </summary>
	public partial class Report : Form
	{
		public Report()
		{
			InitializeComponent();
		}

		private void Report_Load(object sender, EventArgs e)
		{
			reportViewer.RefreshReport();
		}
	}
}
