using System.Windows.Forms;

namespace AdvancedDataGridView
{
    /// <summary>
    /// One row of the TreeGridView. Tag holds the key the node was added under.
    /// </summary>
    public class TreeGridNode : DataGridViewRow
    {
        private TreeGridNodeCollection _nodes;
        private TreeGridNode _parent;
        private bool _isExpanded = true;

        /// <summary>
        /// Child nodes; their rows follow this row in the grid.
        /// </summary>
        public TreeGridNodeCollection Nodes
        {
            get { return _nodes; }
        }

        internal void Attach(TreeGridView grid, TreeGridNode parent)
        {
            _parent = parent;
            _nodes = new TreeGridNodeCollection(grid, this);
        }

        internal TreeGridNode Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Depth in the tree, 0 for a top-level node.
        /// </summary>
        internal int Level
        {
            get { return _parent == null ? 0 : _parent.Level + 1; }
        }

        /// <summary>
        /// A new node starts expanded.
        /// </summary>
        internal bool IsExpanded
        {
            get { return _isExpanded; }
            set { _isExpanded = value; }
        }
    }
}
