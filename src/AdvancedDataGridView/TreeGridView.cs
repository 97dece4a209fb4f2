using System.Windows.Forms;

namespace AdvancedDataGridView
{
    /// <summary>
    /// DataGridView that shows a tree of nodes as rows, depth first. Clicking the tree cell of a
    /// node with children collapses or expands its subtree.
    /// </summary>
    public class TreeGridView : DataGridView
    {
        private TreeGridNodeCollection _nodes;
        private ImageList _imageList;
        private bool _showLines = true;

        public event ExpandingEventHandler Expanding;
        public event ExpandedEventHandler Expanded;
        public event CollapsingEventHandler Collapsing;
        public event CollapsedEventHandler Collapsed;

        public TreeGridView()
        {
            _nodes = new TreeGridNodeCollection(this, null);
        }

        /// <summary>
        /// Top-level nodes.
        /// </summary>
        public TreeGridNodeCollection Nodes
        {
            get { return _nodes; }
        }

        /// <summary>
        /// Kept for the designer; not drawn.
        /// </summary>
        public ImageList ImageList
        {
            get { return _imageList; }
            set { _imageList = value; }
        }

        /// <summary>
        /// Kept for the designer; no tree lines are drawn.
        /// </summary>
        public bool ShowLines
        {
            get { return _showLines; }
            set { _showLines = value; }
        }

        /// <summary>
        /// Depth-first search of nodes and their subtrees; null when no node has this tag.
        /// </summary>
        public TreeGridNode GetNodeByTag(TreeGridNodeCollection nodes, string tag)
        {
            foreach (TreeGridNode node in nodes)
            {
                if (tag == (string)node.Tag) return node;
                TreeGridNode found = GetNodeByTag(node.Nodes, tag);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Sets the cell in the named column of the node with this tag.
        /// </summary>
        public void SetCellValue(string tag, string columnName, object value)
        {
            GetNodeByTag(_nodes, tag).Cells[columnName].Value = value;
        }

        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || !(Columns[e.ColumnIndex] is TreeGridColumn)) return;
            TreeGridNode node = Rows[e.RowIndex] as TreeGridNode;
            if (node == null || node.Nodes.Count == 0) return;

            if (node.IsExpanded)
            {
                CollapsingEventArgs args = new CollapsingEventArgs(node);
                if (Collapsing != null) Collapsing(this, args);
                if (args.Cancel) return;
                node.IsExpanded = false;
                ShowRows(node.Nodes, false);
                if (Collapsed != null) Collapsed(this, new CollapsedEventArgs(node));
            }
            else
            {
                ExpandingEventArgs args = new ExpandingEventArgs(node);
                if (Expanding != null) Expanding(this, args);
                if (args.Cancel) return;
                node.IsExpanded = true;
                ShowRows(node.Nodes, true);
                if (Expanded != null) Expanded(this, new ExpandedEventArgs(node));
            }
            InvalidateRow(node.Index);
        }

        /// <summary>
        /// Shows or hides the rows of the nodes; below a collapsed node they stay hidden.
        /// </summary>
        private static void ShowRows(TreeGridNodeCollection nodes, bool visible)
        {
            foreach (TreeGridNode node in nodes)
            {
                node.Visible = visible;
                ShowRows(node.Nodes, visible && node.IsExpanded);
            }
        }
    }
}
