/*
 * Holds the general test settings: crosshead speed, two force levels FE1 and FE2, and a force
 * threshold. The force limits are chained from the values at setup time: FE1 from 0 to FE2, FE2
 * from FE1 to 100 kN, and the threshold from 0 to FE1. These chains are rebuilt only in the
 * constructor and after deserialization. Validate switches both force levels off for Evans and
 * SetL0 tests, and the block is enabled for every test type except cyclic.
 */
using System;
using System.ComponentModel;
using Communication;
using System.Windows.Forms;

namespace RalneLio
{
    [Serializable]
    public class TestGeneral:BasePropertyChanged
    {


        UserValueUnit v;
        UserValueUnit fe1;
        UserValueUnit fe2;
        UserValueUnit threshold;
        

        public override void Validate()
        {
            // FE1 and FE2 become inactive, which also drops them from FillParamTree; their values
            // and limits stay unchanged.
            if (Parent.TypeTestParam.IsEvansTest || Parent.TypeTestParam.TypeOfTest == Tests.SetL0)
            {
                FE1.IsActive = false;
                FE2.IsActive = false;
            }
            else
            {
                FE1.IsActive = true;
                FE2.IsActive = true;
            }
        }


        public TestGeneral(TestParams parent)
            : base(parent)
        {
            v = new UserValueUnit();
            fe1 = new UserValueUnit();
            fe2 = new UserValueUnit();
            threshold = new UserValueUnit();

            v.IsActive = true;
            v.AddUnit("mm/s", 0.001);
            v.AddUnit("mm/min", 1.6666666666666667E-05);
            v.AddUnit("cm/s", 0.01);
            v.AddUnit("cm/min", 0.00016666666666666666);
            v.SetUserValue(2, "mm/min");
            v.SetErrorMessages("Prędkość zbyt niska", "Prędkość zbyt wysoka");
            // The speed range is 1 mm/min to 10 mm/s, and the default of 2 mm/min lies inside it.
            v.ActivateLimit(1.6666666666666667E-05, 0.01);
            
            
            

            fe1.IsActive = true;
            fe1.AddUnit("N", 1);
            fe1.AddUnit("kN", 1000);
            fe1.SetUserValue(100.0, "N");
            fe1.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");


            fe2.IsActive = true;
            fe2.AddUnit("N", 1);
            fe2.AddUnit("kN", 1000);
            fe2.SetUserValue(200.0, "N");
            fe2.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");

            // The limits are set only after both values exist, so they use 100 N and 200 N. FE1
            // gets 0 to 200 N and FE2 gets 100 N to 100000 N.
            fe1.ActivateLimit(0, fe2.SIValue);
            fe2.ActivateLimit(fe1.SIValue , 100000);

            threshold.IsActive = true;
            threshold.AddUnit("N", 1);
            threshold.AddUnit("kN", 1000);
            threshold.SetUserValue(20.0, "N");
            threshold.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");
            // The threshold is capped at FE1, here 0 to 100 N, so the default of 20 N is valid.
            threshold.ActivateLimit(0, fe1.SIValue);

            Validate();
        }

        public override string GetInfo()
        {
            // Builds one line per quantity in error. An empty string means all four values are
            // within their limits.
            String info = "";
            String err;

            err = FE1.Error;
            if (err != "") info += Helper.GetDescription(this, "FE1") + " - " + err + "\r\n";

            err = FE2.Error;
            if (err != "") info += Helper.GetDescription(this, "FE2") + " - " + err + "\r\n";

            err = V.Error;
            if (err != "") info += Helper.GetDescription(this, "V") + " - " + err + "\r\n";

            err = Threshold.Error;
            if (err != "") info += Helper.GetDescription(this, "Threshold") + " - " + err + "\r\n";

            return info;
        }

        [System.Runtime.Serialization.OnDeserializing]
        internal void OnDeserializingMethod(System.Runtime.Serialization.StreamingContext context)
        {

        }



        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {

            // Runs after the fields are restored and sets no values. The chained limits are
            // rebuilt from the restored FE1 and FE2 in the same order as in the constructor.
            v.AddUnit("mm/s", 0.001);
            v.AddUnit("mm/min", 1.6666666666666667E-05);
            v.AddUnit("cm/s", 0.01);
            v.AddUnit("cm/min", 0.00016666666666666666);
            v.SetErrorMessages("Prędkość zbyt niska", "Prędkość zbyt wysoka");
            v.ActivateLimit(1.6666666666666667E-05, 0.01);


            fe1.AddUnit("N", 1);
            fe1.AddUnit("kN", 1000);
            fe1.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");

            fe2.AddUnit("N", 1);
            fe2.AddUnit("kN", 1000);
            fe2.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");

            fe1.ActivateLimit(0, fe2.SIValue);
            fe2.ActivateLimit(fe1.SIValue, 100000);

            threshold.AddUnit("N", 1);
            threshold.AddUnit("kN", 1000);
            threshold.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");
            threshold.ActivateLimit(0, fe1.SIValue);

            // Applies the active flags for the parent's current test type.
            Validate();
        }
        

        public override void FillParamTree(SpecialTree<Parameter> tpr, SpecialTreeNode<Parameter> node)
        {
            // V and Threshold are always listed; FE1 and FE2 appear only while Validate keeps them
            // active.
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "V"), this.V.ToString()), node.ID + "_V");
            if (FE1.IsActive)
            {
                tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "FE1"), this.FE1.ToString()), node.ID + "_FE1");
            }
            if (FE2.IsActive)
            {
                tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "FE2"), this.FE2.ToString()), node.ID + "_FE2" );
            }

            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Threshold"), this.Threshold.ToString()), node.ID + "_Threshold");
        }

        #region Public Properties
        [Description("V")]
        public UserValueUnit V
        {
            get { return v; }
        }

        [Description("FE1")]
        public UserValueUnit FE1
        {
            get { return fe1; }
        }

        [Description("FE2")]
        public UserValueUnit FE2
        {
            get { return fe2; }
        }

        [Description("FT")]
        public UserValueUnit Threshold
        {
            get { return threshold; }
        }


        public override bool IsEnabled
        {
            get
            {
                // The block is enabled for all test types except cyclic.
                if (Parent.TypeTestParam.IsCyclicTest) return false;
                else return true;
            }
        }

        public override bool IsEditabled
        {
            get { return false; }
        }
        #endregion
    }
}
