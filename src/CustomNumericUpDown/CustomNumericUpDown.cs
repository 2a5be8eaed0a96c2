using System;
using System.Windows.Forms;

namespace CustomNumericUpDown
{
	/// <summary>
	/// The spin editor of CustomDataGridNumUpDownColumn. SaveValue reports typed text that is
	/// committed without changing Value, such as "05" typed over 5, which ValueChanged misses.
	/// </summary>
	public class CustomNumericUpDown : NumericUpDown
	{
		public delegate void ValueChangedDelegate(object sender, EventArgs e);

		public event ValueChangedDelegate SaveValue;

		/// <summary>
		/// True while the column loads a cell's value: no ValueChanged or SaveValue is raised and
		/// TextModified stays false.
		/// </summary>
		public bool LoadingValue { get; set; }

		/// <summary>
		/// True once the user changes the text; the column clears it.
		/// </summary>
		public bool TextModified { get; set; }

		public void SetStandardValue(string text)
		{
			Value = decimal.Parse(text);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			if (!LoadingValue)
			{
				TextModified = true;
			}
			base.OnTextChanged(e);
		}

		/// <summary>
		/// The text the control writes for its own value is no change by the user.
		/// </summary>
		protected override void UpdateEditText()
		{
			bool modified = TextModified;
			base.UpdateEditText();
			TextModified = modified;
		}

		protected override void OnValueChanged(EventArgs e)
		{
			if (!LoadingValue)
			{
				// ValueChanged reports the change, so SaveValue need not.
				TextModified = false;
				base.OnValueChanged(e);
			}
		}

		/// <summary>
		/// Called when typed text is committed, by Enter or by leaving the box.
		/// </summary>
		protected override void ValidateEditText()
		{
			base.ValidateEditText();
			if (TextModified && !LoadingValue && SaveValue != null)
			{
				SaveValue(this, EventArgs.Empty);
			}
		}
	}
}
