namespace RalneLio
{
	partial class Report
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Disposing resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.reportViewer = new Microsoft.Reporting.WinForms.ReportViewer();
			this.bindingSourceDocument = new System.Windows.Forms.BindingSource(this.components);
			this.bindingSourceDocumentStats = new System.Windows.Forms.BindingSource(this.components);
			this.bindingSourceParam = new System.Windows.Forms.BindingSource(this.components);
			this.bindingSourceRezult = new System.Windows.Forms.BindingSource(this.components);
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceDocument)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceDocumentStats)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceParam)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceRezult)).BeginInit();
			this.SuspendLayout();
			// 
			// reportViewer
			// 
			this.reportViewer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.reportViewer.Location = new System.Drawing.Point(0, 0);
			this.reportViewer.Name = "reportViewer";
			this.reportViewer.Size = new System.Drawing.Size(700, 700);
			this.reportViewer.TabIndex = 0;
			// 
			// Report
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(700, 700);
			this.Controls.Add(this.reportViewer);
			this.Name = "Report";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Raport";
			this.Load += new System.EventHandler(this.Report_Load);
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceDocument)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceDocumentStats)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceParam)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceRezult)).EndInit();
			this.ResumeLayout(false);
		}
		public Microsoft.Reporting.WinForms.ReportViewer reportViewer;
		public System.Windows.Forms.BindingSource bindingSourceDocument;
		public System.Windows.Forms.BindingSource bindingSourceDocumentStats;
		public System.Windows.Forms.BindingSource bindingSourceParam;
		public System.Windows.Forms.BindingSource bindingSourceRezult;
	}
}
