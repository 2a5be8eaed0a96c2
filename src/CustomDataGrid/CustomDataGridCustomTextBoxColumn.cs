/*
 * Replaces the text box of a DataGrid column with a caller-supplied CCustomTextBox editor and
 * paints the column's cells itself, adding each value's wrapped height to RowHeights. Edit first
 * asks SetTextBoxCellFormat subscribers whether the cell is editable. It then lets the base column
 * set up its own TextBox and puts the custom editor in that box's place, copying its text and
 * shrinking the original to nothing. The editor's focus, key, text and location handlers track the
 * current row and set change flags on the owning CustomDataGrid. When a modified value is
 * committed they raise DatagridHasModified, and they raise CurrentCellLeave. ChangeLocation moves
 * the editor according to a list of row heights, and DetachEvents unhooks the editor so another
 * grid can use it.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Reflection;
using CustomTextBox;

namespace CustomDataGrid
{
	/// <summary>
	/// Summary description for CustomDataGridCustomTextBoxColumn.
	/// </summary>
	public class CustomDataGridCustomTextBoxColumn : CustomDataGridTextBoxColumn
	{
		/// <summary>
		/// The editor control, cast from the constructor argument. FocusedControl returns this same
		/// instance.
		/// </summary>
		public CCustomTextBox textBoxControl;
		private int currentColumn;
		/// <summary>
		/// Row the editor is working on. Edit sets it and the GotFocus handler sets it again, and
		/// the modified events, the leave events and ChangeLocation all read it.
		/// </summary>
		private int currentRow;
		private FormatCellEventHandler setCellEventHandler;
		private FormatCellEventHandler datagridModifiedEventHandler;
		private FormatCellEventHandler currentCellLeaveEventHandler;
		private ControlFocusEvent focusControlEvent;
		private ControlEvent controlEvent;
		/// <summary>
		/// Editor text at the last entry or commit. While it is still null, ChangeLocation empties
		/// the editor.
		/// </summary>
		private string textBoxEnterString;
		/// <summary>
		/// Taken from the table style on the first paint of an unselected cell.
		/// </summary>
		private DataGrid dataGridControl;
		/// <summary>
		/// Static, so every instance shares it. Once any column of this type paints an unselected
		/// cell, no instance assigns dataGridControl again.
		/// </summary>
		private static bool isPainted;
		private bool isHandleUpDown;

		public event FormatCellEventHandler SetTextBoxCellFormat
		{
			add
			{
				lock(this){setCellEventHandler += value;}
			}
			remove
			{
				lock(this){setCellEventHandler -= value;}
			}
		}

		public event FormatCellEventHandler DatagridHasModified
		{
			add
			{
				lock(this){datagridModifiedEventHandler += value;}
			}
			remove
			{
				lock(this){datagridModifiedEventHandler -= value;}
			}
		}

		public event FormatCellEventHandler CurrentCellLeave
		{
			add
			{
				lock(this){currentCellLeaveEventHandler += value;}
			}
			remove
			{
				lock(this){currentCellLeaveEventHandler -= value;}
			}
		}

		public event ControlFocusEvent DisableEnableEdit
		{
			add
			{
				lock(this){focusControlEvent += value;}
			}
			remove
			{
				lock(this){focusControlEvent -= value;}
			}
		}

		public event ControlEvent ControlEnter
		{
			add
			{
				lock(this){controlEvent += value;}
			}
			remove
			{
				lock(this){controlEvent -= value;}
			}
		}

		public Control FocusedControl
		{
			get
			{
				return textBoxControl;
			}
		}

		/// <summary>
		/// The control must be a CCustomTextBox, or the cast throws InvalidCastException.
		/// </summary>
		public CustomDataGridCustomTextBoxColumn(Control cellControl, int column)
		{
			textBoxControl = (CCustomTextBox)cellControl;
			textBoxControl.ScrollBars= System.Windows.Forms.RichTextBoxScrollBars.None ;
			textBoxControl.BorderStyle = BorderStyle.None;
			// Each -= before += removes an existing subscription of the same handler on this
			// instance, so the handler is attached only once.
			textBoxControl.GotFocus -= new EventHandler(CustomTextBoxGotFocus);//received on tab and mouse click
			textBoxControl.GotFocus += new EventHandler(CustomTextBoxGotFocus);
			textBoxControl.Enter -= new EventHandler(CustomTextBoxEnter);
			textBoxControl.Enter += new EventHandler(CustomTextBoxEnter);
			textBoxControl.TextChanged -= new EventHandler(CustomTextBoxTextChanged);
			textBoxControl.TextChanged += new EventHandler(CustomTextBoxTextChanged);
			textBoxControl.LostFocus -= new EventHandler(CustomTextBoxLostFocus);
			textBoxControl.LostFocus += new EventHandler(CustomTextBoxLostFocus);
			textBoxControl.KeyPress += new KeyPressEventHandler(CustomTextBoxKeyPress);
			textBoxControl.KeyDown += new KeyEventHandler(CustomTextBoxKeyDown);
			textBoxControl.LocationChanged -= new EventHandler(CustomTextBoxLocationChanged);
			textBoxControl.LocationChanged += new EventHandler(CustomTextBoxLocationChanged);
			textBoxControl.MouseUp -=new MouseEventHandler(CustomTextBoxMouseUp);
			textBoxControl.MouseUp +=new MouseEventHandler(CustomTextBoxMouseUp);
			textBoxControl.Multiline=false;
			currentColumn = column;
			isInheritTextBox = true;
			isHandleUpDown = false;
		}

		public bool IsUpDown
		{
			get
			{
				return isHandleUpDown;
			}
			set
			{
				isHandleUpDown = value;
			}
		}

		protected override void Paint(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, System.Windows.Forms.CurrencyManager source, int rowNum, System.Drawing.Brush backBrush, System.Drawing.Brush foreBrush, bool alignToRight)
		{
			// The grid's DataSource must be a DataTable, or this cast throws. Its column count is
			// compared with currentColumn, so the constructor's index is used as a table column
			// index.
			DataTable dataTable = (DataTable)this.DataGridTableStyle.DataGrid.DataSource ;

			// Column 0 starts a new RowHeights list, with capacity equal to the column count. The
			// other columns append their heights to that list.
			if (currentColumn == 0)
			{
				RowHeights = new ArrayList(dataTable.Columns.Count);
			}

			StringFormat strFormat = new StringFormat();

			if(this.Alignment == HorizontalAlignment.Left)
			{
				strFormat.Alignment = StringAlignment.Near;			
			}
			else if(this.Alignment == HorizontalAlignment.Center)
			{
				strFormat.Alignment = StringAlignment.Center;
			}
			else
			{
				strFormat.Alignment = StringAlignment.Far;
			}

			// Selected rows are filled with the table style's selection back color and drawn in
			// white text. SetTextBoxCellFormat is not raised for them.
			if(((CustomDataGrid)this.DataGridTableStyle.DataGrid).SelectedRowsContains(rowNum))
			{
				object theValue = this.GetColumnValueAtRow(source, rowNum);
				string newValue = theValue.ToString();
				
				using(Brush selectionBrush = new SolidBrush(this.DataGridTableStyle.SelectionBackColor))
				{
					g.FillRectangle(selectionBrush, bounds);
				}

				//serializing return type to string because it returns a Date column so no NullText 
				//will get paint if this type cast was not used.
				theValue = this.GetColumnValueAtRow(source, rowNum);
				string stringValue;
				// A null value, or a ToString call that throws, paints NullText instead.
				if(theValue==null)
				{
					stringValue=this.NullText;
				}
				else
				{
					try
					{
						stringValue=this.GetColumnValueAtRow(source, rowNum).ToString();
					}
					catch
					{
						stringValue=this.NullText;
					}
				}
				RectangleF BoundRect = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);

				// The text is measured wrapped at the column width and its height rounded up, so
				// 15.2 pixels becomes 16. That height is then appended for this cell.
				SizeF size = g.MeasureString(stringValue, TextBox.Font, this.Width, strFormat);

				int height = (int)Math.Ceiling(size.Height);

				RowHeights.Add(height);//Adding the heights of Rows

				g.DrawString(stringValue, TextBox.Font, Brushes.White, BoundRect, strFormat);
				
			}
			else
			{
				if(!isPainted)
				{
					dataGridControl=this.DataGridTableStyle.DataGrid;
				}
				DataGridFormatCellEventArgs e = new DataGridFormatCellEventArgs(rowNum,currentColumn,this.DataGridTableStyle.DataGrid.Font, backBrush, foreBrush);
				// Subscribers receive the row, the column, the grid font and the incoming brushes.
				if(setCellEventHandler!=null)
				{
					setCellEventHandler(this, e);
				}

				// Unselected cells get a fixed white background and black text.
				g.FillRectangle(Brushes.White,bounds);

				//serializing return type to string because it returns a Date column so no NullText 
				//will get paint if this type cast was not used.
				object theValue = this.GetColumnValueAtRow(source, rowNum);
				string stringValue;
				if(theValue==null)
				{
					stringValue=this.NullText;
				}
				else
				{
					try
					{
						stringValue=this.GetColumnValueAtRow(source, rowNum).ToString();
					}
					catch
					{
						stringValue=this.NullText;
					}
				}
				RectangleF BoundRect = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);

				SizeF size = g.MeasureString(stringValue, TextBox.Font, this.Width, strFormat);

				int height = (int)Math.Ceiling(size.Height);

				RowHeights.Add(height);//Adding the heights of Rows

				((CustomDataGrid)this.DataGridTableStyle.DataGrid).DataGridHeight = 0;

				g.DrawString(stringValue, TextBox.Font, Brushes.Black, BoundRect, strFormat);

				isPainted=true;
			}			
			// Once the column whose index is Columns.Count - 1 has added its height,
			// UpdateRowHeight is called for the row. With three table columns, column 2 makes the
			// call.
			if(currentColumn == dataTable.Columns.Count - 1)
			{
				UpdateRowHeight(rowNum);
			}
			// Painting the last row of the currency manager calls ResetHeight.
			if(rowNum == source.Count - 1)
			{
				ResetHeight();	
			}
			strFormat.Dispose();
		}

		/// <summary>
		/// Edit attaches this to the grid's Scroll event. A visible editor is hidden and set back
		/// to the grid's PrefRowHeight.
		/// </summary>
		private void HandleScroll(object sender, EventArgs e)
		{
			if(textBoxControl.Visible)
			{
				textBoxControl.Hide();
				textBoxControl.Height = ((CustomDataGrid)this.DataGridTableStyle.DataGrid).PrefRowHeight;
			}
		}
		/// <summary>
		/// Commits the way CustomTextBoxLostFocus does, but without checking ReadOnly. Modified
		/// text is recorded, TextModified is cleared, TextStringChanged is set on the grid and
		/// DatagridHasModified is raised. CurrentCellLeave is raised with the current text in every
		/// case.
		/// </summary>
		public void CustomTextBoxLeave(object sender, EventArgs e)
		{
			textBoxControl.Hide();

			if(textBoxControl.TextModified)//text has been changed
			{
                ((CustomDataGrid)this.DataGridTableStyle.DataGrid).TextStringChanged = true;
				textBoxEnterString = textBoxControl.Text;
				textBoxControl.TextModified = false;
				DataGridFormatCellEventArgs ev = new DataGridFormatCellEventArgs(currentRow, currentColumn);
				if(datagridModifiedEventHandler!=null)
				{
					datagridModifiedEventHandler(this, ev);
				}
			}

			DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(currentRow, currentColumn, textBoxControl.Text);
			if(currentCellLeaveEventHandler!=null)
			{
				currentCellLeaveEventHandler(this,args);
			}
		}
		protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds,	bool readOnly, string instantText, bool cellIsVisible)
		{
			DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(rowNum, currentColumn);
			if(setCellEventHandler!=null)
			{
				setCellEventHandler(this, args);
			}
			// When a subscriber marks the cell not editable, only DisableEnableEdit is raised and
			// the editor is not shown.
			if(!args.IsEditable)
			{
				if(focusControlEvent!=null)
				{
					focusControlEvent(textBoxControl);
				}
				return;
			}

			// No edit starts while the grid reports SelectedColumn as -1.
			if(((CustomDataGrid)this.DataGridTableStyle.DataGrid).SelectedColumn == -1)
			{
				return;
			}


			// base.Edit runs first. The editor then copies its text, parent, location and height
			// from the inherited TextBox, keeping its own width.
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			currentRow = rowNum;
			if(controlEvent != null)
			{
				controlEvent(textBoxControl, args);
			}

			textBoxControl.BringToFront();
			textBoxControl.Text = TextBox.Text;
			// Recording the entry text and clearing both modified flags means the leave handlers
			// count only later typing as a change.
			textBoxEnterString = textBoxControl.Text;
			textBoxControl.TextModified=false;
			((CustomDataGrid)this.DataGridTableStyle.DataGrid).TextStringChanged = false;
			textBoxControl.Parent = TextBox.Parent;
			textBoxControl.Location = TextBox.Location;			
			textBoxControl.Size = new Size(textBoxControl.Width,TextBox.Height);
			// Shrinking the inherited TextBox to 0 by 0 leaves only the custom editor visible in
			// the cell.
			TextBox.Size = new Size(0,0);
			textBoxControl.Visible = true;
			// Removing the handler before adding it keeps a single Scroll subscription, however
			// many cells are edited.
			this.DataGridTableStyle.DataGrid.Scroll -= new EventHandler(HandleScroll);
			this.DataGridTableStyle.DataGrid.Scroll += new EventHandler(HandleScroll);
			textBoxControl.Focus();							
			if(focusControlEvent!=null)
			{
				focusControlEvent(textBoxControl);
			}
			
		}

		private void CustomTextBoxGotFocus(object sender, EventArgs e)
		{
			// Reloads the editor from the inherited TextBox and clears TextModified, replacing any
			// uncommitted editor text.
			textBoxControl.Text = TextBox.Text;
			textBoxControl.TextModified=false;
			// Edit takes currentRow when it opens a cell; focus takes it again from the grid's
			// current cell, for the modified and leave events.
			currentRow = ((CustomDataGrid)this.DataGridTableStyle.DataGrid).CurrentCell.RowNumber;
			if(focusControlEvent!=null)
			{
				focusControlEvent(textBoxControl);
			}
		}

		private void CustomTextBoxEnter(object sender, EventArgs e)
		{
			textBoxEnterString = textBoxControl.Text;
		}
		/// <summary>
		/// Any change to Text, including changes made in code, marks the grid's data source as
		/// modified.
		/// </summary>
		private void CustomTextBoxTextChanged(object sender, EventArgs e)
		{
			((CustomDataGrid)this.DataGridTableStyle.DataGrid).DataSourceModified = true;
			
			if(focusControlEvent!=null)
			{
				focusControlEvent(sender);
			}
		}

		/// <summary>
		/// Sets isLeaveOccured on the grid and hides the editor at the preferred row height. A
		/// modified value is committed only when the column is not read-only. CurrentCellLeave is
		/// then raised with the current text.
		/// </summary>
		private void CustomTextBoxLostFocus(object sender, EventArgs e)
		{
            ((CustomDataGrid)this.DataGridTableStyle.DataGrid).isLeaveOccured = true;

			textBoxControl.Hide();
			textBoxControl.Height = ((CustomDataGrid)this.DataGridTableStyle.DataGrid).PrefRowHeight;

			if(textBoxControl.TextModified && this.ReadOnly == false)//text has been changed
			{
                ((CustomDataGrid)this.DataGridTableStyle.DataGrid).TextStringChanged = true;
				textBoxEnterString = textBoxControl.Text;
				textBoxControl.TextModified = false;
				DataGridFormatCellEventArgs ev = new DataGridFormatCellEventArgs(currentRow, currentColumn);
				if(datagridModifiedEventHandler!=null)
				{
					datagridModifiedEventHandler(this,ev);
				}
			}

			DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(currentRow, currentColumn, textBoxControl.Text);
			if(currentCellLeaveEventHandler!=null)
			{
				currentCellLeaveEventHandler(this,args);
			}
		}

		private void CustomTextBoxKeyPress(object sender, KeyPressEventArgs e)
		{
			// The key is swallowed when the grid's current cell is in another column or this
			// column is read-only. DisableEnableEdit is raised in either case.
			if ( ((CustomDataGrid)this.DataGridTableStyle.DataGrid).CurrentCell.ColumnNumber != currentColumn || this.ReadOnly )
			{
				e.Handled = true;
			}

			if(focusControlEvent!=null)
			{
				focusControlEvent(sender);
			}

		}

		/// <summary>
		/// KeyDown applies the same column and read-only check.
		/// </summary>
		private void CustomTextBoxKeyDown(object sender, KeyEventArgs e) 
		{
			if( ((CustomDataGrid)this.DataGridTableStyle.DataGrid).CurrentCell.ColumnNumber != currentColumn || this.ReadOnly)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Moving the editor, as ChangeLocation does, commits a pending change and raises
		/// CurrentCellLeave as losing focus does, but the editor stays visible.
		/// </summary>
		private void CustomTextBoxLocationChanged(object sender, EventArgs e)
		{
			if(textBoxControl.TextModified && this.ReadOnly == false)//text has been changed
			{
                ((CustomDataGrid)this.DataGridTableStyle.DataGrid).TextStringChanged = true;
				textBoxEnterString = textBoxControl.Text;
				textBoxControl.TextModified = false;
				DataGridFormatCellEventArgs ev = new DataGridFormatCellEventArgs(currentRow, currentColumn);
				if(datagridModifiedEventHandler!=null)
				{
					datagridModifiedEventHandler(this,ev);
				}
			}
			
			DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(currentRow, currentColumn, textBoxControl.Text);
			if(currentCellLeaveEventHandler!=null)
			{
				currentCellLeaveEventHandler(this,args);
			}
			
		}
		private void CustomTextBoxMouseUp(object sender, MouseEventArgs e)
		{
			if(focusControlEvent!=null)
			{
				focusControlEvent(sender);
			}
		}

		/// <summary>
		/// Frees the editor control from this column, so it can serve another grid.
		/// </summary>
		public void DetachEvents()
		{
			// Removes the handlers that the constructor attached to the editor.
			if(textBoxControl != null)
			{
				textBoxControl.GotFocus -= new EventHandler(CustomTextBoxGotFocus);
				textBoxControl.Enter -= new EventHandler(CustomTextBoxEnter);
				textBoxControl.TextChanged -= new EventHandler(CustomTextBoxTextChanged);
				textBoxControl.LostFocus -= new EventHandler(CustomTextBoxLostFocus);
				textBoxControl.KeyPress -= new KeyPressEventHandler(CustomTextBoxKeyPress);
				textBoxControl.KeyDown -= new KeyEventHandler(CustomTextBoxKeyDown);
				textBoxControl.LocationChanged -= new EventHandler(CustomTextBoxLocationChanged);
				textBoxControl.MouseUp -= new MouseEventHandler(CustomTextBoxMouseUp);
			}
		}
		/// <summary>
		/// heightsList entries are read through reflection via HEIGHT_PROPERTY. The editor is moved
		/// to the row top plus CELL_OFFSET pixels, and while focused it is resized to the row
		/// height minus CELL_OFFSET.
		/// Every exception is swallowed.
		/// </summary>
		public void ChangeLocation(ref ArrayList heightsList)
		{
			try
			{
				int yPos = 0;
				if(textBoxControl != null)
				{
					// GetRowLocation fills yPos for currentRow using heightsList.
					GetRowLocation(currentRow, ref yPos, ref heightsList);

					// A column that was never entered has no entry text, so the editor is emptied
					// and marked unmodified.
					if(textBoxEnterString==null)
					{
						textBoxEnterString=string.Empty;
						textBoxControl.Text=string.Empty;						
						textBoxControl.TextModified = false;	
					}

					// If currentRow is past the end of heightsList, the indexer throws and the
					// catch swallows it, so the editor is not moved.
					if(heightsList[currentRow] != null)
					{
						PropertyInfo heightProperty = heightsList[currentRow].GetType().GetProperty(HEIGHT_PROPERTY);
						int height = (int)heightProperty.GetValue(heightsList[currentRow], null);
						// The height changes only while the editor has focus. A row height of 40
						// gives the editor 40 - CELL_OFFSET.
						if(height != textBoxControl.Height)
						{
							if(textBoxControl.Focused)
							{
								textBoxControl.Height = height - CELL_OFFSET;
							}
						}

						// Setting Location to a different point raises LocationChanged, which runs
						// CustomTextBoxLocationChanged.
						textBoxControl.Location = new Point(textBoxControl.Location.X, (yPos + CELL_OFFSET));
					}
					else
					{
						textBoxControl.Location = new Point(textBoxControl.Location.X, (yPos + CELL_OFFSET));
					}				
				}						
			}
			catch(Exception)
			{
			}
		}
		
	}
}
