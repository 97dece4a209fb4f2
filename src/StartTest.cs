/*
 * Shows the parameter report for the connected sensor. Start stays disabled while the report flags
 * an error. Start closes the dialog with OK after the chosen direction is written into the
 * TestParams. Cancel leaves the direction as it was, although the sensor maximum set in the
 * constructor has already been applied.
 */
using System;
using System.Windows.Forms;

namespace RalneLio
{
    /// <summary>
    /// Last check before a test starts: shows the parameter report for the connected force sensor
    /// and asks for the direction of move. Start is enabled only when the report has no error.
    /// </summary>
    public class StartTest : Form
    {
        private System.ComponentModel.IContainer components = null;
        private TextBox infoTextBox;
        private RadioButton upRadioButton;
        private RadioButton downRadioButton;
        private Button startButton;
        private Button cancelButton;
        private TestParams _testParams;

        public StartTest(TestParams tp, double forceMax)
        {
            InitializeComponent();
            _testParams = tp;
            // The limits are checked against the sensor now connected, so GetInfo below reports a
            // force above its maximum.
            _testParams.SetForceSensorMax(forceMax);
            // GetInfo sets this flag when any reported parameter is in error.
            bool isError;
            infoTextBox.Text = _testParams.GetInfo(out isError);
            startButton.Enabled = !isError;
            // A new TestParams holds neither Up nor Down; SendCommand sends that as Up.
            if (_testParams.DirectionOfMove == Direction.Down)
                downRadioButton.Checked = true;
            else
                upRadioButton.Checked = true;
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
        /// This runs before the dialog closes with OK, so the caller reads the direction from the
        /// TestParams object it passed in.
        /// </summary>
        private void startButton_Click(object sender, EventArgs e)
        {
            _testParams.DirectionOfMove = downRadioButton.Checked ? Direction.Down : Direction.Up;
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.Label infoLabel;
            System.Windows.Forms.GroupBox directionGroupBox;
            this.infoTextBox = new System.Windows.Forms.TextBox();
            this.upRadioButton = new System.Windows.Forms.RadioButton();
            this.downRadioButton = new System.Windows.Forms.RadioButton();
            this.startButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            infoLabel = new System.Windows.Forms.Label();
            directionGroupBox = new System.Windows.Forms.GroupBox();
            directionGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            infoLabel.AutoSize = true;
            infoLabel.Location = new System.Drawing.Point(12, 9);
            infoLabel.Name = "infoLabel";
            infoLabel.Size = new System.Drawing.Size(98, 13);
            infoLabel.TabIndex = 0;
            infoLabel.Text = "Parametry testu:";
            // 
            // infoTextBox
            // 
            this.infoTextBox.Location = new System.Drawing.Point(12, 28);
            this.infoTextBox.Multiline = true;
            this.infoTextBox.Name = "infoTextBox";
            this.infoTextBox.ReadOnly = true;
            this.infoTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.infoTextBox.Size = new System.Drawing.Size(400, 180);
            this.infoTextBox.TabIndex = 1;
            this.infoTextBox.TabStop = false;
            // 
            // directionGroupBox
            // 
            directionGroupBox.Controls.Add(this.upRadioButton);
            directionGroupBox.Controls.Add(this.downRadioButton);
            directionGroupBox.Location = new System.Drawing.Point(12, 218);
            directionGroupBox.Name = "directionGroupBox";
            directionGroupBox.Size = new System.Drawing.Size(400, 50);
            directionGroupBox.TabIndex = 2;
            directionGroupBox.TabStop = false;
            directionGroupBox.Text = "Kierunek ruchu";
            // 
            // upRadioButton
            // 
            this.upRadioButton.AutoSize = true;
            this.upRadioButton.Location = new System.Drawing.Point(15, 20);
            this.upRadioButton.Name = "upRadioButton";
            this.upRadioButton.Size = new System.Drawing.Size(60, 17);
            this.upRadioButton.TabIndex = 0;
            this.upRadioButton.TabStop = true;
            this.upRadioButton.Text = "W górę";
            this.upRadioButton.UseVisualStyleBackColor = true;
            // 
            // downRadioButton
            // 
            this.downRadioButton.AutoSize = true;
            this.downRadioButton.Location = new System.Drawing.Point(130, 20);
            this.downRadioButton.Name = "downRadioButton";
            this.downRadioButton.Size = new System.Drawing.Size(55, 17);
            this.downRadioButton.TabIndex = 1;
            this.downRadioButton.Text = "W dół";
            this.downRadioButton.UseVisualStyleBackColor = true;
            // 
            // startButton
            // 
            this.startButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.startButton.Location = new System.Drawing.Point(12, 282);
            this.startButton.Name = "startButton";
            this.startButton.Size = new System.Drawing.Size(75, 23);
            this.startButton.TabIndex = 3;
            this.startButton.Text = "Start";
            this.startButton.UseVisualStyleBackColor = true;
            this.startButton.Click += new System.EventHandler(this.startButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(337, 282);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Anuluj";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // StartTest
            // 
            this.AcceptButton = this.startButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(424, 317);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.startButton);
            this.Controls.Add(directionGroupBox);
            this.Controls.Add(this.infoTextBox);
            this.Controls.Add(infoLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartTest";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Start testu";
            directionGroupBox.ResumeLayout(false);
            directionGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
