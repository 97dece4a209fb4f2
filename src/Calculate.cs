/*
 * Turns a stream of position and force samples from a mechanical test into characteristic indices
 * and results. Each sample goes through ReCalculatePerSample (threshold, end conditions, preload
 * start) into CalculatePerSample, which tracks running extremes, the start of the actual test, the
 * largest force jump, cycle points, Young modulus sums and break work, and stores the indices in
 * CharacteristicPoint. EndCalculate then fills in defaults and closes the Young, break-work and
 * cycle calculations. FillTreeParametr formats the finished results into the parameter tree.
 * During acquisition, PrepareFillParameterForRealTime and FillParameterForRealTime show live
 * values, read from a snapshot taken under the same lock(this) that the sample path holds.
 * InitCalculate with a TestParams, a CharacteristicPoints and a sample period must run before the
 * first sample.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneLio
{
    /// <summary>
    /// Holds the whole calculation state of one test. The tree, the test parameters and the
    /// characteristic points are marked NonSerialized, so a serialized instance carries only the
    /// numeric state, the window queue and the sample lists; InitCalculateLoad supplies the
    /// excluded objects again.
    /// </summary>
    [Serializable]
    public class Calculate
    {
        #region private mashine const
        /// <summary>
        /// Length of the sliding window of force samples used to find the start of a non-cyclic
        /// test without preload.
        /// </summary>
        const int _sizeStepAvg = 50;
        #endregion

        #region private data
        /// <summary>
        /// Result tree; every node is keyed by a string such as "Main_Time" or "Cyclic_0_point_1",
        /// and FillParameterForRealTime finds nodes again only by these keys.
        /// </summary>
        [NonSerialized]
        SpecialTree<Parameter> _parameters = new SpecialTree<Parameter>();
        [NonSerialized]
        TestParams _testParam;
        [NonSerialized]
        CharacteristicPoints _characteristicPoint;
        /// <summary>
        /// Sample period in seconds; every time shown is a sample index or index difference
        /// multiplied by it, and time limits are turned into sample counts by dividing by it.
        /// </summary>
        double _dtime = 0;

        /// <summary>
        /// The most recent sample, written by CalculatePerSample and read by the Young and
        /// break-work steps, which take no sample arguments.
        /// </summary>
        double _lastForce = 0;
        double _lastPosition = 0;
        /// <summary>
        /// Set in preload mode once a non-zero position has been seen; the real start is looked for
        /// only after that.
        /// </summary>
        int _firstNonZeroPosition = -1;
        /// <summary>
        /// Index of the last processed sample; -1 until the first sample after InitCalculate.
        /// </summary>
        int _lastInd = -1;

        /// <summary>
        /// Running extreme values, whose indices live in CharacteristicPoint (MinForce, MaxForce,
        /// MinExtense, MaxExtense); force is held in kN, as every comparison with an SI limit
        /// multiplies it by 1000.
        /// </summary>
        double _maxforce = 0, _minforce = 0;
        double _maxposition = 0, _minposition = 0;
        /// <summary>
        /// Stop reason found by the end-condition checks; EndCalculate uses it only when called
        /// with StopReasons.NONE.
        /// </summary>
        StopReasons _stopReason = StopReasons.NONE;

        /// <summary>
        /// Young calculation phase: NONE when the test has no Young modulus, WAIT until the start
        /// index is reached, CALCULATE while the sums accumulate, FINISH once the results are
        /// fixed.
        /// </summary>
        YoungFase _youngFase = YoungFase.NONE;
        /// <summary>
        /// Results scaled by CoeffYoung; the tree divides them by 1000 and shows them in GPa.
        /// </summary>
        double _youngLRRezult = 0, _youngSecRezult = 0;
        /// <summary>
        /// Least-squares sums over the Young range: force times absolute position, absolute
        /// position, force, and position squared.
        /// </summary>
        double _youngSlF = 0, _youngSl = 0, _youngSF = 0, _youngSl2 = 0;
        /// <summary>
        /// First sample of the Young range, used by the secant method together with the last
        /// sample.
        /// </summary>
        double _youngFirstPos = 0, _youngFirstForce = 0;

        /// <summary>
        /// Zero-based index of the current load cycle; -1 until the first cycle starts.
        /// </summary>
        int _nCycle = -1;
        /// <summary>
        /// Extremes of the current cycle, stored as absolute values and reseeded at each cycle
        /// start.
        /// </summary>
        double _minpositioncycle = 0, _maxpositioncycle = 0;
        double _minforcecycle = 0, _maxforcecycle = 0;

        /// <summary>
        /// Previous sample for the trapezoid integration of break work; its force is also the
        /// reference for measuring the force jump.
        /// </summary>
        double _lastlastForce = 0;
        double _lastlastPosition = 0;
        /// <summary>
        /// Largest absolute force change between two consecutive samples after the threshold, and
        /// the index of the sample before that change; SetBreak and the break end conditions take
        /// that index as the break point.
        /// </summary>
        double _maxdiff = 0;
        int _maxdiffind = 0;
        /// <summary>
        /// Baseline force subtracted at both trapezoid ends; InitCalculateBreakWork sets it to 0
        /// and nothing in this class changes it.
        /// </summary>
        double _refForce = 0;
        /// <summary>
        /// Work up to the break in force-times-position units, and that work divided by the
        /// cross-section area.
        /// </summary>
        double _workBreakRezult = 0, _workBreakRezultPerS = 0;

        /// <summary>
        /// Holds the last _sizeStepAvg forces; together with the sums below it detects the start of
        /// a non-cyclic test without preload.
        /// </summary>
        Queue<double> _buffStepAvg = new Queue<double>(_sizeStepAvg);
        /// <summary>
        /// Sum of the absolute deviations of the first 50 forces from their mean, computed once
        /// when the window first fills.
        /// </summary>
        double _deviationAvg = 0;
        /// <summary>
        /// Sum of the first full window, kept as the baseline; _sumStepAvg is the sum of the
        /// current window.
        /// </summary>
        double _sumFirstStepAvg = 0;
        double _sumStepAvg = 0;

        /// <summary>
        /// All samples of the current run, appended by CalculatePerSample and read by
        /// FillParameterForRealTime; the initial capacity reserves 1,800,000 entries, so the lists
        /// do not regrow for runs up to that length.
        /// </summary>
        List<double> _position = new List<double>(1800000);
        List<double> _force = new List<double>(1800000);
        #endregion

        #region public data
        public SpecialTree<Parameter> Parameters
        {
            get { return _parameters; }
        }

        public TestParams TestParam
        {
            get { return _testParam; }
            set
            {
                _testParam = value;
            }
        }

        internal CharacteristicPoints CharacteristicPoint
        {
            get { return _characteristicPoint; }
            private set { _characteristicPoint = value; }
        }
        #endregion

        #region public property
        /// <summary>
        /// Sample period in seconds, set only through InitCalculate.
        /// </summary>
        public double dTime
        {
            get { return _dtime; }
            private set { _dtime = value; }
        }

        public YoungFase YoungFase
        {
            get { return _youngFase; }
        }

        public double YoungSecRezult
        {
            get { return _youngSecRezult; }
            private set { _youngSecRezult = value; }
        }

        public double YoungLRRezult
        {
            get { return _youngLRRezult; }
            private set { _youngLRRezult = value; }
        }

        public double WorkBreakRezult
        {
            get { return _workBreakRezult; }
            set { _workBreakRezult = value; }
        }

        public double WorkBreakRezultPerS
        {
            get { return _workBreakRezultPerS; }
            set { _workBreakRezultPerS = value; }
        }

        /// <summary>
        /// Reads TestParam, so TestParam must be set first.
        /// </summary>
        public bool IsYoung
        {
            get { return TestParam.IsYoung; }
        }

        /// <summary>
        /// Break work applies to every test type except SetL0 and cyclic tests.
        /// </summary>
        public bool IsBreakWork
        {
            get
            {
                return (TestParam.TypeTestParam.TypeOfTest != Tests.SetL0 && !TestParam.TypeTestParam.IsCyclicTest);
            }
        }
        #endregion

        #region public method prepare to MTS
        /// <summary>
        /// Call before a new acquisition. It stores the parameters, the point container and the
        /// sample period, then resets all running state through the parameterless overload; that
        /// overload calls CharacteristicPoint.Init, so the container must be set first.
        /// </summary>
        public void InitCalculate(TestParams testParam, CharacteristicPoints chPoint, double dt)
        {
            TestParam = testParam;
            CharacteristicPoint = chPoint;
            dTime = dt;
            InitCalculate();
        }
        /// <summary>
        /// Attaches parameters and points for results that already exist, without resetting any
        /// running state; it only gives the object a fresh, empty tree for FillTreeParametr to
        /// fill.
        /// </summary>
        public void InitCalculateLoad(TestParams testParam, CharacteristicPoints chPoint)
        {
            TestParam = testParam;
            CharacteristicPoint = chPoint;
            _parameters = new SpecialTree<Parameter>();
        }
        /// <summary>
        /// Resets the sample lists and running state but keeps TestParam, CharacteristicPoint and
        /// dTime; the Young and break-work state are reset by their own init methods at the end.
        /// </summary>
        public void InitCalculate()
        {
            _position.Clear();
            _force.Clear();

            _lastInd = -1;

            _nCycle = -1;

            _buffStepAvg.Clear();
            _deviationAvg = 0;
            _sumFirstStepAvg = 0;
            _sumStepAvg = 0;

            _maxforce = 0;
            _minforce = 0;
            _maxposition = 0;
            _minposition = 0;

            _maxdiff = 0;
            // -1 marks that no force jump has been seen yet; SetBreak and the break checks turn
            // such an index into 0.
            _maxdiffind = -1;

            _firstNonZeroPosition = -1;

            // Point indices restart through the container's own Init; the checks in this class
            // treat a negative index as unset.
            CharacteristicPoint.Init();

            InitCalculateYoung();
            InitCalculateBreakWork();
        }
        /// <summary>
        /// Rebuilds the result tree from the complete sample lists after EndCalculate. Every index
        /// comes from CharacteristicPoint and goes straight into position and force, so both lists
        /// must cover every stored index. Sections are added only where they apply: break results,
        /// Young results, and one node per cycle. An exception ends the filling, and the nodes
        /// added before it stay in the tree.
        /// </summary>
        public void FillTreeParametr(List<double> position, List<double> force)
        {
            _parameters.Clear();
            // TestStop is set by EndCalculate, so a negative value means the run was not finished,
            // and the tree stays empty.
            if (CharacteristicPoint.TestStop < 0)
            {
                return;
            }
            try
            {
                var premain = _parameters.AddNode(new Parameter("Parametry ogólne"), "Main");

                _parameters.AddNode(premain, new Parameter("Przyczyna zakończenia ", Helper.GetDescription(CharacteristicPoint.StopReason, CharacteristicPoint.StopReason.ToString())), "Main_StopReason");
                // Time and RealTime are sample counts; multiplying by dTime gives seconds, e.g.
                // 2500 samples at 0.01 s show as 25.000 [s].
                _parameters.AddNode(premain, new Parameter("Czas trwania testu T =", string.Format("{0:0.000} [s]", (CharacteristicPoint.Time * dTime))), "Main_Time");
                _parameters.AddNode(premain, new Parameter("Czas trwania właściwego testu Tr =", string.Format("{0:0.000} [s]", (CharacteristicPoint.RealTime * dTime))), "Main_RealTime");
                // Each value node gets children with the stress, time, displacement and strain at
                // the same sample, added by InsertNodeForce or InsertNodePosition.
                var pFmin = _parameters.AddNode(premain, new Parameter("Minimalna siła Fmin =", string.Format("{0:0.000} [kN]", force[CharacteristicPoint.MinForce])), "Main_MinForce");
                InsertNodeForce(CharacteristicPoint.MinForce, pFmin, position, force);
                var pFmax = _parameters.AddNode(premain, new Parameter("Maksymalna siła Fmax =", string.Format("{0:0.000} [kN]", force[CharacteristicPoint.MaxForce])), "Main_MaxForce");
                InsertNodeForce(CharacteristicPoint.MaxForce, pFmax, position, force);
                // Displacements are shown relative to the position at TestRealStart, e.g. 3.20 mm
                // minus 0.20 mm at the start shows as 3.000 mm.
                var pElmin = _parameters.AddNode(premain, new Parameter("Minimalne przemieszczenie Δlmin =", string.Format("{0:0.000} [mm]", (position[CharacteristicPoint.MinExtense] - position[CharacteristicPoint.TestRealStart]))), "Main_MinPosition");
                InsertNodePosition(CharacteristicPoint.MinExtense, pElmin, position, force);
                var pElmax = _parameters.AddNode(premain, new Parameter("Maksymalne przemieszczenie Δlmax =", string.Format("{0:0.000} [mm]", (position[CharacteristicPoint.MaxExtense] - position[CharacteristicPoint.TestRealStart]))), "Main_MaxPosition");
                InsertNodePosition(CharacteristicPoint.MaxExtense, pElmax, position, force);

                // Break work is shown only when Break is not -1, the same condition under which
                // CalculateBreakWorkFinish halves the trapezoid sum.
                if (IsBreakWork && CharacteristicPoint.Break != -1)
                {
                    var pbreak = _parameters.AddNode(new Parameter("Parametry niszczące"), "Break");

                    // The stored work is multiplied by 1000 for display, e.g. 1.5 becomes 1500.000
                    // [Nmm]; the per-area value is divided by 1000 instead.
                    _parameters.AddNode(pbreak, new Parameter("Praca zniszczenia Wbreak =", string.Format("{0:0.000} [Nmm]", WorkBreakRezult * 1000d)), "Break_W");
                    _parameters.AddNode(pbreak, new Parameter("Przeliczona praca zniszczenia Wbreak/S =", string.Format("{0:0.000} [N/mm]", WorkBreakRezultPerS / 1000d)), "Break_WS");
                    // For Evans tests, KIc is the force at the break sample times CoeffEvans,
                    // divided by 1000.
                    if (TestParam.TypeTestParam.IsEvansTest)
                    {
                        _parameters.AddNode(pbreak, new Parameter("Odporność na kruche pękanie KIc =", string.Format("{0:0.000} [MPa√m]", (force[CharacteristicPoint.Break] * TestParam.CoeffEvans / 1000d))), "Break_KIc");
                    }
                    var pforce = _parameters.AddNode(pbreak, new Parameter("Siła niszcząca Fbreak =", string.Format("{0:0.000} [kN]", force[CharacteristicPoint.Break])), "Break_F");
                    InsertNodeForce(CharacteristicPoint.Break, pforce, position, force);
                }
                // Shown only when the Young calculation reached FINISH, which happens when the
                // YoungStop sample is processed.
                if (IsYoung && YoungFase == YoungFase.FINISH)
                {
                    var pyoungmodule = _parameters.AddNode(new Parameter("Moduł Younga"), "YoungModule");

                    _parameters.AddNode(pyoungmodule, new Parameter("Metoda siecznej E =", string.Format("{0:0.000} [GPa]", (YoungSecRezult) / 1000d)), "YoungModule_ESec");
                    _parameters.AddNode(pyoungmodule, new Parameter("Metoda regresji E =", string.Format("{0:0.000} [GPa]", (YoungLRRezult) / 1000d)), "YoungModule_ELR");

                    var pparam = _parameters.AddNode(pyoungmodule, new Parameter("Przedział obliczeń"), "YoungModule_Param");

                    var pparamFE1 = _parameters.AddNode(pparam, new Parameter("Start obliczeń FE1 =", string.Format("{0:0.000} [kN]", force[CharacteristicPoint.YoungStart])), "YoungModule_Param_FE1");
                    InsertNodeForce(CharacteristicPoint.YoungStart, pparamFE1, position, force);
                    var pparamFE2 = _parameters.AddNode(pparam, new Parameter("Koniec obliczeń FE2 =", string.Format("{0:0.000} [kN]", force[CharacteristicPoint.YoungStop])), "YoungModule_Param_FE2");
                    InsertNodeForce(CharacteristicPoint.YoungStop, pparamFE2, position, force);
                }
                // One node per entry of CyclicPoint2. EndCalculate drops a trailing CyclicPoint2
                // entry that has no matching CyclicPoint3, and the other per-cycle lists must have
                // at least as many entries.
                if (TestParam.TypeTestParam.IsCyclicTest)
                {
                    var pcycle = _parameters.AddNode(new Parameter("Próba cykliczna"), "Cyclic");

                    // Cycle nodes are keyed "Cyclic_0", "Cyclic_1" and so on, but labelled from 1.
                    for (int i = 0; i < CharacteristicPoint.CyclicPoint2.Count; i++)
                    {
                        var sCycleNode = "Cyclic_" + i;
                        var pcyclenode =
                            _parameters.AddNode(pcycle, new Parameter("Cykl " + (i + 1) + "."), sCycleNode);
                        // Under force control strains are shown; under any other load type, force
                        // reduction and relaxation are shown instead.
                        if (TestParam.TestCyclicParam.TypeLoad == Loads.Force)
                        {
                            #region param

                            var sParamNode = sCycleNode + "_param";
                            var pparam =
                                _parameters.AddNode(pcyclenode, new Parameter("Parametry"), sParamNode);
                            // Total strain measures this cycle's maximum position from point 1 of
                            // the first cycle, not of this cycle; CoeffExtens times 100 gives
                            // percent.
                            var etot = position[CharacteristicPoint.MaxExtenseCycle[i]];
                            etot -= position[CharacteristicPoint.CyclicPoint1[0]];
                            _parameters.AddNode(pparam, new Parameter("Odkształcenie całkowite εtot =", string.Format("{0:0.000} [%]", etot * TestParam.CoeffExtens * 100)), sParamNode + "_etot");
                            // Elastic part: the cycle's maximum position minus the position at its
                            // point 4. The plastic part below is point 4 minus the first cycle's
                            // start, so elastic plus plastic equals total.
                            var eel = position[CharacteristicPoint.MaxExtenseCycle[i]];
                            eel -= position[CharacteristicPoint.CyclicPoint4[i]];
                            _parameters.AddNode(pparam, new Parameter("Odkształcenie elastyczne εel =", string.Format("{0:0.000} [%]", eel * TestParam.CoeffExtens * 100)), sParamNode + "_eel");
                            var epl = position[CharacteristicPoint.CyclicPoint4[i]];
                            epl -= position[CharacteristicPoint.CyclicPoint1[0]];
                            _parameters.AddNode(pparam, new Parameter("Odkształcenie plastyczne εpl =", string.Format("{0:0.000} [%]", epl * TestParam.CoeffExtens * 100)), sParamNode + "_epl");
                            // D is elastic over plastic, e.g. εel 0.2 % and εpl 0.8 % give 0.250.
                            _parameters.AddNode(pparam, new Parameter("Współczynnik odkształceń D =", string.Format("{0:0.000} [/]", eel / epl)), sCycleNode + "_D");
                            // Spread of positions within the cycle, between the indices of its
                            // largest and smallest absolute position.
                            var de = position[CharacteristicPoint.MaxExtenseCycle[i]];
                            de -= position[CharacteristicPoint.MinExtenseCycle[i]];
                            _parameters.AddNode(pparam, new Parameter("Retardacja Δε =", string.Format("{0:0.000} [%]", de * TestParam.CoeffExtens * 100)), sParamNode + "_de");

                            #endregion
                            #region point
                            var ppoint = _parameters.AddNode(pcyclenode, new Parameter("Punkty cyklu"), sCycleNode + "_point");

                            sParamNode = sCycleNode + "_point_1";
                            var pointnode =
                                _parameters.AddNode(ppoint, new Parameter("F[1] =", string.Format("{0:0.000} [kN]", force[CharacteristicPoint.CyclicPoint1[i]])), sParamNode);
                            InsertNodeForce(CharacteristicPoint.CyclicPoint1[i], pointnode, position, force);

                            sParamNode = sCycleNode + "_point_2";
                            pointnode =
                                _parameters.AddNode(ppoint, new Parameter("F[2] =", string.Format("{0:0.000} [kN]", force[CharacteristicPoint.CyclicPoint2[i]])), sParamNode);
                            InsertNodeForce(CharacteristicPoint.CyclicPoint2[i], pointnode, position, force);

                            sParamNode = sCycleNode + "_point_3";
                            pointnode =
                                _parameters.AddNode(ppoint, new Parameter("F[3] =", string.Format("{0:0.000} [kN]", force[CharacteristicPoint.CyclicPoint3[i]])), sParamNode);
                            InsertNodeForce(CharacteristicPoint.CyclicPoint3[i], pointnode, position, force);

                            sParamNode = sCycleNode + "_point_4";
                            pointnode =
                                _parameters.AddNode(ppoint, new Parameter("F[4] =", string.Format("{0:0.000} [kN]", force[CharacteristicPoint.CyclicPoint4[i]])), sParamNode);
                            InsertNodeForce(CharacteristicPoint.CyclicPoint4[i], pointnode, position, force);
                            #endregion
                        }
                        else
                        {
                            #region param

                            var sParamNode = sCycleNode + "_param";
                            var pparam =
                                _parameters.AddNode(pcyclenode, new Parameter("Parametry"), sParamNode);
                            // Force at point 3 of this cycle relative to point 3 of the first
                            // cycle: 9 kN against 10 kN gives bw = 1 − 0.9, shown as 10.000 %. The
                            // first cycle shows 0 whenever its force is non-zero.
                            var bw = force[CharacteristicPoint.CyclicPoint3[i]];
                            bw /= force[CharacteristicPoint.CyclicPoint3[0]];
                            bw = 1 - bw;
                            _parameters.AddNode(pparam, new Parameter("Redukcja siły bw =", string.Format("{0:0.000} [%]", bw * 100)), sParamNode + "_bw");
                            // Difference of the forces at the indices where this cycle's largest
                            // and smallest absolute forces were seen.
                            var df = force[CharacteristicPoint.MaxForceCycle[i]];
                            df -= force[CharacteristicPoint.MinForceCycle[i]];
                            _parameters.AddNode(pparam, new Parameter("Relaksacja ΔF =", string.Format("{0:0.000} [kN]", df)), sParamNode + "_dF");

                            #endregion
                            #region point
                            var ppoint = _parameters.AddNode(pcyclenode, new Parameter("Punkty cyklu"), sCycleNode + "_point");

                            sParamNode = sCycleNode + "_point_1";
                            var pointnode =
                                _parameters.AddNode(ppoint, new Parameter("Δl[1] =", string.Format("{0:0.000} [mm]", position[CharacteristicPoint.CyclicPoint1[i]])), sParamNode);
                            InsertNodePosition(CharacteristicPoint.CyclicPoint1[i], pointnode, position, force);

                            sParamNode = sCycleNode + "_point_2";
                            pointnode =
                                _parameters.AddNode(ppoint, new Parameter("Δl[2] =", string.Format("{0:0.000} [mm]", position[CharacteristicPoint.CyclicPoint2[i]])), sParamNode);
                            InsertNodePosition(CharacteristicPoint.CyclicPoint2[i], pointnode, position, force);

                            sParamNode = sCycleNode + "_point_3";
                            pointnode =
                                _parameters.AddNode(ppoint, new Parameter("Δl[3] =", string.Format("{0:0.000} [mm]", position[CharacteristicPoint.CyclicPoint3[i]])), sParamNode);
                            InsertNodePosition(CharacteristicPoint.CyclicPoint3[i], pointnode, position, force);

                            sParamNode = sCycleNode + "_point_4";
                            pointnode =
                                _parameters.AddNode(ppoint, new Parameter("Δl[4] =", string.Format("{0:0.000} [mm]", position[CharacteristicPoint.CyclicPoint4[i]])), sParamNode);
                            InsertNodePosition(CharacteristicPoint.CyclicPoint4[i], pointnode, position, force);
                            #endregion
                        }
                    }
                }
            }
            catch
            {
                var t = position[0];
                position[0] = t + 1;
                position[0] = t;
            }
        }
        /// <summary>
        /// Adds four children under parent, all measured from TestRealStart: stress (force times
        /// CoeffStress over 1000), time, displacement and strain. Their keys are built from
        /// parent.ID, so the same suffixes can repeat under different parents.
        /// </summary>
        void InsertNodeForce(int indForce, SpecialTreeNode<Parameter> parent, List<double> position, List<double> force)
        {
            _parameters.AddNode(parent, new Parameter("σ =", string.Format("{0:0.000} [MPa]", force[indForce] * TestParam.CoeffStress / 1000.0)), parent.ID + "_Stress");
            // A sample before TestRealStart yields a negative time.
            _parameters.AddNode(parent, new Parameter("@t =", string.Format("{0:0.000} [s]", ((indForce - CharacteristicPoint.TestRealStart) * dTime))), parent.ID + "_Time");
            var e = position[indForce] - position[CharacteristicPoint.TestRealStart];
            _parameters.AddNode(parent, new Parameter("@Δl =", string.Format("{0:0.000} [mm]", e)), parent.ID + "_Position");
            _parameters.AddNode(parent, new Parameter("@ε =", string.Format("{0:0.000} [%]", e * TestParam.CoeffExtens * 100)), parent.ID + "_Extense");
        }
        /// <summary>
        /// Adds the same four quantities as InsertNodeForce, under a node that shows a
        /// displacement: strain first, then time, force and stress at that sample.
        /// </summary>
        void InsertNodePosition(int indPosition, SpecialTreeNode<Parameter> parent, List<double> position, List<double> force)
        {
            var e = position[indPosition] - position[CharacteristicPoint.TestRealStart];
            _parameters.AddNode(parent, new Parameter("ε =", string.Format("{0:0.000} [%]", e * TestParam.CoeffExtens * 100)), parent.ID + "_Extense");
            _parameters.AddNode(parent, new Parameter("@t =", string.Format("{0:0.000} [s]", ((indPosition - CharacteristicPoint.TestRealStart) * dTime))), parent.ID + "_Time");
            _parameters.AddNode(parent, new Parameter("@F =", string.Format("{0:0.000} [kN]", force[indPosition])), parent.ID + "_Force");
            _parameters.AddNode(parent, new Parameter("@σ =", string.Format("{0:0.000} [MPa]", force[indPosition] * TestParam.CoeffStress / 1000.0)), parent.ID + "_Stress");
        }
        #region calculate in real time method
        /// <summary>
        /// Builds the skeleton with empty values that FillParameterForRealTime later fills by key,
        /// so it must run before live updates. The Young and cycle groups exist only if the test
        /// type asked for them at the moment this runs.
        /// </summary>
        public void PrepareFillParameterForRealTime()
        {
            _parameters.Clear();
            var pmain = _parameters.AddNode(new Parameter("Parametry ogólne"), "Main");

            _parameters.AddNode(pmain, new Parameter("Czas trwania testu T ="), "Main_Time");
            _parameters.AddNode(pmain, new Parameter("Czas trwania właściwego testu Tr ="), "Main_RealTime");
            _parameters.AddNode(pmain, new Parameter("Minimalna siła Fmin ="), "Main_MinForce");
            _parameters.AddNode(pmain, new Parameter("Maksymalna siła Fmax ="), "Main_MaxForce");
            _parameters.AddNode(pmain, new Parameter("Minimalne przemieszczenie Δlmin ="), "Main_MinPosition");
            _parameters.AddNode(pmain, new Parameter("Maksymalne przemieszczenie Δlmax ="), "Main_MaxPosition");
            if (IsYoung)
            {
                var pyoungmodule = _parameters.AddNode(new Parameter("Moduł Younga"), "YoungModule");

                _parameters.AddNode(pyoungmodule, new Parameter("Metoda siecznej E ="), "YoungModule_ESec");
                _parameters.AddNode(pyoungmodule, new Parameter("Metoda regresji E ="), "YoungModule_ELR");
            }
            if (TestParam.TypeTestParam.IsCyclicTest)
            {
                _parameters.AddNode(new Parameter("Próba cykliczna"), "Cyclic");
            }
        }

        /// <summary>
        /// Called repeatedly during acquisition to update the skeleton's values. The scalar state
        /// is copied under lock(this), the lock CalculatePerSample holds, so the values of one
        /// update belong to the same sample; the point lists and _position are read after the lock
        /// is released.
        /// </summary>
        public void FillParameterForRealTime()
        {
            int lastInd;
            int startInd;
            double minForce;
            double maxForce;
            double minPosition;
            double maxPosition;
            YoungFase youngFase;
            double youngLR;
            double youngSec;
            int cyclicCount;
            lock (this)
            {
                lastInd = _lastInd;
                startInd = CharacteristicPoint.TestRealStart;
                minForce = _minforce;
                maxForce = _maxforce;
                minPosition = _minposition;
                maxPosition = _maxposition;
                youngFase = _youngFase;
                youngLR = _youngLRRezult;
                youngSec = _youngSecRezult;
                cyclicCount = CharacteristicPoint.CyclicPoint4.Count;
            }
            try
            {
                // Live extremes are raw values, not relative to the start position, unlike
                // FillTreeParametr, which subtracts the position at TestRealStart.
                _parameters["Main_Time"].Node.Value = string.Format("{0:0.000} [s]", (lastInd * dTime));
                // Until the real start is found, only the total time is updated.
                if (startInd >= 0)
                {
                    _parameters["Main_RealTime"].Node.Value = string.Format("{0:0.000} [s]", ((lastInd - startInd) * dTime));
                    _parameters["Main_MinForce"].Node.Value = string.Format("{0:0.000} [kN]", minForce);
                    _parameters["Main_MaxForce"].Node.Value = string.Format("{0:0.000} [kN]", maxForce);
                    _parameters["Main_MinPosition"].Node.Value = string.Format("{0:0.000} [mm]", (minPosition));
                    _parameters["Main_MaxPosition"].Node.Value = string.Format("{0:0.000} [mm]", (maxPosition));
                    // The Young nodes exist only if IsYoung was true when the skeleton was built.
                    if (IsYoung && youngFase == YoungFase.FINISH)
                    {
                        _parameters["YoungModule_ESec"].Node.Value = string.Format("{0:0.000} [GPa]", (youngSec) / 1000d);
                        _parameters["YoungModule_ELR"].Node.Value = string.Format("{0:0.000} [GPa]", (youngLR) / 1000d);
                    }

                    if (TestParam.TypeTestParam.IsCyclicTest)
                    {
                        var pcycle = _parameters["Cyclic"];

                        // Cycle nodes are added incrementally: the loop starts at the number of
                        // cycle nodes already present, so each call adds only the cycles completed
                        // since the last call.
                        for (int i = _parameters["Cyclic"].ListNode.Count; i < cyclicCount; i++)
                        {
                            // A cycle is shown only once its point 4 index is already in the
                            // sample list; otherwise the loop stops, and a later call tries again.
                            if (CharacteristicPoint.CyclicPoint4[i] >= _position.Count) break;

                            var sCycleNode = "Cyclic_" + i;
                            var pcyclenode =
                                _parameters.AddNode(pcycle, new Parameter("Cykl " + (i + 1) + "."), sCycleNode);
                            if (TestParam.TestCyclicParam.TypeLoad == Loads.Force)
                            {
                                #region param

                                var sParamNode = sCycleNode + "_param";
                                var pparam =
                                    _parameters.AddNode(pcyclenode, new Parameter("Parametry"), sParamNode);
                                var etot = _position[CharacteristicPoint.MaxExtenseCycle[i]];
                                etot -= _position[CharacteristicPoint.CyclicPoint1[0]];
                                _parameters.AddNode(pparam, new Parameter("Odkształcenie całkowite εtot =", string.Format("{0:0.000} [%]", etot * TestParam.CoeffExtens * 100)), sParamNode + "_etot");
                                var eel = _position[CharacteristicPoint.MaxExtenseCycle[i]];
                                eel -= _position[CharacteristicPoint.CyclicPoint4[i]];
                                _parameters.AddNode(pparam, new Parameter("Odkształcenie elastyczne εel =", string.Format("{0:0.000} [%]", eel * TestParam.CoeffExtens * 100)), sParamNode + "_eel");
                                var epl = _position[CharacteristicPoint.CyclicPoint4[i]];
                                epl -= _position[CharacteristicPoint.CyclicPoint1[0]];
                                _parameters.AddNode(pparam, new Parameter("Odkształcenie plastyczne εpl =", string.Format("{0:0.000} [%]", epl * TestParam.CoeffExtens * 100)), sParamNode + "_epl");
                                _parameters.AddNode(pparam, new Parameter("Współczynnik odkształceń D =", string.Format("{0:0.000} [/]", eel / epl)), sCycleNode + "_D");
                                var de = _position[CharacteristicPoint.MaxExtenseCycle[i]];
                                de -= _position[CharacteristicPoint.MinExtenseCycle[i]];
                                _parameters.AddNode(pparam, new Parameter("Retardacja Δε =", string.Format("{0:0.000} [%]", de * TestParam.CoeffExtens * 100)), sParamNode + "_de");

                                #endregion
                                #region point
                                var ppoint = _parameters.AddNode(pcyclenode, new Parameter("Punkty cyklu"), sCycleNode + "_point");

                                sParamNode = sCycleNode + "_point_1";
                                var pointnode =
                                    _parameters.AddNode(ppoint, new Parameter("F[1] =", string.Format("{0:0.000} [kN]", _force[CharacteristicPoint.CyclicPoint1[i]])), sParamNode);
                                InsertNodeForce(CharacteristicPoint.CyclicPoint1[i], pointnode, _position, _force);

                                sParamNode = sCycleNode + "_point_2";
                                pointnode =
                                    _parameters.AddNode(ppoint, new Parameter("F[2] =", string.Format("{0:0.000} [kN]", _force[CharacteristicPoint.CyclicPoint2[i]])), sParamNode);
                                InsertNodeForce(CharacteristicPoint.CyclicPoint2[i], pointnode, _position, _force);

                                sParamNode = sCycleNode + "_point_3";
                                pointnode =
                                    _parameters.AddNode(ppoint, new Parameter("F[3] =", string.Format("{0:0.000} [kN]", _force[CharacteristicPoint.CyclicPoint3[i]])), sParamNode);
                                InsertNodeForce(CharacteristicPoint.CyclicPoint3[i], pointnode, _position, _force);

                                sParamNode = sCycleNode + "_point_4";
                                pointnode =
                                    _parameters.AddNode(ppoint, new Parameter("F[4] =", string.Format("{0:0.000} [kN]", _force[CharacteristicPoint.CyclicPoint4[i]])), sParamNode);
                                InsertNodeForce(CharacteristicPoint.CyclicPoint4[i], pointnode, _position, _force);
                                #endregion
                            }
                            else
                            {
                                #region param

                                var sParamNode = sCycleNode + "_param";
                                var pparam =
                                    _parameters.AddNode(pcyclenode, new Parameter("Parametry"), sParamNode);
                                var bw = _force[CharacteristicPoint.CyclicPoint3[i]];
                                bw /= _force[CharacteristicPoint.CyclicPoint3[0]];
                                bw = 1 - bw;

                                _parameters.AddNode(pparam, new Parameter("Redukcja siły bw =", string.Format("{0:0.000} [%]", bw * 100)), sParamNode + "_bw");
                                var df = _force[CharacteristicPoint.MaxForceCycle[i]];
                                df -= _force[CharacteristicPoint.MinForceCycle[i]];
                                _parameters.AddNode(pparam, new Parameter("Relaksacja ΔF =", string.Format("{0:0.000} [kN]", df)), sParamNode + "_dF");

                                #endregion
                                #region point
                                var ppoint = _parameters.AddNode(pcyclenode, new Parameter("Punkty cyklu"), sCycleNode + "_point");

                                sParamNode = sCycleNode + "_point_1";
                                var pointnode =
                                    _parameters.AddNode(ppoint, new Parameter("Δl[1] =", string.Format("{0:0.000} [mm]", _position[CharacteristicPoint.CyclicPoint1[i]])), sParamNode);
                                InsertNodePosition(CharacteristicPoint.CyclicPoint1[i], pointnode, _position, _force);

                                sParamNode = sCycleNode + "_point_2";
                                pointnode =
                                    _parameters.AddNode(ppoint, new Parameter("Δl[2] =", string.Format("{0:0.000} [mm]", _position[CharacteristicPoint.CyclicPoint2[i]])), sParamNode);
                                InsertNodePosition(CharacteristicPoint.CyclicPoint2[i], pointnode, _position, _force);

                                sParamNode = sCycleNode + "_point_3";
                                pointnode =
                                    _parameters.AddNode(ppoint, new Parameter("Δl[3] =", string.Format("{0:0.000} [mm]", _position[CharacteristicPoint.CyclicPoint3[i]])), sParamNode);
                                InsertNodePosition(CharacteristicPoint.CyclicPoint3[i], pointnode, _position, _force);

                                sParamNode = sCycleNode + "_point_4";
                                pointnode =
                                    _parameters.AddNode(ppoint, new Parameter("Δl[4] =", string.Format("{0:0.000} [mm]", _position[CharacteristicPoint.CyclicPoint4[i]])), sParamNode);
                                InsertNodePosition(CharacteristicPoint.CyclicPoint4[i], pointnode, _position, _force);
                                #endregion
                            }
                        }
                    }
                }
            }
            catch
            {
                var t = _position[0];
                _position[0] = t + 1;
                _position[0] = t;
            }
        }
        #endregion
        #endregion

        #region Update status
        /// <summary>
        /// Marks the end of preload from outside: the given sample becomes the real start and seeds
        /// all four extremes, so later minima and maxima are measured from it.
        /// </summary>
        public void SetPreLoadFinish(int ind, double position, double force)
        {
            CharacteristicPoint.TestRealStart = ind;
            CharacteristicPoint.MinExtense = ind;
            _minposition = position;
            CharacteristicPoint.MaxExtense = ind;
            _maxposition = position;
            CharacteristicPoint.MinForce = ind;
            _minforce = force;
            CharacteristicPoint.MaxForce = ind;
            _maxforce = force;
        }
        public void SetThreshold(int ind)
        {
            CharacteristicPoint.Threshold = ind;
        }
        /// <summary>
        /// Sets the break point to the index of the largest force jump recorded so far; if none has
        /// been recorded (-1), the break index becomes 0.
        /// </summary>
        public void SetBreak(double force)
        {
            CharacteristicPoint.Break = _maxdiffind;
            if (Math.Abs(force - _lastForce) >= _maxdiff) _maxdiffind = _lastInd;
            if (CharacteristicPoint.Break < 0) CharacteristicPoint.Break = 0;
        }
        public void SetTimeoutOn(int ind)
        {
            CharacteristicPoint.TimeoutStart = ind;
        }
        public void SetTimeoutOff(int ind)
        {
            CharacteristicPoint.TimeoutStop = ind;
        }
        /// <summary>
        /// Hold markers can repeat, so their starts and stops are appended to lists, while timeout
        /// markers are single indices.
        /// </summary>
        public void SetHoldOn(int ind)
        {
            CharacteristicPoint.HoldStart.Add(ind);
        }
        public void SetHoldOff(int ind)
        {
            CharacteristicPoint.HoldStop.Add(ind);
        }
        #endregion
        #region Calculate
        /// <summary>
        /// Replays stored samples through the per-sample path and then calls EndCalculate; position
        /// and force must have equal length, and the replayed samples are appended to the internal
        /// lists. The extreme indices restart at sample 0.
        /// </summary>
        public void ReCalculate(List<double> position, List<double> force)
        {
            if (CharacteristicPoint.TestStart < 0)
                CharacteristicPoint.TestStart = 0;
            CharacteristicPoint.MinExtense = 0;
            CharacteristicPoint.MaxExtense = 0;
            CharacteristicPoint.MinForce = 0;
            CharacteristicPoint.MaxForce = 0;
            // PC is the default reason. It stays unless an end condition in the replay replaces
            // it, because EndCalculate(NONE) copies _stopReason.
            _stopReason = StopReasons.PC;
            for (int i = 0; i < position.Count; i++)
            {
                ReCalculatePerSample(i, position[i], force[i]);
            }
            EndCalculate(StopReasons.NONE);
        }
        /// <summary>
        /// Shifts a time axis so that TestRealStart becomes zero; it runs only when RealTime is at
        /// least 1 sample.
        /// </summary>
        public void ReCalculateTime(List<double> time)
        {
            if (CharacteristicPoint.RealTime < 1) return;
            var tr = time[CharacteristicPoint.TestRealStart];
            for (int i = 0; i < time.Count; i++)
            {
                time[i] -= tr;
            }
        }
        /// <summary>
        /// Shifts positions so the one at TestRealStart becomes zero and writes strain into
        /// extense, which must be at least as long as position. For example, a start of 2.5 mm and
        /// a sample of 3.0 mm give 0.5 mm and a strain of 0.5 × CoeffExtens.
        /// </summary>
        public void ReCalculatePosition(List<double> position, List<double> extense)
        {
            if (CharacteristicPoint.RealTime < 1) return;
            var tr = position[CharacteristicPoint.TestRealStart];
            for (int i = 0; i < position.Count; i++)
            {
                position[i] -= tr;
                extense[i] = position[i] * TestParam.CoeffExtens;
            }
        }
        /// <summary>
        /// Sample entry for both acquisition and replay. Before the threshold it only looks for the
        /// threshold; after it, it checks the end conditions; in preload mode it also looks for the
        /// real start. It then always hands the sample to CalculatePerSample.
        /// </summary>
        public void ReCalculatePerSample(int ind, double position, double force)
        {
            if (CharacteristicPoint.Threshold == -1)
            {
                if (TestParam.TypeTestParam.IsCyclicTest)
                {
                    // Force is in kN, so it is multiplied by 1000 to compare with the threshold in
                    // N; e.g. 0.06 kN exceeds a 50 N threshold.
                    if (Math.Abs(force * 1000.0) > TestParam.TestCyclicParam.Threshold.SIValue)
                        CharacteristicPoint.Threshold = ind;
                }
                else
                {
                    if (Math.Abs(force * 1000.0) > TestParam.TestGeneralParam.Threshold.SIValue)
                        CharacteristicPoint.Threshold = ind;
                }
            }
            else
            {
                #region Sprawdź warunki końca

                // The break checks run only while no break is set, so the first break found keeps
                // its index and its reason.
                if (CharacteristicPoint.Break < 0)
                {
                    if (TestParam.EndConditionTestParam.Fbreak.IsActive)
                    {

                        // Break is detected when force has fallen from the peak by at least
                        // Fbreak: with a 12 kN peak and Fbreak at 2000 N, any |force| of 10 kN or
                        // less triggers it.
                        if (_maxforce * 1000 - TestParam.EndConditionTestParam.Fbreak.SIValue >= Math.Abs(force * 1000))
                        {
                            _stopReason = StopReasons.BREAK;
                            CharacteristicPoint.Break = _maxdiffind;
                            if (CharacteristicPoint.Break < 0) CharacteristicPoint.Break = 0;
                        }
                    }
                }
                if (CharacteristicPoint.Break < 0)
                {
                    // This check applies regardless of settings: force falling to 10 % of the
                    // peak, e.g. 1.2 kN after a 12 kN peak, counts as a break.
                    if (_maxforce * 0.1 >= Math.Abs(force))
                    {
                        _stopReason = StopReasons.BREAK90;
                        CharacteristicPoint.Break = _maxdiffind;
                        if (CharacteristicPoint.Break < 0) CharacteristicPoint.Break = 0;
                    }
                }

                // Later checks overwrite earlier ones, so when several limits hold in the same
                // sample, the last active one wins. These checks only record a reason and stop
                // nothing here.
                if (TestParam.EndConditionTestParam.Emax.IsActive)
                {
                    // Position in mm divided by 1000 gives metres for comparison with the SI
                    // limit.
                    if (TestParam.EndConditionTestParam.Emax.SIValue <= Math.Abs(position / 1000.0))
                        _stopReason = StopReasons.EXTENSELIMIT;
                }
                if (TestParam.EndConditionTestParam.Fmax.IsActive)
                {
                    if (TestParam.EndConditionTestParam.Fmax.SIValue <= Math.Abs(force * 1000.0))
                        _stopReason = StopReasons.FORCELIMIT;
                }
                if (TestParam.EndConditionTestParam.Timeout.IsActive)
                {
                    // Sample index times dTime is the elapsed time in seconds since sample 0.
                    if (TestParam.EndConditionTestParam.Timeout.SIValue <= ind * dTime)
                        _stopReason = StopReasons.TIMEOUT;
                }
                #endregion
            }
            #region Sprawdź czy jest poczatek właściwego testu
            // Preload start detection: first the first non-zero position is noted; after that, the
            // real start is the first sample whose predecessor had a position of exactly zero.
            if (CharacteristicPoint.TestRealStart < 0)
            {
                if (TestParam.TypeTestParam.IsPreLoadActivate)
                {
                    if (_firstNonZeroPosition < 0)
                    {
                        if (position != 0)
                        {
                            // _lastInd still holds the previous sample's index here, because
                            // CalculatePerSample updates it only after this method.
                            _firstNonZeroPosition = _lastInd;
                        }
                    }
                    else
                    {
                        // _lastPosition also still belongs to the previous sample; e.g. positions
                        // 0.1, 0.2 and 0 at indices 2, 3 and 4 make index 5 the real start.
                        if (_lastPosition == 0)
                        {
                            CharacteristicPoint.TestRealStart = ind;
                            CharacteristicPoint.MinExtense = ind;
                            _minposition = position;
                            CharacteristicPoint.MaxExtense = ind;
                            _maxposition = position;
                            CharacteristicPoint.MinForce = ind;
                            _minforce = force;
                            CharacteristicPoint.MaxForce = ind;
                            _maxforce = force;
                        }
                    }
                }
            }
            #endregion

            // This always runs, even before the threshold, so the sample lists and extremes cover
            // every sample.
            CalculatePerSample(ind, position, force);
        }
        /// <summary>
        /// Core per-sample update. FillParameterForRealTime looks samples up in _position by these
        /// indices, so ind has to match the sample's place in the list, starting at 0 and rising by
        /// one per call.
        /// </summary>
        public void CalculatePerSample(int ind, double position, double force)
        {
            // The lists are appended outside the lock; the state below that other threads read is
            // updated inside it.
            _position.Add(position);
            _force.Add(force);
            lock (this)
            {
                _lastForce = force;
                _lastPosition = position;
                _lastInd = ind;
                // A negative index means unset, so the first sample seeds each extreme.
                if (CharacteristicPoint.MinExtense < 0 || _lastPosition < _minposition)
                {
                    CharacteristicPoint.MinExtense = _lastInd;
                    _minposition = _lastPosition;
                }
                if (CharacteristicPoint.MaxExtense < 0 || _lastPosition > _maxposition)
                {
                    CharacteristicPoint.MaxExtense = _lastInd;
                    _maxposition = _lastPosition;
                }
                if (CharacteristicPoint.MinForce < 0 || _lastForce < _minforce)
                {
                    CharacteristicPoint.MinForce = _lastInd;
                    _minforce = _lastForce;
                }
                if (CharacteristicPoint.MaxForce < 0 || _lastForce > _maxforce)
                {
                    CharacteristicPoint.MaxForce = _lastInd;
                    _maxforce = _lastForce;
                }
                // Tracks the largest force step after the threshold. When break work is being
                // integrated, _lastlastForce still holds the previous force here, because that
                // step runs further down. Since the test is >=, a later equal step replaces an
                // earlier one; the stored index is the sample before the step.
                if (CharacteristicPoint.Threshold >= 0 && ind > 0)
                {
                    if (Math.Abs(_lastForce - _lastlastForce) >= _maxdiff)
                    {
                        _maxdiff = Math.Abs(_lastForce - _lastlastForce);
                        _maxdiffind = ind - 1;
                    }
                }
                if (CharacteristicPoint.TestRealStart < 0)
                {
                    if (TestParam.TypeTestParam.IsPreLoadActivate)
                    {

                    }
                    else
                    {
                        // Cyclic tests without preload take the first sample as the real start;
                        // the cycle logic below can move it to the start of the first cycle.
                        if (TestParam.TypeTestParam.IsCyclicTest)
                        {
                            CharacteristicPoint.TestRealStart = _lastInd;
                            CharacteristicPoint.MinExtense = _lastInd;
                            _minposition = _lastPosition;
                            CharacteristicPoint.MaxExtense = _lastInd;
                            _maxposition = _lastPosition;
                            CharacteristicPoint.MinForce = _lastInd;
                            _minforce = _lastForce;
                            CharacteristicPoint.MaxForce = _lastInd;
                            _maxforce = _lastForce;
                        }
                        else
                        {
                            // Without preload, a non-cyclic test starts when the force level
                            // leaves its initial noise band. The first 50 forces form the
                            // baseline, and later windows slide forward one sample at a time.
                            if (_buffStepAvg.Count < _sizeStepAvg)
                            {
                                _buffStepAvg.Enqueue(_lastForce);
                                _sumStepAvg += _lastForce;
                                // Once the window is full, the baseline sum and the total absolute
                                // deviation from its mean are fixed; e.g. forces around 0.01 kN
                                // with a mean deviation of 0.001 give a sum of 0.5 and a deviation
                                // of 0.05.
                                if (_buffStepAvg.Count == _sizeStepAvg)
                                {
                                    _sumFirstStepAvg = _sumStepAvg;
                                    double avg = _sumFirstStepAvg / (double)_sizeStepAvg;
                                    foreach (double dev in _buffStepAvg)
                                    {
                                        _deviationAvg += Math.Abs(dev - avg);
                                    }
                                }
                            }
                            else
                            {
                                _sumStepAvg -= _buffStepAvg.Dequeue();
                                _buffStepAvg.Enqueue(_lastForce);
                                _sumStepAvg += _lastForce;
                                // The test starts when the window sum moves more than three total
                                // deviations from the baseline: with the numbers above, a window
                                // sum above 0.65 (mean above 0.013 kN) or below 0.35. A perfectly
                                // constant baseline has zero deviation, so any change starts the
                                // test.
                                if (Math.Abs(_sumFirstStepAvg - _sumStepAvg) > _deviationAvg * 3)
                                {
                                    CharacteristicPoint.TestRealStart = _lastInd;
                                    CharacteristicPoint.MinExtense = _lastInd;
                                    _minposition = _lastPosition;
                                    CharacteristicPoint.MaxExtense = _lastInd;
                                    _maxposition = _lastPosition;
                                    CharacteristicPoint.MinForce = _lastInd;
                                    _minforce = _lastForce;
                                    CharacteristicPoint.MaxForce = _lastInd;
                                    _maxforce = _lastForce;
                                }
                            }
                        }
                    }
                }
                // Young sums run only in the WAIT and CALCULATE phases.
                if (_youngFase != YoungFase.NONE && _youngFase != YoungFase.FINISH)
                    CalculateYoungPerSample();
                if (IsBreakWork && CharacteristicPoint.TestRealStart >= 0)
                {
                    // At the real-start sample the integration is only seeded; each later sample
                    // adds one trapezoid.
                    if (ind == CharacteristicPoint.TestRealStart)
                    {
                        _lastlastForce = force;
                        _lastlastPosition = position;
                    }
                    else
                        CalculateBreakWorkPerSample();
                }
                // Cycle state machine; the relative sizes of the four point lists give the phase
                // k. It is 2 after point 1 (waiting for the load level), 3 after point 2 (holding
                // for Tload), 4 after point 3 (waiting for unload to the Remove level), and 1 when
                // all lists are equal (waiting to start a new cycle).
                if (TestParam.TypeTestParam.IsCyclicTest && CharacteristicPoint.TestRealStart >= 0)
                {
                    int k = 0;
                    if (CharacteristicPoint.CyclicPoint1.Count == CharacteristicPoint.CyclicPoint2.Count)
                    {
                        if (CharacteristicPoint.CyclicPoint2.Count == CharacteristicPoint.CyclicPoint3.Count)
                        {
                            if (CharacteristicPoint.CyclicPoint3.Count == CharacteristicPoint.CyclicPoint4.Count)
                            {
                                k = 1;
                            }
                            else k = 4;
                        }
                        else k = 3;
                    }
                    else k = 2;
                    // e is |position| in metres under Stretch and |force| in newtons otherwise,
                    // matching the SI values of Load and Remove.
                    double e;
                    if (TestParam.TestCyclicParam.TypeLoad == Loads.Stretch)
                    {
                        e = Math.Abs(position / 1000.0);
                    }
                    else
                    {
                        e = Math.Abs(force * 1000.0);
                    }
                    if (k == 2)
                    {
                        if (Math.Abs(TestParam.TestCyclicParam.Load.SIValue) <= e)
                        {
                            // The count check on each list keeps a cycle from getting a second
                            // entry.
                            if (CharacteristicPoint.CyclicPoint2.Count < _nCycle + 1) CharacteristicPoint.CyclicPoint2.Add(ind);
                        }
                    }
                    if (k == 3)
                    {
                        // The hold duration is turned into samples: Tload of 5 s at a dTime of
                        // 0.01 s sets point 3 500 samples after point 2.
                        if ((TestParam.TestCyclicParam.Tload.SIValue / dTime) +
                            CharacteristicPoint.CyclicPoint2[CharacteristicPoint.CyclicPoint2.Count - 1] <= ind)
                        {
                            if (CharacteristicPoint.CyclicPoint3.Count < _nCycle + 1) CharacteristicPoint.CyclicPoint3.Add(ind);
                        }
                    }
                    if (k == 4)
                    {
                        // Point 4 is set when e falls back to the Remove level or below.
                        if (Math.Abs(TestParam.TestCyclicParam.Remove.SIValue) >= e)
                        {
                            if (CharacteristicPoint.CyclicPoint4.Count < _nCycle + 1) CharacteristicPoint.CyclicPoint4.Add(ind);
                        }
                    }
                    if (k == 1)
                    {
                        bool add = false;
                        // The first cycle starts as soon as e reaches either the Remove or the
                        // Load level, and its sample also becomes the new real start and seeds the
                        // global extremes. Later cycles start Tremove/dTime samples after the
                        // previous point 4; k is 1 only when all lists have equal length, so once
                        // a cycle exists that last entry is present.
                        if (_nCycle < 0)
                        {
                            if (Math.Abs(TestParam.TestCyclicParam.Remove.SIValue) <= e)
                            {
                                add = true;
                            }
                            if (Math.Abs(TestParam.TestCyclicParam.Load.SIValue) <= e)
                            {
                                add = true;
                            }
                            if (add)
                            {
                                CharacteristicPoint.TestRealStart = ind;
                                CharacteristicPoint.MinExtense = ind;
                                _minposition = _lastPosition;
                                CharacteristicPoint.MaxExtense = ind;
                                _maxposition = _lastPosition;
                                CharacteristicPoint.MinForce = ind;
                                _minforce = _lastForce;
                                CharacteristicPoint.MaxForce = ind;
                                _maxforce = _lastForce;
                            }
                        }
                        else if ((TestParam.TestCyclicParam.Tremove.SIValue / dTime) +
                                 CharacteristicPoint.CyclicPoint4[CharacteristicPoint.CyclicPoint4.Count - 1] <= ind)
                        {
                            add = true;
                        }
                        // Starting a cycle advances the counter, seeds the four per-cycle extreme
                        // indices at this sample with absolute values, and records point 1.
                        if (add)
                        {
                            _nCycle++;
                            if (CharacteristicPoint.MinExtenseCycle.Count < _nCycle + 1)
                            {
                                CharacteristicPoint.MinExtenseCycle.Add(ind);
                                _minpositioncycle = Math.Abs(position);
                            }
                            if (CharacteristicPoint.MaxExtenseCycle.Count < _nCycle + 1)
                            {
                                CharacteristicPoint.MaxExtenseCycle.Add(ind);
                                _maxpositioncycle = Math.Abs(position);
                            }
                            if (CharacteristicPoint.MinForceCycle.Count < _nCycle + 1)
                            {
                                CharacteristicPoint.MinForceCycle.Add(ind);
                                _minforcecycle = Math.Abs(force);
                            }
                            if (CharacteristicPoint.MaxForceCycle.Count < _nCycle + 1)
                            {
                                CharacteristicPoint.MaxForceCycle.Add(ind);
                                _maxforcecycle = Math.Abs(force);
                            }
                            if (CharacteristicPoint.CyclicPoint1.Count < _nCycle + 1) CharacteristicPoint.CyclicPoint1.Add(ind);
                        }
                    }
                    // Per-cycle extremes compare absolute values, so tension and compression count
                    // alike; the stored indices only move forward.
                    if (_nCycle >= 0)
                    {
                        if (Math.Abs(position) < _minpositioncycle)
                        {
                            _minpositioncycle = Math.Abs(position);
                            if (CharacteristicPoint.MinExtenseCycle[_nCycle] < ind) CharacteristicPoint.MinExtenseCycle[_nCycle] = ind;
                        }
                        if (Math.Abs(position) > _maxpositioncycle)
                        {
                            _maxpositioncycle = Math.Abs(position);
                            if (CharacteristicPoint.MaxExtenseCycle[_nCycle] < ind) CharacteristicPoint.MaxExtenseCycle[_nCycle] = ind;
                        }
                        if (Math.Abs(force) < _minforcecycle)
                        {
                            _minforcecycle = Math.Abs(force);
                            if (CharacteristicPoint.MinForceCycle[_nCycle] < ind) CharacteristicPoint.MinForceCycle[_nCycle] = ind;
                        }
                        if (Math.Abs(force) > _maxforcecycle)
                        {
                            _maxforcecycle = Math.Abs(force);
                            if (CharacteristicPoint.MaxForceCycle[_nCycle] < ind) CharacteristicPoint.MaxForceCycle[_nCycle] = ind;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Closes a run. It sets defaults for indices left unset, picks the stop reason, finishes
        /// the Young and break-work calculations, and trims or closes an unfinished cycle so
        /// FillTreeParametr finds lists of matching length.
        /// </summary>
        public void EndCalculate(StopReasons sr)
        {
            if (CharacteristicPoint.TestStop < 0)
                CharacteristicPoint.TestStop = _lastInd;
            // An explicit reason wins. NONE means use the reason found by the end-condition
            // checks, and if that is also NONE the result is PC.
            if (sr == StopReasons.NONE)
                CharacteristicPoint.StopReason = _stopReason;
            else CharacteristicPoint.StopReason = sr;
            if (CharacteristicPoint.StopReason == StopReasons.NONE) CharacteristicPoint.StopReason = StopReasons.PC;
            // Without a detected start, the run is measured from sample 0.
            if (CharacteristicPoint.TestRealStart < 0) CharacteristicPoint.TestRealStart = 0;
            // CalculateYoungFinish computes results here only if the phase is still WAIT or
            // CALCULATE; it also sets any unset Young index to the last sample.
            CalculateYoungFinish();
            CalculateBreakWorkFinish();

            if (TestParam.TypeTestParam.IsCyclicTest)
            {
                // A cycle that reached the load level but not the end of the hold loses its point
                // 2.
                if (CharacteristicPoint.CyclicPoint2.Count > CharacteristicPoint.CyclicPoint3.Count)
                {
                    CharacteristicPoint.CyclicPoint2.RemoveAt(CharacteristicPoint.CyclicPoint2.Count - 1);
                }
                // A cycle that passed the hold without unloading is closed at the last sample,
                // which is also appended to CyclicPoint1.
                if (CharacteristicPoint.CyclicPoint3.Count > CharacteristicPoint.CyclicPoint4.Count)
                {
                    CharacteristicPoint.CyclicPoint4.Add(_lastInd);
                    CharacteristicPoint.CyclicPoint1.Add(_lastInd);
                }
            }
        }
        #endregion

        #region Young
        /// <summary>
        /// Recomputes the Young results over the stored YoungStart..YoungStop range; both must be
        /// valid indices into the arrays, and the last-sample fields are overwritten along the way.
        /// The first sample equals YoungStart and so enters CALCULATE; the last equals YoungStop
        /// and so finishes.
        /// </summary>
        public void ReCalculateYoung(double[] position, double[] force)
        {
            InitCalculateYoung();
            for (int i = CharacteristicPoint.YoungStart; i <= CharacteristicPoint.YoungStop; i++)
            {
                _lastForce = force[i];
                _lastPosition = position[i];
                _lastInd = i;
                CalculateYoungPerSample();
            }
        }

        /// <summary>
        /// Sets WAIT when the test asks for a Young modulus and NONE otherwise; NONE keeps
        /// CalculatePerSample from calling the per-sample step.
        /// </summary>
        private void InitCalculateYoung()
        {
            if (IsYoung)
            {
                _youngFase = YoungFase.WAIT;
                _youngSlF = 0;
                _youngSl = 0;
                _youngSF = 0;
                _youngSl2 = 0;
                _youngFirstForce = 0;
                _youngFirstPos = 0;
                _youngLRRezult = 0;
                _youngSecRezult = 0;
            }
            else _youngFase = YoungFase.NONE;
        }
        /// <summary>
        /// Works from the last-sample fields instead of arguments. The start index is the first
        /// sample with a force of at least FE1 and the stop index the first with at least FE2, each
        /// looked for only while unset, so indices preset for a replay are kept.
        /// </summary>
        public void CalculateYoungPerSample()
        {
            if (_youngFase == YoungFase.WAIT)
            {
                if (CharacteristicPoint.YoungStart < 0)
                {
                    if (_lastForce * 1000 >= TestParam.TestGeneralParam.FE1.SIValue)
                    {
                        CharacteristicPoint.YoungStart = _lastInd;
                    }
                }
                // Entering CALCULATE clears the sums and stores the first point for the secant.
                if (_lastInd == CharacteristicPoint.YoungStart) _youngFase = YoungFase.CALCULATE;
                if (_youngFase == YoungFase.CALCULATE)
                {
                    _youngSlF = 0;
                    _youngSl = 0;
                    _youngSF = 0;
                    _youngSl2 = 0;
                    _youngLRRezult = 0;
                    _youngSecRezult = 0;
                    _youngFirstForce = _lastForce;
                    _youngFirstPos = _lastPosition;
                }
            }
            if (_youngFase == YoungFase.CALCULATE)
            {
                if (CharacteristicPoint.YoungStop < 0)
                {
                    if (_lastForce * 1000 >= TestParam.TestGeneralParam.FE2.SIValue)
                    {
                        CharacteristicPoint.YoungStop = _lastInd;
                    }
                }
            }
            // Both the start and the stop sample are included in the sums.
            if (_youngFase == YoungFase.CALCULATE)
            {
                _youngSlF += _lastForce * Math.Abs(_lastPosition);
                _youngSl += Math.Abs(_lastPosition);
                _youngSF += _lastForce;
                _youngSl2 += _lastPosition * _lastPosition;
            }
            // Reaching the stop sample computes the results with that sample as the last point and
            // freezes them by switching to FINISH.
            if (_lastInd == CharacteristicPoint.YoungStop)
            {
                CalculateYoungFinish();
                _youngFase = YoungFase.FINISH;
            }
        }
        /// <summary>
        /// Sets any unset range index to the last sample, then returns without computing if the
        /// phase is NONE or already FINISH; otherwise both results come from the sums and the
        /// current last sample.
        /// </summary>
        void CalculateYoungFinish()
        {
            if (CharacteristicPoint.YoungStart < 0)
            {
                CharacteristicPoint.YoungStart = _lastInd;
            }
            if (CharacteristicPoint.YoungStop < 0)
            {
                CharacteristicPoint.YoungStop = _lastInd;
            }
            if (_youngFase == YoungFase.FINISH || _youngFase == YoungFase.NONE)
                return;
            // n comes from CharacteristicPoint.NYoung. The slope follows the least-squares form
            // (n·Σ xF − Σx·ΣF) / (n·Σx² − (Σx)²) and is scaled by CoeffYoung.
            double n = CharacteristicPoint.NYoung;
            _youngLRRezult = n * _youngSlF - _youngSl * _youngSF;
            _youngLRRezult /= (n * _youngSl2 - _youngSl * _youngSl);
            _youngLRRezult *= TestParam.CoeffYoung;
            // Secant slope between the first and last points: e.g. 1 kN at 0.10 mm and 5 kN at
            // 0.30 mm give |−4 / −0.20| = 20, times CoeffYoung.
            _youngSecRezult = _youngFirstForce - _lastForce;
            _youngSecRezult /= _youngFirstPos - _lastPosition;
            _youngSecRezult = Math.Abs(_youngSecRezult) * TestParam.CoeffYoung;
        }
        #endregion

        #region Break/work
        /// <summary>
        /// Recomputes break work offline, from TestStart up to the sample before Break; it does
        /// nothing when no break is set.
        /// </summary>
        public void ReCalculateBreakWork(double[] position, double[] force)
        {
            if (CharacteristicPoint.Break < 0)
                return;
            InitCalculateBreakWork();
            // The first sample only seeds the previous point.
            int i = CharacteristicPoint.TestStart;
            _lastlastForce = force[i];
            _lastlastPosition = position[i];
            i++;
            for (; i < CharacteristicPoint.Break; i++)
            {
                _lastForce = force[i];
                _lastPosition = position[i];
                CalculateBreakWorkPerSample();
            }
            CalculateBreakWorkFinish();
        }
        /// <summary>
        /// Clears both results and the previous point; it runs from InitCalculate and before an
        /// offline recalculation.
        /// </summary>
        private void InitCalculateBreakWork()
        {
            WorkBreakRezult = 0;
            WorkBreakRezultPerS = 0;
            _lastlastForce = 0;
            _lastlastPosition = 0;
            _refForce = 0;
        }
        /// <summary>
        /// Adds one trapezoid from the last-sample fields, applying the factor 1/2 only once in
        /// CalculateBreakWorkFinish. For example, forces of 2 and 4 kN over 0.5 mm add (2 + 4) ×
        /// 0.5 = 3, later halved to 1.5.
        /// </summary>
        public void CalculateBreakWorkPerSample()
        {
            WorkBreakRezult += (_lastForce + _lastlastForce - 2 * _refForce) * (_lastPosition - _lastlastPosition);
            _lastlastForce = _lastForce;
            _lastlastPosition = _lastPosition;
        }
        /// <summary>
        /// Halves the sum only when a break index exists, then divides by CrossSectionField; being
        /// double division, a zero area gives an infinite or NaN value rather than an exception.
        /// </summary>
        void CalculateBreakWorkFinish()
        {
            if (CharacteristicPoint.Break >= 0) WorkBreakRezult *= 0.5;
            WorkBreakRezultPerS = WorkBreakRezult / TestParam.CrossSectionParam.CrossSectionField;
        }
        #endregion
    }
}
