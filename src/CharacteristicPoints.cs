using System;
using System.Collections.Generic;

namespace RalneLio
{
	/// <summary>
	/// Provides interesting points in data table
	/// </summary>
	[Serializable]
	public class CharacteristicPoints
	{
		/// <summary>
		/// Every int field is a sample index into the test data tables, and -1 means "not found"
		/// after Init.
		/// </summary>
		private StopReasons _stopreason;
		private int _teststart;
		private int _teststop;
		private int _testrealstart;
		private int _youngstart;
		private int _youngstop;
		private int _maxforce;
		private int _minforce;
		private int _minextense;
		private int _maxextense;
		private int _break;
		private int _threshold;
		private int _timeoutstart;
		private int _timeoutstop;

		/// <summary>
		/// Reason for stopping the test
		/// </summary>
		public StopReasons StopReason {
			get { return _stopreason; }
			set { _stopreason = value; }
		}

		/// <summary>
		/// Position of test start in real time measurment
		/// </summary>
		public int TestStart {
			get { return _teststart; }
			set { _teststart = value; }
		}

		/// <summary>
		/// Position of test start in calculated time measurment
		/// </summary>
		public int TestRealStart
		{
			get { return _testrealstart; }
			set { _testrealstart = value; }
		}

		/// <summary>
		/// Position of test stop
		/// </summary>
		public int TestStop {
			get { return _teststop; }
			set { _teststop = value; }
		}

		/// <summary>
		/// Position of start of Young charateristic averaging
		/// </summary>
		public int YoungStart {
			get { return _youngstart; }
			set { if (_youngstart != value) { _youngstart = value;} }
		}


		/// <summary>
		/// Position of stop of Young charateristic averaging
		/// </summary>
		public int YoungStop {
			get { return _youngstop; }
			set { if (_youngstop != value) { _youngstop = value;}}
		}

		/// <summary>
		/// Position of the maximal force
		/// </summary>
		public int MaxForce {
			get { return _maxforce; }
			set { _maxforce = value; }
		}

		/// <summary>
		/// Position of the maximal force in calculated time scale
		/// </summary>
		public int TMaxForce
		{
			// Converts a raw index to one counted from TestRealStart. Example: MaxForce 250 with
			// TestRealStart 100 gives 150. There is no check for -1, so an unset point still
			// yields a number.
			get { return _maxforce - _testrealstart; }
		}

		/// <summary>
		/// Position of the minimal force
		/// </summary>
		public int MinForce
		{
			get { return _minforce; }
			set { _minforce = value; }
		}

		/// <summary>
		/// Position of the minimal force in calculated time scale
		/// </summary>
		public int TMinForce {
			// Same offset from TestRealStart as TMaxForce; an unset -1 index produces a negative
			// result rather than -1.
			get { return _minforce - _testrealstart; }
		}

		/// <summary>
		/// Position of the minimal extension
		/// </summary>
		public int MinExtense {
			get { return _minextense; }
			set { _minextense = value; }
		}

		/// <summary>
		/// Position of the minimal extension in calculated time scale
		/// </summary>
		public int TMinExtense {
			get { return _minextense - _testrealstart; }
		}

		/// <summary>
		/// Position of the maximal extension
		/// </summary>
		public int MaxExtense {
			get { return _maxextense; }
			set { _maxextense = value; }
		}

		/// <summary>
		/// Position of the maximal extension in calculated time scale
		/// </summary>
		public int TMaxExtense {
			get { return _maxextense - _testrealstart; }
		}

		/// <summary>
		/// Position of the break
		/// </summary>
		public int Break {
			get { return _break; }
			set { _break = value; }
		}

		/// <summary>
		/// Position of the break in calculated scale
		/// </summary>
		public int TBreak {
			// Break index relative to TestRealStart. Example: Break 420 with TestRealStart 100
			// gives 320.
			get { return _break - _testrealstart; }
		}

		/// <summary>
		/// Gets or sets the YieldPoint.
		/// </summary>
		public int Threshold {
			get { return _threshold; }
			set { _threshold = value; }
		}

		/// <summary>
		/// Gets YeildPoint in calculated time scale
		/// </summary>
		public int TThreshold {
			// The yield point is stored as Threshold, so this is the yield index relative to
			// TestRealStart.
			get { return _threshold - _testrealstart; }
		}


		/// <summary>
		/// Gets or sets the list of HoldStart
		/// </summary>
		public List<int> HoldStart {
			get { return _holdstart; }
			set { _holdstart = value; }
		}
		/// <summary>
		/// Gets or sets the list of HoldStop
		/// </summary>
		public List<int> HoldStop {
			get { return _holdstop; }
			set { _holdstop = value; }
		}

