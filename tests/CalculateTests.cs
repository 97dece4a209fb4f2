/*
 * Feeds one synthetic tension curve through Calculate and checks the formatted result strings it
 * stores in its parameter tree. Curve builds 163 samples. Run performs InitCalculate, ReCalculate
 * and FillTreeParametr in that order. Value reads one result node and fails the test by name when
 * that node is absent. Expected strings are built with string.Format, so the decimal separator
 * follows the current culture, as the stored results do.
 */
using System.Collections.Generic;
using RalneLio;
using Xunit;

namespace RalneLioTests
{
    /// <summary>
    /// Results of a stored run, computed as Document.Init does for a fresh document.
    /// </summary>
    public class CalculateTests
    {
        const int Rise = 60; // first loaded sample; 50 quiet samples before it set the noise level

        /// <summary>
        /// Tension curve in kN and mm: rest, a linear rise of 0.05 kN and 0.01 mm a sample up to
        /// 5 kN at sample 159, then the break: 2 kN, 0.2 kN, 0.1 kN.
        /// </summary>
        static void Curve(List<double> position, List<double> force)
        {
            for (int i = 0; i < 160; i++)
            {
                // For i = Rise the factor is 1, so sample 60 holds 0.05 kN and 0.01 mm. Sample 159
                // holds 0.05 × 100 = 5 kN at 1.00 mm.
                force.Add(i < Rise ? 0 : 0.05 * (i - Rise + 1));
                position.Add(i < Rise ? 0 : 0.01 * (i - Rise + 1));
            }
            foreach (double f in new[] { 2.0, 0.2, 0.1 })
            {
                force.Add(f);
                // The break samples keep advancing 0.01 mm from the last point, to 1.01, 1.02 and
                // 1.03 mm, so position keeps rising while force drops.
                position.Add(position[position.Count - 1] + 0.01);
            }
        }

        static Calculate Run(TestParams tp, List<double> position, List<double> force)
        {
            var calc = new Calculate();
            // The sampling interval is one period of the FAQUS rate, and a fresh
            // CharacteristicPoints object starts each run empty.
            calc.InitCalculate(tp, new CharacteristicPoints(), 1d / CommandDef.FAQUS);
            calc.ReCalculate(position, force);
            calc.FillTreeParametr(position, force);
            return calc;
        }

        static TestParams Stretch()
        {
            var tp = new TestParams();
            tp.TypeTestParam.TypeOfTest = Tests.Stretch;
            return tp;
        }

        static string Value(Calculate calc, string id)
        {
            // The indexer gives null for an ID with no node; the assert turns that into a failure
            // naming the ID instead of a NullReferenceException on the next line.
            var node = calc.Parameters[id];
            Assert.True(node != null, id + " missing");
            return node.Node.Value;
        }

        [Fact]
        public void TensionCurveGivesMaximumForce()
        {
            var position = new List<double>();
            var force = new List<double>();
            Curve(position, force);
            var calc = Run(Stretch(), position, force);

            // The peak is sample 159, the last rising one before the drop to 2 kN. Its 1.00 mm
            // less the 0.01 mm of sample 60 gives the 0.99 mm checked below.
            Assert.Equal(string.Format("{0:0.000} [kN]", 5.0), Value(calc, "Main_MaxForce"));
            // 5 kN over 10 x 10 mm
            Assert.Equal(string.Format("{0:0.000} [MPa]", 50.0), Value(calc, "Main_MaxForce_Stress"));
            // from the first loaded sample, which starts the real test
            Assert.Equal(string.Format("{0:0.000} [mm]", 0.99), Value(calc, "Main_MaxForce_Position"));
            // With no end condition active the run reports this reason; the Fbreak test below
            // shows the plain text once a break limit is set.
            Assert.Equal("Zerwanie 90%", Value(calc, "Main_StopReason"));
            Assert.NotNull(calc.Parameters["Break_F"]);
        }

        [Fact]
        public void EvansTestGivesKIcInMPaRootMetre()
        {
            var position = new List<double>();
            var force = new List<double>();
            Curve(position, force);
            var tp = new TestParams();
            tp.TypeTestParam.TypeOfTest = Tests.Flex3point;
            tp.TypeTestParam.IsEvansTest = true;
            tp.CrossSectionParam.A.SetUserValue(4, "mm");
            tp.CrossSectionParam.B.SetUserValue(3, "mm");
            tp.ToolParam.L0.SetUserValue(20, "mm");
            tp.ToolParam.C.SetUserValue(1, "mm");
            var calc = Run(tp, position, force);

            // KIc = Y·1.5·F·L0·√c/(b·a²), Y(0.25) = 1.93 - 3.07/4 + 13.66/16 - 23.98/64 + 25.22/256
            double y = 1.93 - 3.07 / 4 + 13.66 / 16 - 23.98 / 64 + 25.22 / 256;
            // Break_F is parsed back from its "[kN]" text in the current culture, which
            // string.Format used to write it, and scaled to newtons. The test therefore checks the
            // KIc formula against whatever break force Calculate picked.
            double fbreak = double.Parse(Value(calc, "Break_F").Split(' ')[0], System.Globalization.CultureInfo.CurrentCulture) * 1000; // N
            // All lengths are in metres: L0 0.020, c 0.001, b 0.003 and a 0.004. Dividing by 1e6
            // turns Pa√m into MPa√m. Y here is about 1.740.
            double kic = y * 1.5 * fbreak * 0.020 * System.Math.Sqrt(0.001) / (0.003 * 0.004 * 0.004) / 1e6;
            Assert.Equal(string.Format("{0:0.000} [MPa√m]", kic), Value(calc, "Break_KIc"));
        }

        [Fact]
        public void YoungModulusFromFE1ToFE2()
        {
            var position = new List<double>();
            var force = new List<double>();
            Curve(position, force);
            var tp = Stretch();
            tp.TestGeneralParam.FE2.SetUserValue(4, "kN");
            tp.TestGeneralParam.FE1.SetUserValue(1, "kN");
            var calc = Run(tp, position, force);

            // slope 5 kN/mm times L0/S = 0.1 m / 1e-4 m²
            Assert.Equal(YoungFase.FINISH, calc.YoungFase);
            // 5 kN/mm is 5e6 N/m, and times 1000 m⁻¹ that is 5e9 Pa, which is 5000 in MPa. Both
            // fits agree because the curve between 1 and 4 kN is exactly linear.
            Assert.Equal(5000, calc.YoungLRRezult, 6);
            Assert.Equal(5000, calc.YoungSecRezult, 6);
            Assert.Equal(string.Format("{0:0.000} [kN]", 1.0), Value(calc, "YoungModule_Param_FE1"));
            Assert.Equal(string.Format("{0:0.000} [kN]", 4.0), Value(calc, "YoungModule_Param_FE2"));
        }

        [Fact]
        public void ActiveFbreakStopsAtForceDrop()
        {
            var position = new List<double>();
            var force = new List<double>();
            Curve(position, force);
            var tp = Stretch();
            tp.EndConditionTestParam.Fbreak.IsActive = true;
            tp.EndConditionTestParam.Fbreak.SetUserValue(1, "kN"); // 1 kN below the peak
            var calc = Run(tp, position, force);

            // The fall from 5 to 2 kN crosses the 1 kN limit, and the reason changes from the
            // default "Zerwanie 90%" seen in the first test.
            Assert.Equal("Zerwanie", Value(calc, "Main_StopReason"));
        }
    }
}
