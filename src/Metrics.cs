using System.Windows.Forms;

namespace RalneLio
{
	/// <summary>
	/// Form for editing the test sample metrics.
	/// </summary>
	public partial class Metrics : Form
	{
		public Metrics()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
			// This replaces the designer's type-only source with this instance, so the four text
			// boxes read and write the properties below.
			bindingSourceMetrics.DataSource = this;
		}
		
		private string _organization;
		public string Organization
		{
			get{return _organization;}
			set{_organization = value;}
		}
		private string _tester;
		public string Tester
		{
			get{return _tester;}
			set{_tester = value;}
		}
		private string _material;
		public string Material
		{
			get{return _material;}
			set{_material = value;}
		}
		private string _comment;
		public string Comment
		{
			get{return _comment;}
			set{_comment = value;}
		}
	}
}
