/*
 * Drives the StartTest and SetManualSpeed dialogs through their named controls as a user would and
 * checks what they return. Each form is shown before its controls are used, because PerformClick
 * acts only on a control that can be selected. Controls are found by name across nested
 * containers, and a using block disposes each dialog.
 */
using System.Linq;
using System.Windows.Forms;
using RalneLio;
using Xunit;

namespace RalneLio.Tests
{
    public class DialogTests
    {
        static T Find<T>(Form f, string name) where T : Control
        {
            // Searches child containers too. A missing name gives an empty array, and indexing it
            // throws IndexOutOfRangeException.
            return (T)f.Controls.Find(name, true)[0];
        }

        // A new TestParams is SetL0, which has no force limits. Stretch is picked as the wizard
        // picks it (the enum Tests is hidden here by this namespace), then the group validated.
        static TestParams StretchTest()
        {
            var tp = new TestParams();
            tp.TypeTestParam.TypeOfTest = tp.TypeTestParam.Describes.First(d => d.Name == "Rozciąganie").Type;
            tp.TestGeneralParam.Validate();
            return tp;
        }

        [Fact]
        public void StartTestSetsChosenDirection()
        {
            var tp = StretchTest();
            // The dialog is given the 1 kN sensor's maximum force to check the test's limits
            // against.
            using (var dlg = new StartTest(tp, CommandDef.GetForce_Max(CommandDef.ForceSensor.FS1kN)))
            {
                dlg.Show();
                Find<RadioButton>(dlg, "downRadioButton").Checked = true;
                Find<Button>(dlg, "startButton").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }
            // The choice is written into the TestParams passed in, so it is still readable after
            // the dialog is disposed.
            Assert.Equal(Direction.Down, tp.DirectionOfMove);
        }

        [Fact]
        public void StartTestRefusesForceAboveSensor()
        {
            var tp = StretchTest();
            // 2 kN is above the 1 kN sensor, so the dialog warns as soon as it is shown and
            // disables Start without any click.
            tp.TestGeneralParam.FE2.SetUserValue(2, "kN");
            using (var dlg = new StartTest(tp, CommandDef.GetForce_Max(CommandDef.ForceSensor.FS1kN)))
            {
                dlg.Show();
                Assert.Contains("Siła zbyt wysoka", Find<TextBox>(dlg, "infoTextBox").Text);
                Assert.False(Find<Button>(dlg, "startButton").Enabled);
            }
        }

        static SetManualSpeed Speeds(string vnormal, string vmax)
        {
            var dlg = new SetManualSpeed();
            // These are the starting speeds in m/s, and a refused entry leaves them in place.
            dlg.SetSpeeds(0.001, 0.002);
            dlg.Show();
            Find<DigitTextBox>(dlg, "vNormalDigitTextBox").Text = vnormal;
            Find<DigitTextBox>(dlg, "vMaxDigitTextBox").Text = vmax;
            Find<Button>(dlg, "saveButton").PerformClick();
            return dlg;
        }

        [Fact]
        public void ManualSpeedReturnsMetresPerSecond()
        {
            using (var dlg = Speeds("120", "600"))
            {
                double vnormal, vmax;
                dlg.GetSpeeds(out vnormal, out vmax);
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                // 120 mm/min is 2 mm/s, or 0.002 m/s; 600 mm/min is 0.01 m/s.
                Assert.Equal(0.002, vnormal, 9);
                Assert.Equal(0.01, vmax, 9);
            }
        }

        [Theory]
        [InlineData("", "300")]
        [InlineData("400", "300")]
        [InlineData("100", "601")]
        public void ManualSpeedRefusesBadInput(string vnormal, string vmax)
        {
            using (var dlg = Speeds(vnormal, vmax))
            {
                double n, m;
                dlg.GetSpeeds(out n, out m);
                // DialogResult stays None, so the dialog stays open, and the speeds read back are
                // the ones SetSpeeds gave.
                Assert.Equal(DialogResult.None, dlg.DialogResult);
                Assert.Equal(0.001, n, 9);
            }
        }
    }
}
