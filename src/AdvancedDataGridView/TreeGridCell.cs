/*
 * Paints the tree column's cells. The text is shifted right by one indent step per depth level
 * plus one more step, which leaves room for the box. When the node has children, an 8-pixel box is
 * drawn in that room. The box holds a horizontal stroke, and a vertical stroke is added while the
 * node is collapsed, which turns the minus into a plus. Rows that are not tree nodes are painted
 * as plain text cells.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AdvancedDataGridView
{
    /// <summary>
    /// Cell of the TreeGridColumn: text indented by the node's depth, with a +/- box in front of
    /// a node that has children.
    /// </summary>
    public class TreeGridCell : DataGridViewTextBoxCell
    {
        /// <summary>
        /// Horizontal pixels per depth level.
        /// </summary>
        private const int Indent = 16;

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            TreeGridNode node = OwningRow as TreeGridNode;
            // A row that is not a TreeGridNode has no depth or children, so it gets the default
            // painting.
            if (node == null)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                    cellStyle, advancedBorderStyle, paintParts);
                return;
            }
            // This is the box's x origin. For a node at level 2 it is cellBounds.X + 32.
            int left = cellBounds.X + node.Level * Indent;
            // The padding is changed on a copy, so the style passed in keeps its own padding.
            cellStyle = new DataGridViewCellStyle(cellStyle);
            Padding padding = cellStyle.Padding;
            // At level 2 the text moves right by (2 + 1) * 16 = 48 pixels, which keeps the box's
            // slot clear.
            padding.Left += (node.Level + 1) * Indent;
            cellStyle.Padding = padding;
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText,
                cellStyle, advancedBorderStyle, paintParts);

            // A leaf node gets the indented text only, with no box.
            if (node.Nodes.Count == 0) return;
            // The box is centred vertically. For a 22-pixel-high cell its top is at Y + (22 - 9) /
            // 2 = Y + 6.
            Rectangle box = new Rectangle(left + 4, cellBounds.Y + (cellBounds.Height - 9) / 2, 8, 8);
            graphics.FillRectangle(Brushes.White, box);
            graphics.DrawRectangle(Pens.Gray, box);
            graphics.DrawLine(Pens.Black, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
            // The vertical stroke is added only when the node is collapsed, so a collapsed node
            // shows a plus.
            if (!node.IsExpanded)
                graphics.DrawLine(Pens.Black, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
        }
    }
}
