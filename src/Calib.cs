/*
 * Runs a two-point calibration of a force sensor whose linear coefficients A and B are read from
 * and written back to CommandDef for the sensor chosen in the VirtualDocument. Calib_Shown starts
 * the test, and the public SetAvg then supplies each new averaged reading. The operator captures a
 * reading as point 1 or point 2 together with a typed reference force. CheckAndCalculate derives
 * new coefficients from the two points, calibButton_Click applies them inside the dialog, and
 * AcceptAndEnd stores them. The form binds its own properties to its labels through a
 * BindingSource.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RalneLio
{
    public class Calib : Form, INotifyPropertyChanged
    {
        private BindingSource calibBindingSource;
        private System.ComponentModel.IContainer components = null;
        private Label labelMessage;
        private DigitTextBox userValueDigitTextBox;
        private Button defPkt1Button;
        private Button defPkt2Button;
        private Label p2MeasureLabel1;
        private Label p1RefLabel1;
        private Label p1MeasureLabel1;
        private Label p2RefLabel1;
        private Button calibButton;
        private Button acceptButton;
        private Label newAValLabel;
        private Label newBValLabel;
        private ErrorProvider errorProvider;
        private Label measureValLabel;
        private Label refValLabel;
        private int _nDefPoints = 0;
        /// <summary>
        /// Becomes true only in AcceptAndEnd, so Calib_FormClosing can skip its StopTest call after
        /// the coefficients are stored.
        /// </summary>
        private bool _close = false;
        /// <summary>
        /// Set by the accept button and readable from outside through Accept.
        /// </summary>
        private bool _accept = false;

        public Calib()
        {
            InitializeComponent();
            // Replaces the type set in InitializeComponent with this instance, so the bound
            // controls show and update this form's property values.
            calibBindingSource.DataSource = this;

            // Must follow InitializeComponent, because the Message setter writes straight to
            // labelMessage.
            Message = "Inicjowanie kalibracji...";
        }
        public Calib(VirtualDocument vd)
        {
            InitializeComponent();
            calibBindingSource.DataSource = this;
            Message = "Inicjowanie kalibracji...";
            _virtualdocument = vd;

            // A, B, P and the maximum come from the sensor chosen in the test parameters. The
            // maximum is divided by 1000 so that _maxF is in kN, like the reference values, and
            // CheckAndCalculate uses it to set the required spread.
            _A = CommandDef.GetForce_A(_virtualdocument.UserTestParam.ForceSensor);
            _B = CommandDef.GetForce_B(_virtualdocument.UserTestParam.ForceSensor);
            _P = CommandDef.GetForce_Prec(_virtualdocument.UserTestParam.ForceSensor);
            _maxF = CommandDef.GetForce_Max(_virtualdocument.UserTestParam.ForceSensor) / 1000.0;

            Text += string.Format(" - przetwornik {0:F1} [kN]", _maxF);
        }

        private string _message;
        private VirtualDocument _virtualdocument;
        /// <summary>
        /// _lastAvgConv holds the last reading in converter units (avg × P × 1000), and _lastAvg
        /// holds the same reading × 1000 without P. Each captured point keeps both values.
        /// </summary>
        private double _lastAvgConv;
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

        public double NewA
        {
            get { return _newA; }
            set
            {
                if (_newA != value)
                {
                    _newA = value;
                    OnPropertyChanged("NewA");
                }
            }
        }

        public double NewB
        {
            get { return _newB; }
            set
            {
                if (_newB != value)
                {
                    _newB = value;
                    OnPropertyChanged("NewB");
                }
            }
        }
        public double P1MeasureConv
        {
            get { return _p1MeasureConv; }
            set
            {
                if (_p1MeasureConv != value)
                {
                    _p1MeasureConv = value;
                    OnPropertyChanged("P1MeasureConv");
                }
            }
        }
        public double P2MeasureConv
        {
            get { return _p2MeasureConv; }
            set
            {
                if (_p2MeasureConv != value)
                {
                    _p2MeasureConv = value;
                    OnPropertyChanged("P2MeasureConv");
                }
            }
        }
        public double P1Ref
        {
            get { return _p1Ref; }
            set
            {
                if (_p1Ref != value)
                {
                    _p1Ref = value;
                    OnPropertyChanged("P1Ref");
                }
            }
        }
        public double P2Ref
        {
            get { return _p2Ref; }
            set
            {
                if (_p2Ref != value)
                {
                    _p2Ref = value;
                    OnPropertyChanged("P2Ref");
                }
            }
        }
        public double UserValue
        {
            get { return _userValue; }
            set
            {
                if (_userValue != value)
                {
                    _userValue = value;
                    OnPropertyChanged("UserValue");
                }
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    // Message has no binding: it sets the label text directly and raises no
                    // PropertyChanged.
                    labelMessage.Text = _message;
                }
            }
        }

        /// <summary>
        /// Worked example with P = 1, A = 2, B = −100 and avg = 0.25: _lastAvgConv = 250 units, the
        /// force is (250 − 100) × 2 / 1 / 1000 = 0.3 kN, and _lastAvg = 250. Adding 0.5 before the
        /// int cast rounds the unit count for non-negative values. Because the point buttons are
        /// enabled here, no point can be captured before the first reading.
        /// </summary>
        public void SetAvg(double avg)
        {
            _lastAvgConv = avg * _P * 1000.0;
            double tmpLastAvg = (_lastAvgConv + _B) * _A / _P / 1000.0;
            _lastAvg = avg * 1000.0;
            defPkt1Button.Enabled = true;
            defPkt2Button.Enabled = true;
            Message = string.Format("Mierzona siła: {0:F3} [kN] ({1} jed.)", tmpLastAvg, (int)(_lastAvgConv + 0.5));
        }

        /// <summary>
        /// UserValue is bound two-way and updates on every edit. The point references, measurements
        /// and new coefficients are display-only bindings formatted N3, N0 and E5.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label userValueLabel;
            System.Windows.Forms.Panel panel1;
            System.Windows.Forms.Panel panel2;
            System.Windows.Forms.Label label4;
            System.Windows.Forms.Label label3;
            System.Windows.Forms.Label newALabel;
            System.Windows.Forms.Label newBLabel;
            this.defPkt2Button = new System.Windows.Forms.Button();
            this.userValueDigitTextBox = new RalneLio.DigitTextBox();
            this.calibBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.defPkt1Button = new System.Windows.Forms.Button();
            this.p2RefLabel1 = new System.Windows.Forms.Label();
            this.p2MeasureLabel1 = new System.Windows.Forms.Label();
            this.p1RefLabel1 = new System.Windows.Forms.Label();
            this.p1MeasureLabel1 = new System.Windows.Forms.Label();
            this.measureValLabel = new System.Windows.Forms.Label();
            this.refValLabel = new System.Windows.Forms.Label();
            this.labelMessage = new System.Windows.Forms.Label();
            this.calibButton = new System.Windows.Forms.Button();
            this.acceptButton = new System.Windows.Forms.Button();
            this.newAValLabel = new System.Windows.Forms.Label();
            this.newBValLabel = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            userValueLabel = new System.Windows.Forms.Label();
            panel1 = new System.Windows.Forms.Panel();
            panel2 = new System.Windows.Forms.Panel();
            label4 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            newALabel = new System.Windows.Forms.Label();
            newBLabel = new System.Windows.Forms.Label();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.calibBindingSource)).BeginInit();
            panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // userValueLabel
            // 
            userValueLabel.AutoSize = true;
            userValueLabel.Location = new System.Drawing.Point(3, 13);
            userValueLabel.Name = "userValueLabel";
            userValueLabel.Size = new System.Drawing.Size(124, 13);
            userValueLabel.TabIndex = 2;
            userValueLabel.Text = "Wartość wzorcowa [kN]:";
            // 
            // panel1
            // 
            panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel1.Controls.Add(userValueLabel);
            panel1.Controls.Add(this.defPkt2Button);
            panel1.Controls.Add(this.userValueDigitTextBox);
            panel1.Controls.Add(this.defPkt1Button);
            panel1.Location = new System.Drawing.Point(12, 47);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(243, 103);
            panel1.TabIndex = 1;
            // 
            // defPkt2Button
            // 
            this.defPkt2Button.Location = new System.Drawing.Point(125, 64);
            this.defPkt2Button.Name = "defPkt2Button";
            this.defPkt2Button.Size = new System.Drawing.Size(108, 23);
            this.defPkt2Button.TabIndex = 5;
            this.defPkt2Button.Text = "Definiuj punkt 2.";
            this.defPkt2Button.UseVisualStyleBackColor = true;
            this.defPkt2Button.Click += new System.EventHandler(this.defPkt2Button_Click);
            // 
            // userValueDigitTextBox
            // 
            this.userValueDigitTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.calibBindingSource, "UserValue", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged, null, "N3"));
            this.userValueDigitTextBox.IsDouble = true;
            this.userValueDigitTextBox.Location = new System.Drawing.Point(133, 10);
            this.userValueDigitTextBox.Name = "userValueDigitTextBox";
            this.userValueDigitTextBox.Size = new System.Drawing.Size(100, 20);
            this.userValueDigitTextBox.TabIndex = 3;
            // 
            // calibBindingSource
            // 
            this.calibBindingSource.DataSource = typeof(RalneLio.Calib);
            // 
            // defPkt1Button
            // 
            this.defPkt1Button.Location = new System.Drawing.Point(6, 64);
            this.defPkt1Button.Name = "defPkt1Button";
            this.defPkt1Button.Size = new System.Drawing.Size(110, 23);
            this.defPkt1Button.TabIndex = 4;
            this.defPkt1Button.Text = "Definiuj punkt 1.";
            this.defPkt1Button.UseVisualStyleBackColor = true;
            this.defPkt1Button.Click += new System.EventHandler(this.defPkt1Button_Click);
            // 
            // panel2
            // 
            panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel2.Controls.Add(this.p2RefLabel1);
            panel2.Controls.Add(this.p2MeasureLabel1);
            panel2.Controls.Add(this.p1RefLabel1);
            panel2.Controls.Add(this.p1MeasureLabel1);
            panel2.Controls.Add(label4);
            panel2.Controls.Add(label3);
            panel2.Controls.Add(this.measureValLabel);
            panel2.Controls.Add(this.refValLabel);
            panel2.Location = new System.Drawing.Point(261, 47);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(366, 103);
            panel2.TabIndex = 2;
            // 
            // p2RefLabel1
            // 
            this.p2RefLabel1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.calibBindingSource, "P2Ref", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged, null, "N3"));
            this.p2RefLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.p2RefLabel1.ForeColor = System.Drawing.Color.Red;
            this.p2RefLabel1.Location = new System.Drawing.Point(66, 69);
            this.p2RefLabel1.Name = "p2RefLabel1";
            this.p2RefLabel1.Size = new System.Drawing.Size(100, 23);
            this.p2RefLabel1.TabIndex = 6;
            this.p2RefLabel1.Text = "1234";
            // 
            // p2MeasureLabel1
            // 
            this.p2MeasureLabel1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.calibBindingSource, "P2MeasureConv", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0"));
            this.p2MeasureLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.p2MeasureLabel1.ForeColor = System.Drawing.Color.Red;
            this.p2MeasureLabel1.Location = new System.Drawing.Point(214, 69);
            this.p2MeasureLabel1.Name = "p2MeasureLabel1";
            this.p2MeasureLabel1.Size = new System.Drawing.Size(100, 23);
            this.p2MeasureLabel1.TabIndex = 7;
            this.p2MeasureLabel1.Text = "1234";
            // 
            // p1RefLabel1
            // 
            this.p1RefLabel1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.calibBindingSource, "P1Ref", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged, null, "N3"));
            this.p1RefLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.p1RefLabel1.ForeColor = System.Drawing.Color.Red;
            this.p1RefLabel1.Location = new System.Drawing.Point(66, 26);
            this.p1RefLabel1.Name = "p1RefLabel1";
            this.p1RefLabel1.Size = new System.Drawing.Size(100, 23);
            this.p1RefLabel1.TabIndex = 3;
            this.p1RefLabel1.Text = "1234";
            // 
            // p1MeasureLabel1
            // 
            this.p1MeasureLabel1.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.calibBindingSource, "P1MeasureConv", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0"));
            this.p1MeasureLabel1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.p1MeasureLabel1.ForeColor = System.Drawing.Color.Red;
            this.p1MeasureLabel1.Location = new System.Drawing.Point(214, 26);
            this.p1MeasureLabel1.Name = "p1MeasureLabel1";
            this.p1MeasureLabel1.Size = new System.Drawing.Size(100, 23);
            this.p1MeasureLabel1.TabIndex = 4;
            this.p1MeasureLabel1.Text = "1234";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(3, 71);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(47, 13);
            label4.TabIndex = 5;
            label4.Text = "Punkt 2.";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(3, 30);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(47, 13);
            label3.TabIndex = 2;
            label3.Text = "Punkt 1.";
            // 
            // measureValLabel
            // 
            this.measureValLabel.AutoSize = true;
            this.measureValLabel.Location = new System.Drawing.Point(216, 4);
            this.measureValLabel.Name = "measureValLabel";
            this.measureValLabel.Size = new System.Drawing.Size(123, 13);
            this.measureValLabel.TabIndex = 1;
            this.measureValLabel.Text = "Wartość zmierzona [jed.]";
            // 
            // refValLabel
            // 
            this.refValLabel.AutoSize = true;
            this.refValLabel.Location = new System.Drawing.Point(68, 4);
            this.refValLabel.Name = "refValLabel";
            this.refValLabel.Size = new System.Drawing.Size(121, 13);
            this.refValLabel.TabIndex = 0;
            this.refValLabel.Text = "Wartość wzorcowa [kN]";
            // 
            // newALabel
            // 
            newALabel.AutoSize = true;
            newALabel.Location = new System.Drawing.Point(330, 168);
            newALabel.Name = "newALabel";
            newALabel.Size = new System.Drawing.Size(48, 13);
            newALabel.TabIndex = 3;
            newALabel.Text = "Nowe A:";
            // 
            // newBLabel
            // 
            newBLabel.AutoSize = true;
            newBLabel.Location = new System.Drawing.Point(478, 168);
            newBLabel.Name = "newBLabel";
            newBLabel.Size = new System.Drawing.Size(48, 13);
            newBLabel.TabIndex = 5;
            newBLabel.Text = "Nowe B:";
            // 
            // labelMessage
            // 
            this.labelMessage.Location = new System.Drawing.Point(12, 9);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(581, 23);
            this.labelMessage.TabIndex = 0;
            this.labelMessage.Text = "123456";
            // 
            // calibButton
            // 
            this.calibButton.Enabled = false;
            this.calibButton.Location = new System.Drawing.Point(12, 195);
            this.calibButton.Name = "calibButton";
            this.calibButton.Size = new System.Drawing.Size(243, 23);
            this.calibButton.TabIndex = 7;
            this.calibButton.Text = "Kalibruj";
            this.calibButton.UseVisualStyleBackColor = true;
            this.calibButton.Click += new System.EventHandler(this.calibButton_Click);
            // 
            // acceptButton
            // 
            this.acceptButton.Enabled = false;
            this.acceptButton.Location = new System.Drawing.Point(261, 194);
            this.acceptButton.Name = "acceptButton";
            this.acceptButton.Size = new System.Drawing.Size(366, 23);
            this.acceptButton.TabIndex = 8;
            this.acceptButton.Text = "Akceptuj";
            this.acceptButton.UseVisualStyleBackColor = true;
            this.acceptButton.Click += new System.EventHandler(this.acceptButton_Click);
            // 
            // newAValLabel
            // 
            this.newAValLabel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.calibBindingSource, "NewA", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged, null, "E5"));
            this.newAValLabel.Location = new System.Drawing.Point(378, 168);
            this.newAValLabel.Name = "newAValLabel";
            this.newAValLabel.Size = new System.Drawing.Size(100, 23);
            this.newAValLabel.TabIndex = 4;
            this.newAValLabel.Text = "1234";
            // 
            // newBValLabel
            // 
            this.newBValLabel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.calibBindingSource, "NewB", true, System.Windows.Forms.DataSourceUpdateMode.OnValidation, null, "N0"));
            this.newBValLabel.Location = new System.Drawing.Point(526, 168);
            this.newBValLabel.Name = "newBValLabel";
            this.newBValLabel.Size = new System.Drawing.Size(100, 23);
            this.newBValLabel.TabIndex = 6;
            this.newBValLabel.Text = "1234";
            // 
            // errorProvider
            // 
            this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider.ContainerControl = this;
            // 
            // Calib
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(639, 238);
            this.Controls.Add(newBLabel);
            this.Controls.Add(this.newBValLabel);
            this.Controls.Add(newALabel);
            this.Controls.Add(this.newAValLabel);
            this.Controls.Add(this.acceptButton);
            this.Controls.Add(this.calibButton);
            this.Controls.Add(panel2);
            this.Controls.Add(panel1);
            this.Controls.Add(this.labelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Calib";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Kalibracja";
            this.Shown += new System.EventHandler(this.Calib_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Calib_FormClosing);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.calibBindingSource)).EndInit();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
		}



        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by the bound setters only when a value actually changes; the event refreshes the
        /// matching control through calibBindingSource.
        /// </summary>
        private void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs
                    (prop));
        }

        private void Calib_Shown(object sender, EventArgs e)
        {
            // Needs the constructor that takes a VirtualDocument, because _virtualdocument is
            // dereferenced here.
            _virtualdocument.Parent.stateForm.OwnerDocument = _virtualdocument;
            _virtualdocument.StartTest();
            _virtualdocument.Parent.StartCalib(_virtualdocument.UserTestParam);
        }

        /// <summary>
        /// Stores the most recent SetAvg reading as point 1, together with the reference typed by
        /// the operator. _nDefPoints holds one bit for each point defined: 1 for point 1, 2 for
        /// point 2.
        /// </summary>
        private void defPkt1Button_Click(object sender, EventArgs e)
        {
            _p1Measure = _lastAvg;
            P1MeasureConv = _lastAvgConv;
            P1Ref = UserValue;
            _nDefPoints |= 1;
            CheckAndCalculate();
        }

        /// <summary>
        /// Works like point 1 but sets bit 2. Recapturing a point overwrites it, and the
        /// calculation reruns with whichever other point is stored.
        /// </summary>
        private void defPkt2Button_Click(object sender, EventArgs e)
        {
            _p2Measure = _lastAvg;
            P2MeasureConv = _lastAvgConv;
            P2Ref = UserValue;
            _nDefPoints |= 2;
            CheckAndCalculate();
        }

        /// <summary>
        /// Runs after every point capture. It needs both points, and it refuses points whose
        /// reference values are closer than a tenth of the sensor maximum or whose readings are
        /// less than 200 units apart. This keeps the divisors below away from zero.
        /// </summary>
        private void CheckAndCalculate()
        {
            errorProvider.Clear();

            if (_nDefPoints != 3)
                return;

            bool needCalc = true;
            // For example, a 50 kN sensor needs references at least 5 kN apart.
            if (Math.Abs(P1Ref - P2Ref) < _maxF / 10.0)
            {
                needCalc = false;
                errorProvider.SetError(refValLabel, "Wartości wzorcowe położone są zbyt blisko siebie");
            }
            // The 200-unit limit is checked on the P-scaled values, while the formula below uses
            // the unscaled measures.
            if (Math.Abs(P1MeasureConv - P2MeasureConv) < 200)
            {
                needCalc = false;
                errorProvider.SetError(measureValLabel, "Wartości zmierzone położone są zbyt blisko siebie");
            }

            if (needCalc)
            {
                // Fits the line through (measure, reference). Example with P = 1: points (6000, 10
                // kN) and (1000, 0 kN) give NewA = 10 / 5000 × 1000 = 2 and NewB = (6000 × 0 −
                // 1000 × 10) / 10 = −1000. SetAvg then maps 6000 units to (6000 − 1000) × 2 / 1000
                // = 10 kN and 1000 units to 0 kN. PropertyChanged fires for each intermediate
                // value.
                NewA = (P1Ref - P2Ref);
                NewA /= (_p1Measure - _p2Measure);
                NewA *= 1000;

                // B is scaled by P because SetAvg adds B to the P-scaled reading.
                NewB = (_p1Measure * P2Ref - _p2Measure * P1Ref);
                NewB /= (P1Ref - P2Ref);
                NewB *= _P;

                calibButton.Enabled = true;
            }
            else
                calibButton.Enabled = false;
        }

        private double _userValue;
        private double _p1Ref;
        private double _p2Ref;

        private double _p1Measure;
        private double _p2Measure;

        private double _p1MeasureConv;
        private double _p2MeasureConv;

        /// <summary>
        /// Applies the coefficients only to this dialog, so SetAvg shows the corrected force.
        /// Resetting the point bits means another calculation needs both points anew. Nothing is
        /// stored until AcceptAndEnd.
        /// </summary>
        private void calibButton_Click(object sender, EventArgs e)
        {
            _A = NewA;
            _B = NewB;
            _nDefPoints = 0;
            calibButton.Enabled = false;
            acceptButton.Enabled = true;
        }

        /// <summary>
        /// Stops the test but stores nothing, and _close stays false. Only AcceptAndEnd writes to
        /// CommandDef.
        /// </summary>
        private void acceptButton_Click(object sender, EventArgs e)
        {
            Accept = true;
            Message = "Koniec kalibracji...";
            _virtualdocument.Parent.StopTest();
        }
        /// <summary>
        /// Any close before AcceptAndEnd, including one from Error, stops the test.
        /// </summary>
        private void Calib_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!_close)
                _virtualdocument.Parent.StopTest();
        }

        /// <summary>
        /// Writes the applied _A, and _B rounded to an integer, where Math.Round sends halves to
        /// even. Then SetCoeff is called, and _close is set before Close so the closing handler
        /// skips StopTest.
        /// </summary>
        public void AcceptAndEnd()
        {
            CommandDef.SetForce_A(_virtualdocument.UserTestParam.ForceSensor, _A);
            CommandDef.SetForce_B(_virtualdocument.UserTestParam.ForceSensor, (int)Math.Round(_B));
            _virtualdocument.Parent.SetCoeff();
            _close = true;
            Close();
        }

        /// <summary>
        /// After the message box, Close runs Calib_FormClosing with _close still false, so the test
        /// is stopped.
        /// </summary>
        public void Error()
        {
            MessageBox.Show("Błąd podczas kalibracji. Operacja przerwana.", "Błąd kalibracji",
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            Close();
        }

        /// <summary>
        /// _A and _B start as the sensor's stored coefficients and are replaced in
        /// calibButton_Click. _P converts raw readings to converter units.
        /// </summary>
        private double _A;
        private double _B;
        private double _P;
        private double _maxF;
        private double _newA;
        private double _newB;
    }
}