		/// <summary>
		/// Gets or sets the TimeoutStart
		/// </summary>
		public int TimeoutStart {
			get { return _timeoutstart; }
			set { _timeoutstart = value; }
		}
		/// <summary>
		/// Gets or sets the TimeoutStop
		/// </summary>
		public int TimeoutStop {
			get { return _timeoutstop; }
			set { _timeoutstop = value; }
		}

		/// <summary>
		/// Gets or sets the list of MinExtenseCycle
		/// </summary>
		public List<int> MinExtenseCycle {
			get { return _minextensecycle; }
			set { _minextensecycle = value; }
		}
		/// <summary>
		/// Gets or sets the list of MaxExtenseCycle
		/// </summary>
		public List<int> MaxExtenseCycle {
			get { return _maxextensecycle; }
			set { _maxextensecycle = value; }
		}
		/// <summary>
		/// Gets or sets the list of MaxForceCycle
		/// </summary>
		public List<int> MaxForceCycle {
			get { return _maxforcecycle; }
			set { _maxforcecycle = value; }
		}
		/// <summary>
		/// Gets or sets the list of MinForceCycle
		/// </summary>
		public List<int> MinForceCycle {
			get { return _minforcecycle; }
			set { _minforcecycle = value; }
		}

		/// <summary>
		/// Gets or sets the list of CyclicPoint1
		/// </summary>
		public List<int> CyclicPoint1 {
			get { return _cyclicpoint1; }
			set { _cyclicpoint1 = value; }
		}
		/// <summary>
		/// Gets or sets the list of CyclicPoint2
		/// </summary>
		public List<int> CyclicPoint2 {
			get { return _cyclicpoint2; }
			set { _cyclicpoint2 = value; }
		}
		/// <summary>
		/// Gets or sets the list of CyclicPoint3
		/// </summary>
		public List<int> CyclicPoint3 {
			get { return _cyclicpoint3; }
			set { _cyclicpoint3 = value; }
		}
		/// <summary>
		/// Gets or sets the list of CyclicPoint4
		/// </summary>
		public List<int> CyclicPoint4 {
			get { return _cyclicpoint4; }
			set { _cyclicpoint4 = value; }
		}

		/// <summary>
		/// Gets desired amount of points to average in Young characteristic calculations
		/// </summary>
		public int NYoung {
			get {
				// Both ends are inclusive. Example: YoungStart 10 and YoungStop 19 give 10 points.
				// After Init both are -1, which gives 1, not 0.
				return (YoungStop - YoungStart) + 1;
			}
		}

		/// <summary>
		/// Gives amount of time between Test Start and Stop
		/// </summary>
		public int Time {
			// Measured from TestStart, whereas RealTime is measured from TestRealStart; the two
			// differ whenever those indices differ.
			get { return _teststop - _teststart; }
		}

		/// <summary>
		/// Gives amount of time between Test RealStart and Stop
		/// </summary>
		public int RealTime {
			// Uses the same TestRealStart base as the T-prefixed properties, so TBreak and
			// RealTime share one time scale.
			get {	return _teststop - _testrealstart; }
		}

		/// <summary>
		/// Sets object initial values
		/// </summary>
		public void Init()
		{
			// Resets every index to -1 and empties each list so the object can be reused for a new
			// test.
			StopReason = StopReasons.NONE;
			TestStart = -1;
			TestStop = -1;
			TestRealStart = -1;
			YoungStart = -1;
			YoungStop = -1;
			MaxForce = -1;
			MinForce = -1;
			MinExtense = -1;
			MaxExtense = -1;
			Break = -1;
			Threshold = -1;
			// The lists are cleared in place, so any code holding a reference to them sees them
			// empty as well. A list replaced with null through its setter makes this line throw.
			HoldStart.Clear ();
			HoldStop.Clear ();
			TimeoutStart = -1;
			TimeoutStop = -1;
			MinExtenseCycle.Clear ();
			MaxExtenseCycle.Clear ();
			MaxForceCycle.Clear ();
			MinForceCycle.Clear ();
			CyclicPoint1.Clear ();
			CyclicPoint2.Clear ();
			CyclicPoint3.Clear ();
			CyclicPoint4.Clear ();
		}

		// internal storage
		private List<int> _holdstart = new List<int>();
		private List<int> _holdstop = new List<int>();
		private List<int> _minextensecycle = new List<int>();
		private List<int> _maxextensecycle = new List<int>();
		private List<int> _maxforcecycle = new List<int>();
		private List<int> _minforcecycle = new List<int>();
		private List<int> _cyclicpoint1 = new List<int>();
		private List<int> _cyclicpoint2 = new List<int>();
		private List<int> _cyclicpoint3 = new List<int>();
		private List<int> _cyclicpoint4 = new List<int>();
	}
}
