/*
 * Builds a form whose CustomDataGrid shows a three-row task table through five column styles, one
 * for each table column, and supplies the host's side of each column. The grid raises events
 * carrying a DataGridFormatCellEventArgs. The handlers answer by setting fields on it (IsEditable,
 * BackBrush) or by writing the edited value back into the DataTable row. The combo column asks the
 * host to fill the shared ComboBox before use and reports the chosen index afterwards. Main runs
 * the form on a single-threaded apartment thread.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CustomDataGrid;
using CustomTextBox;

namespace Example
{
	/// <summary>
	/// A host form: a CustomDataGrid bound to a DataTable through one column of each kind. The
	/// host locks and colours cells, fills the combo box and saves the editors' values.
	/// </summary>
	public class ExampleForm : Form
	{
		private DataTable table = new DataTable("Tasks");
		private CustomDataGrid.CustomDataGrid grid = new CustomDataGrid.CustomDataGrid();
		private ComboBox comboBox = new ComboBox();

		public ExampleForm()
		{
			Text = "CustomDataGrid example";
			Size = new Size(640, 300);

			table.Columns.Add("Note");
			table.Columns.Add("Code");
			table.Columns.Add("Done", typeof(bool));
			table.Columns.Add("Qty", typeof(int));
			table.Columns.Add("Colour");
			table.Rows.Add("Paint the fence", "A1", false, 2, "Red");
			table.Rows.Add("Order the parts, check the delivery note and file the invoice", "B2", true, 5, "Green");
			table.Rows.Add("Locked code", "C3", false, 1, "Blue");

			CCustomTextBox noteBox = new CCustomTextBox();
			noteBox.Width = 180;
			// The second constructor argument matches the column's place in the table and in the
			// table style, 0 to 4, which is what lets SaveText and SaveChoice use e.Column as a
			// DataTable column index.
			CustomDataGridCustomTextBoxColumn note = new CustomDataGridCustomTextBoxColumn(noteBox, 0);
			note.MappingName = "Note";
			note.HeaderText = "Note";
			note.Width = 180;
			// On leaving a Note cell, SaveText copies the editor's text into the row.
			note.CurrentCellLeave += new FormatCellEventHandler(SaveText);

			CustomDataGridTextBoxColumn code = new CustomDataGridTextBoxColumn(1);
			code.MappingName = "Code";
			code.HeaderText = "Code";
			// The Code editor accepts at most 4 characters.
			code.InputLength = 4;
			code.SetCellFormat += new FormatCellEventHandler(LockCell);

			CustomDataGridBoolColumn done = new CustomDataGridBoolColumn(2);
			done.MappingName = "Done";
			done.HeaderText = "Done";
			done.Width = 50;

			CustomNumericUpDown.CustomNumericUpDown spin = new CustomNumericUpDown.CustomNumericUpDown();
			spin.Maximum = 99;
			spin.Width = 75;
			CustomDataGridNumUpDownColumn qty = new CustomDataGridNumUpDownColumn(spin, 3);
			qty.MappingName = "Qty";
			qty.HeaderText = "Qty";
			// An empty NullText shows a missing Qty as a blank cell.
			qty.NullText = String.Empty;
			qty.SetNumCellFormat += new FormatCellEventHandler(ColourCell);
			// Spin changes are written back by the same handler as the Note text, as EditString.
			qty.ChangeSpinValue += new FormatCellEventHandler(SaveText);

			comboBox.Width = 75;
			CustomDataGridComboBoxColumn colour = new CustomDataGridComboBoxColumn(comboBox, 4);
			colour.MappingName = "Colour";
			colour.HeaderText = "Colour";
			// FillChoices runs before the combo is used; ComtComboChoices reports the user's pick
			// as SelIndex.
			colour.SetComboChoices += new FormatCellEventHandler(FillChoices);
			colour.ComtComboChoices += new FormatCellEventHandler(SaveChoice);

			DataGridTableStyle style = new DataGridTableStyle();
			// A DataGridTableStyle applies only when its MappingName equals the bound table's
			// name, here "Tasks".
			style.MappingName = table.TableName;
			style.GridColumnStyles.AddRange(new DataGridColumnStyle[] { note, code, done, qty, colour });
			grid.TableStyles.Add(style);
			grid.DataSource = table;
			grid.Dock = DockStyle.Fill;
			Controls.Add(grid);
		}

		/// <summary>
		/// The code of the third row is locked.
		/// </summary>
		private void LockCell(object sender, DataGridFormatCellEventArgs e)
		{
			// Row index 2 is the third row, "Locked code"; every other row stays editable.
			e.IsEditable = e.Row != 2;
		}

		/// <summary>
		/// Quantities over 3 are shown on yellow.
		/// </summary>
		private void ColourCell(object sender, DataGridFormatCellEventArgs e)
		{
			// The bounds check and the int test keep the cast from failing on a missing row or a
			// null Qty. Row 1 (Qty 5) turns yellow; rows 0 (2) and 2 (1) keep their colour.
			if (e.Row < table.Rows.Count && table.Rows[e.Row]["Qty"] is int && (int)table.Rows[e.Row]["Qty"] > 3)
			{
				e.BackBrush = Brushes.Yellow;
			}
		}

		private void FillChoices(object sender, DataGridFormatCellEventArgs e)
		{
			// Clearing first keeps the list at three items however often the grid asks.
			comboBox.Items.Clear();
			comboBox.Items.AddRange(new object[] { "Red", "Green", "Blue" });
		}

		private void SaveText(object sender, DataGridFormatCellEventArgs e)
		{
			if (e.Row >= 0 && e.Row < table.Rows.Count)
			{
				table.Rows[e.Row][e.Column] = e.EditString;
			}
		}

		private void SaveChoice(object sender, DataGridFormatCellEventArgs e)
		{
			if (e.Row >= 0 && e.Row < table.Rows.Count)
			{
				// The stored value is the item text at the reported index; for example, index 1
				// writes "Green".
				table.Rows[e.Row][e.Column] = comboBox.Items[e.SelIndex];
			}
		}

		[STAThread]
		public static void Main()
		{
			Application.Run(new ExampleForm());
		}
	}
}
