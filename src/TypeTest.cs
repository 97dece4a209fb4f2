/*
 * Holds the test kind and three options (cyclic, Evans and preload), each paired with a flag
 * saying whether it may be chosen. Setting the kind updates the enable flags, and turning an
 * enable flag off clears its option. Turning cyclic or Evans on clears the other through its
 * enable flag. Cyclic and preload changes call Parent.RefreshLimits. The kind list used for
 * binding is not serialized and is rebuilt on deserialization.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace RalneLio
{
    [Serializable]
    public class TypeTest : BasePropertyChanged
    {
        /// <summary>
        /// The options start false and SetL0 can only clear them, so neither IsCyclicTest nor
        /// IsPreLoadActivate changes. Parent.RefreshLimits is therefore not reached while the
        /// parent's other groups are still unassigned.
        /// </summary>
        public TypeTest(TestParams parent)
            : base(parent)
        {
            describes = new BindingList<Definition<Tests>>();
            describes.Add(new Definition<Tests>(Helper.GetDescription(TypeOfTest, Tests.SetL0.ToString()), Tests.SetL0));
            describes.Add(new Definition<Tests>(Helper.GetDescription(TypeOfTest, Tests.Compress.ToString()), Tests.Compress));
            describes.Add(new Definition<Tests>(Helper.GetDescription(TypeOfTest, Tests.Stretch.ToString()), Tests.Stretch));
            describes.Add(new Definition<Tests>(Helper.GetDescription(TypeOfTest, Tests.Flex3point.ToString()), Tests.Flex3point));
            describes.Add(new Definition<Tests>(Helper.GetDescription(TypeOfTest, Tests.Flex4point.ToString()), Tests.Flex4point));
            
            TypeOfTest = Tests.SetL0;
            Validate();
        }

        [NonSerialized]
        private BindingList<Definition<Tests>> describes;

        /// <summary>
        /// OnDeserializing runs before saved fields are written back, so TypeOfTest still holds its
        /// default when the descriptions are looked up.
        /// </summary>
        [OnDeserializing()]
        internal void OnDeserializingMethod(StreamingContext context)
        {
            describes = new BindingList<Definition<Tests>>();
            describes.Add(new Definition<Tests>(Helper.GetDescription(TypeOfTest, Tests.SetL0.ToString()), Tests.SetL0));
            describes.Add(new Definition<Tests>(Helper.GetDescription(TypeOfTest, Tests.Compress.ToString()), Tests.Compress));
            describes.Add(new Definition<Tests>(Helper.GetDescription(TypeOfTest, Tests.Stretch.ToString()), Tests.Stretch));
            describes.Add(new Definition<Tests>(Helper.GetDescription(TypeOfTest, Tests.Flex3point.ToString()), Tests.Flex3point));
            describes.Add(new Definition<Tests>(Helper.GetDescription(TypeOfTest, Tests.Flex4point.ToString()), Tests.Flex4point));
        }
        public BindingList<Definition<Tests>> Describes { get { return describes; } }
        private Tests typeTest;
      
        [Description("Typ próby")]
        public Tests TypeOfTest
        {
            get { return typeTest; }
            set
            {
                // SetL0 disables all three options, Flex3point enables all three, and every other
                // kind enables cyclic and preload but not Evans. Switching from Flex3point to
                // Stretch with Evans on therefore turns Evans off. The kind change itself
                // refreshes nothing; only a cleared cyclic or preload option does.
                if (typeTest != value)
                {
                    typeTest = value;
                    if (typeTest == Tests.SetL0)
                    {
                        IsCyclicTestEnable = false;
                        IsEvansTestEnable = false;
                        IsPreLoadEnable = false;
                    }
                    else if (typeTest == Tests.Flex3point)
                    {
                        IsCyclicTestEnable = true;
                        IsEvansTestEnable = true;
                        IsPreLoadEnable = true;
                    }
                    else
                    {
                        IsCyclicTestEnable = true;
                        IsEvansTestEnable = false;
                        IsPreLoadEnable = true;

                    }
                }
            }
        }

        /// <summary>
        /// An Evans test is named by the Evans description alone. Otherwise the kind's description
        /// is followed, for a cyclic test, by a dash and the cyclic description in lower case.
        /// </summary>
        public String NameOfTest
        {
            get
            {
                if (IsEvansTest)
                    return Helper.GetDescription(this, "IsEvansTest");
                return Helper.GetDescription(TypeOfTest, TypeOfTest.ToString()) + (IsCyclicTest ? " - " + Helper.GetDescription(this, "IsCyclicTest").ToLower() : "");
            }
        }

        private Boolean isEvansTest=false;

        [Description("Próba Evansa")]
        public Boolean IsEvansTest
        {
            get { return isEvansTest; }
            set
            {
                // Turning Evans on disables and clears cyclic; turning it off allows cyclic again
                // except for SetL0. This setter calls no refresh itself.
                if (isEvansTest != value)
                {
                    isEvansTest = value;
                    if (isEvansTest)
                        IsCyclicTestEnable = false;
                    else
                    {
                        if (TypeOfTest == Tests.SetL0)
                            IsCyclicTestEnable = false;
                        else
                            IsCyclicTestEnable = true;
                    }
                }
                
            }
        }
        private Boolean isCyclicTest=false;

        [Description("Próba cykliczna")]
        public Boolean IsCyclicTest
        {
            get { return isCyclicTest; }
            set
            {
                if (isCyclicTest != value)
                {
                    // Turning cyclic on disables and clears Evans; turning it off allows Evans
                    // again only for Flex3point.
                    isCyclicTest = value;
                    if (isCyclicTest)
                        IsEvansTestEnable = false;
                    else
                    {
                        if (TypeOfTest == Tests.Flex3point)
                            IsEvansTestEnable = true;
                        else
                            IsEvansTestEnable = false;
                    }

                    // The parent chooses its cyclic or general limit branch from this flag, so its
                    // bounds are recomputed at once.
                    Parent.RefreshLimits(0);
                }
            }
        }
        private Boolean isPreLoadActivate=false;

        [Description("Próba z obciążeniem wstępnym")]
        public Boolean IsPreLoadActivate
        {
            get { return isPreLoadActivate; }
            set
            {
                if (isPreLoadActivate != value)
                {
                    isPreLoadActivate = value;
                    // The parent sets preload bounds and preload-based minimums only while this
                    // flag is on.
                    Parent.RefreshLimits(0);
                }
            }
        }

        private bool isCyclicTestEnable = true;

        public bool IsCyclicTestEnable
        {
            get { return isCyclicTestEnable; }
            set
            {
                // Switching this off clears IsCyclicTest, which refreshes the parent's limits if
                // cyclic was on.
                if (isCyclicTestEnable != value)
                {
                    isCyclicTestEnable = value;
                    if (!isCyclicTestEnable)
                        IsCyclicTest = false;
                }
            }
        }

        private bool isEvansTestEnable = true;

        public bool IsEvansTestEnable
        {
            get { return isEvansTestEnable; }
            set
            {
                if (isEvansTestEnable != value)
                {
                    isEvansTestEnable = value;
                    if (!isEvansTestEnable)
                        IsEvansTest = false;
                }
            }
        }

        private bool isPreLoadEnable = true;

        public bool IsPreLoadEnable
        {
            get { return isPreLoadEnable; }
            set
            {
                if (isPreLoadEnable != value)
                {
                    isPreLoadEnable = value;
                    if (!isPreLoadEnable)
                        IsPreLoadActivate = false;
                }
            }
        }

        #region BasePropertyChanged Members
        /// <summary>
        /// Always enabled, and Validate and GetInfo do nothing, so in the parent's report this
        /// group always reads OK.
        /// </summary>
        public override Boolean IsEnabled { get { return true; } }

        public override Boolean IsEditabled { get { return false; } }

        public override void Validate()
        {
        }

        public override string GetInfo()
        {
            return "";
        }

        /// <summary>
        /// Adds the kind, or the Evans name when Evans is on, then one node each for the cyclic and
        /// preload options when they are on; each ID is node.ID, an underscore and a fixed suffix.
        /// </summary>
        public override void FillParamTree(SpecialTree<Parameter> tpr, SpecialTreeNode<Parameter> node)
        {
            if (IsEvansTest)
                tpr.AddNode(node, new Parameter("", Helper.GetDescription(this, "IsEvansTest")), node.ID + "_TypeOfTest");
            else
               tpr.AddNode(node, new Parameter("", Helper.GetDescription(TypeOfTest, TypeOfTest.ToString())), node.ID + "_TypeOfTest");
            if (IsCyclicTest)
                tpr.AddNode(node, new Parameter("", Helper.GetDescription(this, "IsCyclicTest")), node.ID + "_IsCyclicTest");
            if (IsPreLoadActivate)
                tpr.AddNode(node, new Parameter("", Helper.GetDescription(this, "IsPreLoadActivate")), node.ID + "_IsPreLoadActivate");
        }

        #endregion
    }
}
