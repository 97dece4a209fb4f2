/*
 * Holds the cyclic-test settings: load and unload levels, their speeds and hold times, the
 * threshold and the cycle count. The TypeLoad setter is the core: it rebuilds the unit lists,
 * messages and limits of Load, Remove, Vload and Vremove for either force or stretch mode. It also
 * asks the parent to refresh limits when the mode actually changes. Validate reapplies the setter
 * with the current mode, so the constructor and OnDeserializedMethod re-register only the
 * remaining quantities. The cross limits between Load and Remove are snapshots of their values at
 * the moment the setter runs.
 */
using System;
using System.ComponentModel;
using Communication;
using System.Windows.Forms;

namespace RalneLio
{
    [Serializable]
    public class TestCyclic : BasePropertyChanged
    {

        Loads typeLoad;
        int nCycles;

        UserValueUnit load;
        UserValueUnit remove;

        UserValueUnit vload;
        UserValueUnit vremove;

        UserValueUnit tremove;
        UserValueUnit tload;
        [NonSerialized]
        BindingList<Definition<Loads>> describes;
        UserValueUnit threshold;

        public TestCyclic(TestParams parent)
            : base(parent)
        {
            load = new UserValueUnit();
            remove = new UserValueUnit();

            vload = new UserValueUnit();
            vremove = new UserValueUnit();

            tremove = new UserValueUnit();
            tload = new UserValueUnit();

            threshold = new UserValueUnit();

            describes = new BindingList<Definition<Loads>>();

            describes.Add(new Definition<Loads>(Helper.GetDescription(this.TypeLoad, "Force"), Loads.Force));
            describes.Add(new Definition<Loads>(Helper.GetDescription(this.TypeLoad, "Stretch"), Loads.Stretch));


            // The setter does no range check, so any int is stored as given.
            this.NCycles = 1;

            // Must come before SetUserValue calls: the setter registers the N and N/s units those
            // calls use. At this point, though, the cross limits are computed before Load and
            // Remove have their values.
            this.TypeLoad = Loads.Force;

            load.IsActive = true;
            // Load 200 N and Remove 100 N are set after the limits were taken; the Validate call
            // at the end recomputes them.
            load.SetUserValue(200.0, "N");

            remove.IsActive = true;
            remove.SetUserValue(100.0, "N");

            vload.IsActive = true;
            vload.SetUserValue(50.0, "N/s");

            vremove.IsActive = true;
            vremove.SetUserValue(50.0, "N/s");

            tload.IsActive = true;
            tload.AddUnit("s", 1);
            tload.AddUnit("min", 60);
            tload.SetUserValue(1, "s");

            tremove.IsActive = true;
            tremove.AddUnit("s", 1);
            tremove.AddUnit("min", 60);
            tremove.SetUserValue(1, "s");

            threshold.IsActive = true;
            threshold.AddUnit("N", 1);
            threshold.AddUnit("kN", 1000);
            threshold.SetUserValue(20.0, "N");
            threshold.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");
            threshold.ActivateLimit(0, 100000);

            // Reruns the TypeLoad setter with the values now set, so Load's range becomes 100 N to
            // 100000 N and Remove's becomes 0 to 200 N. The mode is unchanged, so RefreshLimits is
            // not called.
            Validate();
        }

        public override string GetInfo()
        {
            // Tload, Tremove and NCycles have no limits, so only the other five quantities can
            // contribute error lines.
            String info = "";
            String err;

            err = Load.Error;
            if (err != "") info += Helper.GetDescription(this, "Load") + " - " + err + "\r\n";

            err = Remove.Error;
            if (err != "") info += Helper.GetDescription(this, "Remove") + " - " + err + "\r\n";

            err = Vload.Error;
            if (err != "") info += Helper.GetDescription(this, "Vload") + " - " + err + "\r\n";

            err = Vremove.Error;
            if (err != "") info += Helper.GetDescription(this, "Vremove") + " - " + err + "\r\n";

            err = Threshold.Error;
            if (err != "") info += Helper.GetDescription(this, "Threshold") + " - " + err + "\r\n";

            return info;
        }

        [System.Runtime.Serialization.OnDeserializing]
        internal void OnDeserializingMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // Runs before the fields are restored; the NonSerialized list would otherwise be null.
            describes = new BindingList<Definition<Loads>>();

