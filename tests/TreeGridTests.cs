/*
 * Checks the TreeGridView used for results. A small parameter tree is built, rows are added
 * recursively in tree order, and the tests read back which rows are visible. Clicks are simulated
 * through a subclass, and the test records the order of collapse and expand events, including a
 * cancelled collapse. Lookup by tag and setting a cell through the tag are checked as well.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AdvancedDataGridView;
using Xunit;

namespace RalneLio.Tests
{
    public class TreeGridTests
    {
        /// <summary>
        /// Exposes the protected OnCellClick so a test can click a cell without a mouse.
        /// DataGridViewCellEventArgs takes the column first, so the arguments are swapped.
        /// </summary>
        class ClickableTreeGrid : TreeGridView
        {
            public void ClickCell(int row, int column) { OnCellClick(new DataGridViewCellEventArgs(column, row)); }
        }

        // Grid set up as in Child's designer and filled the way Child.FillTreeGrid does it.
        static ClickableTreeGrid FilledGrid()
        {
            // Without this, the empty new-row placeholder would be part of Rows and would show up
            // in every Shown result.
            ClickableTreeGrid grid = new ClickableTreeGrid { AllowUserToAddRows = false };
            grid.Columns.AddRange(new DataGridViewColumn[] {
                new TreeGridColumn { Name = "ParamName" }, new DataGridViewTextBoxColumn { Name = "ParamValue" } });
            SpecialTree<Parameter> tree = new SpecialTree<Parameter>();
            // Tree: S holds Rm and Re, Re holds ReH and ReL, and A is a second top-level node.
            SpecialTreeNode<Parameter> strength = tree.AddNode(new Parameter("Wytrzymałość", ""), "S");
            tree.AddNode(strength, new Parameter("Rm", "512"), "Rm");
            SpecialTreeNode<Parameter> yield = tree.AddNode(strength, new Parameter("Re", ""), "Re");
            tree.AddNode(yield, new Parameter("ReH", "355"), "ReH");
            tree.AddNode(yield, new Parameter("ReL", "340"), "ReL");
            tree.AddNode(new Parameter("A", "21"), "A");
            Fill(tree.Root.ListNode, grid.Nodes);
            return grid;
        }

        /// <summary>
        /// Adds each node with its ID as the key, which later serves as the tag for GetNodeByTag.
        /// Branch nodes are then filled recursively under the grid node just created.
        /// </summary>
        static void Fill(List<SpecialTreeNode<Parameter>> list, TreeGridNodeCollection nodes)
        {
            foreach (SpecialTreeNode<Parameter> item in list)
            {
                TreeGridNode node = nodes.Add(item.ID, new object[] { item.Node.Name, item.Node.Value });
                if (item.IsBranch) Fill(item.ListNode, node.Nodes);
            }
        }

        static string Shown(DataGridView grid, string column = "ParamName")
        {
            // Rows hidden by a collapsed parent are skipped, and the cell values are joined with
            // commas.
            return string.Join(",", grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible).Select(r => r.Cells[column].Value));
        }

        [Fact]
        public void RowsFollowTreeDepthFirstAndLateNodeGoesUnderItsParent()
        {
            ClickableTreeGrid grid = FilledGrid();
            Assert.Equal("Wytrzymałość,Rm,Re,ReH,ReL,A", Shown(grid));
            Assert.Equal(",512,,355,340,21", Shown(grid, "ParamValue"));

            // as RefreshTestRezult adds a result missing from the grid
            grid.GetNodeByTag(grid.Nodes, "S").Nodes.Add("Z", new object[] { "Z", "48" });
            // The late node Z shows up at the end of S's subtree, before A, rather than at the end
            // of the grid.
            Assert.Equal("Wytrzymałość,Rm,Re,ReH,ReL,Z,A", Shown(grid));
        }

        [Fact]
        public void GetNodeByTagAndSetCellValue()
        {
            ClickableTreeGrid grid = FilledGrid();
            Assert.Equal("ReL", grid.GetNodeByTag(grid.Nodes, "ReL").Cells["ParamName"].Value);
            // An unknown tag yields null rather than an exception.
            Assert.Null(grid.GetNodeByTag(grid.Nodes, "Z"));

            grid.SetCellValue("ReH", "ParamValue", "360");
            // Row 3 is ReH in the depth-first order S, Rm, Re, ReH.
            Assert.Equal("360", grid.Rows[3].Cells["ParamValue"].Value);
        }

        [Fact]
        public void ClickCollapsesAndExpandsSubtree()
        {
            ClickableTreeGrid grid = FilledGrid();
            List<string> events = new List<string>();
            grid.Collapsing += (s, e) => events.Add("Collapsing " + e.Node.Tag);
            grid.Collapsed += (s, e) => events.Add("Collapsed " + e.Node.Tag);
            grid.Expanding += (s, e) => events.Add("Expanding " + e.Node.Tag);
            grid.Expanded += (s, e) => events.Add("Expanded " + e.Node.Tag);

            // Clicking a branch name toggles it: first Re collapses, then S, which hides
            // everything under it.
            grid.ClickCell(2, 0);   // Re
            grid.ClickCell(0, 0);   // Wytrzymałość
            Assert.Equal("Wytrzymałość,A", Shown(grid));
            grid.ClickCell(0, 0);
            // Re keeps its own collapsed state while its parent is hidden and shown again.
            Assert.Equal("Wytrzymałość,Rm,Re,A", Shown(grid));   // Re stays collapsed
            // Clicking a childless node or the value column changes nothing and raises no events,
            // so only six events are recorded.
            grid.ClickCell(1, 0);   // Rm has no children
            grid.ClickCell(2, 1);   // value column
            Assert.Equal("Wytrzymałość,Rm,Re,A", Shown(grid));
            Assert.Equal(new[] { "Collapsing Re", "Collapsed Re", "Collapsing S", "Collapsed S", "Expanding S", "Expanded S" }, events);
        }

        [Fact]
        public void CancelledCollapsingKeepsRowsShown()
        {
            ClickableTreeGrid grid = FilledGrid();
            bool collapsed = false;
            // Cancelling in Collapsing leaves the rows in place, and Collapsed is never raised.
            grid.Collapsing += (s, e) => e.Cancel = true;
            grid.Collapsed += (s, e) => collapsed = true;

            grid.ClickCell(0, 0);
            Assert.Equal("Wytrzymałość,Rm,Re,ReH,ReL,A", Shown(grid));
            Assert.False(collapsed);
        }
    }
}
