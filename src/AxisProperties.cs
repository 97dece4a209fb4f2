/*
 * Holds one axis's name, short name, type and selectable units, and formats values scaled to the
 * chosen unit.
 */
using System;

namespace RalneLio
{
    public class AxisProperties
    {
        private string name;
        private string shortname;
        private AxisType axtype;
        private UserValueUnit units=new UserValueUnit();
        public AxisProperties(string axname, AxisType axt)
        {
            this.name = axname;
            this.axtype = axt;
        }
        public AxisProperties(string axname, AxisType axt, string axshortname)
        {
            this.name = axname;
            this.axtype = axt;
            this.shortname = axshortname;
        }
        /// <summary>
        /// Divides by 10 to the unit's SICoeff and prints three decimals with the current culture's
        /// separator. For example, SICoeff 3 and val 1500 give shortname + " = 1.500 " + the unit
        /// name. With the two-argument constructor shortname is null and concatenates as empty
        /// text.
        /// </summary>
        public string FormatValue(double val)
        {
            return String.Format(shortname + " = {0:0.000} " + this.units.UserUnit.Name, val / Math.Pow(10, this.units.UserUnit.SICoeff));
        }
        public string Title
        {
            get { return this.name + " " + this.UnitName; }
        }
        public AxisType TypeOfAxis { get { return axtype; } }
        public int Power { get { return (int)this.units.UserUnit.SICoeff; } }
        public void AddUnit(string unitName, int power)
        {
            this.units.AddUnit(unitName, power);
        }
        public void SetUnit(string unitName)
        {
            // Selects the unit by name, with the value 0.
            this.units.SetUserValue(0, unitName);
        }
        public System.ComponentModel.BindingList<Unit> Units { get { return this.units.UserUnits; } }
        public string UnitName { get { return this.units.UserUnitName; } }
    }
}
