/*
 * Shows a set of test result files as overlaid curves on a ZedGraph chart, beside a tree of loaded
 * files with their parameters and a grid of values calculated across all files. Files arrive
 * through the add button, drag and drop or AddFileAfterDeserialize, are deserialized in AddFile
 * and handed to the DocumentStats returned by UserDocument, while AddDocument and DeleteDocument
 * rebuild the file tree and the grid. ChangeData rebuilds every curve from the current AxisX and
 * AxisY, which decide which table of each document feeds X and which feeds Y. The AxisX and AxisY
 * setters push the axis title and unit power into the graph pane, and the context menu switches
 * units or chart types by reassigning them and redrawing. CreateChild must run before the other
 * members, because it builds the controls and sets the first axes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using ZedGraph;
using AdvancedDataGridView;

namespace RalneLio
{
    public partial class ChildStats : MDIChild
    {
        /// <summary>
        /// Curves built by the last ChangeData call, keyed by document file path. The dictionary is
        /// cleared and refilled there, and the tree selection handler reads it to highlight the
        /// matching curve. Dictionary.Add throws on a repeated key, so every document in the list
        /// needs a distinct FilePath when the chart is built.
        /// </summary>
        private Dictionary<String, ChartStats> _chartsList = new Dictionary<String, ChartStats>();

        // Osie na wykresie
        private AxisProperties axpTime = new AxisProperties("Czas t", AxisType.Ax_t, "t");
        /// <summary>
        /// Each quantity has one AxisProperties instance that every chart type shares. A unit
        /// picked for force therefore stays picked after switching from F(t) to F(Δl) and back.
        /// </summary>
        private AxisProperties axpForce = new AxisProperties("Siła F", AxisType.Ax_F, "F");
        private AxisProperties axpPosition = new AxisProperties("Przemieszczenie Δl", AxisType.Ax_L, "Δl");
        private AxisProperties axpExtense = new AxisProperties("Odkształcenie ε", AxisType.Ax_E, "ε");
        private AxisProperties axpStress = new AxisProperties("Naprężenie σ", AxisType.Ax_S, "σ");

        // Konstruktor
        #region Konstruktor
        public ChildStats()
        {
        }

        /// <summary>
        /// Passes the document to the base MDIChild. The controls themselves are built later, in
        /// CreateChild.
        /// </summary>
        public ChildStats(MDIDocument doc)
            : base(doc)
        {
        }

        #endregion
        // Konstruktor

        // Tworzenie nowego dokumentu
        #region Dokument
        public override void CreateDocument()
        {

            // Starts an empty DocumentStats and registers it with the base class, which is where
            // UserDocument later reads it from.
            RegisterDocument(new DocumentStats());
        }

        /// <summary>
        /// The curves are rebuilt from UserDocument, not from doc, while the tree is filled from
        /// doc, so doc is expected to be the registered document. AxisX and AxisY must already be
        /// set by CreateChild, because ChangeData reads their TypeOfAxis. The cast uses as, so a
        /// doc of any other type leaves docStats null and the loop throws.
        /// </summary>
        public override void SetDocument(MDIDocument doc)
        {
            ChangeData();
            DocumentStats docStats = doc as DocumentStats;
            foreach (KeyValuePair<String, Document> item in docStats.DocumentList)
                AddDocument(item.Value);
        }

        #endregion
        // Tworzenie nowego dokumentu

        // Tworzenie okna
        #region MdiChild
        public override void CreateChild()
        {
            // InitializeComponent has to run first, because CreateGraph and the axis setters below
            // all use zedGraphControl.
            InitializeComponent();
            CreateGraph();

            // Zdefiniowanie typów osi, nazw tytułów i rodzaju jednostek oraz jednostek domyślnych
            axpTime.AddUnit("s", 0);
            axpTime.SetUnit("s");
            // The power given with each unit later becomes Scale.Mag, and ZedGraph shows a value
            // divided by ten to that power. A raw 2.5 therefore reads 2.5 with kN (0) and 2500
            // with N (-3).
            axpForce.AddUnit("N", -3);
            axpForce.AddUnit("kN", 0);
            axpForce.SetUnit("kN");
            // Displacement spans three powers. A raw 12 reads 12000 in um (-3), 12 in mm (0) and
            // 1.2 in cm (1).
            axpPosition.AddUnit("um", -3);
            axpPosition.AddUnit("mm", 0);
            axpPosition.AddUnit("cm", 1);
            axpPosition.SetUnit("mm");
            // Strain is plotted as a plain ratio by default. Choosing % (-2) turns a raw 0.05 into
            // 5.
            axpExtense.AddUnit("/", 0);
            axpExtense.AddUnit("%", -2);
            axpExtense.SetUnit("/");
            // With kPa as the zero power, MPa (3) shows a raw 4500 as 4.5 and Pa (-3) shows it as
            // 4500000.
            axpStress.AddUnit("Pa", -3);
            axpStress.AddUnit("kPa", 0);
            axpStress.AddUnit("MPa", 3);
            axpStress.SetUnit("kPa");

            // Wprowadzenie osi inicjalnych
            AxisX = axpTime;
            // Assigning through the setters rather than the fields is what writes the axis titles
            // and powers into the pane. The starting chart is displacement over time.
            AxisY = axpPosition;
        }

        #endregion
        // Tworzenie okna

        // Inicjalizacja wykresu
        #region Wykres

        private void CreateGraph()
        {
            GraphPane pane = zedGraphControl.GraphPane;

            // Selection.Line.Width is the ZedGraph line width for curves marked IsSelected.
            // treeViewTestStats_AfterSelect relies on it to make the chosen file's curve stand
            // out.
            Selection.Line.Width = 3;

            zedGraphControl.IsShowCopyMessage = false;
            // With this handler, Scale.Mag is reapplied from the selected units after every
            // AxisChange.
            zedGraphControl.GraphPane.AxisChangeEvent += new GraphPane.AxisChangeEventHandler(GraphPane_AxisChangeEvent);
            // Supplies the tooltip text shown when point values are switched on, for example
            // through the translated "show_val" menu entry.
            zedGraphControl.PointValueEvent += new ZedGraphControl.PointValueHandler(zedGraphControl_PointValueEvent);

            // The legend is hidden because every curve is added with an empty label.
            pane.Legend.IsVisible = false;

            pane.XAxis.MajorGrid.IsVisible = true;
            pane.XAxis.Scale.FormatAuto = true;
            pane.YAxis.Scale.FontSpec.FontColor = Color.Red;
            pane.YAxis.Title.FontSpec.FontColor = Color.Red;
            // MagAuto is off and IsOmitMag is on for both axes. ZedGraph therefore neither picks
            // its own power of ten nor appends one to the title, so the magnitude comes only from
            // the selected unit and the title from AxisProperties is shown unchanged.
            pane.XAxis.Scale.MagAuto = false;
            pane.XAxis.Title.IsOmitMag = true;
            pane.XAxis.Scale.IsUseTenPower = false;
            pane.YAxis.MajorTic.IsOpposite = false;
            pane.YAxis.MinorTic.IsOpposite = false;
            pane.YAxis.MajorGrid.IsZeroLine = false;
            // Y scale labels are drawn inside the chart area.
            pane.YAxis.Scale.Align = AlignP.Inside;
            pane.YAxis.Scale.FormatAuto = true;
            pane.YAxis.Scale.MagAuto = false;
            pane.YAxis.Title.IsOmitMag = true;
            pane.YAxis.Scale.IsUseTenPower = false;
            // Gradient background at 45 degrees from white to light yellow.
            pane.Chart.Fill = new Fill(Color.White, Color.LightGoldenrodYellow, 45F);

            // Обновляем данные об осях.
            zedGraphControl.AxisChange();
        }

        /// <summary>
        /// Display customized tooltips when the mouse hovers over a point
        /// </summary>


        private string zedGraphControl_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            // Получим точку, над которой находится курсор
            PointPair pt = curve[iPt];

            // Сформируем строку, которая будет отображаться в всплывающей подсказке
            // В примере эта строка содержит значения координат Х и У этой точки
            return AxisX.FormatValue(pt.X) + ", " + AxisY.FormatValue(pt.Y);
        }

        /// <summary>
        /// Runs after each AxisChange and writes the current units' powers back into Scale.Mag, so
        /// a recalculation of the axes never leaves any other magnitude. The null checks cover
        /// calls made before CreateChild assigns the first axes, such as the AxisChange at the end
        /// of CreateGraph.
        /// </summary>
        void GraphPane_AxisChangeEvent(GraphPane pane)
        {
            // Определяем какая степень скалирования должна быть
            if(AxisX != null)
                zedGraphControl.GraphPane.XAxis.Scale.Mag = AxisX.Power;
            if (AxisY != null)
                zedGraphControl.GraphPane.YAxis.Scale.Mag = AxisY.Power;
        }

        #endregion
        // Инициализация графика

        public void ChangeChartType(AxisType axX, AxisType axY)
        {
            // Maps each AxisType to its shared instance. An unknown X falls back to time and an
            // unknown Y to displacement, which gives the Δl(t) chart. This only swaps the axes, so
            // a caller must call ChangeData afterwards to redraw the curves.
            switch (axX)
            {
                case AxisType.Ax_t:
                    AxisX = axpTime;
                    break;
                case AxisType.Ax_F: AxisX = axpForce;
                    break;
                case AxisType.Ax_L: AxisX = axpPosition;
                    break;
                case AxisType.Ax_S: AxisX = axpStress;
                    break;
                case AxisType.Ax_E: AxisX = axpExtense;
                    break;
                default:
                    AxisX = axpTime;
                    break;
            }

            switch (axY)
            {
                case AxisType.Ax_t:
                    AxisY = axpTime;
                    break;
                case AxisType.Ax_F:
                    AxisY = axpForce;
                    break;
                case AxisType.Ax_L:
                    AxisY = axpPosition;
                    break;
                case AxisType.Ax_S:
                    AxisY = axpStress;
                    break;
                case AxisType.Ax_E:
                    AxisY = axpExtense;
                    break;
                default:
                    AxisY = axpPosition;
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the chart from scratch. It removes all curves and then adds one curve per
        /// document, using the tables that match the current axis types. Colours come from a
        /// ColorSymbolRotator, so consecutive files get different colours. The final AxisChange and
        /// Invalidate fit the scales to the new data and repaint the control.
        /// </summary>
        public void ChangeData()
        {
            GraphPane pane = zedGraphControl.GraphPane;

            // Удаляем составляющие графика
            pane.CurveList.Clear();
            _chartsList.Clear();

            // contChart counts the curves added so far, and OriginX holds a step taken from the
            // first curve's X range.
            int contChart = 0;
            double OriginX = 0;

            // Цветовая схема
            ColorSymbolRotator rotator = new ColorSymbolRotator();

            foreach (KeyValuePair<String, Document> item in UserDocument.DocumentList)
            {
                Document doc = item.Value;

                // Получаем массивы - оси X и Y для одного графика
                List<double> Tables_x;
                List<double> Tables_y;

                // Same fallbacks as ChangeChartType: time for X, and displacement for Y at the
                // next switch.
                switch (AxisX.TypeOfAxis)
                {
                    case AxisType.Ax_t: Tables_x = doc.TableTime;
                        break;
                    case AxisType.Ax_F: Tables_x = doc.TableForce;
                        break;
                    case AxisType.Ax_L: Tables_x = doc.TablePosition;
                        break;
                    case AxisType.Ax_S: Tables_x = doc.TableStress;
                        break;
                    case AxisType.Ax_E: Tables_x = doc.TableExtens;
                        break;
                    default: Tables_x = doc.TableTime;
                        break;
                }

                switch (AxisY.TypeOfAxis)
                {
                    case AxisType.Ax_t: Tables_y = doc.TableTime;
                        break;
                    case AxisType.Ax_F: Tables_y = doc.TableForce;
                        break;
                    case AxisType.Ax_L: Tables_y = doc.TablePosition;
                        break;
                    case AxisType.Ax_S: Tables_y = doc.TableStress;
                        break;
                    case AxisType.Ax_E: Tables_y = doc.TableExtens;
                        break;
                    default: Tables_y = doc.TablePosition;
                        break;
                }

                // Формируем один график
                ChartStats chart = new ChartStats();
                // Pairs the two tables element by element into the curve's points.
                chart.PPList = new PointPairList(Tables_x.ToArray(), Tables_y.ToArray());

                chart.LineColor = rotator.NextColor;

                chart.LineItem = pane.AddCurve("", chart.PPList, chart.LineColor, SymbolType.None); // last parameteris SymbolType, And we can have some chartes with same type

                // IsOptimizedDraw lets ZedGraph thin out points that land on the same pixel, which
                // keeps long recordings quick to redraw.
                chart.LineItem.Line.IsOptimizedDraw = true;
                chart.LineItem.IsSelectable = true;

                // For the first curve, the axes are recalculated while only that curve is present,
                // so its X span alone sets the step. A first curve spanning 0 to 50 gives OriginX
                // = 5. The first chart's OriginX is not assigned here, the second gets 5, the
                // third 10, and so on.
                if (contChart == 0)
                {
                    zedGraphControl.AxisChange();
                    OriginX = chart.LineItem.GetXAxis(pane).Scale.Max - chart.LineItem.GetXAxis(pane).Scale.Min;
                    OriginX = OriginX / 10 ;
                }
                else
                {
                    chart.OriginX = OriginX*contChart;
                }
                contChart++;

                // Keyed by the same FilePath that names the document's tree node, so a tree
                // selection can find its curve.
                _chartsList.Add(doc.FilePath, chart);
            }

            // Обновляем данные об осях.
            zedGraphControl.AxisChange();

            // Обновляем график
            zedGraphControl.Invalidate();
        }

        // Удаление всякого
        #region Clear Data

        /// <summary>
        /// Функция предназначена для очистки всяких данных
        /// </summary>
        void ClearData()
        {
        }

        #endregion

        /// <summary>
        /// Renders the graph pane off screen at 1978 by 1092 pixels and 300 dpi, regardless of the
        /// control's size on screen. The image is encoded as PNG and returned as a Base64 string
        /// for a report.
        /// </summary>
        public string RenderChartImageForReport()
        {
            // Получим графический образ графика
            int width = 1978, height = 1092;
            int dpi = 300;
            Bitmap Image = zedGraphControl.GraphPane.GetImage(width, height, dpi, false);

            // Бинарный образ графика
            byte[] ByteImage;

            // Кодируем его в Base64  
            using (MemoryStream ms = new MemoryStream())
            {
                // Save leaves the stream position at the end, so the stream is rewound before the
                // whole length is read back into the array.
                Image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ByteImage = new byte[ms.Length];
                ms.Seek(0, SeekOrigin.Begin);
                ms.Read(ByteImage, 0, (int) ms.Length);
            }
            // The bitmap is disposed once its bytes are copied, releasing its GDI+ resources.
            Image.Dispose();

            return Convert.ToBase64String(ByteImage);
        }

        #region Menu

        /// <summary>
        /// ZedGraph calls this with its standard menu already built. The handler either replaces
        /// that menu with a unit list for an axis or adapts it for the chart. FindNearestObject
        /// needs a Graphics for measuring, which is taken from the form and disposed by the using.
        /// </summary>
        private void zedGraphControl_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt,
            ZedGraphControl.ContextMenuObjectState objState)
        {
            GraphPane pane = zedGraphControl.GraphPane;

            object nearestObject;
            int index;
            bool found;
            using (Graphics g = this.CreateGraphics())
                found = pane.FindNearestObject(mousePt, g, out nearestObject, out index);
            if (found)
            {
                // Matching uses the runtime type name, so only the XAxis and YAxis classes open
                // the unit menu. A click near the Y2 axis, a curve or empty space gets the chart
                // menu.
                if (nearestObject.GetType().Name == "XAxis")
                {
                    MenuAxisChart(menuStrip, AxisX);
                }
                else if (nearestObject.GetType().Name == "YAxis")
                {
                    MenuAxisChart(menuStrip, AxisY);
                }
                else
                {
                    MenuChart(menuStrip);
                }
            }
            else
            {
                MenuChart(menuStrip);
            }
        }

        /// <summary>
        /// Replaces the whole menu with one entry per unit of axp. The current unit's entry is
        /// checked, and each entry's Tag carries the unit name for the click handler.
        /// </summary>
        private void MenuAxisChart(ContextMenuStrip menuStrip, AxisProperties axp)
        {
            menuStrip.Items.Clear();

            // Формируем единицы измерения оси
            ToolStripMenuItem menuItem;
            foreach (Unit item in axp.Units)
            {
                menuItem = new ToolStripMenuItem();
                menuItem.Text = item.Name;
                // The handler is chosen by comparing axp with AxisX by reference. If one instance
                // sat on both axes, its clicks would go to the X handler.
                if (axp == AxisX)
                    menuItem.Click += Click_UnitX;
                else
                    menuItem.Click += Click_UnitY;
                menuItem.Tag = item.Name;
                menuItem.Checked = axp.UnitName == item.Name;
                menuStrip.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// Removes the page setup, print and save-as entries by their item names and translates the
        /// remaining standard entries by their Tag. It then appends the chart type submenu and the
        /// data panel toggle.
        /// </summary>
        private void MenuChart(ContextMenuStrip menuStrip)
        {
            menuStrip.Items.Remove(menuStrip.Items["page_setup"]);
            menuStrip.Items.Remove(menuStrip.Items["print"]);
            menuStrip.Items.Remove(menuStrip.Items["save_as"]);

            // Entries whose Tag matches none of the cases keep their original text.
            foreach (ToolStripMenuItem item in menuStrip.Items)
            {
                if ((string) item.Tag == "copy")
                {
                    item.Text = "Kopiuj wykres";
                }
                else if ((string) item.Tag == "page_setup")
                {
                    continue;
                }
                else if ((string) item.Tag == "print")
                {
                    continue;
                }
                else if ((string) item.Tag == "save_as")
                {
                    continue;
                }
                else if ((string) item.Tag == "set_default")
                {
                    item.Text = "Ustaw domyślną skalę";
                }
                else if ((string) item.Tag == "show_val")
                {
                    item.Text = "Pokaż wartości";
                }
                else if ((string) item.Tag == "undo_all")
                {
                    item.Text = "Cofnij wszystkie skalowania";
                }
                else if ((string) item.Tag == "unzoom")
                {
                    item.Text = "Cofnij skalowanie";
                }
            }

            // Разделительный элемент
            ToolStripSeparator menulastItem = new ToolStripSeparator();
            menuStrip.Items.Add(menulastItem);

            // Типы графиков
            ToolStripMenuItem menuItem = new ToolStripMenuItem();
            menuItem.Text = "Typ wykresu";

            ToolStripMenuItem itemL_t= new ToolStripMenuItem();
            itemL_t.Text = "Przemieszczenie od czasu Δl(t)";
            itemL_t.Click += ChartType_L_t;
            // Each chart type entry is checked only when both current axis types match its pair,
            // so at most one entry is checked.
            if (AxisX.TypeOfAxis == AxisType.Ax_t && AxisY.TypeOfAxis == AxisType.Ax_L)
                itemL_t.Checked = true;
            else
                itemL_t.Checked = false;
            // Кидаем его в слот
            menuItem.DropDownItems.Add(itemL_t);

            ToolStripMenuItem itemF_t = new ToolStripMenuItem();
            itemF_t.Text = "Siła od czasu F(t)";
            itemF_t.Click += ChartType_F_t;
            if (AxisX.TypeOfAxis == AxisType.Ax_t && AxisY.TypeOfAxis == AxisType.Ax_F)
                itemF_t.Checked = true;
            else
                itemF_t.Checked = false;

            menuItem.DropDownItems.Add(itemF_t);

            // Only the first loaded document's test type is consulted. With no files loaded, or
            // with Tests.SetL0, the submenu offers only Δl(t) and F(t). Otherwise strain, stress
            // and the cross plots are added.
            if (UserDocument.DocumentList.Count > 0)
            {
                if (UserDocument.GetDocument(0).UserTestParam.TypeTestParam.TypeOfTest != Tests.SetL0)
                {
                    ToolStripMenuItem itemE_t = new ToolStripMenuItem();
                    itemE_t.Text = "Odkształcenie od czasu ε(t)";
                    itemE_t.Click += ChartType_E_t;
                    if (AxisX.TypeOfAxis == AxisType.Ax_t && AxisY.TypeOfAxis == AxisType.Ax_E)
                        itemE_t.Checked = true;
                    else
                        itemE_t.Checked = false;
                    menuItem.DropDownItems.Add(itemE_t);

                    ToolStripMenuItem itemS_t = new ToolStripMenuItem();
                    itemS_t.Text = "Naprężenie od czasu σ(t)";
                    itemS_t.Click += ChartType_S_t;
                    if (AxisX.TypeOfAxis == AxisType.Ax_t && AxisY.TypeOfAxis == AxisType.Ax_S)
                        itemS_t.Checked = true;
                    else
                        itemS_t.Checked = false;
                    menuItem.DropDownItems.Add(itemS_t);

                    ToolStripSeparator timeSeparator = new ToolStripSeparator();
                    menuItem.DropDownItems.Add(timeSeparator);

                    ToolStripMenuItem itemF_L = new ToolStripMenuItem();
                    itemF_L.Text = "Siła od przemieszczenia F(Δl)";
                    itemF_L.Click += ChartType_F_L;
                    if (AxisX.TypeOfAxis == AxisType.Ax_L && AxisY.TypeOfAxis == AxisType.Ax_F)
                        itemF_L.Checked = true;
                    else
                        itemF_L.Checked = false;
                    menuItem.DropDownItems.Add(itemF_L);

                    ToolStripMenuItem itemF_E = new ToolStripMenuItem();
                    itemF_E.Text = "Siła od odkształcenia F(ε)";
                    itemF_E.Click += ChartType_F_E;
                    if (AxisX.TypeOfAxis == AxisType.Ax_E && AxisY.TypeOfAxis == AxisType.Ax_F)
                        itemF_E.Checked = true;
                    else
                        itemF_E.Checked = false;
                    menuItem.DropDownItems.Add(itemF_E);

                    // Разделительный элемент

                    ToolStripSeparator forceSeparator = new ToolStripSeparator();
                    menuItem.DropDownItems.Add(forceSeparator);

                    ToolStripMenuItem itemS_L = new ToolStripMenuItem();
                    itemS_L.Text = "Naprężenie od przemieszczenia σ(Δl)";
                    itemS_L.Click += ChartType_S_L;
                    if (AxisX.TypeOfAxis == AxisType.Ax_L && AxisY.TypeOfAxis == AxisType.Ax_S)
                        itemS_L.Checked = true;
                    else
                        itemS_L.Checked = false;
                    menuItem.DropDownItems.Add(itemS_L);

                    ToolStripMenuItem itemS_E = new ToolStripMenuItem();
                    itemS_E.Text = "Naprężenie od odkształcenia σ(ε)";
                    itemS_E.Click += ChartType_S_E;
                    if (AxisX.TypeOfAxis == AxisType.Ax_E && AxisY.TypeOfAxis == AxisType.Ax_S)
                        itemS_E.Checked = true;
                    else
                        itemS_E.Checked = false;
                    menuItem.DropDownItems.Add(itemS_E);
                }
            }
            // Кидаем его в слот
            menuStrip.Items.Add(menuItem);

            ToolStripSeparator menuItemSeparator = new ToolStripSeparator();
            menuStrip.Items.Add(menuItemSeparator);

            ToolStripMenuItem panel2Item = new ToolStripMenuItem();
            panel2Item.Text = "Panel danych";
            // The check mark mirrors whether the data panel is currently visible.
            panel2Item.Checked = !splitContainer.Panel2Collapsed;
            panel2Item.Click += Collaps_Panel2;
            menuStrip.Items.Add(panel2Item);
        }

        /// <summary>
        /// Sets the unit named in the clicked entry's Tag. Reassigning AxisX and AxisY to
        /// themselves reruns their setters, which copy the new power into Scale.Mag and redraw.
        /// </summary>
        void Click_UnitX(object sender, EventArgs e)
        {
            AxisX.SetUnit((string) ((ToolStripMenuItem) sender).Tag);
            AxisX = AxisX;
            AxisY = AxisY;
        }

        /// <summary>
        /// Same as Click_UnitX, but changes the Y axis unit before both setters are rerun.
        /// </summary>
        void Click_UnitY(object sender, EventArgs e)
        {
            AxisY.SetUnit((string) ((ToolStripMenuItem) sender).Tag);
            AxisX = AxisX;
            AxisY = AxisY;
        }

        /// <summary>
        /// Switches to F(t). ResetAutoScale runs only on an axis whose quantity actually changes,
        /// just before the new AxisProperties is set, so an axis that stays the same keeps its
        /// current scale. ChangeData then rebuilds the curves from the new tables.
        /// </summary>
        void ChartType_F_t(object sender, EventArgs e)
        {
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_t)
            {
                zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisX = axpTime;
            }
            if (AxisY.TypeOfAxis != AxisType.Ax_F)
            {
                zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisY = axpForce;
            }

            ChangeData();
        }

        /// <summary>
        /// Same pattern as ChartType_F_t, switching to displacement over time.
        /// </summary>
        void ChartType_L_t(object sender, EventArgs e)
        {
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_t)
            {
                zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisX = axpTime;
            }
            if (AxisY.TypeOfAxis != AxisType.Ax_L)
            {
                zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisY = axpPosition;
            }

            ChangeData();
        }

        /// <summary>
        /// Same pattern, switching to stress over time.
        /// </summary>
        void ChartType_S_t(object sender, EventArgs e)
        {
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_t)
            {
                zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisX = axpTime;
            }
            if (AxisY.TypeOfAxis != AxisType.Ax_S)
            {
                zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisY = axpStress;
            }

            ChangeData();
        }

        /// <summary>
        /// Same pattern, switching to strain over time.
        /// </summary>
        void ChartType_E_t(object sender, EventArgs e)
        {
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_t)
            {
                zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisX = axpTime;
            }
            if (AxisY.TypeOfAxis != AxisType.Ax_E)
            {
                zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisY = axpExtense;
            }

            ChangeData();
        }

        /// <summary>
        /// Same pattern, with displacement on X and force on Y.
        /// </summary>
        void ChartType_F_L(object sender, EventArgs e)
        {
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_L)
            {
                zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisX = axpPosition;
            }
            if (AxisY.TypeOfAxis != AxisType.Ax_F)
            {
                zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisY = axpForce;
            }

            ChangeData();
        }

        /// <summary>
        /// Same pattern, with strain on X and force on Y.
        /// </summary>
        void ChartType_F_E(object sender, EventArgs e)
        {
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_E)
            {
                zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisX = axpExtense;
            }
            if (AxisY.TypeOfAxis != AxisType.Ax_F)
            {
                zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisY = axpForce;
            }

            ChangeData();
        }

        /// <summary>
        /// Same pattern, with displacement on X and stress on Y.
        /// </summary>
        void ChartType_S_L(object sender, EventArgs e)
        {
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_L)
            {
                zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisX = axpPosition;
            }
            if (AxisY.TypeOfAxis != AxisType.Ax_S)
            {
                zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisY = axpStress;
            }

            ChangeData();
        }

        /// <summary>
        /// Same pattern, with strain on X and stress on Y.
        /// </summary>
        void ChartType_S_E(object sender, EventArgs e)
        {
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_E)
            {
                zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisX = axpExtense;
            }
            if (AxisY.TypeOfAxis != AxisType.Ax_S)
            {
                zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics());
                AxisY = axpStress;
            }

            ChangeData();
        }

        /// <summary>
        /// Hides or shows the right-hand panel holding the file tree and the parameter grid.
        /// </summary>
        void Collaps_Panel2(object sender, EventArgs e)
        {
            splitContainer.Panel2Collapsed = !splitContainer.Panel2Collapsed;
        }

        #endregion
        // Меню

        public DocumentStats UserDocument
        {
            get
            {
                // The as cast yields null when the registered document is not a DocumentStats.
                return _document as DocumentStats;
            }
        }

        // Оси
        #region Axis

       
        private AxisProperties AxisX
        {
            get
            {
                return axpX;
            }
            // Stores the axis and then copies its title and power into the pane. TitleX and PowerX
            // each run AxisChange and Invalidate, so one assignment recalculates the axes twice. A
            // null value throws on reading Title.
            set
            {
                axpX = value;
                TitleX = axpX.Title;
                PowerX = axpX.Power;
            }
        }
        private AxisProperties AxisY
        {
            get
            {
                return axpY;
            }
            set
            {
                axpY = value;
                TitleY = axpY.Title;
                PowerY = axpY.Power;
            }
        }
        private AxisProperties AxisY2
        {
            get
            {
                return axpY2;
            }
            set
            {
                axpY2 = value;
                TitleY2 = axpY2.Title;
                PowerY2 = axpY2.Power;
            }
        }

        private AxisProperties axpX;
        private AxisProperties axpY;
        private AxisProperties axpY2;

        /// <summary>
        /// Changing the chart title only needs a repaint, so no AxisChange is run here.
        /// </summary>
        public string Title
        {
            get
            {
                return zedGraphControl.GraphPane.Title.Text;
            }
            set
            {
                zedGraphControl.GraphPane.Title.Text = value;
                zedGraphControl.Invalidate();
            }
        }

        public string TitleX
        {
            get { return zedGraphControl.GraphPane.XAxis.Title.Text; }
            // AxisChange follows the title change because the title's size affects the chart
            // layout.
            protected set
            {
                zedGraphControl.GraphPane.XAxis.Title.Text = value;
                zedGraphControl.AxisChange();
                zedGraphControl.Invalidate();
            }
        }

        public string TitleY
        {
            get { return zedGraphControl.GraphPane.YAxis.Title.Text; }
            protected set
            {
                zedGraphControl.GraphPane.YAxis.Title.Text = value;
                zedGraphControl.AxisChange();
                zedGraphControl.Invalidate();
            }
        }

        public string TitleY2
        {
            get { return zedGraphControl.GraphPane.Y2Axis.Title.Text; }
            protected set
            {
                zedGraphControl.GraphPane.Y2Axis.Title.Text = value;
                zedGraphControl.AxisChange();
                zedGraphControl.Invalidate();
            }
        }

        /// <summary>
        /// Writes Mag directly without changing AxisX's unit. The AxisChangeEvent handler writes
        /// AxisX.Power back into Mag whenever it runs.
        /// </summary>
        public int PowerX
        {
            get { return zedGraphControl.GraphPane.XAxis.Scale.Mag; }
            set
            {
                zedGraphControl.GraphPane.XAxis.Scale.Mag = value;
                zedGraphControl.AxisChange();
                zedGraphControl.Invalidate();
            }
        }

        public int PowerY
        {
            get { return zedGraphControl.GraphPane.YAxis.Scale.Mag; }
            set
            {
                zedGraphControl.GraphPane.YAxis.Scale.Mag = value;
                zedGraphControl.AxisChange();
                zedGraphControl.Invalidate();
            }
        }

        public int PowerY2
        {
            get { return zedGraphControl.GraphPane.Y2Axis.Scale.Mag; }
            set
            {
                zedGraphControl.GraphPane.Y2Axis.Scale.Mag = value;
                zedGraphControl.AxisChange();
                zedGraphControl.Invalidate();
            }
        }

        #endregion

        #region Driver Buttons

        /// <summary>
        /// Кнопка добавления файла
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            // The dialog offers .ttest files first and allows several files to be picked at once.
            OpenFileDialog fileDialog = new OpenFileDialog();

            fileDialog.Filter = "Text Files (*.ttest)|*.ttest|All Files (*.*)|*.*";
            fileDialog.FilterIndex = 1;
            fileDialog.Multiselect = true;

            if (fileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Each file is added on its own, so one unreadable file shows its own message
                // while the rest still load.
                foreach (string path in fileDialog.FileNames)
                    AddFile(path);
            }
        }

        /// <summary>
        /// Opens the file, then deserializes a Document and adds it to UserDocument. If the file
        /// cannot be opened, a message is shown and the method returns before deserializing.
        /// </summary>
        private void AddFile(string path)
        {
            FileStream readerFileStream;
            try
            {
                readerFileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            }
            catch (Exception)
            {
                readerFileStream = null;
            }
            if (readerFileStream == null)
            {
                MessageBox.Show(this, "Odczyt z pliku nie powiódł się.", "Błąd otwarcia pliku", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            try
            {
                BinaryFormatter deserializerBinFormatter = new BinaryFormatter();
                // DocumentBinder is set as the formatter's SerializationBinder, so it decides
                // which type each serialized type name resolves to.
                deserializerBinFormatter.Binder = new DocumentBinder();

                Document doc = (Document) deserializerBinFormatter.Deserialize(readerFileStream);
                // FilePath is overwritten with the path the file was read from, and this path
                // becomes the key in the tree and in the chart list.
                doc.FilePath = path;

                UserDocument.AddToDocumentList(doc);
            }
            catch (SerializationException)
            {
                // Raised when the content cannot be deserialized. Any other exception, including a
                // failed cast to Document, lands in the next catch.
                MessageBox.Show("Odczyt z pliku nie powiódł się.", "Nieprawidłowy plik", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            catch
            {
                MessageBox.Show("Odczyt z pliku nie powiódł się.", "Błąd podczas operacji plikowej", MessageBoxButtons.OK,
                                MessageBoxIcon.Stop);
            }
            finally
            {
                // Closes the stream on every path once it has been opened.
                readerFileStream.Close();
            }

        }

        /// <summary>
        /// Reads each path listed in UserDocument.Files again through AddFile. Files that cannot be
        /// read only produce their error messages.
        /// </summary>
        public void AddFileAfterDeserialize()
        {
            foreach (string path in UserDocument.Files)
                AddFile(path);
        }

        /// <summary>
        /// Adds a tree node keyed and labelled by FilePath and fills the document's parameters
        /// beneath it. The grid is rebuilt from scratch because the calculated parameters depend on
        /// every loaded document.
        /// </summary>
        public void AddDocument(Document doc)
        {
            // Добавляем список документов
            treeViewTestStats.Nodes["TestStats"].Nodes.Add(doc.FilePath, doc.FilePath);

            // Попватываем в дерево древо параметров
            SpecialTree<Parameter> result = new SpecialTree<Parameter>();
            doc.UserTestParam.FillParamTree(result);

            // Формируем дерево для документов
            SpecialTree<Parameter>.FillTree(result.Root.ListNode, treeViewTestStats.Nodes["TestStats"].Nodes[doc.FilePath].Nodes);

            treeViewTestStats.Refresh();

            // Формируем дерево для расчетов
            treeGridView.Nodes.Clear();
			// Recalculates the shared parameters over the whole list. The grid was cleared just
			// before, so FillTreeGrid does not append to old rows.
			UserDocument.CalculateParam.FillTreeParametr(UserDocument.DocumentList);
            FillTreeGrid();
        }

        /// <summary>
        /// name must be the FilePath key used in AddDocument. The string indexer returns null for
        /// an unknown key, so Remove would throw.
        /// </summary>
        public void DeleteDocument(string name)
        {
            
            treeViewTestStats.Nodes["TestStats"].Nodes[name].Remove();
            treeGridView.Nodes.Clear();
            UserDocument.CalculateParam.FillTreeParametr(UserDocument.DocumentList);
            FillTreeGrid();
        }

        private void buttonDelete_Click(object sender, EventArgs e)
        {
            // The button is enabled only while a document node is selected, and that node's Name
            // is the document's FilePath.
            UserDocument.DeleteFromDocumentList(treeViewTestStats.SelectedNode.Name);
        }

        private void treeViewTestStats_AfterSelect(object sender, TreeViewEventArgs e)
        {
            Document doc;
            // TryGetValue both decides whether the button is enabled and fetches the document. The
            // root node "TestStats" and nodes not named after a loaded file leave the button
            // disabled and clear all highlighting.
            buttonDelete.Enabled = UserDocument.DocumentList.TryGetValue(treeViewTestStats.SelectedNode.Name, out doc);

            // Выведем выделение 
            if (buttonDelete.Enabled)
            {
                foreach (KeyValuePair<String, ChartStats> item in _chartsList)
                {
                    if (item.Key == doc.FilePath)
                        item.Value.LineItem.IsSelected = true;
                    else
                        item.Value.LineItem.IsSelected = false;
                }
                // Refresh repaints immediately, so the highlight follows the selection without
                // waiting for the next paint.
                zedGraphControl.Refresh();
            }
            else
            {
                foreach (KeyValuePair<String, ChartStats> item in _chartsList)
                {
                    item.Value.LineItem.IsSelected = false;
                }
                zedGraphControl.Refresh();
            }
        }

        /// <summary>
        /// Accepts the drag as a copy as soon as any dropped file ends in .ttest, compared
        /// case-insensitively. Otherwise Effect is left unchanged and the drop is refused.
        /// </summary>
        private void treeViewTestStats_DragEnter(object sender, DragEventArgs e)
        {
            string[] formats = e.Data.GetFormats();

            foreach (string format in formats)
                if (format == "FileDrop")
                {
                    string[] files = (string[]) e.Data.GetData(format);
                    foreach(string file in files)
                        if(Path.GetExtension(file).ToLower() == ".ttest")
                        {
                            e.Effect = DragDropEffects.Copy;
                            return;
                        }
                }
        }

        private void treeViewTestStats_DragDrop(object sender, DragEventArgs e)
        {
            // Every dropped path goes to AddFile, including files with other extensions dropped
            // alongside a .ttest. Each one that fails shows its own message.
            string[] files = (string[]) e.Data.GetData("FileDrop");
            foreach(string item in files)
            {
                AddFile(item);
            }
        }

        #endregion

        
        #region treeGridView

        /// <summary>
        /// Starts from the root of CalculateParam's tree. Callers clear treeGridView.Nodes first,
        /// because this method only adds rows.
        /// </summary>
        public void FillTreeGrid()
        {
            // порядок столбцов при добавлении !
            FillTreeGrid(UserDocument.CalculateParam.Parameters.Root.ListNode, treeGridView.Nodes);
        }

        private void FillTreeGrid(List<SpecialTreeNode<Parameter>> linkedlist, TreeGridNodeCollection nodes)
        {
            TreeGridNode node;
            foreach (SpecialTreeNode<Parameter> item in linkedlist)
            {
                // The cell values are listed in column order, ParamName then ParamValue, which is
                // why the column order matters.
                node = nodes.Add(item.ID, new object[] {item.Node.Name, item.Node.Value});

                // Branch rows with an empty value get an AppWorkspace background on the value
                // cell, marking them as group headers. Branches that carry a value keep the
                // default colour.
                if (item.IsBranch && item.Node.Value == "")
                    node.Cells[treeGridView.Columns["ParamValue"].Index].Style.BackColor = Color.FromKnownColor(KnownColor.AppWorkspace);

                // Recurses into the children, using the new row's own node collection so that
                // nesting is kept.
                if (item.IsBranch)
                    FillTreeGrid(item.ListNode, node.Nodes);
            }
        }


        #endregion
    }
}
