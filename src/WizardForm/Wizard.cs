/*
 * Edits a TestParams through one page per group property, with a summary page after the last
 * group. ShowPage removes the old page's controls and builds bound controls for the new page.
 * Row_Changed writes one control's value into its group, and RefreshPage reads every binding back
 * and updates the error marks and the picture. The bindings use Never or OnValidation, so values
 * reach a group only through Row_Changed or validation, which Next and Back force through
 * ValidatePage. _refreshing is shared by these methods so that reading values back cannot fire
 * Row_Changed again. The caller collects the edited object through GetTestParam.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using RalneLio.WizardForm;

namespace RalneLio
{
    /// <summary>
    /// Test parameters wizard: one page per enabled parameter group of TestParams, built from the
    /// group's properties that carry a Description, then a summary page with TestParams.GetInfo.
    /// </summary>
    public class Wizard : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label titleLabel;
        private PictureBox pictureBox;
        private Panel pagePanel;
        private Button backButton;
        private Button nextButton;
        private Button okButton;
        private Button cancelButton;
        private ErrorProvider errorProvider;

        private TestParams _tp;
        /// <summary>
        /// When true, edits go straight to the caller's object, and pages of groups that are not
        /// IsEditabled are shown disabled.
        /// </summary>
        private bool _isAfterStartTest;
        /// <summary>
        /// Group properties of TestParams in their order; the page after the last one is the
        /// summary.
        /// </summary>
        private PropertyInfo[] _groups;
        /// <summary>
        /// Index into _groups; a value equal to _groups.Length means the summary page.
        /// </summary>
        private int _page;
        /// <summary>
        /// True while ShowPage, RefreshPage, Row_Changed or ValidatePage is running. Row_Changed
        /// returns at once then, so events raised by ReadValue or by validation do not write values
        /// back or refresh the page again.
        /// </summary>
        private bool _refreshing = false;
        /// <summary>
        /// Maps each unit list to its UserValueUnit so that RefreshPage can show that value's Error
        /// next to the list; it is emptied for every new page.
        /// </summary>
        private Dictionary<Control, UserValueUnit> _values = new Dictionary<Control, UserValueUnit>();

        /// <summary>
        /// Before a test a copy of tp is edited, so Cancel leaves tp as it was; after a test has
        /// started tp itself is edited and only its IsEditabled groups can change.
        /// </summary>
        public Wizard(ref TestParams tp, bool isAfterStartTest)
        {
            InitializeComponent();
            _isAfterStartTest = isAfterStartTest;
            if (isAfterStartTest)
                _tp = tp;
            else
            {
                // The groups rebuild their lists, units and limits on deserialization.
                BinaryFormatter bf = new BinaryFormatter();
                using (MemoryStream ms = new MemoryStream())
                {
                    // The deep copy needs TestParams and every object it holds to be serializable;
                    // otherwise Serialize throws.
                    bf.Serialize(ms, tp);
                    ms.Position = 0;
                    _tp = (TestParams)bf.Deserialize(ms);
                }
            }
            // IsSubclassOf excludes BasePropertyChanged itself, so only properties typed as a
            // derived group become pages.
            _groups = Array.FindAll(typeof(TestParams).GetProperties(), p => p.PropertyType.IsSubclassOf(typeof(BasePropertyChanged)));
            // Page 0 is shown without an IsEnabled check, and Back also stops at 0, so the first
            // group is always reachable.
            ShowPage(0);
        }

        public void GetTestParam(out TestParams tp)
        {
            // Before a test this is the edited copy; after one it is the caller's own object.
            tp = _tp;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private BasePropertyChanged Group(int page)
        {
            // The group is read from _tp on every call, so a group object that was replaced on _tp
            // is picked up.
            return (BasePropertyChanged)_groups[page].GetValue(_tp, null);
        }

        private void ShowPage(int page)
        {
            _page = page;
            _refreshing = true;
            _values.Clear();
            errorProvider.Clear();
            // Disposing a control removes it from the panel, which is what ends this loop. Its
            // bindings are cleared first so the disposed control stops following the group.
            while (pagePanel.Controls.Count > 0)
            {
                Control control = pagePanel.Controls[0];
                control.DataBindings.Clear();
                // A list left joined to its CurrencyManager would follow the next page's list.
                if (control is ComboBox) ((ComboBox)control).DataSource = null;
                control.Dispose();
            }
            bool isError = false;
            if (page < _groups.Length)
            {
                BasePropertyChanged group = Group(page);
                // Groups depend on the test type chosen on the first page.
                group.Validate();
                titleLabel.Text = Helper.GetDescription(_tp, _groups[page].Name);
                // Rows start at y 8 and are 28 pixels apart, so the third row sits at y 64.
                int y = 8;
                foreach (PropertyInfo p in group.GetType().GetProperties())
                {
                    string description = Helper.GetDescription(group, p.Name);
                    // A property whose description is an empty string gets no row.
                    if (description == "") continue;
                    AddRow(group, p, description, y);
                    y += 28;
                }
                // After a test has started, the page of a group that is not IsEditabled is still
                // shown, but it cannot be changed.
                pagePanel.Enabled = !_isAfterStartTest || group.IsEditabled;
            }
            else
            {
                titleLabel.Text = "Podsumowanie";
                pictureBox.Image = null;
                TextBox info = new TextBox();
                info.Name = "infoTextBox";
                info.Multiline = true;
                info.ReadOnly = true;
                info.ScrollBars = ScrollBars.Vertical;
                info.Dock = DockStyle.Fill;
                // GetInfo also reports isError, and OK is enabled only on the summary page when
                // isError is false.
                info.Text = _tp.GetInfo(out isError);
                pagePanel.Controls.Add(info);
                pagePanel.Enabled = true;
            }
            backButton.Enabled = page > 0;
            nextButton.Enabled = page < _groups.Length;
            okButton.Enabled = page == _groups.Length && !isError;
            _refreshing = false;
            // The flag is cleared before RefreshPage, which sets and clears it again itself while
            // it reads every new binding into its control.
            RefreshPage();
        }

        /// <summary>
        /// One row: enum - list of the group's Describes, bool - check box, int - number,
        /// UserValueUnit - number with its unit list (and its IsActive check box on the pre-load
        /// and end condition pages), double - read-only text.
        /// </summary>
        private void AddRow(BasePropertyChanged group, PropertyInfo p, string description, int y)
        {
            // A property of any type not handled below gets only its caption label.
            Type type = p.PropertyType;
            if (type == typeof(bool))
            {
                CheckBox check = (CheckBox)AddControl(new CheckBox(), p.Name, 30, y, 330);
                check.Text = description;
                // With DataSourceUpdateMode.Never, only the WriteValue in Row_Changed pushes the
                // ticked state to the group.
                check.DataBindings.Add("Checked", group, p.Name, true, DataSourceUpdateMode.Never);
                // TypeTest allows a mode only while its Is...Enable flag is set.
                PropertyInfo enable = group.GetType().GetProperty(p.Name.Replace("Activate", "") + "Enable");
                if (enable != null)
                    check.DataBindings.Add("Enabled", group, enable.Name, true, DataSourceUpdateMode.Never);
                check.CheckedChanged += new EventHandler(Row_Changed);
                return;
            }
            Label label = (Label)AddControl(new Label(), p.Name + "Label", 30, y + 3, 160);
            label.Text = description + ":";
            if (type.IsEnum)
            {
                ComboBox combo = (ComboBox)AddControl(new ComboBox(), p.Name, 195, y, 165);
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
                combo.DisplayMember = "Name";
                combo.ValueMember = "Type";
                // The group must have a Describes property, or GetProperty returns null and this
                // line throws. The list shows each item's Name and matches its Type against the
                // enum value.
                combo.DataSource = group.GetType().GetProperty("Describes").GetValue(group, null);
                combo.DataBindings.Add("SelectedValue", group, p.Name, true, DataSourceUpdateMode.Never);
                combo.SelectedValueChanged += new EventHandler(Row_Changed);
            }
            else if (type == typeof(int))
            {
                DigitTextBox number = (DigitTextBox)AddControl(new DigitTextBox(), p.Name, 195, y, 90);
                // Typed text reaches the group when the box passes validation. Validated then runs
                // Row_Changed, which writes the value again and refreshes the page.
                number.DataBindings.Add("Text", group, p.Name, true, DataSourceUpdateMode.OnValidation);
                number.Validated += new EventHandler(Row_Changed);
            }
            else if (type == typeof(double))
            {
                TextBox text = (TextBox)AddControl(new TextBox(), p.Name, 195, y, 90);
                text.ReadOnly = true;
                // Read-only, formatted with "G4", so 12.34567 shows as 12.35.
                text.DataBindings.Add("Text", group, p.Name, true, DataSourceUpdateMode.Never, null, "G4");
            }
            else if (type == typeof(UserValueUnit))
            {
                // The number, unit list and check box for this row are bound to the UserValueUnit
                // object, not to the group, so their writes go to that object.
                UserValueUnit value = (UserValueUnit)p.GetValue(group, null);
                DigitTextBox number = (DigitTextBox)AddControl(new DigitTextBox(), p.Name, 195, y, 90);
                number.IsDouble = true;
                number.DataBindings.Add("Text", value, "UserValue", true, DataSourceUpdateMode.OnValidation);
                number.DataBindings.Add("Enabled", value, "IsActive", true, DataSourceUpdateMode.Never);
                number.Validated += new EventHandler(Row_Changed);

                ComboBox units = (ComboBox)AddControl(new ComboBox(), p.Name + "Unit", 290, y, 80);
                units.DropDownStyle = ComboBoxStyle.DropDownList;
                units.DisplayMember = "Name";
                units.ValueMember = "Name";
                units.DataSource = value.UserUnits;
                units.DataBindings.Add("SelectedValue", value, "UserUnitName", true, DataSourceUpdateMode.Never);
                units.DataBindings.Add("Enabled", value, "IsActive", true, DataSourceUpdateMode.Never);
                units.SelectedValueChanged += new EventHandler(Row_Changed);
                // Only the unit list is recorded, so the value's error icon appears next to the
                // list.
                _values[units] = value;

                // The IsActive check box sits at x 8, left of the caption at x 30, and also
                // enables or disables the number and its unit list.
                if (group is PreLoad || group is EndConditionTest)
                {
                    CheckBox active = (CheckBox)AddControl(new CheckBox(), p.Name + "Active", 8, y, 20);
                    active.DataBindings.Add("Checked", value, "IsActive", true, DataSourceUpdateMode.Never);
                    active.CheckedChanged += new EventHandler(Row_Changed);
                }
            }
        }

        private Control AddControl(Control control, string name, int x, int y, int width)
        {
            control.Name = name;
            control.Location = new Point(x, y);
            control.Width = width;
            // Added before its lists and bindings, which need the form's BindingContext.
            pagePanel.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Writes the changed value to the group, then reads every row again: a change moves
        /// the limits and the enabled modes of other values.
        /// </summary>
        private void Row_Changed(object sender, EventArgs e)
        {
            if (_refreshing) return;
            // DataBindings[0] is the value binding each row adds first (Checked, SelectedValue or
            // Text), so the binding for Enabled is never written.
            _refreshing = true;
            ((Control)sender).DataBindings[0].WriteValue();
            _refreshing = false;
            RefreshPage();
        }

        private void RefreshPage()
        {
            _refreshing = true;
            // Every binding is read back because writing one value can change limits, units or
            // enabled modes elsewhere on the page.
            foreach (Control control in pagePanel.Controls)
                foreach (Binding binding in control.DataBindings)
                    binding.ReadValue();
            foreach (KeyValuePair<Control, UserValueUnit> value in _values)
                errorProvider.SetError(value.Key, value.Value.Error);
            if (_page < _groups.Length)
                pictureBox.Image = (Image)WizardResource.ResourceManager.GetObject(PictureName(Group(_page)));
            _refreshing = false;
        }

        private string PictureName(BasePropertyChanged group)
        {
            TypeTest typeTest = _tp.TypeTestParam;
            if (group is TypeTest) return "TypeTest_" + typeTest.TypeOfTest;
            if (group is CrossSection) return "CrossSection_" + _tp.CrossSectionParam.TypeCrossSection;
            // The Tool picture follows the test type, but an Evans test uses its own picture.
            if (group is Tool) return typeTest.IsEvansTest ? "Tool_Evans" : "Tool_" + typeTest.TypeOfTest;
            if (group is EndConditionTest) return "TestEnd_Curve";
            // Any other group uses its type name plus "_Curve", so a PreLoad page looks for
            // PreLoad_Curve.
            return group.GetType().Name + "_Curve";
        }

        /// <summary>
        /// Writes every typed value before the page changes; no row is read back meanwhile, so
        /// one value does not overwrite another that is still only typed.
        /// </summary>
        private bool ValidatePage()
        {
            _refreshing = true;
            // OnValidation bindings still write during ValidateChildren; only the Row_Changed
            // re-read is held back. If any control fails validation, the page stays as it is.
            bool isValid = ValidateChildren();
            _refreshing = false;
            return isValid;
        }

        private void nextButton_Click(object sender, EventArgs e)
        {
            if (!ValidatePage()) return;
            int page = _page + 1;
            while (page < _groups.Length && !Group(page).IsEnabled) page++;
            ShowPage(page);
        }

        private void backButton_Click(object sender, EventArgs e)
        {
            if (!ValidatePage()) return;
            int page = _page - 1;
            while (page > 0 && !Group(page).IsEnabled) page--;
            ShowPage(page);
        }

        /// <summary>
        /// Cancel has CausesValidation off, so it closes the dialog even while a box holds invalid
        /// text. OK and Cancel close the dialog through their DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.titleLabel = new System.Windows.Forms.Label();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.pagePanel = new System.Windows.Forms.Panel();
            this.backButton = new System.Windows.Forms.Button();
            this.nextButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.titleLabel.Location = new System.Drawing.Point(12, 9);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(590, 23);
            this.titleLabel.TabIndex = 0;
            // 
            // pictureBox
            // 
            this.pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox.Location = new System.Drawing.Point(12, 40);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(180, 180);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox.TabIndex = 1;
            this.pictureBox.TabStop = false;
            // 
            // pagePanel
            // 
            this.pagePanel.AutoScroll = true;
            this.pagePanel.Location = new System.Drawing.Point(198, 40);
            this.pagePanel.Name = "pagePanel";
            this.pagePanel.Size = new System.Drawing.Size(404, 270);
            this.pagePanel.TabIndex = 2;
            // 
            // backButton
            // 
            this.backButton.Location = new System.Drawing.Point(284, 322);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(75, 23);
            this.backButton.TabIndex = 3;
            this.backButton.Text = "< Wstecz";
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // nextButton
            // 
            this.nextButton.Location = new System.Drawing.Point(365, 322);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(75, 23);
            this.nextButton.TabIndex = 4;
            this.nextButton.Text = "Dalej >";
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(446, 322);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 5;
            this.okButton.Text = "OK";
            // 
            // cancelButton
            // 
            this.cancelButton.CausesValidation = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(527, 322);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Anuluj";
            // 
            // errorProvider
            // 
            this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorProvider.ContainerControl = this;
            // 
            // Wizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(614, 357);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.pagePanel);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Wizard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Parametry testu";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
