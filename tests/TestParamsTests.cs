/*
 * Checks how TestParams validates values and links the force limits across its groups for a
 * tension test. The topics are GetInfo error text, the force sensor maximum, Fmax bounds, the tube
 * cross-section area, and cyclic pre-load. A final case checks that a binary round trip keeps
 * cyclic values valid. Every case starts from the Stretch helper.
 */
using RalneLio;
using Xunit;

namespace RalneLioTests
{
    public class TestParamsTests
    {
        /// <summary>
        /// Returns parameters switched to a tension test and validated once, so dependent limits
        /// are already set.
        /// </summary>
        static TestParams Stretch()
        {
            var tp = new TestParams();
            tp.TypeTestParam.TypeOfTest = Tests.Stretch;
            tp.TestGeneralParam.Validate(); // as the wizard does after a change of type: FE1/FE2 on
            return tp;
        }

        [Fact]
        public void GetInfoReportsOutOfRangeValue()
        {
            var tp = Stretch();
            bool isError;
            // The defaults for a tension test pass validation.
            tp.GetInfo(out isError);
            Assert.False(isError);

            tp.TestGeneralParam.V.SetUserValue(20, "mm/s"); // above 10 mm/s
            string info = tp.GetInfo(out isError);
            Assert.True(isError);
            // GetInfo writes a group name with " - Błąd" and a CRLF, then one "name - message"
            // line for each bad value. Groups without errors read " - OK".
            Assert.Contains("Parametry próby - Błąd \r\nV - Prędkość zbyt wysoka\r\n", info);
            Assert.Contains("Typ próby - OK", info);
        }

        [Fact]
        public void SensorMaximumLimitsForces()
        {
            var tp = Stretch();
            tp.TestGeneralParam.FE2.SetUserValue(2, "kN");
            // The sensor maximum (1000 N) caps both FE2 and Fmax. FE2 was set to 2 kN = 2000 N,
            // which is above the cap, so FE2 gets an error.
            tp.SetForceSensorMax(1000);
            Assert.Equal(1000, tp.TestGeneralParam.FE2.Max);
            Assert.Equal(1000, tp.EndConditionTestParam.Fmax.Max);
            Assert.Equal("Siła zbyt wysoka", tp.TestGeneralParam.FE2.Error);
            // FE1's maximum follows FE2's current value (2000 N), not FE2's capped maximum.
            Assert.Equal(2000, tp.TestGeneralParam.FE1.Max); // FE1 ≤ FE2
            Assert.Equal(100, tp.TestGeneralParam.Threshold.Max); // threshold ≤ FE1

            tp.TestGeneralParam.Threshold.SetUserValue(50, "N"); // a later change keeps the sensor's maximum
            Assert.Equal(1000, tp.TestGeneralParam.FE2.Max);
            Assert.Equal(1000, tp.EndConditionTestParam.Fmax.Max);
        }

        [Fact]
        public void ActiveFmaxBoundsBreakForceAndFE2()
        {
            var tp = Stretch();
            tp.EndConditionTestParam.Fmax.IsActive = true; // 1 kN
            tp.SetForceSensorMax(10000);
            // Fbreak may reach 0.9 × Fmax, that is 0.9 × 1000 = 900 N. The precision of 9 allows
            // for floating-point rounding.
            Assert.Equal(900, tp.EndConditionTestParam.Fbreak.Max, 9);
            // The active Fmax (1000 N) bounds FE2, not the 10000 N sensor maximum.
            Assert.Equal(1000, tp.TestGeneralParam.FE2.Max);
            Assert.Equal(200, tp.EndConditionTestParam.Fmax.Min); // not below FE2

            tp.EndConditionTestParam.Fbreak.IsActive = true;
            // 950 N is above the 900 N limit. Checked the other way, Fmax needs at least 950/0.9 ≈
            // 1055.6 N, so both values are reported.
            tp.EndConditionTestParam.Fbreak.SetUserValue(950, "N");
            bool isError;
            string info = tp.GetInfo(out isError);
            Assert.True(isError);
            Assert.Contains("Fbreak - Siła zbyt wysoka", info);
            Assert.Contains("Fmax - Siła zbyt niska", info); // Fmax ≥ Fbreak / 0.9
        }

        [Fact]
        public void TubeAreaGivesStressFactor()
        {
            var tp = Stretch();
            tp.CrossSectionParam.TypeCrossSection = CrossSections.Tube;
            tp.CrossSectionParam.B.SetUserValue(8, "mm"); // outer 10 mm, inner 8 mm
            // Worked area: π × (0.0001 − 0.000064)/4 ≈ 2.827e-5 m². The stress factor is its
            // reciprocal, about 35368.
            double area = System.Math.PI * (0.01 * 0.01 - 0.008 * 0.008) / 4;
            Assert.Equal(area, tp.S, 12);
            Assert.Equal(1 / area, tp.CoeffStress, 6);
        }

        [Fact]
        public void CyclicForcePreLoadIsBoundByLoad()
        {
            var tp = Stretch();
            tp.TypeTestParam.IsCyclicTest = true;
            tp.TypeTestParam.IsPreLoadActivate = true;
            // Turning on cyclic mode and pre-load makes the pre-load force maximum follow the
            // cyclic Load.
            Assert.Equal(200, tp.PreLoadParam.F.Max); // Load 200 N

            // 300 N is above the 200 N Load, so both sides of the limit are reported.
            tp.PreLoadParam.F.SetUserValue(300, "N");
            bool isError;
            string info = tp.GetInfo(out isError);
            Assert.True(isError);
            Assert.Contains("Obciążenie wstępne - Błąd \r\nFo - Siła zbyt wysoka", info);
            Assert.Contains("Obciążenie (Load) - Siła zbyt niska", info); // Load ≥ pre-load
            Assert.DoesNotContain("Parametry próby - ", info); // general group hidden when cyclic
        }

        [Fact]
        public void CyclicStrainLoadAboveRemoveStaysValidInWizardCopy()
        {
            var tp = Stretch();
            tp.TypeTestParam.IsCyclicTest = true;
            tp.TestCyclicParam.TypeLoad = Loads.Stretch;
            tp.TestCyclicParam.Load.SetUserValue(5, "mm");
            tp.TestCyclicParam.Remove.SetUserValue(2, "mm");

            // The binary round trip copies the whole object graph. After it, Load (5 mm) above
            // Remove (2 mm) must still leave both error texts empty.
            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter(); // as Wizard copies tp
            using (var ms = new System.IO.MemoryStream())
            {
                bf.Serialize(ms, tp);
                ms.Position = 0;
                tp = (TestParams)bf.Deserialize(ms);
            }
            Assert.Equal("", tp.TestCyclicParam.Load.Error);
            Assert.Equal("", tp.TestCyclicParam.Remove.Error);
        }
    }
}
