// Stand-in for Microsoft.Reporting.WinForms (Microsoft's report viewer, not served by any
// registry here): the report definition, its parameters and data sources as the program sets them.
using System.Collections.Generic;

namespace Microsoft.Reporting.WinForms
{
	public class LocalReport
	{
		private readonly List<ReportDataSource> _dataSources = new List<ReportDataSource>();
		private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

		/// <summary>
		/// Manifest resource name of the .rdlc, e.g. "RalneLio.ReportForm.Report.rdlc".
		/// </summary>
		public string ReportEmbeddedResource { get; set; }

		public IList<ReportDataSource> DataSources
		{
			get { return _dataSources; }
		}

		public void SetParameters(IEnumerable<ReportParameter> parameters)
		{
			foreach (ReportParameter p in parameters)
				_parameters[p.Name] = p.Value;
		}

		internal string GetParameter(string name)
		{
			string value;
			return _parameters.TryGetValue(name, out value) ? value : null;
		}
	}

	public class ReportParameter
	{
		public ReportParameter(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		public string Value { get; private set; }
	}

	public class ReportDataSource
	{
		public ReportDataSource(string name, object value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		/// <summary>
		/// A BindingSource, a list or a single object; its rows fill the dataset of this name.
		/// </summary>
		public object Value { get; private set; }
	}
}
