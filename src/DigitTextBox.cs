/*
 * A text box that drops typed characters other than digits and backspace, and also lets through
 * the current culture's decimal separator when IsDouble is set. In that mode it turns red when the
 * text holds more than one separator. Read-only boxes show the control colour and editable boxes
 * show white.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
namespace RalneLio
{
	public class DigitTextBox: TextBox
	{
		private bool isDouble = false;
		public bool IsDouble
		{
			get
			{
				return isDouble;
			}
			set
			{
				isDouble = value;
			}
		}
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if(isDouble)
			{
				string decimalsep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
				if(!Char.IsDigit(e.KeyChar) && decimalsep.IndexOf(e.KeyChar) == -1 && e.KeyChar != (char)Keys.Back)
					e.Handled = true;
			}
			else
			{
				if(!Char.IsDigit(e.KeyChar) && e.KeyChar != (char)Keys.Back)
					e.Handled = true;
			}
			base.OnKeyPress(e);
		}
		protected override void OnTextChanged(EventArgs e)
		{
			if(isDouble)
			{
				string decimalsep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
				string[] strarr = {decimalsep};
				// With a comma separator, "1,2,3" splits into three parts, so Length 3 turns the
				// box red; "1,2" gives two parts and keeps the normal colour.
				string[] sarr = Text.Split(strarr, StringSplitOptions.None);
				if(sarr.Length > 2)
					this.BackColor = Color.Red;
				else
				{
					if(this.ReadOnly)
						this.BackColor = SystemColors.Control;
					else
						this.BackColor = Color.White;
				}
			}
			base.OnTextChanged(e);
		}
		protected override void OnReadOnlyChanged(EventArgs e)
		{
			if(this.ReadOnly)
				this.BackColor = SystemColors.Control;
			else
				this.BackColor = Color.White;
			base.OnReadOnlyChanged(e);
		}
	}
}
