/*
 * Runs the setup wizard as a modal dialog and drives it by code from its Shown event. Controls are
 * found by name, combo boxes are chosen, and buttons are clicked; the edited parameters are then
 * read back once the dialog closes. The tests check which pages each test type shows, and that
 * edits land on a copy rather than the caller's object. They also check that an out-of-range value
 * blocks OK, and which pages stay editable once a test has started.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using RalneLio;
using Xunit;

namespace RalneLio.Tests
{
    public class WizardTests
    {
        // Opens the wizard as MDIParent does and drives it from its Shown event; the drive ends
        // the dialog with OK or Cancel.
        static DialogResult Run(ref TestParams tp, bool isAfterStartTest, Action<Wizard> drive)
        {
            Wizard w = new Wizard(ref tp, isAfterStartTest);
            Exception error = null;
            // Shown runs inside the modal loop, so the driving happens while the dialog is open.
            // Exceptions are caught so the dialog still closes, and are rethrown after ShowDialog
            // with their original stack.
            w.Shown += (s, e) =>
            {
                try { drive(w); }
                catch (Exception x) { error = x; }
                // If the drive did not close the dialog, setting Cancel ends ShowDialog so the
                // test cannot hang.
                if (w.DialogResult == DialogResult.None) w.DialogResult = DialogResult.Cancel;
            };
            DialogResult result = w.ShowDialog();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            TestParams edited;
            // The parameters are read back and assigned to the caller even when the result is
            // Cancel.
            w.GetTestParam(out edited);
            tp = edited;
            return result;
        }

        static T Find<T>(Wizard w, string name) where T : Control
        {
            // Searches all nested controls and takes the first match; it throws if no control has
            // that name.
            return (T)w.Controls.Find(name, true)[0];
        }

        static void Choose(Wizard w, string name, string text)
        {
            ComboBox combo = Find<ComboBox>(w, name);
            // FindStringExact gives -1 when no item matches, which leaves the combo with no
            // selection.
            combo.SelectedIndex = combo.FindStringExact(text);
        }

        static void Click(Wizard w, string button)
        {
            Find<Button>(w, button).PerformClick();
        }

        // Titles of the pages from the current one to the summary.
        static List<string> Titles(Wizard w)
        {
            List<string> titles = new List<string>();
            // Stops on the first page whose Next button is disabled, and leaves the wizard on that
            // page.
            while (true)
            {
                titles.Add(Find<Label>(w, "titleLabel").Text);
                if (!Find<Button>(w, "nextButton").Enabled) return titles;
                Click(w, "nextButton");
            }
        }

        [Fact]
        public void TestTypeChoosesPages()
        {
            TestParams tp = new TestParams();
            List<string> setL0 = null, cyclic = null;
            Run(ref tp, false, w =>
            {
                setL0 = Titles(w);
                while (Find<Button>(w, "backButton").Enabled) Click(w, "backButton");
                Choose(w, "TypeOfTest", "Rozciąganie");
                Find<CheckBox>(w, "IsCyclicTest").Checked = true;
                cyclic = Titles(w);
            });
            // The default type (SetL0) gives four pages; a cyclic tension test adds the
            // cross-section and end-condition pages.
            Assert.Equal(new[] { "Typ próby", "Oprzyrządowanie", "Parametry próby", "Podsumowanie" }, setL0);
            Assert.Equal(new[] { "Typ próby", "Rodzaj przekroju próbki", "Oprzyrządowanie", "Parametry próby cyklicznej",
                "Warunki zakończenia próby", "Podsumowanie" }, cyclic);
        }

        [Fact]
        public void ValueInOtherUnitReachesCopyOnly()
        {
            TestParams tp = new TestParams();
            TestParams original = tp;
            DialogResult result = Run(ref tp, false, w =>
            {
                Choose(w, "TypeOfTest", "Rozciąganie");
                Click(w, "nextButton");
                // 2 in centimetres becomes 0.02 m in SI on the copy, while the original keeps 0.01
                // m and SetL0.
                Choose(w, "AUnit", "[cm]");
                Find<DigitTextBox>(w, "A").Text = "2";
                while (Find<Button>(w, "nextButton").Enabled) Click(w, "nextButton");
                Click(w, "okButton");
            });
            Assert.Equal(DialogResult.OK, result);
            Assert.NotSame(original, tp);
            Assert.Equal(0.02, tp.CrossSectionParam.A.SIValue, 9);
            Assert.Equal("Stretch", tp.TypeTestParam.TypeOfTest.ToString());
            Assert.Equal(0.01, original.CrossSectionParam.A.SIValue, 9);
            Assert.Equal("SetL0", original.TypeTestParam.TypeOfTest.ToString());
        }

        [Fact]
        public void OutOfRangeKeepsOkDisabled()
        {
            TestParams tp = new TestParams();
            bool ok = true;
            string info = null;
            Run(ref tp, false, w =>
            {
                // Two Next clicks lead from the type page to "Parametry próby", the third page for
                // the default type.
                Click(w, "nextButton");
                Click(w, "nextButton");
                // The last row: the rows before it are written first and must not undo it.
                Find<DigitTextBox>(w, "Threshold").Text = "150";
                // On the summary page, the OK state and the info text reflect validation of all
                // groups.
                Click(w, "nextButton");
                ok = Find<Button>(w, "okButton").Enabled;
                info = Find<TextBox>(w, "infoTextBox").Text;
            });
            Assert.False(ok);
            Assert.Contains("FT - Siła zbyt wysoka", info);
        }

        [Fact]
        public void AfterStartOnlyCrossSectionAndToolChange()
        {
            TestParams tp = new TestParams();
            tp.TypeTestParam.TypeOfTest = tp.TypeTestParam.Describes[2].Type; // Rozciąganie
            TestParams original = tp;
            Dictionary<string, bool> editable = new Dictionary<string, bool>();
            Run(ref tp, true, w =>
            {
                while (true)
                {
                    // Records whether each page's panel accepts input, keyed by the page title.
                    editable[Find<Label>(w, "titleLabel").Text] = Find<Panel>(w, "pagePanel").Enabled;
                    if (Find<Label>(w, "titleLabel").Text == "Oprzyrządowanie")
                        Find<DigitTextBox>(w, "L0").Text = "20";
                    if (!Find<Button>(w, "nextButton").Enabled) break;
                    Click(w, "nextButton");
                }
                Click(w, "okButton");
            });
            // After a start, the same object comes back with the L0 edit applied in place.
            Assert.Same(original, tp);
            Assert.Equal(0.2, tp.ToolParam.L0.SIValue, 9);
            // Only the cross-section, tooling and summary pages stay enabled.
            Assert.Equal(new Dictionary<string, bool> {
                { "Typ próby", false }, { "Rodzaj przekroju próbki", true }, { "Oprzyrządowanie", true },
                { "Parametry próby", false }, { "Warunki zakończenia próby", false }, { "Podsumowanie", true } }, editable);
        }
    }
}
