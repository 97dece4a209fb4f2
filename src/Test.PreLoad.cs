/*
 * Holds the pre-load settings: force, speed, duration and elongation, each with its own unit list.
 * Force, speed and elongation have limits and error texts that GetInfo gathers into one report.
 * Duration has no limits and so never reports an error. Units, messages and limits are
 * re-registered after deserialization, and the block is shown only when the test type enables
 * pre-load.
 */
using System;
using System.ComponentModel;
using Communication;

namespace RalneLio
{
    [Serializable]
    public class PreLoad:BasePropertyChanged
    {
        UserValueUnit v;
        UserValueUnit f;
        UserValueUnit t;
        UserValueUnit e;

        public PreLoad(TestParams parent)
            : base(parent)
        {
            v = new UserValueUnit();
            f = new UserValueUnit();
            t = new UserValueUnit();
            e = new UserValueUnit();

            // The force limit runs from 0 to 100000 N, which is 100 kN; the default is 100 N.
            f.IsActive = true;
            f.AddUnit("N", 1);
            f.AddUnit("kN", 1000);
            f.SetUserValue(100, "N");
            f.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");
            f.ActivateLimit(0, 100000);

            v.IsActive = true;
            // mm/min is 0.001/60 of the base unit and cm/min is 0.01/60. The limits run from 1
            // mm/min to 10 mm/s, and the default of 2 mm/min is about 3.33e-5, which falls inside
            // them.
            v.AddUnit("mm/s", 0.001);
            v.AddUnit("mm/min", 1.6666666666666667E-05);
            v.AddUnit("cm/s", 0.01);
            v.AddUnit("cm/min", 0.00016666666666666666);
            v.SetUserValue(2, "mm/min");
            v.SetErrorMessages("Prędkość zbyt niska", "Prędkość zbyt wysoka");
            v.ActivateLimit(1.6666666666666667E-05, 0.01);

            // Duration and elongation start inactive; FillParamTree lists them only while they are
            // active.
            t.IsActive = false;
            t.AddUnit("s", 1);
            t.AddUnit("min", 60);
            t.SetUserValue(30, "s");

            e.IsActive = false;
            e.AddUnit("um", 0.000001);
            e.AddUnit("mm", 0.001);
            e.SetUserValue(10, "mm");
            e.SetErrorMessages("Odkształcenie zbyt małe", "Odkształcenie zbyt wysokie");
            // With mm at 0.001, the upper limit of 1.5 corresponds to 1500 mm.
            e.ActivateLimit(0, 1.5);

            Validate();
        }

        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // Runs after the fields are restored. It registers units, messages and limits again,
            // but sets no values, so the restored user values are kept.
            f.AddUnit("N", 1);
            f.AddUnit("kN", 1000);
            f.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");
            f.ActivateLimit(0, 100000);

            v.AddUnit("mm/s", 0.001);
            v.AddUnit("mm/min", 1.6666666666666667E-05);
            v.AddUnit("cm/s", 0.01);
            v.AddUnit("cm/min", 0.00016666666666666666);
            v.SetErrorMessages("Prędkość zbyt niska", "Prędkość zbyt wysoka");
            v.ActivateLimit(1.6666666666666667E-05, 0.01);

            t.AddUnit("s", 1);
            t.AddUnit("min", 60);

            e.AddUnit("um", 0.000001);
            e.AddUnit("mm", 0.001);
            e.SetErrorMessages("Odkształcenie zbyt małe", "Odkształcenie zbyt wysokie");
            e.ActivateLimit(0, 1.5);

            Validate();
        }

        public override void Validate()
        {
        }

        public override string GetInfo()
        {
            // Collects one "description - error" line for each of F, V and E that has an error. An
            // empty result means no limit is violated. T is not checked.
            String info = "";
            String err;

            err = F.Error;
            if (err != "") info += Helper.GetDescription(this, "F") + " - " + err + "\r\n";

            err = V.Error;
            if (err != "") info += Helper.GetDescription(this, "V") + " - " + err + "\r\n";

            err = E.Error;
            if (err != "") info += Helper.GetDescription(this, "E") + " - " + err + "\r\n";

            return info;
        }

        public override void FillParamTree(SpecialTree<Parameter> tpr, SpecialTreeNode<Parameter> node)
        {
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "F"), this.F.ToString()), node.ID + "_F");
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "V"), this.V.ToString()), node.ID +"_V");
            if (T.IsActive)
            {
                tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "T"), this.T.ToString()), node.ID + "_T");
            }
            if (E.IsActive)
            {
                tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "E"), this.E.ToString()), node.ID + "_E");
            }
        }

        #region Public Properties
        [Description("V")]
        public UserValueUnit V
        {
            get { return v; }
        }

        [Description("Fo")]
        public UserValueUnit F
        {
            get { return f; }
        }

        [Description("T")]
        public UserValueUnit T
        {
            get { return t; }
        }

        [Description("Δl")]
        public UserValueUnit E
        {
            get { return e; }
        }

        public override bool IsEnabled
        {
            get
            {
                // The block is enabled only when the test type turns pre-load on.
                if (Parent.TypeTestParam.IsPreLoadActivate) return true;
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
