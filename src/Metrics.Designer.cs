namespace RalneLio
{
	partial class Metrics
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
			this.testerTextBox = new System.Windows.Forms.TextBox();
			this.bindingSourceMetrics = new System.Windows.Forms.BindingSource(this.components);
			this.organizationTextBox = new System.Windows.Forms.TextBox();
			this.materialTextBox = new System.Windows.Forms.TextBox();
			this.commentTextBox = new System.Windows.Forms.TextBox();
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			System.Windows.Forms.Label testerLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label organizationLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label materialLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label commentLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceMetrics)).BeginInit();
			this.SuspendLayout();
			// 
			// testerLabel
			// 
			testerLabel.AutoSize = true;
			testerLabel.Location = new System.Drawing.Point(50, 19);
			testerLabel.Name = "testerLabel";
			testerLabel.Size = new System.Drawing.Size(40, 13);
			testerLabel.TabIndex = 0;
			testerLabel.Text = "Tester:";
			// 
			// organizationLabel
			// 
			organizationLabel.AutoSize = true;
			organizationLabel.Location = new System.Drawing.Point(21, 56);
			organizationLabel.Name = "organizationLabel";
			organizationLabel.Size = new System.Drawing.Size(66, 13);
			organizationLabel.TabIndex = 2;
			organizationLabel.Text = "Organizacja:";
			// 
			// materialLabel
			// 
			materialLabel.AutoSize = true;
			materialLabel.Location = new System.Drawing.Point(43, 93);
			materialLabel.Name = "materialLabel";
			materialLabel.Size = new System.Drawing.Size(49, 13);
			materialLabel.TabIndex = 4;
			materialLabel.Text = "Materiał:";
			// 
			// commentLabel
			// 
			commentLabel.AutoSize = true;
			commentLabel.Location = new System.Drawing.Point(36, 130);
			commentLabel.Name = "commentLabel";
			commentLabel.Size = new System.Drawing.Size(60, 13);
			commentLabel.TabIndex = 6;
			commentLabel.Text = "Komentarz:";
			// 
			// testerTextBox
			// 
			this.testerTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceMetrics, "Tester", true));
			this.testerTextBox.Location = new System.Drawing.Point(96, 12);
			this.testerTextBox.Name = "testerTextBox";
			this.testerTextBox.Size = new System.Drawing.Size(455, 20);
			this.testerTextBox.TabIndex = 1;
			// 
			// bindingSourceMetrics
			// 
			this.bindingSourceMetrics.DataSource = typeof(RalneLio.Metrics);
			// 
			// organizationTextBox
			// 
			this.organizationTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceMetrics, "Organization", true));
			this.organizationTextBox.Location = new System.Drawing.Point(96, 49);
			this.organizationTextBox.Name = "organizationTextBox";
			this.organizationTextBox.Size = new System.Drawing.Size(455, 20);
			this.organizationTextBox.TabIndex = 3;
			// 
			// materialTextBox
			// 
			this.materialTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceMetrics, "Material", true));
			this.materialTextBox.Location = new System.Drawing.Point(96, 86);
			this.materialTextBox.Name = "materialTextBox";
			this.materialTextBox.Size = new System.Drawing.Size(455, 20);
			this.materialTextBox.TabIndex = 5;
			// 
			// commentTextBox
			// 
			this.commentTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceMetrics, "Comment", true));
			this.commentTextBox.Location = new System.Drawing.Point(96, 123);
			this.commentTextBox.MaxLength = 0;
			this.commentTextBox.Multiline = true;
			this.commentTextBox.Name = "commentTextBox";
			this.commentTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.commentTextBox.Size = new System.Drawing.Size(455, 180);
			this.commentTextBox.TabIndex = 7;
			// 
			// buttonSave
			// 
			this.buttonSave.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonSave.Location = new System.Drawing.Point(96, 343);
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(75, 23);
			this.buttonSave.TabIndex = 8;
			this.buttonSave.Text = "Zachowaj";
			this.buttonSave.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(475, 343);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 9;
			this.buttonCancel.Text = "Anuluj";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// Metrics
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(580, 378);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonSave);
			this.Controls.Add(commentLabel);
			this.Controls.Add(this.commentTextBox);
			this.Controls.Add(materialLabel);
			this.Controls.Add(this.materialTextBox);
			this.Controls.Add(organizationLabel);
			this.Controls.Add(this.organizationTextBox);
			this.Controls.Add(testerLabel);
			this.Controls.Add(this.testerTextBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Metrics";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Text = "Metryka próby";
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceMetrics)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.Windows.Forms.BindingSource bindingSourceMetrics;
		private System.Windows.Forms.TextBox testerTextBox;
		private System.Windows.Forms.TextBox organizationTextBox;
		private System.Windows.Forms.TextBox materialTextBox;
		private System.Windows.Forms.TextBox commentTextBox;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonCancel;
	}
}
