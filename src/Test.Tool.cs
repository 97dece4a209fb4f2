/*
 * Holds the fixture lengths L0, Lp and c, all defaulting to 10 cm with µm, mm and cm units.
 * Validate decides which of them are active from the parent's test type: C only for Evans tests
 * and Lp only for four-point flexure. No limits are set, so GetInfo always returns an empty
 * string. FillParamTree lists L0 and whichever of the other two are active.
 */
using System;
using System.ComponentModel;
using Communication;
using System.Windows.Forms;

namespace RalneLio
{
    [Serializable]
    public class Tool : BasePropertyChanged
    {
        UserValueUnit l0;
        UserValueUnit lp;
        UserValueUnit c;

        public override void Validate()
        {
            // The active flags are recomputed from the test type each time, so switching tests
            // turns C and Lp on or off accordingly.
            if (Parent.TypeTestParam.IsEvansTest) C.IsActive = true;
            else C.IsActive = false;

            if (Parent.TypeTestParam.TypeOfTest == Tests.Flex4point) Lp.IsActive = true;
            else Lp.IsActive = false;
        }

        public Tool(TestParams parent)
            : base(parent)
        {
            l0 = new UserValueUnit();
            lp = new UserValueUnit();
            c = new UserValueUnit();

            l0.IsActive = true;
            l0.AddUnit("um", 0.000001);
            l0.AddUnit("mm", 0.001);
            l0.AddUnit("cm", 0.01);
            // With cm at 0.01, the 10 cm default is 0.1 in the base unit.
            l0.SetUserValue(10, "cm");

            // Lp and C start inactive; the Validate call at the end turns on whichever one the
            // current test type needs.
            lp.IsActive = false;
            lp.AddUnit("um", 0.000001);
            lp.AddUnit("mm", 0.001);
            lp.AddUnit("cm", 0.01);
            lp.SetUserValue(10, "cm");

            c.IsActive = false;
            c.AddUnit("um", 0.000001);
            c.AddUnit("mm", 0.001);
            c.AddUnit("cm", 0.01);
            c.SetUserValue(10, "cm");

            Validate();
        }

        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            l0.AddUnit("um", 0.000001);
            l0.AddUnit("mm", 0.001);
            l0.AddUnit("cm", 0.01);

            // The flags are reset to inactive and then corrected by Validate, so restored flags
            // never outlive a change of test type.
            lp.IsActive = false;
            lp.AddUnit("um", 0.000001);
            lp.AddUnit("mm", 0.001);
            lp.AddUnit("cm", 0.01);

            c.IsActive = false;
            c.AddUnit("um", 0.000001);
            c.AddUnit("mm", 0.001);
            c.AddUnit("cm", 0.01);

            Validate();
        }

        /// <summary>
        /// No quantity here has limits or error messages, so nothing is reported.
        /// </summary>
        public override string GetInfo()
        {
            return "";
        }

        public override void FillParamTree(SpecialTree<Parameter> tpr, SpecialTreeNode<Parameter> node)
        {
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "L0"), this.L0.ToString()), node.ID + "_L0");
            if (Lp.IsActive)
            {
                tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Lp"), this.Lp.ToString()), node.ID + "_Lp");
            }
            if (C.IsActive)
            {
                tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "C"), this.C.ToString()), node.ID + "_C");
            }
        }

        #region Public Properties

        [Description("Lo")]
        public UserValueUnit L0
        {
            get { return l0; }
        }
        [Description("Lp")]
        public UserValueUnit Lp
        {
            get { return lp; }
        }

        [Description("c")]
        public UserValueUnit C
        {
            get { return c; }
        }

        public override bool IsEnabled
        {
            // The block is always shown and editable, whatever the test type.
            get { return true; }
        }

        public override bool IsEditabled
        {
            get { return true; }
        }
        #endregion
    }
}
