using System.Drawing;
using System.Windows.Forms;

namespace AdvancedDataGridView
{
    /// <summary>
    /// Text column that shows the tree: its cells are indented by the node's depth.
    /// </summary>
    public class TreeGridColumn : DataGridViewTextBoxColumn
    {
        private Image _defaultNodeImage;

        public TreeGridColumn()
        {
            CellTemplate = new TreeGridCell();
        }

        /// <summary>
        /// Kept for the designer; not drawn.
        /// </summary>
        public Image DefaultNodeImage
        {
            get { return _defaultNodeImage; }
            set { _defaultNodeImage = value; }
        }
    }
}
