/*
 * An MDI child window that plots one test's measured tables as a single ZedGraph curve, shows the
 * test settings in a tree view and the calculated results in a tree grid. Data comes from the
 * attached Document: ChangeData appends only the table entries not yet plotted, so switching chart
 * type goes through ClearData before refilling. Axis choice, units and scale power are held in
 * shared AxisProperties objects, which the AxisX and AxisY setters push into the pane's titles and
 * Mag values. The graph's context menu lets the user pick chart types, units and Young's modulus
 * interval ends. CreateChild must run before any other member, since it builds the controls and
 * sets the first axes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using ZedGraph;

namespace RalneLio
{
    public class Child : MDIChild
    {
        /// <summary>
        /// Public so other code can reach the chart; every axis, title and curve member below reads
        /// or writes this control's single GraphPane.
        /// </summary>
        public ZedGraphControl zedGraphControl;
        private SplitContainer splitContainer;
        private SplitContainer splitContainerData;
        /// <summary>
        /// Left-hand tree whose single root node, keyed "TestParam", is filled from the document's
        /// test settings.
        /// </summary>
        private System.Windows.Forms.TreeView treeViewTest;
        /// <summary>
        /// Result grid; its rows are keyed by SpecialTreeNode IDs, which is how RefreshTestRezult
        /// finds and updates existing rows.
        /// </summary>
        private AdvancedDataGridView.TreeGridView treeGridView;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private AdvancedDataGridView.TreeGridColumn ParamName;
        private DataGridViewTextBoxColumn ParamValue;

        public Child()
            : base()
        {

        }

        public Child(MDIDocument doc)
            : base(doc)
        {

        }

        #region Вложенный элемент Document

        /// <summary>
        /// Returns null when the registered document is not a Document, so callers below assume a
        /// Document was registered through CreateDocument or the doc constructor.
        /// </summary>
        public Document UserDocument
        {
            get { return _document as Document; }
        }

        /// <summary>
        /// Creates a fresh Document and registers it as this window's document, after which
        /// UserDocument returns it.
        /// </summary>
        public override void CreateDocument()
        {
            RegisterDocument(new Document());
        }

        #endregion

        /// <summary>
        /// The doc argument is not read here; the view is rebuilt from UserDocument, so the
        /// document must already be registered before this runs.
        /// </summary>
        public override void SetDocument(MDIDocument doc)
        {
            ChangeTestParam();
        }

        /// <summary>
        /// InitializeComponent must run first, because CreateGraph and the axis setters touch
        /// zedGraphControl. Units are added before SetUnit picks one, and AxisX and AxisY are
        /// assigned last so their setters push the chosen titles and powers into the pane.
        /// </summary>
        public override void CreateChild()
        {
            InitializeComponent();
            CreateGraph();

            // The second argument is the unit's power of ten; the power-0 unit is the one in which
            // raw table values are shown unchanged.
            axpTime.AddUnit("s", 0);
            axpTime.SetUnit("s");

            // For example, a force value of 2.5 shows as 2.5 in kN, while N has power -3, so the
            // displayed value is 2.5 / 10^-3 = 2500.
            axpForce.AddUnit("N", -3);
            axpForce.AddUnit("kN", 0);
            axpForce.SetUnit("kN");

            axpPosition.AddUnit("um", -3);
            axpPosition.AddUnit("mm", 0);
            axpPosition.AddUnit("cm", 1);
            axpPosition.SetUnit("mm");

            // A power of -2 turns a raw strain of 0.05 into 0.05 / 10^-2 = 5 shown in %.
            axpExtense.AddUnit("/", 0);
            axpExtense.AddUnit("%", -2);
            axpExtense.SetUnit("/");

            axpStress.AddUnit("Pa", -3);
            axpStress.AddUnit("kPa", 0);
            axpStress.AddUnit("MPa", 3);
            axpStress.SetUnit("kPa");

            // Only X and Y are set here, so the Y2 axis fields stay null unless set elsewhere.
            AxisX = axpTime;
            AxisY = axpPosition;
        }

        /// <summary>
        /// Disposes the designer component container before the base form's own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The graph fills the left panel of splitContainer; the right panel holds
        /// splitContainerData, with the test-parameter tree on top and the result grid below. The
        /// grid is edited only from code, and users cannot add or delete rows. TestParam is the key
        /// by which ChangeTestParam finds the tree's root node.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Parametry próby");
            this.zedGraphControl = new ZedGraph.ZedGraphControl();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.splitContainerData = new System.Windows.Forms.SplitContainer();
            this.treeViewTest = new System.Windows.Forms.TreeView();
            this.treeGridView = new AdvancedDataGridView.TreeGridView();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ParamName = new AdvancedDataGridView.TreeGridColumn();
            this.ParamValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.splitContainerData.Panel1.SuspendLayout();
            this.splitContainerData.Panel2.SuspendLayout();
            this.splitContainerData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // zedGraphControl
            // 
            this.zedGraphControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.zedGraphControl.Location = new System.Drawing.Point(3, 3);
            this.zedGraphControl.Margin = new System.Windows.Forms.Padding(5);
            this.zedGraphControl.Name = "zedGraphControl";
            this.zedGraphControl.ScrollGrace = 0D;
            this.zedGraphControl.ScrollMaxX = 0D;
            this.zedGraphControl.ScrollMaxY = 0D;
            this.zedGraphControl.ScrollMaxY2 = 0D;
            this.zedGraphControl.ScrollMinX = 0D;
            this.zedGraphControl.ScrollMinY = 0D;
            this.zedGraphControl.ScrollMinY2 = 0D;
            this.zedGraphControl.Size = new System.Drawing.Size(455, 328);
            this.zedGraphControl.TabIndex = 0;
            this.zedGraphControl.ContextMenuBuilder += new ZedGraph.ZedGraphControl.ContextMenuBuilderEventHandler(this.zedGraphControl_ContextMenuBuilder);
            // 
            // splitContainer
            // 
            this.splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 0);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.zedGraphControl);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.splitContainerData);
            this.splitContainer.Size = new System.Drawing.Size(692, 336);
            this.splitContainer.SplitterDistance = 463;
            this.splitContainer.TabIndex = 1;
            // 
            // splitContainerData
            // 
            this.splitContainerData.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainerData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerData.Location = new System.Drawing.Point(0, 0);
            this.splitContainerData.Name = "splitContainerData";
            this.splitContainerData.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainerData.Panel1
            // 
            this.splitContainerData.Panel1.Controls.Add(this.treeViewTest);
            // 
            // splitContainerData.Panel2
            // 
            this.splitContainerData.Panel2.Controls.Add(this.treeGridView);
            this.splitContainerData.Size = new System.Drawing.Size(225, 336);
            this.splitContainerData.SplitterDistance = 120;
            this.splitContainerData.TabIndex = 0;
            // 
            // treeViewTest
            // 
            this.treeViewTest.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewTest.BackColor = System.Drawing.SystemColors.InactiveBorder;
            this.treeViewTest.Location = new System.Drawing.Point(3, 3);
            this.treeViewTest.Name = "treeViewTest";
            treeNode1.Name = "TestParam";
            treeNode1.NodeFont = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            treeNode1.Text = "Parametry próby";
            this.treeViewTest.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.treeViewTest.Size = new System.Drawing.Size(217, 112);
            this.treeViewTest.TabIndex = 0;
            // 
            // treeGridView
            // 
            this.treeGridView.AllowUserToAddRows = false;
            this.treeGridView.AllowUserToDeleteRows = false;
            this.treeGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeGridView.ColumnHeadersHeight = 20;
            this.treeGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ParamName,
            this.ParamValue});
            this.treeGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.treeGridView.ImageList = null;
            this.treeGridView.Location = new System.Drawing.Point(3, 3);
            this.treeGridView.MultiSelect = false;
            this.treeGridView.Name = "treeGridView";
            this.treeGridView.RowHeadersVisible = false;
            this.treeGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.treeGridView.ShowLines = false;
            this.treeGridView.Size = new System.Drawing.Size(217, 204);
            this.treeGridView.TabIndex = 1;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn1.Width = 20;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "Parametr";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn3.HeaderText = "Wartość";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ParamName
            // 
            this.ParamName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.ParamName.DefaultNodeImage = null;
            this.ParamName.HeaderText = "Parametr";
            this.ParamName.Name = "ParamName";
            this.ParamName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.ParamName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ParamValue
            // 
            this.ParamValue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
            this.ParamValue.HeaderText = "Wartość";
            this.ParamValue.Name = "ParamValue";
            this.ParamValue.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.ParamValue.Width = 53;
            // 
            // Child
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 336);
            this.Controls.Add(this.splitContainer);
            this.Name = "Child";
            this.Text = "Child";
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.splitContainerData.Panel1.ResumeLayout(false);
            this.splitContainerData.Panel2.ResumeLayout(false);
            this.splitContainerData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #region Работа с графиком

        /// <summary>
        /// One shared instance exists per quantity, so a unit chosen for an axis is kept when the
        /// user switches chart type and later returns to it.
        /// </summary>
        AxisProperties axpTime = new AxisProperties("Czas t", AxisType.Ax_t, "t");
        AxisProperties axpForce = new AxisProperties("Siła F", AxisType.Ax_F, "F");
        AxisProperties axpPosition = new AxisProperties("Przemieszczenie Δl", AxisType.Ax_L, "Δl");
        AxisProperties axpExtense = new AxisProperties("Odkształcenie ε", AxisType.Ax_E, "ε");
        AxisProperties axpStress = new AxisProperties("Naprężenie σ", AxisType.Ax_S, "σ");

        /// <summary>
        /// Current X, Y and Y2 selections; all three are null until CreateChild assigns AxisX and
        /// AxisY.
        /// </summary>
        AxisProperties axpX, axpY, axpY2;

        /// <summary>
        /// The setter copies the axis title and power into the pane. It can also be assigned the
        /// same object again to re-apply a unit change.
        /// </summary>
        private AxisProperties AxisX
        {
            get { return axpX; }
            set
            {
                // The field is set before TitleX and PowerX because those setters call AxisChange,
                // whose handler reads AxisX.Power; setting the field later would reapply the old
                // axis's power.
                axpX = value;

                //Заголовок
                TitleX = axpX.Title;

                //Масштаб
                PowerX = axpX.Power;
            }
        }

        /// <summary>
        /// Works like AxisX for the left Y axis. While axpY is still null, the axis-change handler
        /// skips Y, which matters during CreateChild because AxisX is assigned first.
        /// </summary>
        private AxisProperties AxisY
        {
            get { return axpY; }
            set
            {
                axpY = value;

                //Заголовок
                TitleY = axpY.Title;

                //Масштаб
                PowerY = axpY.Power;
            }
        }

        /// <summary>
        /// Same pattern for the Y2 axis. The axis-change handler does not reapply its power.
        /// </summary>
        private AxisProperties AxisY2
        {
            get { return axpY2; }
            set
            {
                axpY2 = value;

                //Заголовок
                TitleY2 = axpY2.Title;

                //Масштаб
                PowerY2 = axpY2.Power;
            }
        }

        /// <summary>
        /// Changing only the chart title needs a repaint, not a scale recalculation, so no
        /// AxisChange call is made here.
        /// </summary>
        public string Title
        {
            get { return zedGraphControl.GraphPane.Title.Text; }
            set
            {
                zedGraphControl.GraphPane.Title.Text = value;
                zedGraphControl.Invalidate();
            }
        }

        /// <summary>
        /// AxisChange recalculates the pane's layout and scales, and also raises the
        /// AxisChangeEvent handler, before Invalidate schedules the repaint.
        /// </summary>
        public string TitleX
        {
            get { return zedGraphControl.GraphPane.XAxis.Title.Text; }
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
        /// Mag is the power of ten that ZedGraph divides scale labels by. With power 3 on the
        /// kPa-based stress axis, a value of 250000 is labelled 250 in MPa.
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

        /// <summary>
        /// Holds the one plotted curve's points, in table order, so point index i equals index i of
        /// the source tables; MenuYoung relies on this.
        /// </summary>
        private PointPairList PPList;

        /// <summary>
        /// Builds the pane once: one red curve bound to PPList, with no legend, a vertical grid and
        /// manual magnitudes. Handlers are attached before the final AxisChange; at that point
        /// AxisX and AxisY are still null, so the handler changes nothing.
        /// </summary>
        private void CreateGraph()
        {
            GraphPane myGP = zedGraphControl.GraphPane;

            zedGraphControl.IsShowCopyMessage = false;
            //Обработчик изменения масштаба осей
            zedGraphControl.GraphPane.AxisChangeEvent += GraphPane_AxisChangeEvent;
            // Supplies the hover tooltip text when the control shows point values.
            zedGraphControl.PointValueEvent += zedGraphControl_PointValueEvent;

            PPList = new PointPairList();
            PPList.Add(null, null);

            //легенда
            myGP.Legend.IsVisible = false;

            //Добавление кривой
            LineItem myCurve = myGP.AddCurve("", PPList, Color.Red, SymbolType.None);

            //Оптимизация
            myCurve.Line.IsOptimizedDraw = true;

            //Сетка
            myGP.XAxis.MajorGrid.IsVisible = true;

            //Форматирование
            myGP.XAxis.Scale.FormatAuto = true;
            myGP.YAxis.Scale.FontSpec.FontColor = Color.Red;
            myGP.YAxis.Title.FontSpec.FontColor = Color.Red;

            //Подписи оси Х
            myGP.XAxis.Scale.MagAuto = false;
            // With MagAuto off, the title hiding the magnitude and no ten-power labels, the unit
            // chosen in AxisProperties is the only source of scaling shown to the user.
            myGP.XAxis.Title.IsOmitMag = true;
            myGP.XAxis.Scale.IsUseTenPower = false;

            //Подписи к оси Y первой координатной системы
            myGP.YAxis.MajorTic.IsOpposite = false;
            myGP.YAxis.MinorTic.IsOpposite = false;
            myGP.YAxis.MajorGrid.IsZeroLine = false;
            myGP.YAxis.Scale.Align = AlignP.Inside;
            myGP.YAxis.Scale.FormatAuto = true;
            myGP.YAxis.Scale.MagAuto = false;
            myGP.YAxis.Title.IsOmitMag = true;
            myGP.YAxis.Scale.IsUseTenPower = false;

            //Цвета графика
            myGP.Chart.Fill = new Fill(Color.White, Color.LightGoldenrodYellow, 45.0f);

            // Computes the initial scale ranges for the empty curve.
            zedGraphControl.AxisChange();
        }

        /// <summary>
        /// Обработчик, вызываемый при изменении масштаба любой оси графика
        /// В нем можно запретить выбранный пользователем масштаб
        /// </summary>
        /// <param name="pane">Область рисования <see cref="GraphPane"/>, для которой произошло событие.</param>
        private void GraphPane_AxisChangeEvent(GraphPane pane)
        {
            //Устанавливаем масштаб оси
            if (AxisX != null) zedGraphControl.GraphPane.XAxis.Scale.Mag = AxisX.Power;
            // Each AxisChange can recompute the scale, so the chosen unit's power is written back
            // to Mag every time. The null checks cover the window before CreateChild assigns the
            // axes.
            if (AxisY != null) zedGraphControl.GraphPane.YAxis.Scale.Mag = AxisY.Power;
        }

        /// <summary>
        /// Получение текста для тултипа. Вызывается при перемещении над точкой на графике.
        /// </summary>
        /// <param name="sender"><see cref="ZedGraphControl"/></param>
        /// <param name="pane">Активная область рисования <see cref="GraphPane"/>.</param>
        /// <param name="curve">Активная кривая <see cref="CurveItem"/>.</param>
        /// <param name="iPt">Индекс текущей точки.</param>
        private string zedGraphControl_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
        {
            // The curve's point at the hovered index is formatted by each axis's AxisProperties,
            // giving text of the form "x, y" in the current units.
            PointPair pp = curve[iPt];
            return AxisX.FormatValue(pp.X) + ", " + AxisY.FormatValue(pp.Y);
        }

        /// <summary>
        /// Only the axis selection and its title and power are changed; the plotted points are not
        /// reloaded, so callers pair this with ClearData and ChangeData when the data must match.
        /// Unknown types fall back to time for X and displacement for Y.
        /// </summary>
        public void ChangeChartType(AxisType axX, AxisType axY)
        {
            switch (axX)
            {
                case AxisType.Ax_t:
                    AxisX = axpTime;
                    break;
                case AxisType.Ax_F:
                    AxisX = axpForce;
                    break;
                case AxisType.Ax_L:
                    AxisX = axpPosition;
                    break;
                case AxisType.Ax_S:
                    AxisX = axpStress;
                    break;
                case AxisType.Ax_E:
                    AxisX = axpExtense;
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
        /// Appends only the points the tables gained since the last call. PPList must be empty or
        /// hold exactly the first Count entries of the currently selected tables. The fallbacks
        /// match ChangeChartType.
        /// </summary>
        public void ChangeData()
        {
            List<double> xTable;
            switch (AxisX.TypeOfAxis)
            {
                case AxisType.Ax_t:
                    xTable = UserDocument.TableTime;
                    break;
                case AxisType.Ax_F:
                    xTable = UserDocument.TableForce;
                    break;
                case AxisType.Ax_L:
                    xTable = UserDocument.TablePosition;
                    break;
                case AxisType.Ax_S:
                    xTable = UserDocument.TableStress;
                    break;
                case AxisType.Ax_E:
                    xTable = UserDocument.TableExtens;
                    break;
                default:
                    xTable = UserDocument.TableTime;
                    break;
            }

            List<double> yTable;
            switch (AxisY.TypeOfAxis)
            {
                case AxisType.Ax_t:
                    yTable = UserDocument.TableTime;
                    break;
                case AxisType.Ax_F:
                    yTable = UserDocument.TableForce;
                    break;
                case AxisType.Ax_L:
                    yTable = UserDocument.TablePosition;
                    break;
                case AxisType.Ax_S:
                    yTable = UserDocument.TableStress;
                    break;
                case AxisType.Ax_E:
                    yTable = UserDocument.TableExtens;
                    break;
                default:
                    yTable = UserDocument.TablePosition;
                    break;
            }

            // The shorter of the two tables sets the usable length. For example, with 100 points
            // plotted, 130 X values and 125 Y values, val_count is 125 and 25 new pairs are
            // appended.
            int pplist_count = PPList.Count;
            int val_count = xTable.Count > yTable.Count ? yTable.Count : xTable.Count;

            // Returns without redrawing when nothing new is available, including when both tables
            // are empty or shorter than the plotted list.
            if (!(val_count > pplist_count)) return;

            double[] xarray = new double[val_count - pplist_count];
            double[] yarray = new double[val_count - pplist_count];

            // Both copies start at the plotted count, so already-plotted points are not
            // duplicated.
            xTable.CopyTo(pplist_count, xarray, 0, val_count - pplist_count);
            yTable.CopyTo(pplist_count, yarray, 0, val_count - pplist_count);
            // The two arrays are paired by position, so x[i] and y[i] come from the same table
            // index.
            PPList.Add(xarray, yarray);

            zedGraphControl.AxisChange();
            zedGraphControl.Invalidate();
        }

        public void ClearData()
        {
            //Очищение графика
            PPList.Clear();
            // AxisChange recomputes the scales for the now empty curve, and Refresh repaints the
            // whole form at once.
            zedGraphControl.AxisChange();
            Refresh();
        }

        #endregion

        #region Для отчетности

        public void ClearTreeRezult()
        {
            // Removes every result row; FillTreeGrid or RefreshTestRezult rebuild them.
            treeGridView.Nodes.Clear();
        }

        /// <summary>
        /// Renders the pane off-screen at 1978 by 1092 pixels and 300 dpi without anti-aliasing,
        /// encodes it as PNG, and returns the bytes as a Base64 string for embedding in a report.
        /// </summary>
        public string RenderChartImageForReport()
        {
            byte[] m_byte;
            // GetImage draws a separate bitmap from the pane, so the on-screen control is not
            // resized; this method disposes the bitmap after encoding.
            Bitmap bitmap = zedGraphControl.GraphPane.GetImage(1978, 1092, 300, false);

            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Png);
                m_byte = new byte[memory.Length];
                memory.Seek(0, SeekOrigin.Begin);
                // The stream is rewound first because Save leaves the position at the end. A
                // single Read of Length bytes then fills the buffer.
                memory.Read(m_byte, 0, (int)memory.Length);
            }
            bitmap.Dispose();
            return Convert.ToBase64String(m_byte);
        }

        #endregion

        #region Для параметров испытаний

        #region Параметры испытаний

        public void FillTreeGrid()
        {
            // Starts from the children of the calculated parameters' root, so the root itself gets
            // no row.
            FillTreeGrid(UserDocument.CalculateParam.Parameters.Root.ListNode, treeGridView.Nodes);

        }

        /// <summary>
        /// Walks the parameter tree depth first and adds one grid row per node, tagged with the
        /// node's ID and holding its name and value. Branch nodes recurse into their ListNode, so
        /// grid nesting mirrors the tree.
        /// </summary>
        private void FillTreeGrid(List<SpecialTreeNode<Parameter>> linkedlist, AdvancedDataGridView.TreeGridNodeCollection nodes)
        {
            AdvancedDataGridView.TreeGridNode tn;
            foreach (SpecialTreeNode<Parameter> currentNode in linkedlist)
            {
                tn = nodes.Add(currentNode.ID,
                    new object[] { currentNode.Node.Name, currentNode.Node.Value }
                        );
                // A branch with an empty value is a group heading; its value cell is shaded with
                // the AppWorkspace colour so it reads as having no value.
                if (currentNode.IsBranch && currentNode.Node.Value == "")
                    tn.Cells[treeGridView.Columns["ParamValue"].Index].Style.BackColor = Color.FromKnownColor(KnownColor.AppWorkspace);
                if (currentNode.IsBranch) FillTreeGrid(currentNode.ListNode, tn.Nodes);
            }
        }

        /// <summary>
        /// Изменение параметров испытаний
        /// </summary>
        public void ChangeTestParam()
        {
            // The root's children are cleared first, so repeated calls replace the test settings
            // rather than appending to them.
            treeViewTest.Nodes["TestParam"].Nodes.Clear();
            SpecialTree<Parameter> spTree = new SpecialTree<Parameter>();
            UserDocument.UserTestParam.FillParamTree(spTree);
            SpecialTree<Parameter>.FillTree(spTree.Root.ListNode, treeViewTest.Nodes["TestParam"].Nodes);
            treeViewTest.Refresh();
            // FillTreeParametr is called with the position and force tables before the grid is
            // cleared and refilled from CalculateParam.Parameters.
            UserDocument.CalculateParam.FillTreeParametr(UserDocument.TablePosition, UserDocument.TableForce);
            treeGridView.Nodes.Clear();
            FillTreeGrid();
        }

        /// <summary>
        /// Rebuilds the nodes of one group already in the tree, so values that became active or
        /// inactive (such as B after a change of cross-section) appear or go. An unknown property
        /// name is ignored. The tree must already hold a child keyed by propName.
        /// </summary>
        public void RefreshTestParam(string propName)
        {
            // Looks up propName as a public property of TestParams, so propName must be a property
            // name and also the key of a child node under the tree's root.
            System.Reflection.PropertyInfo propInfo = typeof(TestParams).GetProperty(propName);
            if (propInfo == null) return;

            BasePropertyChanged prop = propInfo.GetValue(UserDocument.UserTestParam) as BasePropertyChanged;
            SpecialTree<Parameter> spTree = new SpecialTree<Parameter>();
            // A throwaway parent named after propName gives FillParamTree a place to attach
            // children; only those children are copied into the view.
            SpecialTreeNode<Parameter> Parent = spTree.AddNode(new Parameter(""), propName);
            prop.FillParamTree(spTree, Parent);
            // Nodes[0] is the TestParam root created in InitializeComponent, and the indexer looks
            // up its child by key.
            TreeNodeCollection nodes = treeViewTest.Nodes[0].Nodes[propName].Nodes;
            nodes.Clear();
            SpecialTree<Parameter>.FillTree(Parent.ListNode, nodes);
        }

        /// <summary>
        /// Refreshes one result and, recursively, its whole subtree. A missing row is added under
        /// its parent's row, or at the top when the parent is the root, which has no row; an
        /// existing row is updated in place. A node with a null Node only groups children and gets
        /// no row update. An unknown group is ignored.
        /// </summary>
        public void RefreshTestRezult(string group)
        {
            SpecialTreeNode<Parameter> rez = UserDocument.CalculateParam.Parameters[group];
            if (rez == null) return;
            if (rez.Node != null)
            {
                if (treeGridView.GetNodeByTag(treeGridView.Nodes, rez.ID) == null)
                {
                    // When the parent has no row, for example the root, the row is added at the
                    // top level.
                    AdvancedDataGridView.TreeGridNode parentRow = treeGridView.GetNodeByTag(treeGridView.Nodes, rez.Parent.ID);
                    (parentRow == null ? treeGridView.Nodes : parentRow.Nodes).Add(rez.ID, new object[] { rez.Node.Name, rez.Node.Value });
                }
                else
                {
                    treeGridView.SetCellValue(rez.ID, "ParamName", rez.Node.Name);
                    treeGridView.SetCellValue(rez.ID, "ParamValue", rez.Node.Value);
                }
            }
            if (rez.ListNode != null)
            {
                // Each child's ID is used as its group key on recursion, so Parameters must accept
                // node IDs as well as group names.
                foreach (SpecialTreeNode<Parameter> currentNode in rez.ListNode)
                    RefreshTestRezult(currentNode.ID);
            }
        }

        /// <summary>
        /// Refreshes the general test-settings group in the tree, then the YoungModule result
        /// subtree in the grid, without rebuilding either view in full.
        /// </summary>
        public void SetYoung()
        {
            RefreshTestParam("TestGeneralParam");
            RefreshTestRezult("YoungModule");
        }

        #endregion

        #region TreeView

        /// <summary>
        /// Replaces ZedGraph's context menu according to what lies under the mouse: unit choices
        /// for an axis, Young's modulus interval ends for the curve, otherwise the chart menu.
        /// </summary>
        private void zedGraphControl_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt, ZedGraphControl.ContextMenuObjectState objState)
        {
            GraphPane myPane = zedGraphControl.GraphPane;
            object nearestObject;
            int index;
            bool found;
            // A Graphics for this form is needed by FindNearestObject for hit testing, and is
            // disposed straight after.
            using (Graphics g = CreateGraphics())
                found = myPane.FindNearestObject(mousePt, g, out nearestObject, out index);

            if (found)
            {
                // Matches by the runtime type name, so only ZedGraph's XAxis and YAxis objects
                // select the unit menus.
                if (nearestObject.GetType().Name == "XAxis")
                {
                    MenuAxisChart(menuStrip, AxisX);
                }
                else if (nearestObject.GetType().Name == "YAxis")
                {
                    MenuAxisChart(menuStrip, AxisY);
                }
                else if ((nearestObject.GetType().Name == "LineItem") && (AxisY.TypeOfAxis == AxisType.Ax_F) && (!UserDocument.IsTesting) && (UserDocument.UserTestParam.IsYoung))
                {
                    // The Young menu is offered only when Y shows force, no test is running and
                    // Young's modulus is enabled in the test settings. Here index is the point
                    // index in the curve.
                    MenuYoung(menuStrip, index);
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

        #region PopUpMenu

        /// <summary>
        /// Replaces all items with two entries: one to set the interval start at the clicked point,
        /// one to set its end. Each item stores the point index in its Tag.
        /// </summary>
        private void MenuYoung(ContextMenuStrip menuStrip, int ind)
        {
            menuStrip.Items.Clear();
            ToolStripMenuItem mitem = new ToolStripMenuItem();
            // Because curve points follow table order, ind indexes TableForce directly. The value
            // is divided by 10^Power to show it in the axis unit, for example 1.5 shown as 1500.00
            // with a power of -3.
            mitem.Text = string.Format("Moduł Younga - początek przedziału na {0:0.00} {1}", UserDocument.TableForce[ind] / Math.Pow(10, AxisY.Power), AxisY.UnitName);
            mitem.Tag = ind;
            mitem.Click += Click_Young_Start;
            menuStrip.Items.Add(mitem);

            ToolStripMenuItem mitem2 = new ToolStripMenuItem();
            mitem2.Text = string.Format("Moduł Younga - koniec przedziału na {0:0.00} {1}", UserDocument.TableForce[ind] / Math.Pow(10, AxisY.Power), AxisY.UnitName);
            mitem2.Tag = ind;
            mitem2.Click += Click_Young_End;
            menuStrip.Items.Add(mitem2);
        }

        /// <summary>
        /// Replaces the menu with one checkable item per unit of the given axis. The Tag holds the
        /// unit name, which the click handlers pass to SetUnit.
        /// </summary>
        private void MenuAxisChart(ContextMenuStrip menuStrip, AxisProperties axp)
        {
            menuStrip.Items.Clear();
            ToolStripMenuItem mitem;
            foreach (Unit unit in axp.Units)
            {
                mitem = new ToolStripMenuItem();
                mitem.Text = unit.Name;
                // The comparison is by reference against the current X axis object, so the handler
                // chosen matches the axis that was clicked.
                if (axp == AxisX)
                    mitem.Click += Click_UnitX;
                else
                    mitem.Click += Click_UnitY;
                mitem.Tag = unit.Name;
                // Marks the unit currently active on that axis.
                mitem.Checked = axp.UnitName == unit.Name;
                menuStrip.Items.Add(mitem);
            }
        }

        /// <summary>
        /// Adjusts ZedGraph's own menu, identified by the names and Tags it gives its items: three
        /// items are removed, the rest relabelled. Then the chart-type submenu and the data panel
        /// toggle are added.
        /// </summary>
        private void MenuChart(ContextMenuStrip menuStrip)
        {
            // When an item with that name is absent, the lookup gives null and Remove leaves the
            // collection unchanged.
            menuStrip.Items.Remove(menuStrip.Items["page_setup"]);
            menuStrip.Items.Remove(menuStrip.Items["print"]);
            menuStrip.Items.Remove(menuStrip.Items["save_as"]);

            // Можно воспользоваться Tag`ом для идентификации пунктов
            foreach (ToolStripMenuItem item in menuStrip.Items)
            {
                // Tags are compared as strings, so each rename depends on ZedGraph's Tag value for
                // that item.
                if ((string)item.Tag == "copy")
                {
                    item.Text = "Kopiuj wykres";
                }
                else if ((string)item.Tag == "page_setup")
                {
                }
                else if ((string)item.Tag == "print")
                {
                }
                else if ((string)item.Tag == "save_as")
                {
                }
                else if ((string)item.Tag == "set_default")
                {
                    item.Text = "Ustaw domyślną skalę";
                }
                else if ((string)item.Tag == "show_val")
                {
                    item.Text = "Pokaż wartości";
                }
                else if ((string)item.Tag == "undo_all")
                {
                    item.Text = "Cofnij wszystkie skalowania";
                }
                else if ((string)item.Tag == "unzoom")
                {
                    item.Text = "Cofnij skalowanie";
                }
            }
            ToolStripSeparator seporator1 = new ToolStripSeparator();
            menuStrip.Items.Add(seporator1);

            ToolStripMenuItem mitem = new ToolStripMenuItem();
            mitem.Text = "Typ wykresu";
            ToolStripMenuItem itemL_t = new ToolStripMenuItem();
            itemL_t.Text = "Przemieszczenie od czasu Δl(t)";
            itemL_t.Click += ChartType_L_t;
            // Each chart type is checked only when both the current X and Y types match its pair.
            if (AxisX.TypeOfAxis == AxisType.Ax_t && AxisY.TypeOfAxis == AxisType.Ax_L) itemL_t.Checked = true; else itemL_t.Checked = false;
            mitem.DropDownItems.Add(itemL_t);
            ToolStripMenuItem itemF_t = new ToolStripMenuItem();
            itemF_t.Text = "Siła od czasu F(t)";
            itemF_t.Click += ChartType_F_t;
            if (AxisX.TypeOfAxis == AxisType.Ax_t && AxisY.TypeOfAxis == AxisType.Ax_F) itemF_t.Checked = true; else itemF_t.Checked = false;
            mitem.DropDownItems.Add(itemF_t);
            // For a SetL0 test only the two time-based charts are offered; strain, stress and
            // force-or-stress against displacement or strain are hidden.
            if (UserDocument.UserTestParam.TypeTestParam.TypeOfTest != Tests.SetL0)
            {
                ToolStripMenuItem itemE_t = new ToolStripMenuItem();
                itemE_t.Text = "Odkształcenie od czasu ε(t)";
                itemE_t.Click += ChartType_E_t;
                if (AxisX.TypeOfAxis == AxisType.Ax_t && AxisY.TypeOfAxis == AxisType.Ax_E) itemE_t.Checked = true; else itemE_t.Checked = false;
                mitem.DropDownItems.Add(itemE_t);
                ToolStripMenuItem itemS_t = new ToolStripMenuItem();
                itemS_t.Text = "Naprężenie od czasu σ(t)";
                itemS_t.Click += ChartType_S_t;
                if (AxisX.TypeOfAxis == AxisType.Ax_t && AxisY.TypeOfAxis == AxisType.Ax_S) itemS_t.Checked = true; else itemS_t.Checked = false;
                mitem.DropDownItems.Add(itemS_t);
                ToolStripSeparator timeSeparator = new ToolStripSeparator();
                mitem.DropDownItems.Add(timeSeparator);
                ToolStripMenuItem itemF_L = new ToolStripMenuItem();
                itemF_L.Text = "Siła od przemieszczenia F(Δl)";
                itemF_L.Click += ChartType_F_L;
                if (AxisX.TypeOfAxis == AxisType.Ax_L && AxisY.TypeOfAxis == AxisType.Ax_F) itemF_L.Checked = true; else itemF_L.Checked = false;
                mitem.DropDownItems.Add(itemF_L);
                ToolStripMenuItem itemF_E = new ToolStripMenuItem();
                itemF_E.Text = "Siła od odkształcenia F(ε)";
                itemF_E.Click += ChartType_F_E;
                if (AxisX.TypeOfAxis == AxisType.Ax_E && AxisY.TypeOfAxis == AxisType.Ax_F) itemF_E.Checked = true; else itemF_E.Checked = false;
                mitem.DropDownItems.Add(itemF_E);
                ToolStripSeparator forceSeparator = new ToolStripSeparator();
                mitem.DropDownItems.Add(forceSeparator);
                ToolStripMenuItem itemS_L = new ToolStripMenuItem();
                itemS_L.Text = "Naprężenie od przemieszczenia σ(Δl)";
                itemS_L.Click += ChartType_S_L;
                if (AxisX.TypeOfAxis == AxisType.Ax_L && AxisY.TypeOfAxis == AxisType.Ax_S) itemS_L.Checked = true; else itemS_L.Checked = false;
                mitem.DropDownItems.Add(itemS_L);
                ToolStripMenuItem itemS_E = new ToolStripMenuItem();
                itemS_E.Text = "Naprężenie od odkształcenia σ(ε)";
                itemS_E.Click += ChartType_S_E;
                if (AxisX.TypeOfAxis == AxisType.Ax_E && AxisY.TypeOfAxis == AxisType.Ax_S) itemS_E.Checked = true; else itemS_E.Checked = false;
                mitem.DropDownItems.Add(itemS_E);
            }
            menuStrip.Items.Add(mitem);

            ToolStripSeparator styleSeporator = new ToolStripSeparator();
            menuStrip.Items.Add(styleSeporator);

            ToolStripMenuItem panel2Item = new ToolStripMenuItem();
            panel2Item.Text = "Panel danych";
            // The check mark shows whether the data panel is visible; clicking it toggles the
            // panel.
            panel2Item.Checked = !splitContainer.Panel2Collapsed;
            panel2Item.Click += Collaps_Panel2;
            menuStrip.Items.Add(panel2Item);
        }

        #endregion

        #region Обработчики событий PopUpMenu и панели инструментов

        private void Click_Young_Start(object sender, EventArgs e)
        {
            // True marks the interval start. The tag gives the table index, and 1/10^Power
            // converts raw values to the displayed unit, for example 1000 when Power is -3.
            UserDocument.ChangeYoungBracket(true, (int)(sender as ToolStripMenuItem).Tag, 1 / Math.Pow(10, AxisY.Power), AxisY.UnitName);
        }

        private void Click_Young_End(object sender, EventArgs e)
        {
            // Same as the start handler, but false sets the interval end.
            UserDocument.ChangeYoungBracket(false, (int)(sender as ToolStripMenuItem).Tag, 1 / Math.Pow(10, AxisY.Power), AxisY.UnitName);
        }

        private void Click_UnitX(object sender, EventArgs e)
        {
            AxisX.SetUnit((string)(sender as ToolStripMenuItem).Tag);
            // Assigning each axis to itself re-runs its setter, so its title and Mag pick up the
            // unit just set on the shared AxisProperties.
            AxisX = AxisX;
            AxisY = AxisY;
        }

        private void Click_UnitY(object sender, EventArgs e)
        {
            // Changes the Y unit, then re-applies both axes as in Click_UnitX.
            AxisY.SetUnit((string)(sender as ToolStripMenuItem).Tag);
            AxisX = AxisX;
            AxisY = AxisY;
        }

        private void ChartType_F_t(object sender, EventArgs e)
        {
            // Clearing first is required: ChangeData appends only beyond PPList.Count, so without
            // it the old points would stay and new ones would be taken from the wrong index.
            ClearData();
            // The auto scale is reset only for an axis whose quantity changes, so an unchanged
            // axis keeps any zoom the user applied.
            if (AxisX.TypeOfAxis != AxisType.Ax_t) { zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisX = axpTime; }
            if (AxisY.TypeOfAxis != AxisType.Ax_F) { zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisY = axpForce; }
            // With PPList empty, all available pairs of the new tables are copied from index 0.
            ChangeData();
        }

        private void ChartType_L_t(object sender, EventArgs e)
        {
            // Same sequence as ChartType_F_t, for displacement against time.
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_t) { zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisX = axpTime; }
            if (AxisY.TypeOfAxis != AxisType.Ax_L) { zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisY = axpPosition; }
            ChangeData();
        }

        private void ChartType_S_t(object sender, EventArgs e)
        {
            // Same sequence, for stress against time.
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_t) { zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisX = axpTime; }
            if (AxisY.TypeOfAxis != AxisType.Ax_S) { zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisY = axpStress; }
            ChangeData();
        }

        private void ChartType_E_t(object sender, EventArgs e)
        {
            // Same sequence, for strain against time.
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_t) { zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisX = axpTime; }
            if (AxisY.TypeOfAxis != AxisType.Ax_E) { zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisY = axpExtense; }
            ChangeData();
        }

        private void ChartType_F_L(object sender, EventArgs e)
        {
            // Same sequence, for force against displacement; here the X axis changes away from
            // time.
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_L) { zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisX = axpPosition; }
            if (AxisY.TypeOfAxis != AxisType.Ax_F) { zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisY = axpForce; }
            ChangeData();
        }

        private void ChartType_F_E(object sender, EventArgs e)
        {
            // Same sequence, for force against strain.
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_E) { zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisX = axpExtense; }
            if (AxisY.TypeOfAxis != AxisType.Ax_F) { zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisY = axpForce; }
            ChangeData();
        }

        private void ChartType_S_L(object sender, EventArgs e)
        {
            // Same sequence, for stress against displacement.
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_L) { zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisX = axpPosition; }
            if (AxisY.TypeOfAxis != AxisType.Ax_S) { zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisY = axpStress; }
            ChangeData();
        }

        private void ChartType_S_E(object sender, EventArgs e)
        {
            // Same sequence, for stress against strain.
            ClearData();
            if (AxisX.TypeOfAxis != AxisType.Ax_E) { zedGraphControl.GraphPane.XAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisX = axpExtense; }
            if (AxisY.TypeOfAxis != AxisType.Ax_S) { zedGraphControl.GraphPane.YAxis.ResetAutoScale(zedGraphControl.GraphPane, zedGraphControl.CreateGraphics()); AxisY = axpStress; }
            ChangeData();
        }

        private void Collaps_Panel2(object sender, EventArgs e)
        {
            // Collapsing Panel2 hides both the parameter tree and the result grid and gives the
            // graph the full width.
            splitContainer.Panel2Collapsed = !splitContainer.Panel2Collapsed;
        }

        #endregion

        #endregion


        #endregion

    }
}
