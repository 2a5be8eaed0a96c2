using System;
using System.Windows.Forms;

namespace CustomTextBox
{
	/// <summary>
	/// The rich-text editor that CustomDataGridCustomTextBoxColumn lays over its cell.
	/// </summary>
	public class CCustomTextBox : RichTextBox
	{
		/// <summary>
		/// Becomes true whenever the text changes; the column clears it after it loads or reports
		/// a value.
		/// </summary>
		public bool TextModified { get; set; }

		protected override void OnTextChanged(EventArgs e)
		{
			TextModified = true;
			base.OnTextChanged(e);
		}
	}
}
