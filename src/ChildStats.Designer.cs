using AdvancedDataGridView;

namespace RalneLio
{
    partial class ChildStats
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode7 = new System.Windows.Forms.TreeNode("Próby");
            this.buttonAdd = new System.Windows.Forms.Button();
            this.treeViewTestStats = new System.Windows.Forms.TreeView();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.zedGraphControl = new ZedGraph.ZedGraphControl();
            this.splitContainerData = new System.Windows.Forms.SplitContainer();
            this.treeGridView = new AdvancedDataGridView.TreeGridView();
            this.ParamName = new AdvancedDataGridView.TreeGridColumn();
            this.ParamValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.splitContainerData.Panel1.SuspendLayout();
            this.splitContainerData.Panel2.SuspendLayout();
            this.splitContainerData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAdd.Location = new System.Drawing.Point(3, 136);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(75, 23);
            this.buttonAdd.TabIndex = 0;
            this.buttonAdd.Text = "Dodaj";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // treeViewTestStats
            // 
            this.treeViewTestStats.AllowDrop = true;
            this.treeViewTestStats.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewTestStats.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.treeViewTestStats.HideSelection = false;
            this.treeViewTestStats.Location = new System.Drawing.Point(3, 3);
            this.treeViewTestStats.Name = "treeViewTestStats";
            treeNode7.Name = "TestStats";
            treeNode7.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            treeNode7.Text = "Próby";
            this.treeViewTestStats.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode7});
            this.treeViewTestStats.Size = new System.Drawing.Size(241, 127);
            this.treeViewTestStats.TabIndex = 1;
            this.treeViewTestStats.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeViewTestStats_DragDrop);
            this.treeViewTestStats.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewTestStats_AfterSelect);
            this.treeViewTestStats.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeViewTestStats_DragEnter);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDelete.Enabled = false;
            this.buttonDelete.Location = new System.Drawing.Point(169, 136);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(75, 23);
            this.buttonDelete.TabIndex = 2;
            this.buttonDelete.Text = "Usuń";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.zedGraphControl);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.splitContainerData);
            this.splitContainer.Size = new System.Drawing.Size(692, 336);
            this.splitContainer.SplitterDistance = 439;
            this.splitContainer.TabIndex = 3;
            // 
            // zedGraphControl
            // 
            this.zedGraphControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.zedGraphControl.Location = new System.Drawing.Point(5, 5);
            this.zedGraphControl.Margin = new System.Windows.Forms.Padding(5);
            this.zedGraphControl.Name = "zedGraphControl";
            this.zedGraphControl.ScrollGrace = 0D;
            this.zedGraphControl.ScrollMaxX = 0D;
            this.zedGraphControl.ScrollMaxY = 0D;
            this.zedGraphControl.ScrollMaxY2 = 0D;
            this.zedGraphControl.ScrollMinX = 0D;
            this.zedGraphControl.ScrollMinY = 0D;
            this.zedGraphControl.ScrollMinY2 = 0D;
            this.zedGraphControl.Size = new System.Drawing.Size(427, 324);
            this.zedGraphControl.TabIndex = 1;
            this.zedGraphControl.ContextMenuBuilder += new ZedGraph.ZedGraphControl.ContextMenuBuilderEventHandler(this.zedGraphControl_ContextMenuBuilder);
            // 
            // splitContainerData
            // 
            this.splitContainerData.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainerData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerData.Location = new System.Drawing.Point(0, 0);
            this.splitContainerData.Name = "splitContainerData";
            this.splitContainerData.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerData.Panel1
            // 
            this.splitContainerData.Panel1.Controls.Add(this.treeViewTestStats);
            this.splitContainerData.Panel1.Controls.Add(this.buttonDelete);
            this.splitContainerData.Panel1.Controls.Add(this.buttonAdd);
            // 
            // splitContainerData.Panel2
            // 
            this.splitContainerData.Panel2.Controls.Add(this.treeGridView);
            this.splitContainerData.Size = new System.Drawing.Size(249, 336);
            this.splitContainerData.SplitterDistance = 164;
            this.splitContainerData.TabIndex = 0;
            // 
            // treeGridView
            // 
            this.treeGridView.AllowUserToAddRows = false;
            this.treeGridView.AllowUserToDeleteRows = false;
            this.treeGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeGridView.ColumnHeadersHeight = 20;
            this.treeGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ParamName,
            this.ParamValue});
            this.treeGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.treeGridView.ImageList = null;
            this.treeGridView.Location = new System.Drawing.Point(3, 3);
            this.treeGridView.MultiSelect = false;
            this.treeGridView.Name = "treeGridView";
            this.treeGridView.RowHeadersVisible = false;
            this.treeGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.treeGridView.ShowLines = false;
            this.treeGridView.Size = new System.Drawing.Size(241, 158);
            this.treeGridView.TabIndex = 2;
            // 
            // ParamName
            // 
            this.ParamName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ParamName.DefaultNodeImage = null;
            this.ParamName.HeaderText = "Parametr";
            this.ParamName.Name = "ParamName";
            this.ParamName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ParamName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ParamValue
            // 
            this.ParamValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.ParamValue.HeaderText = "Wartość";
            this.ParamValue.Name = "ParamValue";
            this.ParamValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ParamValue.Width = 53;
            // 
            // ChildStats
            // 
            this.ClientSize = new System.Drawing.Size(692, 336);
            this.Controls.Add(this.splitContainer);
            this.Name = "ChildStats";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.splitContainerData.Panel1.ResumeLayout(false);
            this.splitContainerData.Panel2.ResumeLayout(false);
            this.splitContainerData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.TreeView treeViewTestStats;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.SplitContainer splitContainerData;
        public ZedGraph.ZedGraphControl zedGraphControl;
        private TreeGridView treeGridView;
        private TreeGridColumn ParamName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ParamValue;

    }
}
