/*
 * Holds the end conditions of a test: a break force, a maximum force, a maximum elongation, a time
 * limit and a flag for returning to the start position. Each limit is a UserValueUnit that both
 * the constructor and the deserialization hook set up with units, error messages and allowed
 * ranges before calling Validate. GetInfo gathers the error text of the checked values, and
 * FillParamTree lists the active conditions under a tree node.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RalneLio
{
    [Serializable]
    public class EndConditionTest : BasePropertyChanged
    {
        private UserValueUnit fmax;
        private UserValueUnit fbreak;
        private UserValueUnit timeout;
        private UserValueUnit emax;
        /// <summary>
        /// A plain flag with no units or limits; it is serialized along with the object.
        /// </summary>
        private bool returnpos;

        public EndConditionTest(TestParams parent)
            : base(parent)
        {
            fmax = new UserValueUnit();
            fbreak = new UserValueUnit();
            timeout = new UserValueUnit();
            emax = new UserValueUnit();
            returnpos = false;

            // Every condition starts inactive. A user value is stored together with its unit, so
            // 100 N here is 100 in SI terms.
            Fbreak.IsActive = false;
            Fbreak.AddUnit("N", 1.0);
            Fbreak.AddUnit("kN", 1000.0);
            Fbreak.SetUserValue(100.0, "N");
            Fbreak.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");

            Fmax.IsActive = false;
            Fmax.AddUnit("N", 1.0);
            Fmax.AddUnit("kN", 1000.0);
            Fmax.SetUserValue(1.0, "kN");
            Fmax.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");

            // The two force limits refer to each other, so both values must be set before this
            // step. With the defaults, Fbreak may range from 0 to 1000 (1 kN in SI) and Fmax from
            // 100 to 100000. The bounds are passed as numbers taken at this moment.
            Fbreak.ActivateLimit(0.000, Fmax.SIValue);
            Fmax.ActivateLimit(Fbreak.SIValue, 100_000.0);

            Timeout.IsActive = false;
            Timeout.AddUnit("s", 1.0);
            Timeout.AddUnit("min", 60.0);
            // With the 60 factor, 10 min is 600 in SI units. Timeout gets no error messages and no
            // limit.
            Timeout.SetUserValue(10.0, "min");

            Emax.IsActive = false;
            Emax.AddUnit("um", 0.000_001);
            Emax.AddUnit("mm", 0.001);
            Emax.SetUserValue(10.0, "mm");
            Emax.SetErrorMessages("Odkształcenie zbyt małe", "Odkształcenie zbyt duże");
            // With a factor of 0.001 for mm, the 10 mm default is 0.01 in SI, inside the 0 to 1.5
            // range.
            Emax.ActivateLimit(0.000, 1.500);

            Validate();
        }

        /// <summary>
        /// Returns one line per value whose Error is non-empty: the label, a dash and the message,
        /// ending in CRLF. An empty string means there are no errors. Timeout is not checked.
        /// </summary>
        public override string GetInfo()
        {
            string result = "";
            string err = Fbreak.Error;
            if (err != "")
                result += (Helper.GetDescription(this, "Fbreak") + " - " + err + "\r\n");
            err = Fmax.Error;
            if (err != "")
                result += (Helper.GetDescription(this, "Fmax") + " - " + err + "\r\n");
            err = Emax.Error;
            if (err != "")
                result += (Helper.GetDescription(this, "Emax") + " - " + err + "\r\n");
            return result;
        }

        /// <summary>
        /// Runs after the object is restored. It registers the units, messages and limits again but
        /// never calls SetUserValue, so the stored values and IsActive flags stay as they were
        /// read.
        /// </summary>
        [OnDeserialized]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            Fbreak.AddUnit("N", 1.0);
            Fbreak.AddUnit("kN", 1000.0);
            Fbreak.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");

            Fmax.AddUnit("N", 1.0);
            Fmax.AddUnit("kN", 1000.0);
            Fmax.SetErrorMessages("Siła zbyt niska", "Siła zbyt wysoka");

            Fbreak.ActivateLimit(0.1, Fmax.SIValue);
            Fmax.ActivateLimit(Fbreak.SIValue, 100_000.0);

            Timeout.AddUnit("s", 1.0);
            Timeout.AddUnit("min", 60.0);

            Emax.AddUnit("um", 0.000_001);
            Emax.AddUnit("mm", 0.001);
            Emax.SetErrorMessages("Odkształcenie zbyt małe", "Odkształcenie zbyt duże");
            Emax.ActivateLimit(0.000, 1.500);

            Validate();
        }

        public override void Validate()
        {
        }

        /// <summary>
        /// Always adds the header node first. It then adds one node per active condition in the
        /// order Fbreak, Fmax, Emax, Timeout, and a ReturnPos node when that flag is set. Each node
        /// id is the parent id plus a fixed suffix, so repeated calls produce the same ids.
        /// </summary>
        public override void FillParamTree(SpecialTree<Parameter> tpr, SpecialTreeNode<Parameter> node)
        {
            tpr.AddNode(node, new Parameter("", "Warunki standardowe"), node.ID + "_Standard");
            if (Fbreak.IsActive)
                tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Fbreak"), Fbreak.ToString()), node.ID + "_Fbreak");
            if (Fmax.IsActive)
                tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Fmax"), Fmax.ToString()), node.ID + "_Fmax");
            if (Emax.IsActive)
                tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Emax"), Emax.ToString()), node.ID + "_Emax");
            if (Timeout.IsActive)
                tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "Timeout"), Timeout.ToString()), node.ID + "_Timeout");
            if (ReturnPos)
                tpr.AddNode(node, new Parameter("", Helper.GetDescription(this, "ReturnPos")), node.ID + "_ReturnPos");
        }

        [Description("Fmax")]
        public UserValueUnit Fmax
        {
            get
            {
                return fmax;
            }
        }

        [Description("Fbreak")]
        public UserValueUnit Fbreak
        {
            get
            {
                return fbreak;
            }
        }

        [Description("T")]
        public UserValueUnit Timeout
        {
            get
            {
                return timeout;
            }
        }

        [Description("Δlmax")]
        public UserValueUnit Emax
        {
            get
            {
                return emax;
            }
        }

        [Description("Powrót na pozycję początkową")]
        public bool ReturnPos
        {
            get
            {
                return returnpos;
            }
            set
            {
                returnpos = value;
            }
        }

        /// <summary>
        /// Disabled only when the parent's test type is SetL0.
        /// </summary>
        public override bool IsEnabled
        {
            get
            {
                if (Parent.TypeTestParam.TypeOfTest == Tests.SetL0)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Always read-only, whatever the state of the object.
        /// </summary>
        public override bool IsEditabled
        {
            get
            {             
                return false;                          
            }
        }

    }
}
