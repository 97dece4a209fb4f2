/*
 * Holds the two dimensions of a specimen cross-section and keeps its area up to date. The area is
 * recomputed whenever either dimension changes, the section type changes, or Validate runs after
 * construction or deserialization. For Evans tests Validate forces a rectangle and limits the
 * choice list to it. FillParamTree shows the type, the dimensions and the area in mm².
 */
using System;
using System.ComponentModel;
using Communication;
using System.Windows.Forms;

namespace RalneLio
{
    [Serializable]
    public class CrossSection : BasePropertyChanged
    {
        /// <summary>
        /// First dimension: a rectangle side, or the diameter for Round and the outer diameter for
        /// Tube, as CalculateCrossSection uses it.
        /// </summary>
        UserValueUnit a;
        /// <summary>
        /// Second dimension: the other rectangle side or the inner Tube diameter; Round ignores it
        /// and the type setter deactivates it.
        /// </summary>
        UserValueUnit b;
        CrossSections typeCrossSection = CrossSections.Rectangle;
        /// <summary>
        /// The choice lists are not serialized and are rebuilt in OnDeserializing. describes_rect
        /// holds only Rectangle, describes_rest holds Round and Tube, and describes is the list
        /// exposed through Describes.
        /// </summary>
        [NonSerialized]
        private BindingList<Definition<CrossSections>> describes_rect;
        [NonSerialized]
        private BindingList<Definition<CrossSections>> describes_rest;
        [NonSerialized]
        private BindingList<Definition<CrossSections>> describes;
        /// <summary>
        /// Cached area in m², not serialized; OnDeserializedMethod recomputes it through Validate.
        /// </summary>
        [NonSerialized]
        double crossSection = 0;

        public CrossSection(TestParams parent)
            : base(parent)
        {
            a = new UserValueUnit();
            b = new UserValueUnit();

            // With these subscriptions, any property change on either dimension recomputes the
            // area immediately.
            A.PropertyChanged += new PropertyChangedEventHandler(AB_PropertyChanged);
            B.PropertyChanged += new PropertyChangedEventHandler(AB_PropertyChanged);

            describes_rect = new BindingList<Definition<CrossSections>>();
            describes_rest = new BindingList<Definition<CrossSections>>();
            describes = new BindingList<Definition<CrossSections>>();

            describes_rect.Add(new Definition<CrossSections>(Helper.GetDescription(TypeCrossSection, "Rectangle"), CrossSections.Rectangle));
            describes_rest.Add(new Definition<CrossSections>(Helper.GetDescription(TypeCrossSection, "Round"), CrossSections.Round));
            describes_rest.Add(new Definition<CrossSections>(Helper.GetDescription(TypeCrossSection, "Tube"), CrossSections.Tube));

            A.IsActive = true;
            A.AddUnit("um", 0.000001);
            A.AddUnit("mm", 0.001);
            A.AddUnit("cm", 0.01);
            A.SetUserValue(10, "mm");

            B.IsActive = true;
            B.AddUnit("um", 0.000001);
            B.AddUnit("mm", 0.001);
            B.AddUnit("cm", 0.01);
            B.SetUserValue(10, "mm");

            // Applies the Evans restriction, fills describes and computes the first area: 10 mm ×
            // 10 mm gives 100 mm².
            Validate();
        }

        public override string GetInfo()
        {
            return "";
        }



        [System.Runtime.Serialization.OnDeserializing]
        internal void OnDeserializingMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // Runs before the fields are restored; the NonSerialized lists would otherwise stay
            // null.
            describes_rect = new BindingList<Definition<CrossSections>>();
            describes_rest = new BindingList<Definition<CrossSections>>();
            describes = new BindingList<Definition<CrossSections>>();

            describes_rect.Add(new Definition<CrossSections>(Helper.GetDescription(TypeCrossSection, "Rectangle"), CrossSections.Rectangle));
            describes_rest.Add(new Definition<CrossSections>(Helper.GetDescription(TypeCrossSection, "Round"), CrossSections.Round));
            describes_rest.Add(new Definition<CrossSections>(Helper.GetDescription(TypeCrossSection, "Tube"), CrossSections.Tube));
        }



