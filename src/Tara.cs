/*
 * Runs a live force measurement for the document's sensor and shows each average passed to SetAvg.
 * From that average, DoingTara shifts the sensor's B coefficient and then restarts the
 * measurement. The Zeruj and Akceptuj buttons only set DoTara or Accept and stop the test; the
 * next step is left to the caller that handles the test's end, which can read those flags. The B
 * read at construction is kept, and any close except AcceptAndEnd writes it back.
 */
using System;
using System.Windows.Forms;

namespace RalneLio
{
    /// <summary>
    /// Zeroing of the force sensor: measures the force and moves the sensor offset B so that the
    /// measured force becomes zero.
    /// </summary>
    public class Tara : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelMessage;
        private Label offsetLabel;
        private Button taraButton;
        private Button acceptButton;
        /// <summary>
        /// Set only by AcceptAndEnd; it marks the single way of closing that keeps the new B.
        /// </summary>
        private bool _close = false;
        private bool _accept = false;
        private bool _doTara = false;

        public Tara(VirtualDocument vd)
        {
            InitializeComponent();
            Message = "Inicjowanie zerowania...";
            _virtualdocument = vd;

            // A, B and P are read once for the selected sensor. _oldB stays unchanged so an
            // abandoned zeroing can restore it.
            _A = CommandDef.GetForce_A(_virtualdocument.UserTestParam.ForceSensor);
            _oldB = CommandDef.GetForce_B(_virtualdocument.UserTestParam.ForceSensor);
            _P = CommandDef.GetForce_Prec(_virtualdocument.UserTestParam.ForceSensor);
            ShowOffset();

            // The sensor maximum is divided by 1000 for kN, so 50000 would show as "50.0 [kN]".
            Text += string.Format(" - przetwornik {0:F1} [kN]", CommandDef.GetForce_Max(_virtualdocument.UserTestParam.ForceSensor) / 1000.0);
        }

        private string _message;
        private VirtualDocument _virtualdocument;
        /// <summary>
        /// The last force from SetAvg, in kN; it is frozen while DoTara is set, and DoingTara uses
        /// it.
        /// </summary>
        private double _lastAvg;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public bool Accept
        {
            get { return _accept; }
            set { _accept = value; }
        }

