// Stand-in for Microsoft.Reporting.WinForms.ReportViewer (Microsoft's report viewer control, not
// served by any registry here). No layout engine: RefreshReport lists the report's parameters
// (a picture for one an Image of the body shows) and one grid per dataset, top to bottom.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
	public class ReportViewer : UserControl
	{
		private readonly LocalReport _localReport = new LocalReport();
		private readonly FlowLayoutPanel _panel = new FlowLayoutPanel();

		public ReportViewer()
		{
			_panel.Dock = DockStyle.Fill;
			_panel.FlowDirection = FlowDirection.TopDown;
			_panel.WrapContents = false;
			_panel.AutoScroll = true;
			_panel.BackColor = Color.White;
			Controls.Add(_panel);
		}

		public LocalReport LocalReport
		{
			get { return _localReport; }
		}

		/// <summary>
		/// Reads the .rdlc named by LocalReport.ReportEmbeddedResource and shows it; fails when no
		/// loaded assembly embeds it or a dataset has no data source.
		/// </summary>
		public void RefreshReport()
		{
			XElement report = XDocument.Load(OpenDefinition(_localReport.ReportEmbeddedResource)).Root;
			_panel.Controls.Clear();

			HashSet<string> pictures = new HashSet<string>(Elements(report, "Image")
				.Select(i => Regex.Match(Child(i, "Value"), @"Parameters!(\w+)\.Value").Groups[1].Value));
			foreach (XElement p in Elements(report, "ReportParameter"))
			{
				string name = (string)p.Attribute("Name");
				string value = _localReport.GetParameter(name);
				if (pictures.Contains(name))
				{
					PictureBox picture = new PictureBox();
					picture.Name = name;
					picture.Image = Image.FromStream(new MemoryStream(Convert.FromBase64String(value)));
					picture.SizeMode = PictureBoxSizeMode.Zoom;
					picture.Size = new Size(660, 364);
					_panel.Controls.Add(picture);
				}
				else
					_panel.Controls.Add(NewLabel(name, value));
			}

			foreach (XElement dataSet in Elements(report, "DataSet"))
			{
				string name = (string)dataSet.Attribute("Name");
				ReportDataSource source = _localReport.DataSources.FirstOrDefault(d => d.Name == name);
				if (source == null)
					throw new InvalidOperationException("A data source instance has not been supplied for the data source '" + name + "'.");
				List<XElement> fields = Elements(dataSet, "Field").ToList();

				DataGridView grid = new DataGridView();
				grid.Name = name;
				grid.ReadOnly = true;
				grid.AllowUserToAddRows = false;
				grid.RowHeadersVisible = false;
				grid.BackgroundColor = Color.White;
				grid.ScrollBars = ScrollBars.None;
				grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
				grid.Width = 660;
				foreach (XElement f in fields)
					grid.Columns.Add((string)f.Attribute("Name"), (string)f.Attribute("Name"));
				IEnumerable rows = source.Value as IEnumerable ?? new[] { source.Value };
				foreach (object row in rows)
				{
					PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(row);
					grid.Rows.Add(fields.Select(f => properties.Find(Child(f, "DataField"), false))
						.Select(pd => pd == null ? null : pd.GetValue(row)).ToArray());
				}
				grid.Height = grid.ColumnHeadersHeight + grid.Rows.Count * grid.RowTemplate.Height + 3;
				_panel.Controls.Add(NewLabel("", name));
				_panel.Controls.Add(grid);
			}
		}

		/// <summary>
		/// The entry assembly holds the report in a program; otherwise (a test runner) the
		/// loaded assembly that embeds it.
		/// </summary>
		private static Stream OpenDefinition(string resource)
		{
			foreach (Assembly a in new[] { Assembly.GetEntryAssembly() }.Concat(AppDomain.CurrentDomain.GetAssemblies()))
			{
				if (a == null || a.IsDynamic) continue;
				Stream s = a.GetManifestResourceStream(resource);
				if (s != null) return s;
			}
			throw new InvalidOperationException("The report definition for report '" + resource + "' has not been specified.");
		}

		private static IEnumerable<XElement> Elements(XElement e, string localName)
		{
			return e.Descendants().Where(d => d.Name.LocalName == localName);
		}

		private static string Child(XElement e, string localName)
		{
			XElement c = e.Elements().FirstOrDefault(d => d.Name.LocalName == localName);
			return c == null ? "" : c.Value;
		}

		private static Label NewLabel(string name, string text)
		{
			Label label = new Label();
			label.Name = name;
			label.Text = text;
			label.AutoSize = true;
			return label;
		}
	}
}
