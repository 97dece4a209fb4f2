using System.Collections;
using System.Collections.Generic;

namespace AdvancedDataGridView
{
    /// <summary>
    /// Child nodes of a node, or the top-level nodes of a TreeGridView.
    /// </summary>
    public class TreeGridNodeCollection : IEnumerable<TreeGridNode>
    {
        private TreeGridView _grid;
        private TreeGridNode _owner;
        private List<TreeGridNode> _list = new List<TreeGridNode>();

        internal TreeGridNodeCollection(TreeGridView grid, TreeGridNode owner)
        {
            _grid = grid;
            _owner = owner;
        }

        internal int Count
        {
            get { return _list.Count; }
        }

        /// <summary>
        /// Adds a node with the cell values in column order. Its row goes right after the last row
        /// of the owner's subtree (at the end for a top-level node), hidden if the owner is
        /// collapsed or hidden.
        /// </summary>
        public TreeGridNode Add(string tag, object[] values)
        {
            TreeGridNode node = new TreeGridNode();
            node.Tag = tag;
            node.Attach(_grid, _owner);
            node.CreateCells(_grid, values);
            if (_owner == null)
                _grid.Rows.Add(node);
            else
            {
                _grid.Rows.Insert(LastRow(_owner).Index + 1, node);
                node.Visible = _owner.Visible && _owner.IsExpanded;
            }
            _list.Add(node);
            return node;
        }

        /// <summary>
        /// Removes the nodes and the rows of their subtrees from the grid.
        /// </summary>
        public void Clear()
        {
            foreach (TreeGridNode node in _list)
            {
                node.Nodes.Clear();
                _grid.Rows.Remove(node);
            }
            _list.Clear();
        }

        private static TreeGridNode LastRow(TreeGridNode node)
        {
            List<TreeGridNode> children = node.Nodes._list;
            return children.Count == 0 ? node : LastRow(children[children.Count - 1]);
        }

        public IEnumerator<TreeGridNode> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