        public bool DoTara
        {
            get { return _doTara; }
            set { _doTara = value; }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                // The label is rewritten only when the text actually changes, so repeated
                // identical messages cost nothing.
                if (_message != value)
                {
                    _message = value;
                    labelMessage.Text = _message;
                }
            }
        }

        /// <summary>
        /// avg is the measured force in kN, as the machine computes it with the current A and B.
        /// While zeroing, the force shown when "Zeruj" was pressed is kept for DoingTara.
        /// </summary>
        public void SetAvg(double avg)
        {
            if (DoTara) return;
            _lastAvg = avg;
            // Zeruj becomes available only after the first average arrives, so DoingTara never
            // runs on an unset _lastAvg.
            taraButton.Enabled = true;
            Message = string.Format("Mierzona siła: {0:F3} [kN]", avg);
        }

        private void ShowOffset()
        {
            // The current B is read fresh from CommandDef, while the second number is always the B
            // from construction.
            offsetLabel.Text = string.Format("Przesunięcie zera B: {0} (poprzednio {1})",
                CommandDef.GetForce_B(_virtualdocument.UserTestParam.ForceSensor), _oldB);
        }

        private void InitializeComponent()
        {
            this.labelMessage = new System.Windows.Forms.Label();
            this.offsetLabel = new System.Windows.Forms.Label();
            this.taraButton = new System.Windows.Forms.Button();
            this.acceptButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.labelMessage.Location = new System.Drawing.Point(12, 9);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(360, 23);
            this.labelMessage.TabIndex = 0;
            // 
            // offsetLabel
            // 
            this.offsetLabel.Location = new System.Drawing.Point(12, 40);
            this.offsetLabel.Name = "offsetLabel";
            this.offsetLabel.Size = new System.Drawing.Size(360, 23);
            this.offsetLabel.TabIndex = 1;
            // 
            // taraButton
            // 
            this.taraButton.Enabled = false;
            this.taraButton.Location = new System.Drawing.Point(12, 72);
            this.taraButton.Name = "taraButton";
            this.taraButton.Size = new System.Drawing.Size(175, 23);
            this.taraButton.TabIndex = 2;
            this.taraButton.Text = "Zeruj";
            this.taraButton.UseVisualStyleBackColor = true;
            this.taraButton.Click += new System.EventHandler(this.taraButton_Click);
            // 
            // acceptButton
            // 
            this.acceptButton.Enabled = false;
            this.acceptButton.Location = new System.Drawing.Point(197, 72);
            this.acceptButton.Name = "acceptButton";
            this.acceptButton.Size = new System.Drawing.Size(175, 23);
            this.acceptButton.TabIndex = 3;
            this.acceptButton.Text = "Akceptuj";
            this.acceptButton.UseVisualStyleBackColor = true;
            this.acceptButton.Click += new System.EventHandler(this.acceptButton_Click);
            // 
            // Tara
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 107);
            this.Controls.Add(this.acceptButton);
            this.Controls.Add(this.taraButton);
            this.Controls.Add(this.offsetLabel);
            this.Controls.Add(this.labelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Tara";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Zerowanie";
            this.Shown += new System.EventHandler(this.Tara_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Tara_FormClosing);
            this.ResumeLayout(false);
        }

        private void Tara_Shown(object sender, EventArgs e)
        {
            StartMeasure();
        }

        private void StartMeasure()
        {
            // The owner is set first so that, when this measurement's test phase ends, State hands
            // the end to this document.
            _virtualdocument.Parent.stateForm.OwnerDocument = _virtualdocument;
            _virtualdocument.StartTest();
            _virtualdocument.Parent.StartMeasure(_virtualdocument.UserTestParam);
        }

        /// <summary>
        /// The measurement must stop before the offset changes; the test ending with PC calls
        /// DoingTara.
        /// </summary>
        private void taraButton_Click(object sender, EventArgs e)
        {
            DoTara = true;
            taraButton.Enabled = false;
            Message = "Zerowanie...";
            // Only stops the test; the offset changes later, once the stop has been reported.
            _virtualdocument.Parent.StopTest();
        }

        private void acceptButton_Click(object sender, EventArgs e)
        {
            Accept = true;
            Message = "Koniec zerowania...";
            // Accept is set before the stop, so it can be read when the end of the test is
            // handled.
            _virtualdocument.Parent.StopTest();
        }

        /// <summary>
        /// The machine reports (adc + B) * A / P / 1000 kN, so the last average in kN is
        /// cancelled by B' = B - avg * P * 1000 / A. The measurement restarts with B' so the
        /// operator sees the zeroed force. Nothing reaches the machine's memory until
        /// AcceptAndEnd.
        /// </summary>
        public void DoingTara()
        {
            CommandDef.ForceSensor fs = _virtualdocument.UserTestParam.ForceSensor;
            // Worked example: with B = 1000, avg = 0.05 kN, P = 10 and A = 5, the new B is 1000 -
            // 0.05 * 10 * 1000 / 5 = 900. The current B is read each time, so repeated zeroings
            // build on one another.
            double newB = CommandDef.GetForce_B(fs) - _lastAvg * _P * 1000.0 / _A;
            // B is stored as an integer, so the new value is rounded to the nearest whole number.
            CommandDef.SetForce_B(fs, (int)Math.Round(newB));
            ShowOffset();
            StartMeasure();
            // DoTara is cleared only after the restart, so SetAvg accepts averages again; Akceptuj
            // stays disabled until at least one zeroing has been done.
            DoTara = false;
            acceptButton.Enabled = true;
        }

        /// <summary>
        /// Closing any other way stops the measurement and puts the old offset back.
        /// </summary>
        private void Tara_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Restoring _oldB undoes every DoingTara shift when the dialog is closed from the
            // window, or after Error.
            if (!_close)
            {
                _virtualdocument.Parent.StopTest();
                CommandDef.SetForce_B(_virtualdocument.UserTestParam.ForceSensor, _oldB);
            }
        }

        /// <summary>
        /// Setting _close first stops FormClosing from calling StopTest a second time.
        /// </summary>
        public void AcceptAndEnd()
        {
            _virtualdocument.Parent.SetCoeff();
            _close = true;
            Close();
        }

        public void Error()
        {
            MessageBox.Show("Błąd podczas zerowania. Operacja przerwana.", "Błąd zerowania",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Closes without setting _close, so FormClosing stops the test and restores the old B.
            Close();
        }

        private double _A;
        private int _oldB;
        private double _P;
    }
}
