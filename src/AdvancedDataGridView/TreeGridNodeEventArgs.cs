namespace AdvancedDataGridView
{
    /// <summary>
    /// Basic class for other TreeGridNodeEvents
    /// </summary>
    public class TreeGridNodeEventBase
    {
        /// <summary>
        /// Set once by the constructor and exposed read-only, so handlers of the Collapsed and
        /// Expanded events all see the node that raised them.
        /// </summary>
        private TreeGridNode _node;

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="node">TreeGridNode</param>
        public TreeGridNodeEventBase(TreeGridNode node)
        {
            _node = node;
        }

        /// <summary>
        /// TreeGridNode
        /// </summary>
        public TreeGridNode Node
        {
            get { return _node; }
        }
    }

    /// <summary>
    /// Constains information about Collapsing Event in TreeGridView
    /// </summary>
    public class CollapsingEventArgs : System.ComponentModel.CancelEventArgs
    {

        /// <summary>
        /// Derives from CancelEventArgs, so a handler can set Cancel to true to stop the node from
        /// collapsing.
        /// </summary>
        private TreeGridNode _node;

        /// <summary>
        /// Private so these args can only be created with a node; without this the Node property
        /// could be null in a handler.
        /// </summary>
        private CollapsingEventArgs() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">Current TreeGridNode</param>
        public CollapsingEventArgs(TreeGridNode node)
        {
            _node = node;
        }

        /// <summary>
        /// Current TreeGridNode
        /// </summary>
        public TreeGridNode Node
        {
            get { return _node; }
        }
    }

    /// <summary>
    /// Constains information about Collapsed Event in TreeGridView
    /// </summary>
    public class CollapsedEventArgs : TreeGridNodeEventBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">Current TreeGridNode</param>
        public CollapsedEventArgs(TreeGridNode node)
            : base(node)
        {
        }
    }


    /// <summary>
    /// Constains information about Expanding Event in TreeGridView
    /// </summary>
    public class ExpandingEventArgs : System.ComponentModel.CancelEventArgs
    {

        /// <summary>
        /// Derives from CancelEventArgs, so a handler can set Cancel to true to keep the node from
        /// expanding.
        /// </summary>
        private TreeGridNode _node;

        /// <summary>
        /// Private for the same reason as in CollapsingEventArgs, so Node is always set from the
        /// constructor.
        /// </summary>
        private ExpandingEventArgs() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">Current TreeGridNode</param>
        public ExpandingEventArgs(TreeGridNode node)
        {
            _node = node;
        }

        /// <summary>
        /// Current TreeGridNode
        /// </summary>
        public TreeGridNode Node
        {
            get { return _node; }
        }
    }

    /// <summary>
    /// Constains information about Expanded Event in TreeGridView
    /// </summary>
    public class ExpandedEventArgs : TreeGridNodeEventBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node">Current TreeGridNode</param>
        public ExpandedEventArgs(TreeGridNode node)
            : base(node)
        {
        }
    }
}
