/*
 * Drives a shown CustomDataGrid through its five column kinds and checks what a user would see or
 * what a host would receive. The checks cover row heights that follow wrapped text, painted
 * colours, locked cells, editor setup, clipboard and delete handling, the order of reported
 * events, editor placement after rows resize, and hiding on scroll. Host builds the grid and pumps
 * messages so painting and focus happen before each assertion. Reflection reaches private
 * framework methods where no public call produces the same input. DPITests checks the scaling
 * arithmetic of common.DPI with forced factors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using CustomTextBox;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CustomDataGrid.Tests
{
	/// <summary>
	/// A shown form holding a CustomDataGrid bound to a DataTable through one column of each
	/// kind: rich text, text, bool, spin and combo, as a host program joins them.
	/// </summary>
	public class Host : IDisposable
	{
		/// <summary>
		/// Long enough to wrap in the 120-pixel Note column, so its row grows past PrefRowHeight.
		/// </summary>
		public const string LONG_TEXT = "a rather long text that has to wrap over several lines in its column";
		public DataTable Table = new DataTable("T");
		public CustomDataGrid Grid = new CustomDataGrid();
		public Form Form = new Form();
		public CCustomTextBox Rich = new CCustomTextBox();
		public CustomNumericUpDown.CustomNumericUpDown Spin = new CustomNumericUpDown.CustomNumericUpDown();
		public UserComboBox Combo = new UserComboBox();
		public CustomDataGridCustomTextBoxColumn Note;
		public CustomDataGridTextBoxColumn Code = new CustomDataGridTextBoxColumn(1);
		public CustomDataGridBoolColumn Done = new CustomDataGridBoolColumn(2);
		public CustomDataGridNumUpDownColumn Qty;
		public CustomDataGridComboBoxColumn Colour;
		public List<string> Events = new List<string>();

		public Host(params object[] notes)
		{
			Table.Columns.Add("Note");
			Table.Columns.Add("Code");
			Table.Columns.Add("Done", typeof(bool));
			Table.Columns.Add("Qty", typeof(int));
			Table.Columns.Add("Colour");
			// Each argument becomes one row. Row i gets code "c" + i, Done false, Qty 2 × i and
			// colour Green, so "first" and "second" get Qty 0 and 2.
			foreach (object note in notes)
			{
				Table.Rows.Add(note, "c" + Table.Rows.Count, false, 2 * Table.Rows.Count, "Green");
			}
			Rich.Width = 120;
			Note = new CustomDataGridCustomTextBoxColumn(Rich, 0);
			Qty = new CustomDataGridNumUpDownColumn(Spin, 3);
			Qty.NullText = String.Empty;
			Colour = new CustomDataGridComboBoxColumn(Combo, 4);
			// The choices are refilled on each request, cleared first so the list stays at three
			// items.
			Colour.SetComboChoices += delegate { Combo.Items.Clear(); Combo.Items.AddRange(new object[] { "Red", "Green", "Blue" }); };
			DataGridTableStyle style = new DataGridTableStyle();
			style.MappingName = "T";
			string[] names = { "Note", "Code", "Done", "Qty", "Colour" };
			DataGridColumnStyle[] columns = { Note, Code, Done, Qty, Colour };
			for (int i = 0; i < columns.Length; i++)
			{
				columns[i].MappingName = names[i];
				// Note is 120 pixels wide, the same as Rich.Width; the other columns are 70.
				columns[i].Width = i == 0 ? 120 : 70;
				style.GridColumnStyles.Add(columns[i]);
			}
			Grid.TableStyles.Add(style);
			Grid.DataSource = Table;
			Grid.Dock = DockStyle.Fill;
			Form.Size = new Size(600, 300);
			Form.Controls.Add(Grid);
			Form.Show();
			// Lets the shown form lay out and paint before any test reads cell bounds or pixels.
			Pump();
		}

		public void Log(object sender, DataGridFormatCellEventArgs e)
		{
			// Entries read row, space, EditString; an event with an empty EditString logs, for
			// example, "0 ".
			Events.Add(e.Row + " " + e.EditString);
		}

		public void LogModified(object sender, DataGridFormatCellEventArgs e)
		{
			Events.Add("modified " + e.Row);
		}

		public void Open(int row, int column)
		{
			Grid.CurrentCell = new DataGridCell(row, column);
			Pump();
		}

		public static void Pump()
		{
			// Ten rounds of DoEvents with 5 ms sleeps give queued paint, layout and focus messages
			// time to run after each cell change.
			for (int i = 0; i < 10; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
		}

		public bool IsOver(Control editor, int row, int column)
		{
			// Tests a point 2 pixels inside the editor's left edge at half its height against the
			// cell, so an editor that is hidden or placed elsewhere never counts.
			return editor.Visible && Grid.GetCellBounds(row, column).Contains(editor.Left + 2, editor.Top + editor.Height / 2);
		}

		public int RowHeight(int row)
		{
			return Grid.GetCellBounds(row, 0).Height;
		}

		public Bitmap Snapshot()
		{
			// Refresh repaints at once, so the capture includes changes made since the last paint.
			Grid.Refresh();
			Bitmap bitmap = new Bitmap(Grid.Width, Grid.Height);
			Grid.DrawToBitmap(bitmap, new Rectangle(Point.Empty, Grid.Size));
			return bitmap;
		}

		public Color Pixel(int row, int column)
		{
			using (Bitmap bitmap = Snapshot())
			{
				Rectangle cell = Grid.GetCellBounds(row, column);
				// Samples the pixel 2 inside the cell's bottom-right corner; the colour tests
				// compare this spot.
				return bitmap.GetPixel(cell.Right - 2, cell.Bottom - 2);
			}
		}

		public static bool Any(Bitmap bitmap, Rectangle area, Predicate<Color> match)
		{
			// Stops at the first match; an empty area gives false.
			for (int x = area.Left; x < area.Right; x++)
			{
				for (int y = area.Top; y < area.Bottom; y++)
				{
					if (match(bitmap.GetPixel(x, y)))
					{
						return true;
					}
				}
			}
			return false;
		}

		public void Dispose()
		{
			Form.Dispose();
		}
	}

	/// <summary>
	/// A combo box on which the test clicks as a user would.
	/// </summary>
	public class UserComboBox : ComboBox
	{
		public void UserPick(int index)
		{
			// Click, index change, then SelectionChangeCommitted, in that order; setting
			// SelectedIndex alone raises no commit, as the combo test checks.
			OnClick(EventArgs.Empty);
			SelectedIndex = index;
			OnSelectionChangeCommitted(EventArgs.Empty);
		}
	}

	public class GridTests
	{
		[Fact]
		public void RowsFitTheirText()
		{
			using (Host host = new Host("short", Host.LONG_TEXT, "short too"))
			{
				int longHeight = host.RowHeight(1);
				// Only row 1 holds LONG_TEXT, so only it is taller than PrefRowHeight.
				Assert.True(longHeight > host.Grid.PrefRowHeight);
				Assert.Equal(host.Grid.PrefRowHeight, host.RowHeight(0));
				Assert.Equal(host.Grid.PrefRowHeight, host.RowHeight(2));

				// Growing the text and then shrinking it back must return the first height, so the
				// height follows the current text and does not only ever grow.
				host.Table.Rows[1]["Note"] = Host.LONG_TEXT + " " + Host.LONG_TEXT;
				host.Grid.Refresh();
				host.Table.Rows[1]["Note"] = Host.LONG_TEXT;
				host.Grid.Refresh();
				Assert.Equal(longHeight, host.RowHeight(1));

				// Short text must bring the row back to PrefRowHeight.
				host.Table.Rows[1]["Note"] = "short now";
				host.Grid.Refresh();
				Assert.Equal(host.Grid.PrefRowHeight, host.RowHeight(1));
			}
		}

		[Fact]
		public void SelectedRowsArePaintedInTheSelectionColourWithoutFormatEvents()
		{
			using (Host host = new Host("first", "second"))
			{
				host.Grid.TableStyles[0].SelectionBackColor = Color.Navy;
				host.Done.SetCellFormat += host.Log;
				host.Qty.SetNumCellFormat += host.Log;
				host.Colour.SetComboCellFormat += host.Log;
				host.Note.SetTextBoxCellFormat += host.Log;
				host.Grid.Select(1);
				host.Events.Clear();

				// Every sampled cell of selected row 1 must be Navy, although the format handlers
				// get no call for that row.
				foreach (int column in new int[] { 0, 2, 3, 4 })
				{
					Assert.Equal(Color.Navy.ToArgb(), host.Pixel(1, column).ToArgb());
				}
				using (Bitmap bitmap = host.Snapshot())
				{
					// At least one white pixel must appear inside the selected rich-text cell.
					Assert.True(Host.Any(bitmap, host.Grid.GetCellBounds(1, 0), delegate(Color c) { return c.ToArgb() == Color.White.ToArgb(); }));
				}
				// "1 " would mean a format event for the selected row; row 0 must still be
				// formatted.
				Assert.DoesNotContain("1 ", host.Events);
				Assert.Contains("0 ", host.Events);
			}
		}

		[Fact]
		public void HostColoursCellsThroughFormatEvents()
		{
			using (Host host = new Host("first", "second"))
			{
				FormatCellEventHandler yellow = delegate(object sender, DataGridFormatCellEventArgs e)
				{
					// Only calls that carry a BackBrush are painting calls. The bool column also
					// raises SetCellFormat with a null brush before editing, as
					// BoolColumnChecksAccessBeforeEditing shows.
					if (e.Row == 1 && e.BackBrush != null)
					{
						e.BackBrush = Brushes.Yellow;
					}
				};
				host.Done.SetCellFormat += yellow;
				host.Qty.SetNumCellFormat += yellow;
				host.Colour.SetComboCellFormat += yellow;

				foreach (int column in new int[] { 2, 3, 4 })
				{
					Assert.Equal(Color.Yellow.ToArgb(), host.Pixel(1, column).ToArgb());
					Assert.NotEqual(Color.Yellow.ToArgb(), host.Pixel(0, column).ToArgb());
				}
			}
		}

		[Fact]
		public void LockedCellsOpenNoEditor()
		{
			using (Host host = new Host("first", "second"))
			{
				FormatCellEventHandler lockRow1 = delegate(object sender, DataGridFormatCellEventArgs e)
				{
					// Row 1 is locked in every column; row 0 stays editable.
					e.IsEditable = e.Row != 1;
				};
				host.Code.SetCellFormat += lockRow1;
				host.Note.SetTextBoxCellFormat += lockRow1;
				host.Qty.SetNumCellFormat += lockRow1;
				host.Colour.SetComboCellFormat += lockRow1;
				host.Done.SetCellFormat += lockRow1;

				host.Open(1, 1);
				// A locked cell opens no editor over itself.
				Assert.False(host.IsOver(host.Code.TextBox, 1, 1));
				host.Open(1, 0);
				Assert.False(host.IsOver(host.Rich, 1, 0));
				host.Open(1, 3);
				Assert.False(host.IsOver(host.Spin, 1, 3));
				host.Open(1, 4);
				Assert.False(host.IsOver(host.Combo, 1, 4));

				// The bool column has no overlay editor, so locking shows as ReadOnly, which
				// changes with the current cell.
				host.Open(1, 2);
				Assert.True(host.Done.ReadOnly);
				host.Open(0, 2);
				Assert.False(host.Done.ReadOnly);
			}
		}

		[Fact]
		public void TextColumnSetsUpItsEditor()
		{
			using (Host host = new Host("first", "second"))
			{
				host.Code.InputLength = 4;
				host.Code.DataAlignment = HorizontalAlignment.Right;
				host.Open(0, 1);

				// Both settings reach the column's TextBox when a cell opens.
				Assert.Equal(4, host.Code.TextBox.MaxLength);
				Assert.Equal(HorizontalAlignment.Right, ((TextBox)host.Code.TextBox).TextAlign);
			}
		}

		[Fact]
		public void TextColumnPasteCleansTheText()
		{
			using (Host host = new Host("first"))
			{
				host.Code.InputLength = 5;
				host.Open(0, 1);
				// Tabs and line breaks are dropped and the rest is cut to InputLength, so
				// "abcdefgh" becomes "abcde".
				Clipboard.SetText("ab\tc\r\nde\nfgh");
				host.Code.TextBox.SelectAll();
				host.Code.MenuPasteClick(null, EventArgs.Empty);
				Assert.Equal("abcde", host.Code.TextBox.Text);
			}
		}

		[Fact]
		public void TextColumnDisablesPasteOnlyForTabAndReturn()
		{
			using (Host host = new Host("first"))
			{
				host.Open(0, 1);
				// Paste is disabled only when the clipboard holds both a tab and a carriage
				// return; either one alone leaves it enabled.
				string[] clips = { "a\tb\rc", "a\tb", "a\rb" };
				bool[] enabled = { false, true, true };
				for (int i = 0; i < clips.Length; i++)
				{
					Clipboard.SetText(clips[i]);
					host.Code.ContextMenuPopupHandler(null, EventArgs.Empty);
					Assert.Equal(enabled[i], host.Code.menuPaste.Enabled);
				}
			}
		}

		[Fact]
		public void TextColumnDeleteWritesIntoTheRow()
		{
			using (Host host = new Host("first", "second"))
			{
				host.Open(1, 1);
				host.Code.TextBox.Text = "abcdef";
				host.Code.TextBox.Select(1, 2);
				// Deleting the selection "bc" from "abcdef" leaves "adef", which is written
				// straight into the row without leaving the cell.
				host.Code.MenuDeleteClick(null, EventArgs.Empty);
				Assert.Equal("adef", host.Table.Rows[1]["Code"]);

				host.Code.TextBox.Select(2, 0);
				// With no selection, the character after the caret goes: "adef" at position 2
				// loses "e", giving "adf", and the caret stays at 2.
				host.Code.MenuDeleteClick(null, EventArgs.Empty);
				Assert.Equal("adf", host.Table.Rows[1]["Code"]);
				Assert.Equal(2, host.Code.TextBox.SelectionStart);
			}
		}

		[Fact]
		public void RichTextColumnReportsTheEdit()
		{
			using (Host host = new Host("first", "second"))
			{
				host.Note.DatagridHasModified += host.LogModified;
				host.Note.CurrentCellLeave += host.Log;
				host.Open(1, 0);
				Assert.True(host.Rich.Visible);
				Assert.Equal("second", host.Rich.Text);
				Assert.True(host.Grid.GetCellBounds(1, 0).Contains(host.Rich.Location));

				host.Events.Clear();
				// Leaving an edited cell reports the modification first, then the leave with the
				// edited text.
				host.Rich.Text = "second edited";
				host.Open(1, 1);
				Assert.Equal(new string[] { "modified 1", "1 second edited" }, host.Events);

				host.Open(0, 0);
				host.Events.Clear();
				// Leaving an unedited cell raises only the leave, which carries the stored text.
				host.Open(0, 1);
				Assert.Equal(new string[] { "0 first" }, host.Events);
			}
		}

		[Fact]
		public void RichTextColumnSavesTheEditedRowWhenAnotherRowOpens()
		{
			using (Host host = new Host("first", "second"))
			{
				host.Note.CurrentCellLeave += delegate(object sender, DataGridFormatCellEventArgs e)
				{
					// The handler writes back the same way as Example's SaveText.
					host.Table.Rows[e.Row][e.Column] = e.EditString;
				};
				host.Open(1, 0);
				host.Rich.Text = "second edited";
				host.Open(1, 1);
				host.Open(0, 0);

				// Opening row 0 must not carry row 1's edit into it, and row 1 keeps that edit.
				Assert.Equal("first", host.Table.Rows[0]["Note"]);
				Assert.Equal("second edited", host.Table.Rows[1]["Note"]);
			}
		}

		[Fact]
		public void SpinColumnLoadsOnlyValuesItCanShow()
		{
			using (Host host = new Host("first", "second", "third"))
			{
				host.Spin.Increment = 2;
				host.Spin.Maximum = 3;
				// Rows now hold Qty 3, 2 and 4. With Increment 2 and Maximum 3, 3 is off the step
				// and 4 is above the maximum, and the test expects the spin to keep 2 for both.
				host.Table.Rows[0]["Qty"] = 3;
				host.Qty.DatagridHasModified += host.Log;
				host.Qty.ChangeSpinValue += host.Log;
				host.Events.Clear();

				host.Open(1, 3);
				Assert.Equal(2, host.Spin.Value);
				host.Open(0, 3);
				Assert.Equal(2, host.Spin.Value);
				host.Open(2, 3);
				Assert.Equal(2, host.Spin.Value);
				// At step 0.5, 3 lies on the step and loads.
				host.Spin.Increment = 0.5m;
				host.Open(0, 3);
				Assert.Equal(3, host.Spin.Value);
				// Loading values never reports a change.
				Assert.Empty(host.Events);
			}
		}

		[Fact]
		public void SpinColumnReportsUserChanges()
		{
			using (Host host = new Host("first", "second"))
			{
				host.Qty.DatagridHasModified += host.LogModified;
				host.Qty.ChangeSpinValue += host.Log;
				host.Open(1, 3);
				host.Events.Clear();

				// UpButton lifts 2 to 3 and reports the modification before the new value.
				host.Spin.UpButton();
				Assert.Equal(new string[] { "modified 1", "1 3" }, host.Events);

				// "08" is typed twice. The first commit changes Value to 8; the second leaves it
				// at 8, so ValueChanged is not raised and the report comes through SaveValue. Both
				// rounds must log the same events.
				foreach (string typed in new string[] { "08", "08" })
				{
					host.Events.Clear();
					host.Spin.Text = typed;
					// Enter in the spin's text box, reached through reflection, commits the typed
					// text.
					typeof(UpDownBase).GetMethod("OnTextBoxKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host.Spin, new object[] { null, new KeyPressEventArgs('\r') });
					Assert.Equal(new string[] { "modified 1", "1 8" }, host.Events);
				}
			}
		}

		[Fact]
		public void ComboColumnSelectsTheCellsItemAndCommitsUserChoices()
		{
			using (Host host = new Host("first", "second"))
			{
				host.Table.Rows[0]["Colour"] = "Blue";
				// An empty colour matches no item; the test expects index 0 to be selected for it.
				host.Table.Rows[1]["Colour"] = String.Empty;
				host.Colour.ComtComboChoices += delegate(object sender, DataGridFormatCellEventArgs e) { host.Events.Add("commit " + e.Row + " " + e.SelIndex); };
				host.Colour.LeaveComboCell += delegate(object sender, DataGridFormatCellEventArgs e) { host.Events.Add("leave " + e.Row); };

				host.Open(0, 4);
				Assert.Equal(3, host.Combo.Items.Count);
				Assert.Equal("Blue", host.Combo.SelectedItem);
				// A plain click on the combo, with no item chosen.
				typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host.Combo, new object[] { EventArgs.Empty });
				host.Open(1, 4);
				Assert.Equal(0, host.Combo.SelectedIndex);
				Assert.Equal("leave 0", host.Events[0]);
				// Moving away reports "leave 0" first, and loading row 1 commits nothing.
				Assert.DoesNotContain("commit 1 0", host.Events);

				host.Events.Clear();
				// Setting the index in code is not a user choice and raises no event.
				host.Combo.SelectedIndex = 2;
				Assert.Empty(host.Events);
				host.Combo.UserPick(1);
				Assert.Contains("commit 1 1", host.Events);
				host.Open(1, 1);
				Assert.Equal("leave 1", host.Events[host.Events.Count - 1]);
				// The commit handler here only logs, so row 0 is still Blue.
				Assert.Equal("Blue", host.Table.Rows[0]["Colour"]);
			}
		}

		[Fact]
		public void BoolColumnChecksAccessBeforeEditing()
		{
			using (Host host = new Host("first", "second"))
			{
				host.Done.SetCellFormat += delegate(object sender, DataGridFormatCellEventArgs e)
				{
					// A null BackBrush marks the access check, not a painting call.
					if (e.BackBrush == null)
					{
						host.Events.Add("format " + e.Row);
					}
				};
				host.Done.DatagridHasModified += host.LogModified;
				host.Open(1, 2);
				// Opening the bool cell runs the access check before the modification report.
				Assert.Equal(new string[] { "format 1", "modified 1" }, host.Events.GetRange(0, 2));
			}
		}

		[Fact]
		public void ChangeLocationFollowsTheRow()
		{
			using (Host host = new Host("first", "second", "third"))
			{
				ArrayList heights = new ArrayList();
				// With the editor open in row 2, growing row 0 pushes row 2 down. ChangeLocation
				// must then move the editor to the new cell: Rich at Top + 3, Combo at Top + 2,
				// Spin centred and 1 pixel lower.
				host.Open(2, 0);
				host.Table.Rows[0]["Note"] = Host.LONG_TEXT;
				host.Grid.Refresh();
				Rectangle cell = host.Grid.GetCellBounds(2, 0);
				host.Note.ChangeLocation(ref heights);
				Assert.Equal(cell.Top + 3, host.Rich.Top);

				host.Open(2, 4);
				host.Table.Rows[0]["Note"] = Host.LONG_TEXT + " " + Host.LONG_TEXT;
				host.Grid.Refresh();
				cell = host.Grid.GetCellBounds(2, 0);
				// Each call gets a fresh list.
				heights = new ArrayList();
				host.Colour.ChangeLocation(ref heights);
				Assert.Equal(cell.Top + 2, host.Combo.Top);

				host.Open(2, 3);
				host.Table.Rows[0]["Note"] = Host.LONG_TEXT;
				host.Grid.Refresh();
				cell = host.Grid.GetCellBounds(2, 0);
				heights = new ArrayList();
				host.Qty.ChangeLocation(ref heights);
				Assert.Equal(cell.Top + cell.Height / 2 - host.Spin.Height / 2 + 1, host.Spin.Top);
			}
		}

		[Fact]
		public void GetCellImageDrawsTheCellText()
		{
			using (Host host = new Host("first"))
			using (Bitmap bitmap = new Bitmap(70, 20))
			{
				Graphics g = Graphics.FromImage(bitmap);
				g.Clear(Color.White);
				Rectangle bounds = new Rectangle(0, 0, 70, 20);
				// Row 0's code is "c0"; drawing it into a white bitmap must leave some pixel with
				// brightness under 0.5.
				host.Code.GetCellImage(0, ref g, ref bounds);
				g.Dispose();

				Assert.True(Host.Any(bitmap, bounds, delegate(Color c) { return c.GetBrightness() < 0.5; }));
			}
		}

		[Fact]
		public void ScrollHidesTheOpenEditor()
		{
			// Fifteen rows give the grid rows to scroll.
			using (Host host = new Host("1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14", "15"))
			{
				foreach (int column in new int[] { 0, 3 })
				{
					host.Open(0, column);
					Control editor = column == 0 ? (Control)host.Rich : host.Spin;
					Assert.True(editor.Visible);
					// Calls the grid's private vertical-scroll handler by reflection to move down
					// one row; the open editor must then be hidden.
					typeof(DataGrid).GetMethod("GridVScrolled", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host.Grid, new object[] { null, new ScrollEventArgs(ScrollEventType.SmallIncrement, 1) });
					Assert.False(editor.Visible);
					// Scrolls back, so the next column opens at row 0 in view.
					typeof(DataGrid).GetMethod("GridVScrolled", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host.Grid, new object[] { null, new ScrollEventArgs(ScrollEventType.SmallDecrement, 0) });
				}
			}
		}

		[Fact]
		public void DetachEventsFreesTheEditorControls()
		{
			using (Host host = new Host("first"))
			{
				host.Open(0, 1);
				// After DetachEvents the column no longer handles the rich editor's keys, so a key
				// press stays unhandled.
				host.Note.DetachEvents();
				KeyEventArgs key = new KeyEventArgs(Keys.A);
				typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host.Rich, new object[] { key });
				Assert.False(key.Handled);

				host.Colour.DisableEnableEdit += delegate(object sender) { host.Events.Add("disable"); };
				host.Colour.DetachEvents();
				// The combo is placed on the form and focused directly; once detached, no
				// DisableEnableEdit may follow.
				host.Form.Controls.Add(host.Combo);
				host.Combo.Visible = true;
				host.Combo.Focus();
				Host.Pump();
				Assert.Empty(host.Events);
			}
		}
	}

	public class DPITests
	{
		[Fact]
		public void DPIScalesByTheControlsFactor()
		{
			using (Form form = new Form())
			{
				Type dpi = typeof(common.DPI);
				BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
				using (Graphics g = form.CreateGraphics())
				{
					// xResolution is zeroed before reading. With true, the factor must equal the
					// form's vertical DPI over 96.
					dpi.GetField("xResolution", statics).SetValue(null, 0f);
					Assert.Equal(g.DpiY / 96d, common.DPI.GetDPIFactor(form, true));
				}
				try
				{
					// With forced factors, 25 × 1.25 = 31.25 gives 31, so false scales by the x
					// factor.
					dpi.GetField("xFactor", statics).SetValue(null, 1.25);
					dpi.GetField("yFactor", statics).SetValue(null, 1.5);
					Assert.Equal(31, common.DPI.DPISize(form, 25, false));

					Button button = new Button();
					button.Bounds = new Rectangle(10, 10, 101, 21);
					common.DPI.RelocateDPI(button);
					common.DPI.ResizeDPI(button);
					// Bounds 10, 10, 101, 21 become 12, 15, 126, 31. X and width scale by 1.25
					// (12.5, 126.25), y and height by 1.5 (15, 31.5), and the fractions are
					// dropped.
					Assert.Equal(new Rectangle(12, 15, 126, 31), button.Bounds);
				}
				finally
				{
					// Resets xResolution whether or not the assertions pass.
					dpi.GetField("xResolution", statics).SetValue(null, 0f);
				}
			}
		}
	}
}
