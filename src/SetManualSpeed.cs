/*
 * Edits the normal and the maximum manual speed. SetSpeeds stores the speeds in m/s and shows them
 * in mm/min. Clicking Zapisz validates both boxes, converts them back to m/s and closes the dialog
 * with OK. GetSpeeds returns the stored values, which are the ones from SetSpeeds if the dialog
 * was cancelled.
 */
using System;
using System.Windows.Forms;

namespace RalneLio
{
    /// <summary>
    /// Edits the two speeds of manual mode. The machine gives and takes them in m/s; the operator
    /// sees and types them in mm/min, at most CommandDef.VMAXBAR (600 mm/min = 0.01 m/s).
    /// </summary>
    public class SetManualSpeed : Form
    {
        private System.ComponentModel.IContainer components = null;
        private DigitTextBox vNormalDigitTextBox;
        private DigitTextBox vMaxDigitTextBox;
        private Button saveButton;
        private Button cancelButton;
        private ErrorProvider errorProvider;
        /// <summary>
        /// Stored in m/s. Changed only by SetSpeeds and by a valid Zapisz click.
        /// </summary>
        private double _vNormal;
        private double _vMax;

        public SetManualSpeed()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Speeds in m/s, shown in mm/min (0.005 m/s gives 300).
        /// </summary>
        public void SetSpeeds(double vnormal, double vmax)
        {
            _vNormal = vnormal;
            _vMax = vmax;
            // Values are rounded to two decimals. For example, 0.0000123 m/s shows as 0.74.
            vNormalDigitTextBox.Text = (vnormal * 60.0 * 1000.0).ToString("0.##");
            vMaxDigitTextBox.Text = (vmax * 60.0 * 1000.0).ToString("0.##");
        }

        /// <summary>
        /// Speeds in m/s, as accepted by Zapisz.
        /// </summary>
        public void GetSpeeds(out double vnormal, out double vmax)
        {
            vnormal = _vNormal;
            vmax = _vMax;
        }

        /// <summary>
        /// Returns false and marks the box when its text is not a speed in (0, VMAXBAR] mm/min.
        /// </summary>
        private bool ReadSpeed(DigitTextBox box, out double v)
        {
            // When parsing fails, TryParse sets v to 0.
            if (!double.TryParse(box.Text, out v))
            {
                errorProvider.SetError(box, "Podaj wartość liczbową");
                return false;
            }
            // The check is in mm/min. A value equal to VMAXBAR is accepted, while 0 and negative
            // values are refused.
            if (v <= 0 || v > CommandDef.VMAXBAR)
            {
                errorProvider.SetError(box, string.Format("Dozwolony zakres: powyżej 0 do {0} mm/min", CommandDef.VMAXBAR));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The dialog closes with OK only when both speeds are valid and the normal one does not
        /// exceed the maximum one; otherwise the faulty box is marked and the dialog stays open.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            // Clears the marks left by the previous click.
            errorProvider.Clear();
            double vnormal, vmax;
            // Both boxes are read before the results are tested, so a single click marks every
            // faulty box.
            bool okNormal = ReadSpeed(vNormalDigitTextBox, out vnormal);
            bool okMax = ReadSpeed(vMaxDigitTextBox, out vmax);
            if (!okNormal || !okMax)
                return;
            // Both values are still in mm/min here, so they are compared in the same unit.
            if (vnormal > vmax)
            {
                errorProvider.SetError(vNormalDigitTextBox, "Prędkość normalna większa od maksymalnej");
                return;
            }
            // Converts back to m/s, so 150 mm/min becomes 150 / 60 / 1000 = 0.0025 m/s.
            _vNormal = vnormal / 60.0 / 1000.0;
            _vMax = vmax / 60.0 / 1000.0;
            // Setting DialogResult closes the modal dialog. The failure paths above leave the
            // dialog open.
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label vNormalLabel;
            System.Windows.Forms.Label vMaxLabel;
            this.vNormalDigitTextBox = new RalneLio.DigitTextBox();
            this.vMaxDigitTextBox = new RalneLio.DigitTextBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            vNormalLabel = new System.Windows.Forms.Label();
            vMaxLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // vNormalLabel
            // 
            vNormalLabel.AutoSize = true;
            vNormalLabel.Location = new System.Drawing.Point(12, 15);
            vNormalLabel.Name = "vNormalLabel";
            vNormalLabel.Size = new System.Drawing.Size(150, 13);
            vNormalLabel.TabIndex = 0;
            vNormalLabel.Text = "Prędkość normalna [mm/min]:";
            // 
            // vNormalDigitTextBox
            // 
            this.vNormalDigitTextBox.IsDouble = true;
            this.vNormalDigitTextBox.Location = new System.Drawing.Point(180, 12);
            this.vNormalDigitTextBox.Name = "vNormalDigitTextBox";
            this.vNormalDigitTextBox.Size = new System.Drawing.Size(100, 20);
            this.vNormalDigitTextBox.TabIndex = 1;
            // 
            // vMaxLabel
            // 
            vMaxLabel.AutoSize = true;
            vMaxLabel.Location = new System.Drawing.Point(12, 45);
            vMaxLabel.Name = "vMaxLabel";
            vMaxLabel.Size = new System.Drawing.Size(162, 13);
            vMaxLabel.TabIndex = 2;
            vMaxLabel.Text = "Prędkość maksymalna [mm/min]:";
            // 
            // vMaxDigitTextBox
            // 
            this.vMaxDigitTextBox.IsDouble = true;
            this.vMaxDigitTextBox.Location = new System.Drawing.Point(180, 42);
            this.vMaxDigitTextBox.Name = "vMaxDigitTextBox";
            this.vMaxDigitTextBox.Size = new System.Drawing.Size(100, 20);
            this.vMaxDigitTextBox.TabIndex = 3;
            // 
            // saveButton
            // 
            this.saveButton.Location = new System.Drawing.Point(12, 80);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 4;
            this.saveButton.Text = "Zapisz";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(217, 80);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Anuluj";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // errorProvider
            // 
            this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider.ContainerControl = this;
            // 
            // SetManualSpeed
            // 
            this.AcceptButton = this.saveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(310, 115);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.vMaxDigitTextBox);
            this.Controls.Add(vMaxLabel);
            this.Controls.Add(this.vNormalDigitTextBox);
            this.Controls.Add(vNormalLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetManualSpeed";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Nastawy prędkości w trybie ręcznym";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
