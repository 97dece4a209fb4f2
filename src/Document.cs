/*
 * Holds one test's sampled time, position and force series, the extension and stress series
 * derived from them, the test parameters, the characteristic points and a Calculate object, and
 * keeps every attached Child view in step with them. During a test, StartTest clears and prepares
 * the calculation, the AddTable methods append data chunks and redraw views, and EndTest finishes
 * the calculation and rebuilds each view's result tree. Init rebuilds the non-serialized extension
 * and stress series and either creates a Calculate or reloads results into the existing one.
 * Setters for metadata and test parameters mark the document unsaved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RalneLio
{
	[Serializable()]
	public class Document : MDIDocument
	{
        /// <summary>
        /// Backs IsAfterStartTest: StartTest sets it, Clear resets it, and AddChild reads it to
        /// decide whether a new view draws data at once.
        /// </summary>
        protected bool isAfterTest = false;
        protected TestParams testParam;
        /// <summary>
        /// Time, position and force are serialized with the document, each with room reserved for
        /// 30000 samples.
        /// </summary>
        protected List<double> tablePosition = new List<double>(30000);
        protected List<double> tableForce = new List<double>(30000);
        protected List<double> tableTime = new List<double>(30000);
        /// <summary>
        /// Not serialized, so a deserialized document starts with this false.
        /// </summary>
        [NonSerialized()]
        protected bool isTesting = false;
        /// <summary>
        /// Extension and stress are not serialized; Init recomputes them from position and force.
        /// </summary>
        [NonSerialized()]
        private List<double> tableExtens;
        [NonSerialized()]
        private List<double> tableStress;

        private string _organization;
        private string _tester;
        private string _material;
        private string _comment;

        /// <summary>
        /// Both are serialized; Init creates them only when they are null.
        /// </summary>
        private CharacteristicPoints characteristicPoint;
        private Calculate calculate;

		protected override void Init()
		{
			base.Init();
            // Goes through the UserTestParam setter, so it also marks the document unsaved and
            // retitles any attached views.
            if (this.UserTestParam == null) UserTestParam = new TestParams();

            tableExtens = new List<double>(30000);
            tableStress = new List<double>(30000);

            // Derived values are linear: a position of 2.0 with CoeffExtens 0.5 gives an extension
            // of 1.0. This runs before the absolute-value pass below, so extensions keep the sign
            // of the raw positions.
            for (int i = 0; i < this.TablePosition.Count; i++) {
                this.TableExtens.Add(this.TablePosition[i] * this.testParam.CoeffExtens);
                this.TableStress.Add(this.TableForce[i] * this.testParam.CoeffStress);
            }

            if (this.CharacteristicPoint == null) {
                this.characteristicPoint = new CharacteristicPoints();
                this.CharacteristicPoint.Init();
            }            

            // With no Calculate yet, positions are made non-negative in place, then a new
            // Calculate is set up with a step of 1 / CommandDef.FAQUS and recalculates from force,
            // time and position.
            if (this.calculate == null) {
                for (int i = 0; i < this.TablePosition.Count; i++) {
                    this.TablePosition[i] = Math.Abs(this.TablePosition[i]);
                }

                this.calculate = new Calculate();
                this.CalculateParam.InitCalculate(this.testParam, this.CharacteristicPoint, 1d/CommandDef.FAQUS);
                this.CalculateParam.ReCalculate(this.TablePosition, this.TableForce);
                this.CalculateParam.ReCalculateTime(this.TableTime);
                this.CalculateParam.ReCalculatePosition(this.TablePosition, this.TableExtens);
            }
            else {
                // An existing Calculate only reloads its parameters and refills the parameter tree
                // from the stored series.
                this.CalculateParam.InitCalculateLoad(this.testParam, this.CharacteristicPoint);
                this.CalculateParam.FillTreeParametr(this.TablePosition, this.TableForce);
            }

            // After Init none of the four metadata strings is null.
            if (this._tester == null) _tester = "";
            if (this._material == null) _material = "";
            if (this._comment == null) _comment = "";
            if (this._organization == null) _organization = "";
		}

		public override void AddChild(MDIChild ch)
		{
			base.AddChild(ch);
			Child chA = ch as Child;
			// A new view gets its title and axis types from the current test parameters.
			SetAxisAndTitle(chA);

            if (this.IsAfterStartTest) {
                chA.ChangeData();
            }
		}

		public override void Clear()
		{
			this.tablePosition.Clear();
			this.tableForce.Clear();
			this.tableTime.Clear();
            // tableExtens and tableStress are only created in Init, so Clear needs Init to have
            // run first.
            this.tableExtens.Clear();
            this.tableStress.Clear();
            this.CalculateParam.InitCalculate();
            // Views drop their result trees and curves before the base class clears the document.
            foreach (Child ch in this.listChild ) { ch.ClearTreeRezult(); ch.ClearData(); }
            this.IsAfterStartTest = false;
			base.Clear();
		}

        /// <summary>
        /// Tries the new start or stop index of the Young bracket first, so NYoung is evaluated
        /// with it. If NYoung is then below 20, the old index is restored and nothing else changes.
        /// </summary>
        public void ChangeYoungBracket(bool start, int ind, double pow, string unit) {
            int curInd;

            if (start) {
                curInd = this.CharacteristicPoint.YoungStart;
                this.CharacteristicPoint.YoungStart = ind;
                if (this.CharacteristicPoint.NYoung < 20) {
                    this.CharacteristicPoint.YoungStart = curInd;
                    return;
                }
            }
            else {
                curInd = this.CharacteristicPoint.YoungStop;
                this.CharacteristicPoint.YoungStop = ind;
                if (this.CharacteristicPoint.NYoung < 20) {
                    this.CharacteristicPoint.YoungStop = curInd;
                    return;
                }
            }

            // Both bracket indices must be valid indices into TableForce. Example: a force of 120
            // at YoungStart with pow 0.001 stores 0.12 in FE1 under the given unit.
            this.testParam.TestGeneralParam.FE1.SetUserValue(TableForce[this.CharacteristicPoint.YoungStart]*pow, unit);
            this.testParam.TestGeneralParam.FE2.SetUserValue(TableForce[this.CharacteristicPoint.YoungStop]*pow, unit);

            // Young is recomputed, then the parameter tree is refilled and each view is told to
            // redraw its Young marking.
            this.CalculateParam.ReCalculateYoung(this.TablePosition.ToArray(), this.TableForce.ToArray());
            this.CalculateParam.FillTreeParametr(this.TablePosition, this.TableForce);
            foreach (Child child in this.listChild) child.SetYoung();

        }

        public void FillTestRezult() {
            foreach (Child ch in this.listChild) {
                ch.FillTreeGrid();
            }
        }

        public void RefreshParamsAndRezult() {
            this.CalculateParam.FillTreeParametr(this.TablePosition, this.TableForce);
            this.IsSaved = false;
            foreach (Child ch in this.listChild) {
                // The cross-section group is skipped for SetL0 tests, while tool parameters and
                // the result root are refreshed for every view.
                if (ch.UserDocument.UserTestParam.TypeTestParam.TypeOfTest != Tests.SetL0) ch.RefreshTestParam("CrossSectionParam");
                ch.RefreshTestParam("ToolParam");
                ch.RefreshTestRezult("Root");
            }
        }

        protected void SetAxisAndTitle(Child ch) {
            ch.Title = this.testParam.TypeTestParam.NameOfTest;
            // SetL0 tests plot Ax_t against Ax_L and all other tests plot Ax_E against Ax_F.
            if (this.testParam.TypeTestParam.TypeOfTest == Tests.SetL0) {
                ch.ChangeChartType(AxisType.Ax_t, AxisType.Ax_L);
            }
            else {
                ch.ChangeChartType(AxisType.Ax_E, AxisType.Ax_F);
            }
        }

        /// <summary>
        /// Writes one line per time sample with time, position and force joined by the current
        /// culture's list separator and formatted with that culture's numbers. Position and force
        /// need at least as many entries as time. The writer is flushed but not closed.
        /// </summary>
        public void ExportToAscii(System.IO.StreamWriter streamwriter) {
            for (int i = 0; i < this.TableTime.Count; i++) {
                string separator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                streamwriter.WriteLine(this.TableTime[i].ToString() + separator + this.TablePosition[i].ToString() + separator + this.TableForce[i].ToString());
            }
            streamwriter.Flush();
        }

        public virtual void StartTest() {
            // Clear already resets the calculation. The second InitCalculate runs after the
            // current parameters are handed to Calculate, so the calculation uses them.
            this.Clear();
            this.CalculateParam.TestParam = this.UserTestParam;
            this.CalculateParam.InitCalculate();
            this.CalculateParam.PrepareFillParameterForRealTime();
            this.FillTestRezult();
            this.IsAfterStartTest = true;
        }

        /// <summary>
        /// The stop reason goes to EndCalculate first. Time and position are then recalculated, and
        /// each view clears and refills its result tree before redrawing its data.
        /// </summary>
        public virtual void EndTest(StopReasons sr) {
            this.CalculateParam.EndCalculate(sr);
            this.CalculateParam.ReCalculateTime(this.TableTime);
            this.CalculateParam.ReCalculatePosition(this.TablePosition, this.TableExtens);
            this.CalculateParam.FillTreeParametr(this.TablePosition, this.TableForce);
            foreach (Child ch in this.listChild) {
                ch.ClearTreeRezult();
                ch.FillTreeGrid();
                ch.ChangeData();
            }
        }

        /// <summary>
        /// Appends the whole chunk, then trims the tail so only the first size values of it stay.
        /// Example: 1000 stored and a 100-value chunk with size 60 give 1100, then 40 removed from
        /// index 1060, leaving 1060. A size at or above the chunk length removes nothing.
        /// </summary>
        public virtual void AddTableTime(double[] t, int size) {
            this.tableTime.AddRange(t);
            if (t.GetLength(0) > size) this.tableTime.RemoveRange(this.tableTime.Count - t.GetLength(0) + size, t.GetLength(0) - size);
            foreach (Child ch in this.listChild) {
                ch.ChangeData();
                // Real-time parameter filling runs once per view here, so with no views it does
                // not run at all.
                this.CalculateParam.FillParameterForRealTime();
                ch.RefreshTestRezult("Root");
            }
        }

        /// <summary>
        /// Same append-and-trim rule as AddTableTime, followed only by a redraw of every view.
        /// </summary>
        public virtual void AddTablePosition(double[] t, int size) {
            this.tablePosition.AddRange(t);
            if (t.GetLength(0) > size) this.tablePosition.RemoveRange(this.tablePosition.Count - t.GetLength(0) + size, t.GetLength(0) - size);
            foreach (Child ch in this.listChild) ch.ChangeData();
        }

        public virtual void AddTableForce(double[] t, int size) {
            this.tableForce.AddRange(t);
            if (t.GetLength(0) > size) this.tableForce.RemoveRange(this.tableForce.Count - t.GetLength(0) + size, t.GetLength(0) - size);
            foreach (Child ch in this.listChild) ch.ChangeData();
        }

        public virtual void AddTableExtens(double[] t, int size) {
            this.tableExtens.AddRange(t);
            if (t.GetLength(0) > size) this.tableExtens.RemoveRange(this.tableExtens.Count - t.GetLength(0) + size, t.GetLength(0) - size);
            foreach (Child ch in this.listChild) ch.ChangeData();
        }

        public virtual void AddTableStress(double[] t, int size) {
            this.tableStress.AddRange(t);
            if (t.GetLength(0) > size) this.tableStress.RemoveRange(this.tableStress.Count - t.GetLength(0) + size, t.GetLength(0) - size);
            foreach (Child ch in this.listChild) ch.ChangeData();
        }

        /// <summary>
        /// Goes through the properties, so the document becomes unsaved only if a value actually
        /// changes.
        /// </summary>
        public void SetMetric(string tester, string material, string organization, string comment) {
            this.Tester = tester;
            this.Material = material;
            this.Organization = organization;
            this.Comment = comment;
        }

        public void GetMetric(ref string tester, ref string material, ref string organization, ref string comment) {
            tester = this.Tester;
            material = this.Material;
            organization = this.Organization;
            comment = this.Comment;
        }

        public virtual TestParams UserTestParam {
            get { return testParam; }
            // Marks the document unsaved even when the same object is assigned again, then
            // retitles and re-axes each view and notifies it.
            set {
                testParam = value;
                this.IsSaved = false;
                foreach (Child ch in this.listChild) {
                    this.SetAxisAndTitle(ch);
                    ch.ChangeTestParam();
                }
            }
        }

        public bool IsAfterStartTest {
            get { return isAfterTest; }
            set { isAfterTest = value; }
        }

		public virtual bool IsTesting
		{
			get
			{
				return isTesting;
			}
			set
			{
				// Acts only on a real change. Switching off recalculates time and position from
				// the collected data, and switching on only records the flag.
				if (isTesting != value)
				{
					isTesting = value;
                    if (!isTesting) {
                        this.CalculateParam.ReCalculateTime(this.TableTime);
                        this.CalculateParam.ReCalculatePosition(this.TablePosition, this.TableExtens);
                    }
				}
			}
		}

        /// <summary>
        /// The series properties return the live lists, so changes made by callers alter the
        /// document's data directly.
        /// </summary>
        public List<double> TableTime {
            get { return tableTime; }
        }

        public List<double> TableForce {
            get { return tableForce; }
        }

        public List<double> TablePosition {
            get { return tablePosition; }
        }

        public List<double> TableExtens {
            get { return tableExtens; }
        }

        public List<double> TableStress {
            get { return tableStress; }
        }

        public CharacteristicPoints CharacteristicPoint {
            get { return this.characteristicPoint; }
        }

        public Calculate CalculateParam {
            get { return this.calculate; }
        }

        public string Comment {
            get {return this._comment;}
            set{
                // Strings compare by value, so assigning an equal string leaves IsSaved untouched.
                if (this._comment != value) {
                    this._comment = value;
                    this.IsSaved = false;
                }
            }
        }

        public string Material {
            get {return this._material;}
            set{
                if (this._material != value) {
                    this._material = value;
                    this.IsSaved = false;
                }
            }
        }

        public string Tester {
            get {return this._tester;}
            set{
                if (this._tester != value) {
                    this._tester = value;
                    this.IsSaved = false;
                }
            }
        }

        public string Organization {
            get {return this._organization;}
            set{
                if (this._organization != value) {
                    this._organization = value;
                    this.IsSaved = false;
                }
            }
        }
	}
}
