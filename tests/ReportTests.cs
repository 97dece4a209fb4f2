/*
 * Checks the report form by filling its viewer with two parameters, a one-item document source, an
 * empty parameter list and the flattened result tree, then showing it. It then walks the viewer's
 * control tree to find the rendered path label, the chart picture and the grids for each data
 * source. The viewer must be filled before Show, since loading the form triggers the refresh. Two
 * further checks cover an embedded resource name that does not exist and how Helper.TruncatePath
 * shortens long paths.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;
using RalneLio;
using Xunit;

namespace RalneLio.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Single item bound to the document source; only Tester and Material are set here.
        /// </summary>
        public class Metric
        {
            public string Tester { get; set; }
            public string Organization { get; set; }
            public string Material { get; set; }
            public string Comment { get; set; }
        }

        /// <summary>
        /// Encodes a blank 40×20 bitmap as base64 PNG text, so the picture check can tell it apart
        /// by its width of 40.
        /// </summary>
        static string ChartPng()
        {
            using (Bitmap bitmap = new Bitmap(40, 20))
            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Png);
                return Convert.ToBase64String(memory.ToArray());
            }
        }

        /// <summary>
        /// Flattens the control tree depth-first: each child comes first, followed by all its
        /// descendants. The control passed in is not included.
        /// </summary>
        static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        [Fact]
        public void ReportShowsParametersPictureAndRows()
        {
            SpecialTree<Parameter> tree = new SpecialTree<Parameter>();
            tree.AddNode(new Parameter("Wyniki"), "rez");
            tree.AddNode("rez", new Parameter("Fmax", "12.5 kN"), "fmax");

            using (Report report = new Report())
            {
                // as MDIParent.CreateReport fills it
                report.reportViewer.LocalReport.ReportEmbeddedResource = "RalneLio.ReportForm.Report.rdlc";
                // The path is shorter than 75 characters, so TruncatePath returns it unchanged and
                // the label check expects the full path.
                report.reportViewer.LocalReport.SetParameters(new[] {
                    new ReportParameter("Report_Parameter_ChartImage", ChartPng()),
                    new ReportParameter("Report_Parameter_TestPath", Helper.TruncatePath("/dane/próba_1.ttest", 75)) });
                report.bindingSourceDocument.DataSource = new Metric { Tester = "Kowalski", Material = "Stal" };
                report.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("RalneLio_Document", report.bindingSourceDocument));
                // An empty list still registers the source, so the report gets that data set with
                // no rows.
                report.bindingSourceParam.DataSource = new List<RezultForReport>();
                report.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("RalneLio_ParamForReport", report.bindingSourceParam));
                // The hierarchical list puts a parent before its child, so the rows come out as
                // Wyniki (value "") and then Fmax.
                report.bindingSourceRezult.DataSource = tree.GetHierarchicalList().ConvertAll(RezultForReport.ConvertHelper);
                report.reportViewer.LocalReport.DataSources.Add(new ReportDataSource("RalneLio_RezultForReport", report.bindingSourceRezult));
                report.Show(); // Load refreshes the report

                List<Control> shown = All(report.reportViewer).ToList();
                Assert.Contains(shown, c => c is Label && c.Text == "/dane/próba_1.ttest");
                Assert.Contains(shown, c => c is PictureBox && ((PictureBox)c).Image.Width == 40);
                // Single throws on zero or several matches, so this also checks that the grid
                // appears exactly once.
                DataGridView document = (DataGridView)shown.Single(c => c.Name == "RalneLio_Document");
                Assert.Equal("Kowalski", document.Rows[0].Cells["Tester"].Value);
                DataGridView rezult = (DataGridView)shown.Single(c => c.Name == "RalneLio_RezultForReport");
                // Each row contributes its Name and Value in turn, which gives a flat name/value
                // sequence.
                Assert.Equal(new[] { "Wyniki", "", "Fmax", "12.5 kN" },
                    rezult.Rows.Cast<DataGridViewRow>().SelectMany(r => new[] { r.Cells["Name"].Value, r.Cells["Value"].Value }));
            }
        }

        [Fact]
        public void ReportNotEmbeddedFails()
        {
            using (Report report = new Report())
            {
                report.reportViewer.LocalReport.ReportEmbeddedResource = "RalneLio.ReportForm.Brak.rdlc";
                // The resource name is not embedded in the assembly, so the refresh is expected to
                // throw InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => report.reportViewer.RefreshReport());
            }
        }

        [Fact]
        public void TruncatePathKeepsFileNameWithinLength()
        {
            string path = "/home/operator/pomiary/2024/seria_A/rozciaganie/test_01.ttest";
            string shortened = Helper.TruncatePath(path, 40);
            // The 61-character path becomes 39 characters, one under the limit. The head of the
            // path and the file name are kept, with an ellipsis between them.
            Assert.Equal(39, shortened.Length);
            Assert.StartsWith("/home/operator/", shortened);
            Assert.EndsWith(".../test_01.ttest", shortened);
            Assert.Equal("/dane/a.ttest", Helper.TruncatePath("/dane/a.ttest", 40));
        }
    }
}
