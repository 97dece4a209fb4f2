/*
 * Keeps the latest machine readings in fields and shows each one in its label; every property
 * setter stores its value and rewrites the matching label. ConnState and FaseTest also compare the
 * old value with the new one, and the matching transitions send the owner document through
 * EndOwnerTest. For a phase ending, the stop reason is decoded from the TMSState word stored at
 * that moment. A new state word that arrives with the phase change is therefore used only if
 * TMSState is set before FaseTest. IsHold and IsTimeOut read single sections of that same word.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Forms;

namespace RalneLio
{
    /// <summary>
    /// Shows what MDIParent reads from the machine. It is also the one place that ends a test:
    /// when the test phase returns to NONE, or the connection is lost, the owner document gets
    /// EndTest with the stop reason taken from the last state word.
    /// </summary>
    public class State : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label connStateValLabel;
        private Label tmsStateValLabel;
        private Label lastCommErrorValLabel;
        private Label faseTestValLabel;
        private Label positionValLabel;
        private Label forceValLabel;
        private Label nCycleValLabel;
        private Label cyclicPointValLabel;

        /// <summary>
        /// Starts as DISCONNECTED, so the constructor's ConnState call cannot look like a departure
        /// from CONNECTED.
        /// </summary>
        private ConnectionStates _connState = ConnectionStates.DISCONNECTED;
        private int _tmsState;
        private LastErrors _lastCommError;
        /// <summary>
        /// Starts as NONE, so the constructor's FaseTest call is a NONE-to-NONE change and ends
        /// nothing.
        /// </summary>
        private TestFases _faseTest = TestFases.NONE;
        private double _position;
        private double _force;
        private int _nCycle;
        private int _cyclicPoint;
        /// <summary>
        /// Null means there is no test to end; EndOwnerTest then returns at once.
        /// </summary>
        private Document _ownerDocument;

        public State()
        {
            InitializeComponent();
            // Each setter runs once with its field's own default, only to fill its label. With
            // these defaults neither transition check fires, and the owner is still null in any
            // case.
            ConnState = _connState;
            TMSState = _tmsState;
            LastCommError = _lastCommError;
            FaseTest = _faseTest;
            Position = _position;
            Force = _force;
            NCycle = _nCycle;
            CyclicPoint = _cyclicPoint;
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
        /// Leaving CONNECTED ends the owner's test with a communication error.
        /// </summary>
        public ConnectionStates ConnState
        {
            get { return _connState; }
            set
            {
                // The old value is captured before the field is overwritten, because the check
                // below needs both. Setting the same value again, or moving between two
                // non-connected states, ends nothing.
                ConnectionStates old = _connState;
                _connState = value;
                connStateValLabel.Text = _connState.ToString();
                if (old == ConnectionStates.CONNECTED && _connState != ConnectionStates.CONNECTED)
                    EndOwnerTest(StopReasons.COMERROR);
            }
        }

        /// <summary>
        /// The state word; the label lists the names of its set BitFieldTMSState flags.
        /// </summary>
        public int TMSState
        {
            get { return _tmsState; }
            set
            {
                _tmsState = value;
                // BitVector32 wraps the int so that each BitVector32.Section field can be read as
                // a small value; a section counts as set when that value is nonzero.
                BitVector32 bv = new BitVector32(_tmsState);
                List<string> names = new List<string>();
                // Every public static field of BitFieldTMSState other than bfEmpty is unboxed to
                // BitVector32.Section, so such a field of any other type would make the cast throw
                // InvalidCastException.
                foreach (FieldInfo fi in typeof(BitFieldTMSState).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    // The name is shown without its first two characters, so bfHold appears as
                    // Hold.
                    if (fi.Name != "bfEmpty" && bv[(BitVector32.Section)fi.GetValue(null)] != 0)
                        names.Add(fi.Name.Substring(2));
                }
                // For example, a word with only the bfHold and bfMainTimeout sections set shows
                // those two names joined by a comma. A word with no section set shows "-".
                tmsStateValLabel.Text = names.Count == 0 ? "-" : string.Join(", ", names.ToArray());
            }
        }

        public LastErrors LastCommError
        {
            get { return _lastCommError; }
            set
            {
                _lastCommError = value;
                lastCommErrorValLabel.Text = _lastCommError.ToString();
            }
        }

        /// <summary>
        /// The return to NONE ends the owner's test.
        /// </summary>
        public TestFases FaseTest
        {
            get { return _faseTest; }
            set
            {
                // Only a change from some phase into NONE ends the test; setting NONE again while
                // already NONE does nothing.
                TestFases old = _faseTest;
                _faseTest = value;
                faseTestValLabel.Text = _faseTest.ToString();
                if (old != TestFases.NONE && _faseTest == TestFases.NONE)
                    EndOwnerTest(GetStopReason(_tmsState));
            }
        }

        public double Position
        {
            get { return _position; }
            set
            {
                _position = value;
                // "F3" always shows three decimals, so 12.3456 appears as 12.346, using the
                // current culture's decimal separator.
                positionValLabel.Text = _position.ToString("F3");
            }
        }

        public double Force
        {
            get { return _force; }
            set
            {
                _force = value;
                forceValLabel.Text = _force.ToString("F3");
            }
        }

        public int NCycle
        {
            get { return _nCycle; }
            set
            {
                _nCycle = value;
                nCycleValLabel.Text = _nCycle.ToString();
            }
        }

        public int CyclicPoint
        {
            get { return _cyclicPoint; }
            set
            {
                _cyclicPoint = value;
                cyclicPointValLabel.Text = _cyclicPoint.ToString();
            }
        }

        public bool IsConnected
        {
            get { return _connState == ConnectionStates.CONNECTED; }
        }

        public bool IsHold
        {
            // Reads the stored word, so it reflects the last TMSState assignment and not a fresh
            // reading.
            get { return new BitVector32(_tmsState)[BitFieldTMSState.bfHold] != 0; }
        }

        public bool IsTimeOut
        {
            get { return new BitVector32(_tmsState)[BitFieldTMSState.bfMainTimeout] != 0; }
        }

        public bool IsTestPending
        {
            get { return _faseTest != TestFases.NONE; }
        }

        /// <summary>
        /// The document the machine works for. Setting a document marks it as testing.
        /// </summary>
        public Document OwnerDocument
        {
            get { return _ownerDocument; }
            set
            {
                _ownerDocument = value;
                if (_ownerDocument != null)
                    _ownerDocument.IsTesting = true;
            }
        }

        /// <summary>
        /// The owner is dropped before EndTest, so EndTest can start a new measurement (tare)
        /// and set a new owner.
        /// </summary>
        private void EndOwnerTest(StopReasons reason)
        {
            // A transition with no owner, such as losing the connection while no test runs, only
            // updates the label.
            if (_ownerDocument == null)
                return;
            Document doc = _ownerDocument;
            _ownerDocument = null;
            // The field is cleared before EndTest runs. If EndTest causes another transition,
            // EndOwnerTest sees null or a new owner, so this test is not ended twice.
            doc.IsTesting = false;
            doc.EndTest(reason);
        }

        /// <summary>
        /// A word with neither TestOK nor TestNOK comes from a test that did not finish, so the
        /// connection was lost.
        /// </summary>
        private static StopReasons GetStopReason(int tmsState)
        {
            // The checks run in priority order and the first set section wins. For example, a word
            // with both bfPCStop and bfTestOK set gives PC, not ONPOSITION.
            BitVector32 bv = new BitVector32(tmsState);
            if (bv[BitFieldTMSState.bfPCStop] != 0) return StopReasons.PC;
            // Both stop-button sections map to the same reason, as do both limit switches on the
            // next line.
            if (bv[BitFieldTMSState.bfStopButton] != 0 || bv[BitFieldTMSState.bfButtonStop] != 0) return StopReasons.BUTTSTOP;
            if (bv[BitFieldTMSState.bfLimitSwitchDown] != 0 || bv[BitFieldTMSState.bfLimitSwitchUp] != 0) return StopReasons.HWLIMIT;
            if (bv[BitFieldTMSState.bfInvAlarm] != 0) return StopReasons.SERVO;
            if (bv[BitFieldTMSState.bfBreak] != 0) return StopReasons.BREAK;
            if (bv[BitFieldTMSState.bfBreak90] != 0) return StopReasons.BREAK90;
            if (bv[BitFieldTMSState.bfMainForceMax] != 0) return StopReasons.FORCELIMIT;
            if (bv[BitFieldTMSState.bfMainStrainMax] != 0) return StopReasons.EXTENSELIMIT;
            if (bv[BitFieldTMSState.bfMainTimeout] != 0) return StopReasons.TIMEOUT;
            if (bv[BitFieldTMSState.bfAllCycleEnd] != 0) return StopReasons.CYCLE;
            if (bv[BitFieldTMSState.bfTestOK] != 0) return StopReasons.ONPOSITION;
            if (bv[BitFieldTMSState.bfTestNOK] == 0) return StopReasons.COMERROR;
            // Reached only when bfTestNOK is set and none of the sections checked above is.
            return StopReasons.NONE;
        }

        /// <summary>
        /// Rows are 22 pixels apart: row 3 sits at y = 12 + 3 * 22 = 78, with its caption at x 12
        /// and its value at x 150. The value label is returned so the caller can keep it in a
        /// field.
        /// </summary>
        private Label AddRow(string caption, int row)
        {
            Label captionLabel = new Label();
            captionLabel.AutoSize = true;
            captionLabel.Location = new System.Drawing.Point(12, 12 + row * 22);
            captionLabel.Text = caption;
            Label valLabel = new Label();
            valLabel.Location = new System.Drawing.Point(150, 12 + row * 22);
            valLabel.Size = new System.Drawing.Size(260, 20);
            Controls.Add(captionLabel);
            Controls.Add(valLabel);
            return valLabel;
        }

        /// <summary>
        /// The state-word label is made 80 pixels high, since it can list several flag names. As
        /// the last row it starts at y 166 and ends at 246, inside the 260-pixel client height.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.connStateValLabel = AddRow("Połączenie:", 0);
            this.lastCommErrorValLabel = AddRow("Ostatni błąd komunikacji:", 1);
            this.faseTestValLabel = AddRow("Faza testu:", 2);
            this.positionValLabel = AddRow("Położenie [mm]:", 3);
            this.forceValLabel = AddRow("Siła [kN]:", 4);
            this.nCycleValLabel = AddRow("Liczba cykli:", 5);
            this.cyclicPointValLabel = AddRow("Punkt cyklu:", 6);
            this.tmsStateValLabel = AddRow("Stan maszyny:", 7);
            this.tmsStateValLabel.Size = new System.Drawing.Size(260, 80);
            // 
            // State
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(424, 260);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "State";
            this.ShowInTaskbar = false;
            this.Text = "Status RalvirioTest";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.State_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// MDIParent keeps this window for the whole run, so closing it only hides it.
        /// </summary>
        private void State_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only closing by the user is turned into hiding; other close reasons, such as the
            // parent form closing, are let through and the form is disposed.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
