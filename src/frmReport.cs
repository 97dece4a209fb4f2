/*
 * Report-facing view of a Parameter tree record: it copies the record, cloning the Parameter, and
 * exposes the Parameter's Name and Value as properties.
 */
using System;
using System.Windows.Forms;
using Microsoft.Reporting.WinForms;

namespace RalneLio
{
    public class RezultForReport : SpecialTreeHierarchicalNode<Parameter>
    {
        public RezultForReport() { }
        public RezultForReport(SpecialTreeHierarchicalNode<Parameter> obj) : base(obj) { }
        public String Value
        {
            get { return Node.Value; }
        }
        public String Name
        {
            get { return Node.Name; }
        }
        /// <summary>
        /// Matches the Converter delegate shape, so a list of records can become report rows
        /// through List.ConvertAll.
        /// </summary>
        public static RezultForReport ConvertHelper(SpecialTreeHierarchicalNode<Parameter> src)
        {
            return new RezultForReport(src);
        }
    }

    public class ParamForReport : RezultForReport
    {
        public ParamForReport() { }
    }
}
