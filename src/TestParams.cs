/*
 * Groups seven parameter sets of a test and keeps their allowed ranges consistent with one
 * another. The constructor or deserialization links each group back to this object. RefreshLimits
 * then sets every bound from the current test kind, flags and values, and SubscribeEvent makes
 * each watched value rerun it when its SIValue or IsActive changes. The sensor maximum from
 * SetForceSensorMax is kept in a field for these reruns. GetInfo and both FillParamTree overloads
 * walk the enabled groups in one fixed order, and the Coeff properties turn tool and cross-section
 * sizes into multipliers chosen by test kind and shape.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace RalneLio
{
    [Serializable]
    public class TestParams
    {
        /// <summary>
        /// Each group is created in the constructor with this object as its parent and exposed only
        /// through a getter, so the instance held here is never replaced; after deserialization
        /// OnDeserializedMethod sets each group's Parent again.
        /// </summary>
        private TypeTest typeTestParam;

        [Description("Typ próby")]
        public TypeTest TypeTestParam { get { return typeTestParam; } }
        private CrossSection crossSectionParam;

        [Description("Rodzaj przekroju próbki")]
        public CrossSection CrossSectionParam { get { return crossSectionParam; } }
        private Tool toolParam;

        [Description("Oprzyrządowanie")]
        public Tool ToolParam { get { return toolParam; } }
        private PreLoad preLoadParam;

        [Description("Obciążenie wstępne")]
        public PreLoad PreLoadParam { get { return preLoadParam; } }
        private TestGeneral testGeneralParam;

        [Description("Parametry próby")]
        public TestGeneral TestGeneralParam { get { return testGeneralParam; } }
        private TestCyclic testCyclicParam;

        [Description("Parametry próby cyklicznej")]
        public TestCyclic TestCyclicParam { get { return testCyclicParam; } }
        private EndConditionTest endConditionTestParam;

        [Description("Warunki zakończenia próby")]
        public EndConditionTest EndConditionTestParam { get { return endConditionTestParam; } }

        /// <summary>
        /// Unlike forceSensor below, this field is not marked NonSerialized, so it is saved with
        /// the parameters; it is read and written through DirectionOfMove.
        /// </summary>
        private Direction directionStart;

        /// <summary>
        /// Left out of serialization, so OnDeserializedMethod resets it to NONE instead of keeping
        /// a saved sensor.
        /// </summary>
        [NonSerialized]
        private CommandDef.ForceSensor forceSensor;
        public CommandDef.ForceSensor ForceSensor { get { return forceSensor; } set { forceSensor = value; } }
        public Direction DirectionOfMove { get { return directionStart; } set { directionStart = value; } }

        #region Konstruktory
        /// <summary>
        /// All seven groups exist before any Validate call. Limits are computed once before the
        /// handlers are attached, so they cannot fire during this first RefreshLimits.
        /// forceSensorMax is still 0 here, so the force ceiling is 100000 unless Fmax is active.
        /// </summary>
        public TestParams()
        {
            endConditionTestParam = new EndConditionTest(this);
            typeTestParam = new TypeTest(this);
            crossSectionParam = new CrossSection(this);
            toolParam = new Tool(this);
            preLoadParam = new PreLoad(this);
            testGeneralParam = new TestGeneral(this);
            testCyclicParam = new TestCyclic(this);

            TypeTestParam.Validate();
            CrossSectionParam.Validate();
            ToolParam.Validate();
            PreLoadParam.Validate();
            TestGeneralParam.Validate();
            TestCyclicParam.Validate();
            EndConditionTestParam.Validate();
            RefreshLimits(0);
            SubscribeEvent();
        }

        /// <summary>
        /// Runs after the whole object graph is restored. forceSensorMax is NonSerialized and comes
        /// back as 0, so the RefreshLimits(0) call here uses the 100000 fallback until
        /// SetForceSensorMax is called again. The handlers are attached again so that later edits
        /// keep driving RefreshLimits.
        /// </summary>
        [OnDeserialized()]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            typeTestParam.Parent = this;
            crossSectionParam.Parent = this;
            toolParam.Parent = this;
            preLoadParam.Parent = this;
            testGeneralParam.Parent = this;
            testCyclicParam.Parent = this;
            endConditionTestParam.Parent = this;
            ForceSensor = CommandDef.ForceSensor.NONE;
            RefreshLimits(0);
            SubscribeEvent();
        }
        #endregion
        #region Eventy
        /// <summary>
        /// Attaches thirteen handlers, one per watched value. Each call adds them again, as += on
        /// an event does, so this runs once per constructed or deserialized instance.
        /// </summary>
        internal void SubscribeEvent()
        {
            PreLoadParam.F.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(PreLoad_F_PropertyChanged);
            PreLoadParam.E.PropertyChanged+=new System.ComponentModel.PropertyChangedEventHandler(PreLoad_E_PropertyChanged);
            
            TestGeneralParam.Threshold.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TestGeneral_Threshold_PropertyChanged);
            TestGeneralParam.FE1.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TestGeneral_FE1_PropertyChanged);
            TestGeneralParam.FE2.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TestGeneral_FE2_PropertyChanged);
            
            TestCyclicParam.Load.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TestCyclic_Load_PropertyChanged);
            TestCyclicParam.Remove.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TestCyclic_Remove_PropertyChanged);
            TestCyclicParam.Threshold.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TestCyclic_Threshold_PropertyChanged);
            TestCyclicParam.Vload.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TestCyclic_Vload_PropertyChanged);
            TestCyclicParam.Vremove.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TestCyclic_Vremove_PropertyChanged);

            EndConditionTestParam.Fbreak.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(EndCondition_Fbreak_PropertyChanged);
            EndConditionTestParam.Fmax.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(EndCondition_Fmax_PropertyChanged);
            EndConditionTestParam.Emax.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(EndCondition_Emax_PropertyChanged);
        }

        /// <summary>
        /// Not serialized, like the force sensor; the change handlers pass 0, and RefreshLimits
        /// then keeps this maximum.
        /// </summary>
        [NonSerialized]
        private double forceSensorMax;

        /// <summary>
        /// Only this entry passes the real sensor maximum; it is kept for the refreshes that
        /// follow a change of any watched value.
        /// </summary>
        public void SetForceSensorMax(double fsmax)
        {
            // A value below 10 is stored too, and RefreshLimits then treats it like no sensor and
            // uses 100000; passing 0 clears the stored maximum.
            forceSensorMax = fsmax;
            RefreshLimits(fsmax);   
        }

        /// <summary>
        /// This method sets only Min and Max and never a value or flag. Every bound comes from
        /// SIValue and IsActive as they stand. It is called by the constructor, after
        /// deserialization, by SetForceSensorMax, by every change handler, and by TypeTest when the
        /// cyclic or preload flag changes.
        /// </summary>
        internal void RefreshLimits(double fsmax )
        {
            // Force ceiling: an active Fmax wins; otherwise a sensor maximum below 10 counts as
            // unknown and gives 100000; otherwise the sensor maximum is used. fsmax 0 stands for
            // the maximum last given to SetForceSensorMax. For example, with none given fsmax 0
            // gives 100000, and fsmax 5000 gives 5000.
            if (fsmax == 0) fsmax = forceSensorMax;
            double fs_cmax;
            if (EndConditionTestParam.Fmax.IsActive)
                fs_cmax = EndConditionTestParam.Fmax.SIValue;
            else if (fsmax < 10) fs_cmax = 100000;
            else fs_cmax = fsmax;

            // Preload bounds are set only while preload is on; with it off they keep their last
            // values. In a cyclic test each preload is capped by the cyclic Load of the same kind:
            // force for F, stretch for E.
            if (TypeTestParam.IsPreLoadActivate)
            {
                PreLoadParam.F.Min = 0;
                if (TypeTestParam.IsCyclicTest && TestCyclicParam.TypeLoad == Loads.Force)
                {
                    PreLoadParam.F.Max = TestCyclicParam.Load.SIValue;
                }
                else
                {
                    PreLoadParam.F.Max = fs_cmax;
                }
                PreLoadParam.E.Min = 0;
                if (TypeTestParam.IsCyclicTest && TestCyclicParam.TypeLoad == Loads.Stretch)
                {
                    PreLoadParam.E.Max = TestCyclicParam.Load.SIValue;
                }
                else
                {
                    // Outside a stretch cycle, E is capped by an active Emax or else by 1.5, the
                    // same cap Emax itself gets at the end.
                    if (EndConditionTestParam.Emax.IsActive)
                        PreLoadParam.E.Max = EndConditionTestParam.Emax.SIValue;
                    else PreLoadParam.E.Max = 1.5;
                }
            }

            // Only one of the cyclic and general blocks is refreshed; the other keeps its last
            // bounds.
            if (TypeTestParam.IsCyclicTest)
            {
                TestCyclicParam.Threshold.Min = 0;
                // Force cycle: Threshold may rise to the cyclic Load. Load must be at least
                // Threshold and, with preload on, at least the preload force. Remove stays within
                // 0 to Load. For example, Threshold 50, preload F 80 and Load 1000 give Threshold
                // 0 to 1000, Load 80 to the force ceiling, and Remove 0 to 1000.
                if (TestCyclicParam.TypeLoad == Loads.Force)
                {
                    TestCyclicParam.Threshold.Max = TestCyclicParam.Load.SIValue;
                    if (TypeTestParam.IsPreLoadActivate)
                        TestCyclicParam.Load.Min = Math.Max(TestCyclicParam.Threshold.SIValue, PreLoadParam.F.SIValue);
                    else
                        TestCyclicParam.Load.Min = TestCyclicParam.Threshold.SIValue;
                    TestCyclicParam.Load.Max = fs_cmax;
                    TestCyclicParam.Remove.Min = 0;
                    TestCyclicParam.Remove.Max = TestCyclicParam.Load.SIValue;

                    TestCyclicParam.Vload.Min = 0;
                    TestCyclicParam.Vload.Max = 5e07;
                    TestCyclicParam.Vremove.Min = 0;
                    TestCyclicParam.Vremove.Max = 5e07;
                } 
                else
                {
                    // Any load type other than Force is handled here. Threshold is bounded by the
                    // force ceiling and Remove stays under Load. Load is bounded below by Remove,
                    // or by the preload E when preload and E are both active. Above, it is bounded
                    // by an active Emax or else by 1.5.
                    TestCyclicParam.Threshold.Max=fs_cmax;
                    TestCyclicParam.Remove.Min = 0;
                    TestCyclicParam.Remove.Max = TestCyclicParam.Load.SIValue;
                    if (TypeTestParam.IsPreLoadActivate && PreLoadParam.E.IsActive)
                        TestCyclicParam.Load.Min = Math.Max(TestCyclicParam.Remove.SIValue, PreLoadParam.E.SIValue);
                    else
                        TestCyclicParam.Load.Min = TestCyclicParam.Remove.SIValue;
                    if (EndConditionTestParam.Emax.IsActive)
                        TestCyclicParam.Load.Max = EndConditionTestParam.Emax.SIValue;
                    else
                        TestCyclicParam.Load.Max = 1.5;

                    TestCyclicParam.Vload.Min = 1.6666666666666667e-5; //1mm/min
                    TestCyclicParam.Vload.Max = 0.01;
                    TestCyclicParam.Vremove.Min = 1.6666666666666667e-5; //1mm/min
                    TestCyclicParam.Vremove.Max = 0.01;
                }
            }
            else
            {
                // General test: Threshold, FE1 and FE2 are chained upward, each bounded by its
                // neighbour's current value. With FE1 100, FE2 500, no preload and no sensor
                // maximum, this gives Threshold 0.1 to 100, FE1 0.1 to 500 and FE2 100 to 100000.
                // With preload on, FE1 starts at the preload force instead of 0.1.
                TestGeneralParam.Threshold.Min = 0.1;
                TestGeneralParam.Threshold.Max = TestGeneralParam.FE1.SIValue;
                if (TypeTestParam.IsPreLoadActivate)
                    TestGeneralParam.FE1.Min = PreLoadParam.F.SIValue;
                else
                    TestGeneralParam.FE1.Min = 0.1; 
                TestGeneralParam.FE1.Max = TestGeneralParam.FE2.SIValue;
                TestGeneralParam.FE2.Min = TestGeneralParam.FE1.SIValue;
                TestGeneralParam.FE2.Max = fs_cmax;
            }
            // Fmax's own upper bound follows only the sensor maximum, with the same below-10
            // fallback, and not Fmax's value.
            if (fsmax < 10)
                EndConditionTestParam.Fmax.Max = 100000;
            else
                EndConditionTestParam.Fmax.Max = fsmax;
            // Fmax's lower bound is Fbreak divided by 0.9 when Fbreak is active. Otherwise it is
            // the cyclic Load in a force cycle, the cyclic Threshold in a stretch cycle, or FE2 in
            // a general test. For example, an active Fbreak of 900 requires Fmax of at least 1000.
            if (EndConditionTestParam.Fbreak.IsActive) 
                EndConditionTestParam.Fmax.Min = EndConditionTestParam.Fbreak.SIValue/0.9;
            else if( TypeTestParam.IsCyclicTest)
            {
                if(TestCyclicParam.TypeLoad==Loads.Force)
                {
                    EndConditionTestParam.Fmax.Min = TestCyclicParam.Load.SIValue;
                }
                else
            	EndConditionTestParam.Fmax.Min = TestCyclicParam.Threshold.SIValue;
            } else
            {
                EndConditionTestParam.Fmax.Min = TestGeneralParam.FE2.SIValue;
            }

            
            // Mirror of the rule above: an active Fmax of 2000 lets Fbreak rise only to 1800, so
            // Fbreak is held at 90% of Fmax or less from both sides.
            if (EndConditionTestParam.Fmax.IsActive )
                EndConditionTestParam.Fbreak.Max = EndConditionTestParam.Fmax.SIValue * 0.9;
            else
                EndConditionTestParam.Fbreak.Max = fs_cmax;
            EndConditionTestParam.Fbreak.Min = 0;

            // Emax must be at least the cyclic Load in a stretch cycle, else the preload E when it
            // is in use, else 0; its upper bound is always 1.5.
            if (TypeTestParam.IsCyclicTest && TestCyclicParam.TypeLoad==Loads.Stretch)
            {
                EndConditionTestParam.Emax.Min = TestCyclicParam.Load.SIValue;
            }
            else if( TypeTestParam.IsPreLoadActivate && PreLoadParam.E.IsActive)
            {
                EndConditionTestParam.Emax.Min = PreLoadParam.E.SIValue;
            }
            else
                EndConditionTestParam.Emax.Min = 0;
            EndConditionTestParam.Emax.Max = 1.5;

        }

        /// <summary>
        /// Only the value and its active flag reach RefreshLimits; any other property name is
        /// ignored. The preload E feeds the stretch-cycle Load minimum and the Emax minimum.
        /// </summary>
        private void PreLoad_E_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// RefreshLimits reads neither the value nor the flag of Vremove; it only sets Vremove's
        /// own bounds.
        /// </summary>
        private void TestCyclic_Vremove_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// As with Vremove, RefreshLimits only sets Vload's bounds and never reads its value.
        /// </summary>
        private void TestCyclic_Vload_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// An active Fmax becomes the force ceiling for the other force limits and caps Fbreak at
        /// 0.9 times its value.
        /// </summary>
        private void EndCondition_Fmax_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// An active Fbreak sets the minimum of Fmax.
        /// </summary>
        private void EndCondition_Fbreak_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// FE2 caps FE1 and, in a general test with Fbreak inactive, sets Fmax's minimum.
        /// </summary>
        private void TestGeneral_FE2_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// FE1 caps the general Threshold and sets FE2's minimum.
        /// </summary>
        private void TestGeneral_FE1_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// In a stretch cycle, Remove sets the lower bound of Load.
        /// </summary>
        private void TestCyclic_Remove_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// The cyclic Load caps Remove, the preload of the same kind and, in a force cycle,
        /// Threshold. It sets the minimum of Fmax or Emax depending on the load type.
        /// </summary>
        private void TestCyclic_Load_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// RefreshLimits sets only this Threshold's bounds and never reads its value.
        /// </summary>
        private void TestGeneral_Threshold_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// In a force cycle, Threshold raises Load's minimum; in a stretch cycle it sets Fmax's
        /// minimum while Fbreak is inactive.
        /// </summary>
        private void TestCyclic_Threshold_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// An active Emax caps the preload E outside a stretch cycle and the cyclic Load inside
        /// one.
        /// </summary>
        private void EndCondition_Emax_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }

        /// <summary>
        /// The preload force raises the minimum of the cyclic Load in a force cycle and of FE1 in a
        /// general test.
        /// </summary>
        private void PreLoad_F_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SIValue" || e.PropertyName == "IsActive")
            {
                RefreshLimits(0);
            }
        }
        #endregion

        /// <summary>
        /// Builds one report line per enabled group, in field order, from the group's description
        /// plus either the OK marker or the error marker followed by the group's own text. A group
        /// passes only when its GetInfo returns exactly the empty string; any other text sets
        /// isError, which is never reset. TypeTest is always enabled and returns no text, so the
        /// report always starts with its OK line.
        /// </summary>
        public String GetInfo(out Boolean isError)
        {
            isError = false;
            String info = "";
            String t;
            if (TypeTestParam.IsEnabled)
            {
                t = TypeTestParam.GetInfo();
                info += Helper.GetDescription(this,"TypeTestParam");
                if (t == "")
                    info += " - OK \r\n";
                else
                {
                    info += " - Błąd \r\n"+t;
                    isError = true;
                }
            }
            if (CrossSectionParam.IsEnabled)
            {
                t = CrossSectionParam.GetInfo();
                info += Helper.GetDescription(this,"CrossSectionParam");
                if (t == "")
                    info += " - OK \r\n";
                else
                {
                    info += " - Błąd \r\n"+t;
                    isError = true;
                }
            }
            if (ToolParam.IsEnabled)
            {
                t = ToolParam.GetInfo();
                info += Helper.GetDescription(this,"ToolParam");
                if (t == "")
                    info += " - OK \r\n";
                else
                {
                    info += " - Błąd \r\n"+t;
                    isError = true;
                }
            }
            if (PreLoadParam.IsEnabled)
            {
                t = PreLoadParam.GetInfo();
                info += Helper.GetDescription(this,"PreLoadParam");
                if (t == "")
                    info += " - OK \r\n";
                else
                {
                    info += " - Błąd \r\n"+t;
                    isError = true;
                }
            }
            if (TestGeneralParam.IsEnabled)
            {
                t = TestGeneralParam.GetInfo();
                info += Helper.GetDescription(this,"TestGeneralParam");
                if (t == "")
                    info += " - OK \r\n";
                else
                {
                    info += " - Błąd \r\n"+t;
                    isError = true;
                }
            }
            if (TestCyclicParam.IsEnabled)
            {
                t = TestCyclicParam.GetInfo();
                info += Helper.GetDescription(this,"TestCyclicParam");
                if (t == "")
                    info += " - OK \r\n";
                else
                {
                    info += " - Błąd \r\n"+t;
                    isError = true;
                }
            }
            if (EndConditionTestParam.IsEnabled)
            {
                t = EndConditionTestParam.GetInfo();
                info += Helper.GetDescription(this,"EndConditionTestParam");
                if (t == "")
                    info += " - OK \r\n";
                else
                {
                    info += " - Błąd \r\n"+t;
                    isError = true;
                }
            }
            return info;
        }
        /// <summary>
        /// Adds one child of nodep per enabled group, in the same order as GetInfo, and lets each
        /// group fill its own children. Each ID is nodep.ID, an underscore and the property name,
        /// so a parent ID of P gives P_TypeTestParam.
        /// </summary>
        public void FillParamTree(SpecialTree<Parameter> tpr,SpecialTreeNode<Parameter> nodep)
        {
           SpecialTreeNode<Parameter> node;
            if(TypeTestParam.IsEnabled)
            {
                node= tpr.AddNode(nodep,new Parameter(Helper.GetDescription(this,"TypeTestParam")), nodep.ID + "_TypeTestParam");
                TypeTestParam.FillParamTree(tpr, node);
            }
            if (CrossSectionParam.IsEnabled)
            {
                node = tpr.AddNode(nodep,new Parameter(Helper.GetDescription(this, "CrossSectionParam")), nodep.ID + "_CrossSectionParam");
                CrossSectionParam.FillParamTree(tpr, node);
            }
            if (ToolParam.IsEnabled)
            {
                node = tpr.AddNode(nodep,new Parameter(Helper.GetDescription(this, "ToolParam")), nodep.ID + "_ToolParam");
                ToolParam.FillParamTree(tpr, node);
            }
            if (PreLoadParam.IsEnabled)
            {
               node = tpr.AddNode(nodep,new Parameter(Helper.GetDescription(this, "PreLoadParam")), nodep.ID + "_PreLoadParam");
                PreLoadParam.FillParamTree(tpr, node);
            }
            if (TestGeneralParam.IsEnabled)
            {
                node = tpr.AddNode(nodep, new Parameter(Helper.GetDescription(this, "TestGeneralParam")), nodep.ID + "_TestGeneralParam");
                TestGeneralParam.FillParamTree(tpr, node);
            }
            if (TestCyclicParam.IsEnabled)
            {
                node = tpr.AddNode(nodep, new Parameter(Helper.GetDescription(this, "TestCyclicParam")), nodep.ID + "_TestCyclicParam");
                TestCyclicParam.FillParamTree(tpr, node);
            }
            if (EndConditionTestParam.IsEnabled)
            {
                node = tpr.AddNode(nodep, new Parameter(Helper.GetDescription(this, "EndConditionTestParam")), nodep.ID + "_EndConditionTestParam");
                EndConditionTestParam.FillParamTree(tpr, node);
            }
        }
        /// <summary>
        /// Same walk as the overload above, but the group nodes are added at the top of the tree
        /// with the bare property name as ID.
        /// </summary>
        public void FillParamTree(SpecialTree<Parameter> tpr)
        {
             SpecialTreeNode<Parameter> node;
            if(TypeTestParam.IsEnabled)
            {
                node= tpr.AddNode(new Parameter(Helper.GetDescription(this,"TypeTestParam")), "TypeTestParam");
                TypeTestParam.FillParamTree(tpr, node);
            }
            if (CrossSectionParam.IsEnabled)
            {
                node = tpr.AddNode(new Parameter(Helper.GetDescription(this, "CrossSectionParam")), "CrossSectionParam");
                CrossSectionParam.FillParamTree(tpr, node);
            }
            if (ToolParam.IsEnabled)
            {
                node = tpr.AddNode(new Parameter(Helper.GetDescription(this, "ToolParam")), "ToolParam");
                ToolParam.FillParamTree(tpr, node);
            }
            if (PreLoadParam.IsEnabled)
            {
               node = tpr.AddNode(new Parameter(Helper.GetDescription(this, "PreLoadParam")), "PreLoadParam");
                PreLoadParam.FillParamTree(tpr, node);
            }
            if (TestGeneralParam.IsEnabled)
            {
                node = tpr.AddNode(new Parameter(Helper.GetDescription(this, "TestGeneralParam")), "TestGeneralParam");
                TestGeneralParam.FillParamTree(tpr, node);
            }
            if (TestCyclicParam.IsEnabled)
            {
                node = tpr.AddNode(new Parameter(Helper.GetDescription(this, "TestCyclicParam")), "TestCyclicParam");
                TestCyclicParam.FillParamTree(tpr, node);
            }
            if (EndConditionTestParam.IsEnabled)
            {
                node = tpr.AddNode(new Parameter(Helper.GetDescription(this, "EndConditionTestParam")), "EndConditionTestParam");
                EndConditionTestParam.FillParamTree(tpr, node);
            }
        }

        /// <summary>
        /// True only for a kind other than SetL0 that is neither cyclic nor an Evans test.
        /// </summary>
        public Boolean IsYoung { get { return TypeTestParam.TypeOfTest != Tests.SetL0 && !TypeTestParam.IsCyclicTest && !TypeTestParam.IsEvansTest; } }
        /// <summary>
        /// CrossSectionField, used as the divisor in the stress and Young coefficients below.
        /// </summary>
        public double S { get { return CrossSectionParam.CrossSectionField; } }
        

        //mnożniki dla wykresów sigma=coeffStress*F ; epsilon=coeffExtens * E(displacment)
        public double CoeffStress
        {
            get
            {
                // Compress and Stretch leave the switch and reach 1/S. The flexure kinds return
                // the formula for the current shape; any other kind or shape gives 0. For example,
                // a three-point rectangle with L0 0.1, A 0.01 and S 0.0001 gives 1.5 × 0.1 / 0.01
                // / 0.0001 = 150000. The tube forms divide by A⁴ − B⁴ instead of S.
                switch (TypeTestParam.TypeOfTest)
                {
                    case Tests.Compress:
                        break;
                    case Tests.Stretch:
                        break;
                    case Tests.Flex3point:
                        switch (CrossSectionParam.TypeCrossSection)
                        {
                            case CrossSections.Rectangle:
                                // 1.5*L0/A/S
                                return 1.5 * ToolParam.L0.SIValue / CrossSectionParam.A.SIValue / S;
                            case CrossSections.Round:
                                // 2*L0/A/S
                                return 2 * ToolParam.L0.SIValue / CrossSectionParam.A.SIValue / S;
                            case CrossSections.Tube:
                                //8*L0*A/pi/(A^4-B^4)
                                return 8 * ToolParam.L0.SIValue * CrossSectionParam.A.SIValue / Math.PI / (Math.Pow(CrossSectionParam.A.SIValue, 4) - Math.Pow(CrossSectionParam.B.SIValue, 4));
                            default:
                                return 0;
                        }
                    case Tests.Flex4point:
                        switch (CrossSectionParam.TypeCrossSection)
                        {
                            case CrossSections.Rectangle:
                                // 3*Lp/A/S
                                return 3 * ToolParam.Lp.SIValue / CrossSectionParam.A.SIValue / S;
                            case CrossSections.Round:
                                // 4*Lp/A/S
                                return 4 * ToolParam.Lp.SIValue / CrossSectionParam.A.SIValue / S;
                            case CrossSections.Tube:
                                //16*Lp*A/pi/(A^4-B^4)
                                return 16 * ToolParam.Lp.SIValue * CrossSectionParam.A.SIValue / Math.PI / (Math.Pow(CrossSectionParam.A.SIValue, 4) - Math.Pow(CrossSectionParam.B.SIValue, 4));
                            default:
                                return 0;
                        }
                    default:
                        return 0;
                }
                return 1 / S;
            }
        }
        public double CoeffExtens
        {
            get
            {
                // Compress and Stretch reach 1/L0/1000, so L0 0.05 gives 0.02. Three-point gives
                // 6·A/L0²/1000, so A 0.01 and L0 0.1 give 0.006. Any other kind gives 0.
                switch (TypeTestParam.TypeOfTest)
                {
                    case Tests.Compress:
                        break;
                    case Tests.Stretch:
                        break;
                    case Tests.Flex3point:
                        return 6 * CrossSectionParam.A.SIValue / Math.Pow(ToolParam.L0.SIValue, 2) / 1000;
                    case Tests.Flex4point:
                        return 12 * CrossSectionParam.A.SIValue / (3 * Math.Pow(ToolParam.L0.SIValue, 2) - 4 * Math.Pow(ToolParam.Lp.SIValue, 2)) / 1000;
                    default:
                        return 0;
                }
                return 1 / ToolParam.L0.SIValue / 1000;
            }
        }
        public double CoeffYoung
        {
            get
            {
                // Compress and Stretch reach L0/S. Rectangle and round flexure forms divide by A²
                // and S; tube forms divide by A⁴ − B⁴. Other kinds or shapes give 0. For example,
                // a four-point rectangle with Lp 0.03, L0 0.1, A 0.01 and S 0.0001 gives 0.03 ×
                // (0.03 − 0.0036) / 4 / 0.0001 / 0.0001 = 19800.
                switch (TypeTestParam.TypeOfTest)
                {
                    case Tests.Compress:
                        break;
                    case Tests.Stretch:
                        break;
                    case Tests.Flex3point:
                        switch (CrossSectionParam.TypeCrossSection)
                        {
                            case CrossSections.Rectangle:
                                //L0^3/4 /A^2 /S
                                return Math.Pow(ToolParam.L0.SIValue, 3) / 4 / Math.Pow(CrossSectionParam.A.SIValue, 2) / S;
                            case CrossSections.Round:
                                //L0^3/3 /A^2 /S
                                return Math.Pow(ToolParam.L0.SIValue, 3) / 3 / Math.Pow(CrossSectionParam.A.SIValue, 2) / S;
                            case CrossSections.Tube:
                                //4L0^3/3/pi/(A^4-B^4)
                                return 4 * Math.Pow(ToolParam.L0.SIValue, 3) / 3 / Math.PI / (Math.Pow(CrossSectionParam.A.SIValue, 4) - Math.Pow(CrossSectionParam.B.SIValue, 4));
                            default:
                                return 0;
                        }
                    case Tests.Flex4point:
                        switch (CrossSectionParam.TypeCrossSection)
                        {
                            case CrossSections.Rectangle:
                                //Lp*(3*L0^2 - 4*Lp^2)/4/A^2/S
                                return ToolParam.Lp.SIValue * (3 * Math.Pow(ToolParam.L0.SIValue, 2) - 4 * Math.Pow(ToolParam.Lp.SIValue, 2)) / 4 / Math.Pow(CrossSectionParam.A.SIValue, 2) / S;
                            case CrossSections.Round:
                                //Lp*(3*L0^2 - 4*Lp^2)/3/A^2/S
                                return ToolParam.Lp.SIValue * (3 * Math.Pow(ToolParam.L0.SIValue, 2) - 4 * Math.Pow(ToolParam.Lp.SIValue, 2)) / 3 / Math.Pow(CrossSectionParam.A.SIValue, 2) / S;
                            case CrossSections.Tube:
                                //4*Lp*(3*L0^2 - 4*Lp^2)/3/pi/(A^4-B^4)
                                return 4*ToolParam.Lp.SIValue * (3 * Math.Pow(ToolParam.L0.SIValue, 2) - 4 * Math.Pow(ToolParam.Lp.SIValue, 2)) / 3 / Math.PI / (Math.Pow(CrossSectionParam.A.SIValue, 4) - Math.Pow(CrossSectionParam.B.SIValue, 4));
                            default:
                                return 0;
                        }
                    default:
                        return 0;
                }
                return ToolParam.L0.SIValue / S;
            }
        }
        public double CoeffEvans
        {
            get
            {
                // Any test without the Evans flag gives 0, whatever its kind.
                if (!TypeTestParam.IsEvansTest)
                    return 0;
                else
                {
                    // h is C divided by A, and k sums the five coefficients times rising powers of
                    // h, starting at h⁰. For h 0.5 this is 1.93 − 1.535 + 3.415 − 2.9975 + 1.57625
                    // = 2.38875.
                    double h = ToolParam.C.SIValue / CrossSectionParam.A.SIValue;
                    double[] a = { 1.93, -3.07, 13.66, -23.98, 25.22 };
                    double k = 0;
                    for (int i = 0; i < a.Length; i++)
                        k += a[i] * Math.Pow(h, i);
                    // k is scaled by 1.5, L0 and the square root of C, then divided by both
                    // CrossSectionField and A.
                    return k * 1.5 * ToolParam.L0.SIValue * Math.Sqrt(ToolParam.C.SIValue) / CrossSectionParam.CrossSectionField / CrossSectionParam.A.SIValue; 
                }
            }
        }
    }
}
