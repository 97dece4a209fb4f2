/*
 * Builds documents the way the main window does and checks them through saving, loading, ASCII
 * export, statistics and the windows that show them. Sampled feeds a synthetic tension run sample
 * by sample and then as one block per table, Tested ends it with a PC stop, and Save and Load use
 * BinaryFormatter. Statistics tests collect documents in a DocumentStats, write it as XML and
 * reopen it, which reloads the listed tests from their files. The State and Tara tests set
 * connection, phase and machine state word in sequence and restore the static force coefficient
 * they change.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using RalneLio;
using Xunit;
using ZedGraph;

namespace RalneLioTests
{
    /// <summary>
    /// Documents, windows, State and Tara joined as MDIParent joins them.
    /// </summary>
    public class ProgramTests
    {
        static T Find<T>(Control c, string name) where T : Control
        {
            // Searches nested controls; an absent name throws IndexOutOfRangeException from the
            // empty result.
            return (T)c.Controls.Find(name, true)[0];
        }

        static string GridValue(Form f, string name)
        {
            // Matches the row by its ParamName text, and Single throws unless exactly one row has
            // that label.
            return (string)Find<DataGridView>(f, "treeGridView").Rows.Cast<DataGridViewRow>()
                .Single(r => (string)r.Cells["ParamName"].Value == name).Cells["ParamValue"].Value;
        }

        static string Flat(SpecialTree<Parameter> tree)
        {
            // Joins each node's ID and its Node's string form in hierarchical order, so two trees
            // compare equal only with the same nodes, values and order.
            return string.Join("|", tree.GetHierarchicalList().Select(n => n.ID + ":" + n.Node));
        }

        static int Word(params BitVector32.Section[] bits)
        {
            BitVector32 bv = new BitVector32(0);
            // Setting a section to 1 turns on its lowest bit, so each field listed adds one set
            // bit to the state word.
            foreach (BitVector32.Section b in bits) bv[b] = 1;
            return bv.Data;
        }

        /// <summary>
        /// A tension test under way, fed as MDIParent feeds it: StartTest, then per sample
        /// CalculatePerSample (MainTest) and one block of each table (ChangeTable*). Forces are
        /// scaled by k: rest, a rise to 5k kN at sample 159, then the break.
        /// </summary>
        static Document Sampled(double k, Document doc = null)
        {
            // A null doc gets a fresh Stretch document. A passed one keeps its own parameters,
            // which lets a test set them before sampling.
            if (doc == null)
            {
                doc = new Document();
                TestParams param = new TestParams();
                param.TypeTestParam.TypeOfTest = Tests.Stretch;
                param.TestGeneralParam.Validate();
                doc.UserTestParam = param;
            }
            TestParams tp = doc.UserTestParam;
            doc.StartTest();
            const int n = 163;
            double[] p = new double[n], f = new double[n], e = new double[n], s = new double[n], t = new double[n];
            for (int i = 0; i < n; i++)
            {
                // This is the same curve as in CalculateTests, since i - 59 equals i - Rise + 1.
                // Sample 60 is the first loaded one, and sample 159 holds 5k kN at 1.00 mm.
                p[i] = i < 60 ? 0 : 0.01 * (i - 59);
                f[i] = k * (i < 160 ? 0.05 * Math.Max(0, i - 59) : new[] { 2.0, 0.2, 0.1 }[i - 160]);
                // Strain and stress come from the document's own coefficients, so those tables
                // match position and force for whatever cross-section is set.
                e[i] = p[i] * tp.CoeffExtens;
                s[i] = f[i] * tp.CoeffStress;
                // Time starts one period after zero, so sample 0 is at 1/FAQUS.
                t[i] = (i + 1) / CommandDef.FAQUS;
                // Every sample goes through the per-sample calculation first; after the loop each
                // table receives all 163 values as one block.
                doc.CalculateParam.CalculatePerSample(i, p[i], f[i]);
            }
            doc.AddTablePosition(p, n);
            doc.AddTableForce(f, n);
            doc.AddTableExtens(e, n);
            doc.AddTableStress(s, n);
            doc.AddTableTime(t, n);
            return doc;
        }

        /// <summary>
        /// A finished test, ended with a PC stop as State ends it.
        /// </summary>
        static Document Tested(double k)
        {
            Document doc = Sampled(k);
            // StopReasons.PC is the reason the grid later shows for these tests.
            doc.EndTest(StopReasons.PC);
            return doc;
        }

        // as MDIParent.Save
        static void Save(Document doc, string path)
        {
            using (Stream file = File.Create(path))
                new BinaryFormatter().Serialize(file, doc);
            doc.FilePath = path;
        }

        // as ChildStats.AddFile reads a test
        static Document Load(string path)
        {
            using (Stream file = File.OpenRead(path))
            {
                // The binder is what makes a file holding another type fail with
                // SerializationException, as the first test checks.
                Document doc = (Document)new BinaryFormatter { Binder = new DocumentBinder() }.Deserialize(file);
                doc.FilePath = path;
                return doc;
            }
        }

        static string TempDir()
        {
            // A GUID name keeps repeated or parallel runs apart, and each test deletes the whole
            // folder in finally.
            string dir = Path.Combine(Path.GetTempPath(), "ralnelio-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void SavedTestOpensWithTablesParametersAndResults()
        {
            string dir = TempDir();
            try
            {
                Document doc = Tested(1);
                // A non-ASCII file name checks that the path survives saving and loading.
                string path = Path.Combine(dir, "próba.ttest");
                Save(doc, path);

                using (Child child = new Child()) // as MDIParent.OpenFile
                {
                    child.Document = Load(path);
                    // UserDocument is read back from the window, not taken from what Load
                    // returned.
                    Document opened = child.UserDocument;
                    Assert.Equal(path, opened.FilePath);
                    Assert.Equal(doc.TableTime, opened.TableTime);
                    Assert.Equal(doc.TablePosition, opened.TablePosition);
                    Assert.Equal(doc.TableForce, opened.TableForce);
                    Assert.Equal(doc.TableExtens, opened.TableExtens); // rebuilt by Init
                    Assert.Equal(doc.TableStress, opened.TableStress);

                    SpecialTree<Parameter> before = new SpecialTree<Parameter>(), after = new SpecialTree<Parameter>();
                    doc.UserTestParam.FillParamTree(before);
                    opened.UserTestParam.FillParamTree(after);
                    Assert.Equal(Tests.Stretch, opened.UserTestParam.TypeTestParam.TypeOfTest);
                    // Parameter trees are compared as flattened strings, so IDs, order and shown
                    // values must all come through the file.
                    Assert.Equal(Flat(before), Flat(after));

                    Assert.NotNull(opened.CalculateParam.Parameters["Main_MaxForce"]);
                    // The result trees must also match node for node after loading.
                    Assert.Equal(Flat(doc.CalculateParam.Parameters), Flat(opened.CalculateParam.Parameters));
                }

                // a file holding any other type is refused before that type is built
                using (Stream file = File.Create(path))
                    new BinaryFormatter().Serialize(file, new System.Collections.Hashtable());
                // Load must throw before any cast to Document.
                Assert.Throws<System.Runtime.Serialization.SerializationException>(() => Load(path));
            }
            finally
            {
                // Removes the saved file with its folder even when an assertion fails.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void AsciiExportWritesTimePositionForceWithListSeparator()
        {
            CultureInfo old = Thread.CurrentThread.CurrentCulture;
            // pl-PL uses a decimal comma and ';' as list separator, which the expected lines rely
            // on. The old culture is restored in finally.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pl-PL");
            try
            {
                Document doc = new Document();
                doc.StartTest();
                doc.AddTablePosition(new[] { 0.5, 1.25 }, 2);
                doc.AddTableForce(new[] { 0.1, 2.5 }, 2);
                // Time is added last but comes first in each line: the columns are time, position,
                // force.
                doc.AddTableTime(new[] { 0.002, 0.004 }, 2);

                MemoryStream memory = new MemoryStream();
                using (StreamWriter writer = new StreamWriter(memory, System.Text.Encoding.UTF8)) // as MDIParent
                {
                    doc.ExportToAscii(writer);
                    // The UTF-8 writer puts a byte-order mark at the start, which decodes as
                    // U+FEFF and is removed before comparing.
                    string text = System.Text.Encoding.UTF8.GetString(memory.ToArray()).TrimStart('\uFEFF');
                    // Each line ends with NewLine, so the split leaves an empty last element.
                    Assert.Equal(new[] { "0,002;0,5;0,1", "0,004;1,25;2,5", "" }, text.Split(new[] { writer.NewLine }, StringSplitOptions.None));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        [Fact]
        public void StatisticsSavedAndOpenedListTestsAndFindGrossError()
        {
            string dir = TempDir();
            try
            {
                string[] paths = new[] { "a", "b", "c" }.Select(x => Path.Combine(dir, x + ".ttest")).ToArray();
                double[] scale = { 1, 1.02, 3 }; // c: 15 kN against 5 and 5.1 kN
                string statPath = Path.Combine(dir, "seria.tstat");
                XmlSerializer xml = new XmlSerializer(typeof(DocumentStats));
                using (ChildStats stats = new ChildStats())
                {
                    for (int i = 0; i < 3; i++)
                    {
                        // Each test is saved and loaded back before it is listed, so the
                        // statistics hold documents with file paths, as opening from disk gives
                        // them.
                        Save(Tested(scale[i]), paths[i]);
                        stats.UserDocument.AddToDocumentList(Load(paths[i]));
                    }
                    stats.UserDocument.FillListForSerialization(); // as MDIParent.SaveStats
                    // The reopened statistics reload the tests from their .ttest files, so those
                    // files must still exist then; the folder is removed only in finally.
                    using (Stream file = File.Create(statPath))
                        xml.Serialize(file, stats.UserDocument);
                }

                using (ChildStats opened = new ChildStats()) // as MDIParent.OpenStats
                {
                    using (Stream file = File.OpenRead(statPath))
                        opened.Document = (DocumentStats)xml.Deserialize(file);
                    opened.UserDocument.FilePath = statPath;
                    // Reloads each listed test. Both Files and the DocumentList keys must keep the
                    // order in which the tests were added.
                    opened.AddFileAfterDeserialize();

                    Assert.Equal(paths, opened.UserDocument.Files.ToArray());
                    Assert.Equal(paths, opened.UserDocument.DocumentList.Keys.ToArray());
                    SpecialTreeNode<Parameter> errors = opened.UserDocument.CalculateParam.Parameters["Main_MaxForce_Error"];
                    Assert.NotNull(errors);
                    // Only c at 15 kN stands out against 5 and 5.1 kN, so the error node has
                    // exactly one child, named by the bare file name.
                    Parameter error = errors.ListNode.Single().Node;
                    Assert.Equal("c.ttest", error.Name);
                    Assert.Equal(string.Format("{0:F3} [kN]", 15.0), error.Value);
                }
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void NewChildShowsParametersInTreeAndResultsInGrid()
        {
            Document doc = Tested(1);
            using (Child child = new Child(doc)) // as MDIParent.ShowNewForm
            {
                // Tree nodes are keyed by parameter ID, so these lookups fail if an ID changes.
                TreeNode parameters = Find<TreeView>(child, "treeViewTest").Nodes["TestParam"];
                Assert.Equal("Rozciąganie", parameters.Nodes["TypeTestParam"].Nodes["TypeTestParam_TypeOfTest"].Text);
                // The default cross-section is 100 mm², 10 × 10 mm as in CalculateTests.
                Assert.EndsWith(string.Format("{0:0.00} [mm²]", 100.0), parameters.Nodes["CrossSectionParam"].Nodes["CrossSectionParam_CrossSectionField"].Text);
                // Grid rows are found by their shown labels, so these strings must match exactly,
                // including the trailing space of the stop-reason label.
                Assert.Equal(string.Format("{0:0.000} [kN]", 5.0), GridValue(child, "Maksymalna siła Fmax ="));
                Assert.Equal("PC", GridValue(child, "Przyczyna zakończenia "));
            }
        }

        [Fact]
        public void ChangesAfterTheTestAddTheirRowsToTheWindow()
        {
            Document doc = new Document();
            TestParams param = new TestParams();
            param.TypeTestParam.TypeOfTest = Tests.Stretch;
            param.TestGeneralParam.Validate();
            // Starting as Round lets the later switch to Rectangle show whether its extra
            // dimension B reaches the window that is already open.
            param.CrossSectionParam.TypeCrossSection = CrossSections.Round;
            param.TestGeneralParam.FE2.SetUserValue(8, "kN"); // never reached, so no Young modulus
            doc.UserTestParam = param;
            Sampled(1, doc);
            doc.EndTest(StopReasons.PC);
            using (Child child = new Child(doc))
            {
                param.CrossSectionParam.TypeCrossSection = CrossSections.Rectangle; // as the wizard after the test
                // The window already exists, so the new rows can only arrive through the
                // document's refresh.
                doc.RefreshParamsAndRezult();
                Assert.NotNull(Find<TreeView>(child, "treeViewTest").Nodes["TestParam"].Nodes["CrossSectionParam"].Nodes["CrossSectionParam_B"]);

                doc.ChangeYoungBracket(false, 150, 1, "kN"); // "Moduł Younga - koniec przedziału" on the chart
                // The secant row must exist after the bracket change and end in GPa; GridValue
                // throws if it is missing.
                Assert.EndsWith("[GPa]", GridValue(child, "Metoda siecznej E ="));
            }
        }

        [Fact]
        public void ClearedWindowDrawsOnlyTheNextTest()
        {
            Document doc = Tested(1);
            using (Child child = new Child(doc))
            {
                doc.Clear(); // Wyczyść dane
                // The second run doubles every force, so any point left over from the first run
                // would break the equality below.
                Sampled(2, doc);
                CurveItem curve = Find<ZedGraphControl>(child, "zedGraphControl").GraphPane.CurveList[0];
                // Compares the Y values of the first curve with the whole force table, with the
                // same count and order.
                Assert.Equal(doc.TableForce, Enumerable.Range(0, curve.Points.Count).Select(i => curve.Points[i].Y));
            }
        }

        [Fact]
        public void StatisticsListRealTimeOfEachTest()
        {
            Document a = Tested(1), b = Tested(1.5);
            // RealTime times dTime gives the duration in seconds that the statistics average.
            double tra = a.CharacteristicPoint.RealTime * a.CalculateParam.dTime, trb = b.CharacteristicPoint.RealTime * b.CalculateParam.dTime;
            Assert.NotEqual(a.CharacteristicPoint.Time, a.CharacteristicPoint.RealTime); // T counts the rest before the load
            a.FilePath = "a.ttest";
            b.FilePath = "b.ttest";
            using (ChildStats child = new ChildStats())
            {
                child.UserDocument.AddToDocumentList(a);
                child.UserDocument.AddToDocumentList(b);
                // The grid shows the mean of both durations before the ± spread.
                Assert.StartsWith(string.Format("{0:F3} ± ", (tra + trb) / 2), GridValue(child, "Czas trwania właściwego testu Tr ="));
            }
        }

        [Fact]
        public void StatisticsListChangesUpdateOpenWindow()
        {
            using (ChildStats child = new ChildStats()) // as MDIParent's new statistics
            {
                // The window exists before any document is added, so every check below is on a
                // window that is already open.
                DocumentStats stats = child.UserDocument;
                Document a = Tested(1), b = Tested(1.02);
                a.FilePath = "a.ttest";
                b.FilePath = "b.ttest";
                stats.AddToDocumentList(a);
                stats.AddToDocumentList(b);
                TreeNodeCollection listed = Find<TreeView>(child, "treeViewTestStats").Nodes["TestStats"].Nodes;
                Assert.Equal(new[] { "a.ttest", "b.ttest" }, listed.Cast<TreeNode>().Select(n => n.Name));
                // The mean of 5 and 5.1 kN is 5.05.
                Assert.StartsWith(string.Format("{0:F3} ± ", 5.05), GridValue(child, "Maksymalna siła Fmax ="));

                stats.DeleteFromDocumentList("a.ttest");
                Assert.Equal(new[] { "b.ttest" }, listed.Cast<TreeNode>().Select(n => n.Name));
                // With one test left, the mean is its own 5.1 kN and the spread is 0.000.
                Assert.Equal(string.Format("{0:F3} ± {1:F3} [kN]", 5.1, 0.0), GridValue(child, "Maksymalna siła Fmax ="));
                // Removing a test marks the statistics as unsaved.
                Assert.False(stats.IsSaved);
            }
        }

        [Fact]
        public void StateEndsOwnerTestOnPcStopAndOnLostConnection()
        {
            using (State state = new State())
            {
                state.ConnState = ConnectionStates.CONNECTED;
                Document stopped = Sampled(1);
                // A document that is sampled but not ended is still testing when it becomes the
                // owner.
                state.OwnerDocument = stopped;
                Assert.True(stopped.IsTesting);
                state.FaseTest = TestFases.TEST;
                // The PC-stop and not-OK bits are already in the state word when the phase returns
                // to NONE on the next line.
                state.TMSState = Word(BitFieldTMSState.bfPCStop, BitFieldTMSState.bfTestNOK);
                state.FaseTest = TestFases.NONE;
                // Ending the test releases the document from State.
                Assert.Null(state.OwnerDocument);
                Assert.False(stopped.IsTesting);
                Assert.Equal(StopReasons.PC, stopped.CharacteristicPoint.StopReason);

                Document lost = Sampled(1);
                state.OwnerDocument = lost;
                state.FaseTest = TestFases.TEST;
                // The servo is still working, so the test is running when the connection drops.
                state.TMSState = Word(BitFieldTMSState.bfServoWork);
                // Losing the connection mid-test ends it with COMERROR, with no stop bit or phase
                // change.
                state.ConnState = ConnectionStates.DISCONNECTED;
                Assert.Null(state.OwnerDocument);
                Assert.Equal(StopReasons.COMERROR, lost.CharacteristicPoint.StopReason);
            }
        }

        [Fact]
        public void TaraOffsetZeroesMeasuredForce()
        {
            // A reserved name that never resolves: MDIParent's communication loop keeps failing
            // to connect and leaves the window, its State and the sensor coefficients alone (on
            // 127.0.0.1 a running machine stand-in would answer). Left set: the loop outlives the
            // window and would otherwise fall back to the machine's address.
            Environment.SetEnvironmentVariable("TMS_ADDRESS", "tms.invalid");
            // B is saved so finally can restore it; A and P are read only for the force formula.
            CommandDef.ForceSensor fs = CommandDef.ForceSensor.FS10kN;
            int oldB = CommandDef.GetForce_B(fs);
            double a = CommandDef.GetForce_A(fs), p = CommandDef.GetForce_Prec(fs);
            try
            {
                using (MDIParent parent = new MDIParent())
                {
                    VirtualDocument vd = new VirtualDocument(); // as MDIParent.Tara_ToolsMenu_Click
                    vd.Parent = parent;
                    vd.UserTestParam.ForceSensor = fs;
                    vd.TaraDlg = new Tara(vd);
                    parent.stateForm.OwnerDocument = vd;
                    Tara tara = vd.TaraDlg;
                    tara.Show(); // Shown starts the measurement
                    // Lets the Shown handler run before anything is fed.
                    Application.DoEvents();

                    // The machine reports (adc + B)·A / P / 1000 kN; with adc = 50 the force is
                    // zero when B' = -50.
                    const int adc = 50;
                    // This is the force the machine would report for 50 counts with the old
                    // offset.
                    double force = (adc + oldB) * a / p / 1000;
                    parent.stateForm.FaseTest = TestFases.TEST;
                    // Only the first two values count, and the third is left over.
                    parent.stateForm.OwnerDocument.AddTableForce(new[] { force, force, 0 }, 2); // partly filled block
                    // Tara is clicked before the PC stop, and the offset is checked only after the
                    // stop ends the measurement.
                    Find<Button>(tara, "taraButton").PerformClick();
                    parent.stateForm.TMSState = Word(BitFieldTMSState.bfPCStop, BitFieldTMSState.bfTestNOK);
                    parent.stateForm.FaseTest = TestFases.NONE; // ends with PC: DoingTara

                    // B' = -adc cancels the 50 counts, so the measured force becomes zero.
                    Assert.Equal(-adc, CommandDef.GetForce_B(fs));
                    Assert.Same(vd, parent.stateForm.OwnerDocument); // measuring again
                    // The commands queued for the machine are: measuring started, stopped for the
                    // tara, then started again.
                    Assert.Equal(new[] { SendCommand.SubOrderTMS.MEASUREMODE, SendCommand.SubOrderTMS.STOP, SendCommand.SubOrderTMS.MEASUREMODE },
                        parent.SendCommandQueue.Select(c => c.OrderTMS).ToArray());
                    // The tara request is cleared once it has been applied.
                    Assert.False(tara.DoTara);

                    tara.Close(); // not accepted: the old offset comes back
                    Assert.Equal(oldB, CommandDef.GetForce_B(fs));
                }
            }
            finally
            {
                // Restores B even if an assertion fails, because the static coefficient is shared
                // with other tests.
                CommandDef.SetForce_B(fs, oldB);
            }
        }
    }
}
