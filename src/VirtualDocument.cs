using System;

namespace RalneLio
{
	public class VirtualDocument : Document
	{
		/// <summary>
		/// Accessor function. Gets the MDIParent.
		/// </summary>
		public MDIParent Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		/// <summary>
		/// Reference to the Calib dialog.
		/// </summary>
		public Calib CalibDlg
		{
			get { return _calibDlg; }
			// Only one calibration or tare dialog is active at a time, so setting one drops the
			// other.
			set { _calibDlg = value;  _taraDlg = null; }
		}

		/// <summary>
		/// Reference to the Tara dialog
		/// </summary>
		public Tara TaraDlg
		{
			get { return _taraDlg; }
			// Setting the tare dialog clears the calibration dialog, so the two never receive
			// averages together.
			set { _taraDlg = value; _calibDlg = null; }
		}

		/// <summary>
		/// Overrides the Init method.
		/// </summary>
		/// <remarks>instantiates the UserTestParam</remarks>
		protected override void Init()
		{
			if (UserTestParam == null)
				UserTestParam = new TestParams ();
			// change the name for virtual test
			name = "Próba specjalna";
		}

		#region Overriden abstract methods

		/// <summary>
		/// Overrides the AddChild method. The VirtualDocument class always have only one child and it's equal to this document.
		/// </summary>
		/// <param name="ch">Normally should be only this document</param>
		public override void AddChild(MDIChild ch)
		{
			// do nothing, the VirtualDocument class always have only one child and it's equal to this document
		}


		/// <summary>
		/// Prepares document for next, fresh test. Resets data tables.
		/// </summary>
		public override void Clear ()
		{
			tablePosition.Clear();
			tableForce.Clear();
			tableTime.Clear();

			IsAfterStartTest = false;
		}

		/// <summary>
		/// Clears the document and marks the test as started.
		/// </summary>
		public override void StartTest()
		{
			// Clear resets IsAfterStartTest to false, so the flag must be set after the tables are
			// wiped.
			Clear ();
			IsAfterStartTest = true;
		}

		/// <summary>
		/// Informs the document that the test has ended
		/// </summary>
		/// <param name="sr">Reasons for stopping test</param>
		public override void EndTest(StopReasons sr)
		{
			// Only a stop from the PC finishes or advances tare; a stop for any other reason
			// reports an error in the dialog.
			if (TaraDlg != null) {
				if (sr == StopReasons.PC) { // only stop test manually
                    if (TaraDlg.Accept)
                        TaraDlg.AcceptAndEnd();
					else if (TaraDlg.DoTara) // tara is in progress - update dialog
						TaraDlg.DoingTara();
				} else { // hardware, stop via break point - aborting test
					// Every non-PC stop reason lands here, including hardware stops and break
					// detection.
					TaraDlg.Error();
				}
			}
			if (CalibDlg != null) {
				// On a PC stop an unaccepted calibration just closes its dialog, while an accepted
				// one is finalised.
				if (sr == StopReasons.PC) {
					if (CalibDlg.Accept) // accepted - test is over
                    {
                        CalibDlg.AcceptAndEnd();
                    }
					else
						CalibDlg.Close();
				} else
					CalibDlg.Error();

			}
		}

		/// <summary>
		/// Send time points from the test
		/// </summary>
		/// <param name="t">Array of points</param>
		/// <param name="size">Size of the array</param>
		public override void AddTableTime(double[] t, int size)
		{
			// do nothing
		}

		/// <summary>
		/// Send position points from the test
		/// </summary>
		/// <param name="t">Array of points</param>
		/// <param name="size">Size of the array</param>
		public override void AddTablePosition(double[] t, int size)
		{
			// do nothing
		}

		/// <summary>
		/// Send force points from the test
		/// </summary>
		/// <param name="t">Array of points</param>
		/// <param name="size">Size of the array</param>
		public override void AddTableForce(double[] t, int size)
		{
			// Averages the first size elements: the last block of a test is only partly filled.
			double sum = 0;
			for (int i = 0; i < size; i++)
				sum += t[i];
			// An empty block divides 0 by 0 and yields NaN, which is passed on to the dialog.
			sum /= (double)size; // arythmethic average

			// The force average is the only test data this document uses; time, position,
			// extension and stress samples are ignored.
			if (TaraDlg != null) {
				TaraDlg.SetAvg(sum);
			}
			if (CalibDlg != null) {
				CalibDlg.SetAvg(sum);
			}
		}

		/// <summary>
		/// Send extension points from the test
		/// </summary>
		/// <param name="t">Array of points</param>
		/// <param name="size">Size of the array</param>
		public override void AddTableExtens(double[] t, int size)
		{
			// do nothing
		}

		/// <summary>
		/// Send stress points from the test
		/// </summary>
		/// <param name="t">Array of points</param>
		/// <param name="size">Size of the array</param>
		public override void AddTableStress(double[] t, int size)
		{
			// do nothing
		}

		#endregion

		#region Overriden abstract properties
        
        /// <summary>
        /// Gets or sets the test method setup.
        /// </summary>
        public override TestParams UserTestParam
        {
            get
            {
                return testParam;
            }
            set
            {
                testParam = value;
            }
        }

        /// <summary>
        /// Gets or sets whether a test is running.
        /// </summary>
        public override bool IsTesting
        {
            get
            {
                return isTesting;
            }
            set
            {
                // Assigning the same value leaves the field untouched.
                if (isTesting != value) 
                {
                    isTesting = value;
                }
            }
        }
        #endregion


        private Tara _taraDlg;
        private Calib _calibDlg;
        private MDIParent _parent;

	}
}