        [System.Runtime.Serialization.OnDeserialized]
        internal void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
        {
            // Runs after the fields are restored. Handlers and units are attached first, so that
            // Validate can fill the still-empty describes list and recompute the area.
            A.PropertyChanged += new PropertyChangedEventHandler(AB_PropertyChanged);
            B.PropertyChanged += new PropertyChangedEventHandler(AB_PropertyChanged);
            A.AddUnit("um", 0.000001);
            A.AddUnit("mm", 0.001);
            A.AddUnit("cm", 0.01);
            B.AddUnit("um", 0.000001);
            B.AddUnit("mm", 0.001);
            B.AddUnit("cm", 0.01);
            Validate();
        }


        public override void FillParamTree(SpecialTree<Parameter> tpr, SpecialTreeNode<Parameter> node)
        {
            tpr.AddNode(node, new Parameter("", Helper.GetDescription(this.TypeCrossSection, this.TypeCrossSection.ToString())), node.ID + "_TypeCrossSection");
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "A"), A.ToString()), node.ID + "_A");
            if (B.IsActive)
            {
                tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "B"), B.ToString()), node.ID + "_B");
            }
            // The area is stored in m², so multiplying by 1,000,000 gives mm²; for example, 1e-4
            // m² is shown as "100.00 [mm²]".
            tpr.AddNode(node, new Parameter(Helper.GetDescription(this, "CrossSectionField"), String.Format("{0:0.00} [mm²]", this.CrossSectionField * 1000000)), node.ID + "_CrossSectionField");
        }

        void AB_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CalculateCrossSection();
        }

        void CalculateCrossSection()
        {
            // Rectangle is a·b, Round is π·a²/4 and Tube is π·(a²−b²)/4. For example, Round with a
            // = 0.01 m gives about 7.85e-5 m², which is 78.54 mm².
            if (TypeCrossSection == CrossSections.Rectangle) crossSection = A.SIValue * B.SIValue;
            else if (TypeCrossSection == CrossSections.Round) crossSection = Math.PI * Math.Pow(A.SIValue, 2) / 4;
            else if (TypeCrossSection == CrossSections.Tube) crossSection = Math.PI * (Math.Pow(A.SIValue, 2) - Math.Pow(B.SIValue, 2)) / 4;
            else crossSection = 0;
        }

        /// <summary>
        /// Walidacja wewnętrzna klasy - jeżeli jest to test Evansa - ustawia tylko prostokąt
        /// </summary>
        public override void Validate()
        {
            if (Parent.TypeTestParam.IsEvansTest)
            {
                // Assigning through the property recalculates the area and turns B back on.
                this.TypeCrossSection = CrossSections.Rectangle;
            }

            SetDescribes();
            CalculateCrossSection();

        }

        protected void SetDescribes()
        {
            // The same BindingList instance is cleared and refilled rather than replaced, so
            // anything bound to Describes keeps its reference and sees the list-change
            // notifications.
            describes.Clear();
            if (Parent.TypeTestParam.IsEvansTest)
            {
                foreach (Definition<CrossSections> item in describes_rect) describes.Add(item);
            }
            else
            {
                foreach (Definition<CrossSections> item in describes_rect) describes.Add(item);
                foreach (Definition<CrossSections> item in describes_rest) describes.Add(item);
            }
        }


        #region Public Properties

        public BindingList<Definition<CrossSections>> Describes { get { return describes; } }
        /// <summary>
        /// Typ przekroju
        /// </summary>
        [Description("Typ przekroju")]
        public CrossSections TypeCrossSection
        {
            get { return typeCrossSection; }
            set
            {
                if (typeCrossSection != value)
                {
                    typeCrossSection = value;
                    // Only Round has no second dimension. Both the B flag and the area update only
                    // when the type actually changes.
                    if (typeCrossSection == CrossSections.Round) B.IsActive = false;
                    else B.IsActive = true;
                    CalculateCrossSection();
                }
            }
        }


        [Description("a")]
        public UserValueUnit A
        {
            get { return a; }
        }

        [Description("b")]
        public UserValueUnit B
        {
            get { return b; }
        }

        [Description("S")]
        public double CrossSectionField
        {
            get { return crossSection; }
        }

        public override bool IsEnabled
        {
            // Hidden only for SetL0 tests.
            get { if (Parent.TypeTestParam.TypeOfTest == Tests.SetL0) return false; else return true; }
        }

        public override bool IsEditabled
        {
            get { return true; }
        }
        #endregion
    }

}
