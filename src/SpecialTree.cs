/*
 * Tree of cloneable payloads with a fixed root, in which every named node can also be found
 * through a name-to-node dictionary that holds the root under "Root". SpecialTree creates nodes
 * through SpecialTreeNode.AddNode, which keeps parent links and child lists consistent, and keeps
 * the dictionary in step. GetHierarchicalList flattens the tree into records that carry an ID and
 * a parent ID instead of references. FillTree copies a node list into a WinForms
 * TreeNodeCollection.
 */
using System;
using System.Collections.Generic;

namespace RalneLio
{
    /// <summary>
    /// Flat record of one node, holding its payload, its own ID and its parent's ID, as produced by
    /// GetHierarchicalList.
    /// </summary>
    public class SpecialTreeHierarchicalNode<T> where T : class, ICloneable
    {
        T _node;
        String _id, _parentid;
        
        public SpecialTreeHierarchicalNode()
        {
        }

        public SpecialTreeHierarchicalNode(SpecialTreeHierarchicalNode<T> src)
        {
            // Deep-copies the payload through ICloneable; a clone that is not a T becomes null
            // because of the as cast.
            if (src.Node != null) Node = src.Node.Clone() as T; else Node = null;
            ID = src.ID;
            ParentID = src.ParentID;
        }
        public SpecialTreeHierarchicalNode(T node, string name, string parentid)
        {
            _node = node;
            _id = name;
            _parentid = parentid;
        }
        public T Node
        {
            get { return _node; }
            set { _node = value; }
        }
        public String ID
        {
            get { return _id; }
            set { _id = value; }
        }
        public String ParentID
        {
            get { return _parentid; }
            set { _parentid = value; }
        }
    }
    public class SpecialTreeNode<T> where T : class, ICloneable
    {
        T _node;
        List<SpecialTreeNode<T>> _listNode;
        SpecialTreeNode<T> _parent;
        string _id;

        /// <summary>
        /// An unnamed node; its empty ID keeps it out of the SpecialTree dictionary.
        /// </summary>
        internal SpecialTreeNode(T node)
        {
            _node = node;
            _listNode = new List<SpecialTreeNode<T>>();
            _parent = null;
            _id = "";
        }
        internal SpecialTreeNode(T node, String id)
        {
            _node = node;
            _listNode = new List<SpecialTreeNode<T>>();
            _parent = null;
            _id = id;
        }
        internal SpecialTreeNode<T> AddNode(T node, String id)
        {
            SpecialTreeNode<T> newnode = new SpecialTreeNode<T>(node, id);
            // Parent has a private setter, so the two AddNode overloads are the only place a node
            // gets attached.
            newnode.Parent = this;
            ListNode.Add(newnode);
            return newnode;
        }
        internal SpecialTreeNode<T> AddNode(T node)
        {
            SpecialTreeNode<T> newnode = new SpecialTreeNode<T>(node);
            newnode.Parent = this;
            ListNode.Add(newnode);
            return newnode;
        }
        public T Node
        {
            get { return _node; }
            set { _node = value; }
        }
        public List<SpecialTreeNode<T>> ListNode
        {
            get { return _listNode; }
        }
        public SpecialTreeNode<T> Parent
        {
            get { return _parent; }
            private set { _parent = value; }
        }
        public String ID
        {
            get { return _id; }
            internal set { _id = value; }
        }
        public bool IsBranch
        {
            get { return ListNode.Count > 0; }
        }
    }

    public class SpecialTree<T> where T : class, ICloneable
    {
        SpecialTreeNode<T> _root = new SpecialTreeNode<T>(null, "Root");
        /// <summary>
        /// Name-to-node index. Only nodes with a non-empty name are added, and names are unique
        /// across the whole tree.
        /// </summary>
        Dictionary<String, SpecialTreeNode<T>> _dictionary = new Dictionary<string, SpecialTreeNode<T>>();

        public SpecialTree()
        {
            _dictionary.Add("Root", _root);
        }

        private void GetRecursiveList(List<SpecialTreeHierarchicalNode<T>> rez, SpecialTreeNode<T> parent)
        {
            // The root is left out, so top-level nodes list "Root" as their parent ID. The walk is
            // depth-first with each parent before its children, so Root→A→B yields (A, parent
            // Root) and then (B, parent A).
            if (parent.ID != "Root")
                rez.Add(new SpecialTreeHierarchicalNode<T>(parent.Node, parent.ID, parent.Parent != null ? parent.Parent.ID : ""));
            foreach (SpecialTreeNode<T> nd in parent.ListNode)
            {
                GetRecursiveList(rez, nd);
            }
        }
        public List<SpecialTreeHierarchicalNode<T>> GetHierarchicalList()
        {
            List<SpecialTreeHierarchicalNode<T>> rez = new List<SpecialTreeHierarchicalNode<T>>();
            GetRecursiveList(rez, Root);
            return rez;
        }
        public void Clear()
        {
            // Descendants go with the root's child list, and the dictionary is rebuilt holding
            // only the root, so old names can be reused.
            Root.ListNode.Clear();
            _dictionary.Clear();
            _dictionary.Add("Root", _root);
        }
        public SpecialTreeNode<T> AddNode(T node)
        {
            return AddNode(Root, node, "");
        }
        public SpecialTreeNode<T> AddNode(T node, String name)
        {
            return AddNode(Root, node, name);
        }
        public SpecialTreeNode<T> AddNode(String parent, T node, String name)
        {
            SpecialTreeNode<T> p = null;
            // An unknown parent name makes the dictionary throw, and the catch turns that into a
            // null return without adding anything.
            try { p = _dictionary[parent]; }
            catch { return null; }
            return AddNode(p, node, name);
        }
        public SpecialTreeNode<T> AddNode(SpecialTreeNode<T> parent, T node)
        {
            return AddNode(parent, node, "");
        }
        public SpecialTreeNode<T> AddNode(SpecialTreeNode<T> parent, T node, String name)
        {
            // Duplicate names, "Root" included, are rejected before attaching, so a null return
            // leaves the tree unchanged. Empty names are never indexed, so any number of unnamed
            // nodes may exist.
            if (name != "" && _dictionary.ContainsKey(name)) return null;

            SpecialTreeNode<T> newnode = parent.AddNode(node, name);
            if (name != "") _dictionary.Add(name, newnode);
            return newnode;
        }
        public SpecialTreeNode<T> Root
        {
            get
            {
                return _root;
            }
        }
        public SpecialTreeNode<T> this[String name]
        {
            get
            {
                if (!_dictionary.ContainsKey(name)) return null;
                return _dictionary[name];
            }
        }
        public T this[SpecialTreeNode<T> parent, String name]
        {
            set
            {
                // The indexer is set-only, and assigning under a name that is already used does
                // nothing.
                if (_dictionary.ContainsKey(name)) return;
                AddNode(parent, value, name);
            }
        }
        public static void FillTree(List<SpecialTreeNode<T>> linkedlist, System.Windows.Forms.TreeNodeCollection nodes)
        {
            foreach (SpecialTreeNode<T> nd in linkedlist)
            {
                // The key is the node ID and the text is the payload's ToString, so every node
                // needs a non-null payload; pass Root.ListNode, not a list holding the root, whose
                // payload is null.
                System.Windows.Forms.TreeNode tn = nodes.Add(nd.ID, nd.Node.ToString());
                if (nd.IsBranch) FillTree(nd.ListNode, tn.Nodes);
            }
        }
    }
}