            describes.Add(new Definition<Loads>(Helper.GetDescription(this.TypeLoad, "Force"), Loads.Force));
            describes.Add(new Definition<Loads>(Helper.GetDescription(this.TypeLoad, "Stretch"), Loads.Stretch));
        }



        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // Only the quantities outside TypeLoad's control are set up here. Validate then has
            // the setter clear and rebuild the units and limits of Load, Remove, Vload and Vremove
            // for the restored mode.
            Tload.AddUnit("s", 1);
            Tload.AddUnit("min", 60);
            Tremove.AddUnit("s", 1);
            Tremove.AddUnit("min", 60);
            Threshold.AddUnit("N", 1);
            Threshold.AddUnit("kN", 1000);
            Threshold.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");
            Threshold.ActivateLimit(0, 100000);
            Validate();
        }

        public override void Validate()
        {
            // Self-assignment is deliberate: the setter runs its full rebuild even without a
            // change and skips only RefreshLimits.
            this.TypeLoad = TypeLoad;
        }


        public override void FillParamTree(SpecialTree<Parameter> tpr, SpecialTreeNode<Parameter> node)
        {
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "TypeLoad"), Helper.GetDescription(this.TypeLoad, this.TypeLoad.ToString())), node.ID + "_TypeLoad");
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "NCycles"), this.NCycles.ToString()), node.ID + "_NCycles");
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Load"), this.Load.ToString()), node.ID + "_Load");
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Remove"), this.Remove.ToString()), node.ID + "_Remove");
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Tload"), this.Tload.ToString()), node.ID + "_Tload");
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Tremove"), this.Tremove.ToString()), node.ID + "_Tremove");
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Vload"), this.Vload.ToString()), node.ID + "_Vload");
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Vremove"), this.Vremove.ToString()), node.ID + "_Vremove");
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Threshold"), this.Threshold.ToString()), node.ID + "_Threshold");

        }

         #region Public Properties

        public BindingList<Definition<Loads>> Describes { get { return describes; } }
        [Description("Rodzaj obciążenia")]
        public Loads TypeLoad
        {
            get { return typeLoad; }
            set
            {
                // Records whether the mode really changed, because the rebuild below always runs
                // but the parent refresh must not.
                bool hasChanged = false;
                if (typeLoad != value) hasChanged = true;
                typeLoad = value;
                // The units of the other mode are cleared first, so each quantity ends up with
                // only the units of the current mode.
                Load.UserUnits.Clear();
                Remove.UserUnits.Clear();
                Vload.UserUnits.Clear();
                Vremove.UserUnits.Clear();
                if (typeLoad == Loads.Force)
                {
                    Load.AddUnit("N", 1);
                    Load.AddUnit("kN", 1000);
                    Load.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");
                    Remove.AddUnit("N", 1);
                    Remove.AddUnit("kN", 1000);
                    Remove.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");
                    // Load must stay at or above Remove, and Remove at or below Load, using their
                    // values at this moment. A later edit of either value does not move the
                    // other's limit until the setter runs again.
                    Load.ActivateLimit(Remove.SIValue, 100000);
                    Remove.ActivateLimit(0, Load.SIValue);
                    Vload.AddUnit("N/s", 1);
                    Vload.AddUnit("kN/s", BaseDA.TEN_3);
                    // N/min is 1/60 N/s and kN/min is 1000/60 N/s.
                    Vload.AddUnit("N/min", 0.016666666666666666);
                    Vload.AddUnit("kN/min", 16.666666666666668);
                    Vload.SetErrorMessages("Prędkość zbyt niska", "Prędkość zbyt wysoka");
                    Vload.ActivateLimit(0, 5.0E7);
                    Vremove.AddUnit("N/s",1);
                    Vremove.AddUnit("kN/s", BaseDA.TEN_3);
                    Vremove.AddUnit("N/min", 0.016666666666666666);
                    Vremove.AddUnit("kN/min", 16.666666666666668);
                    Vremove.SetErrorMessages("Prędkość zbyt niska", "Prędkość zbyt wysoka");
                    Vremove.ActivateLimit(0, 5.0E7);
                }
                else
                {
                    Load.AddUnit("um", 0.000001);
                    Load.AddUnit("mm", 0.001);
                    Load.SetErrorMessages("Odkształcenie zbyt małe", "Odkształcenie zbyt duże"); 
                    Remove.AddUnit("um", 0.000001);
                    Remove.AddUnit("mm", 0.001);
                    Remove.SetErrorMessages("Odkształcenie zbyt małe", "Odkształcenie zbyt duże"); 
                    // As in force mode, Load stays at or above Remove (up to 1.5 m), and Remove
                    // at or below Load.
                    Load.ActivateLimit(Remove.SIValue, 1.5);
                    Remove.ActivateLimit(0, Load.SIValue);
                    Vload.AddUnit("mm/s", 0.001);
                    // mm/min is 0.001/60 and cm/min is 0.01/60 of the base unit; both stretch
                    // speeds are capped at 10 mm/s.
                    Vload.AddUnit("mm/min", 1.6666666666666667E-05);
                    Vload.AddUnit("cm/s", 0.01);
                    Vload.AddUnit("cm/min", 0.00016666666666666666);
                    Vload.SetErrorMessages("Prędkość zbyt niska", "Prędkość zbyt wysoka");
                    Vload.ActivateLimit(0, 0.01);
                    Vremove.AddUnit("mm/s", 0.001);
                    Vremove.AddUnit("mm/min", 1.6666666666666667E-05);
                    Vremove.AddUnit("cm/s", 0.01);
                    Vremove.AddUnit("cm/min", 0.00016666666666666666);
                    Vremove.SetErrorMessages("Prędkość zbyt niska", "Prędkość zbyt wysoka");
                    Vremove.ActivateLimit(0, 0.01);
                }

                // Only a real mode switch triggers the parent refresh; Validate's self-assignment
                // does not.
                if(hasChanged) Parent.RefreshLimits(0);
            }
        }

        [Description("Ilość cykli")]
        public int NCycles
        {
            get { return nCycles; }
            set { nCycles = value; }
        }


        [Description("Obciążenie (Load)")]
        public UserValueUnit Load
        {
            get { return load; }
        }

        [Description("Odpuszczenie (Rem)")]
        public UserValueUnit Remove
        {
            get { return remove; }
        }

        [Description("Vload")]
        public UserValueUnit Vload
        {
            get { return vload; }
        }

        [Description("Vrem")]
        public UserValueUnit Vremove
        {
            get { return vremove; }
        }

        [Description("Trem")]
        public UserValueUnit Tremove
        {
            get { return tremove; }
        }
        [Description("Tload")]
        public UserValueUnit Tload
        {
            get { return tload; }
        }

        [Description("FT")]
        public UserValueUnit Threshold
        {
            get { return threshold; }
        }

        public override bool IsEnabled
        {
            get {
                // The block is enabled only for cyclic tests.
                if (Parent.TypeTestParam.IsCyclicTest) return true;
                else return false;
            }
        }

        public override bool IsEditabled
        {
            get { return false; }
        }

        #endregion
    }
}
