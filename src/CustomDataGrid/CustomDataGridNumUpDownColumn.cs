using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace CustomDataGrid
{
	/// <summary>
	/// Subclass of the text column that shows a CustomNumericUpDown over the cell while editing
	/// and draws values centred when not.
	/// </summary>
	public class CustomDataGridNumUpDownColumn : CustomDataGridTextBoxColumn
	{
		/// <summary>
		/// Pixels that ChangeLocation puts the spin control below the centre of its row.
		/// </summary>
		private const int NUM_OFFSET = 1;
		private CustomNumericUpDown.CustomNumericUpDown spinControl;
		/// <summary>
		/// Own copies of column, row and the up/down flag hide the base class fields; the base ones
		/// are not set by this class's constructor.
		/// </summary>
		private int currentColumn;
		/// <summary>
		/// -1 until the spin control first gets focus or a row is set.
		/// </summary>
		private int currentRow = -1;

		private FormatCellEventHandler SetNumCellFormatEvent;
		private FormatCellEventHandler ChangeSpinValueEvent;

		private FormatCellEventHandler DataGridNumSaveEvent;

		///<summary>The current enter text box string</summary>
		private string textBoxEnterString;

		
		/// <summary>
		/// Attaches the event with the delegate that has to be fired when the cells data is changed.
		/// </summary>
		public event FormatCellEventHandler SetNumCellFormat
		{
			add
			{
				SetNumCellFormatEvent += value;
			}
			remove
			{
				SetNumCellFormatEvent -= value;
			}
		}

		/// <summary>
		/// Attaches the event with the delegate that allows external classes to change the value of the spin control, and update the data source accordingly.
		/// </summary>
		public event FormatCellEventHandler ChangeSpinValue
		{
			add
			{
				ChangeSpinValueEvent += value;
			}
			remove
			{
				ChangeSpinValueEvent -= value;
			}
		}

		/// <summary>
		/// Event to  indicate that the data saved out of the spincontrol is different from the display value, and that we need to save out correction data.
		/// </summary>
		public event FormatCellEventHandler DatagridHasModified
		{
			add
			{
				DataGridNumSaveEvent += value;
			}
			remove
			{
				DataGridNumSaveEvent -= value;
			}
		}

		private ControlFocusEvent ControlFocusEvent;

		/// <summary>
		/// Attached to a named delegate in the DBDataGrid Class, it is for setting the focus time.
		/// </summary>
		public event ControlFocusEvent DisableEnableEdit
		{
			add
			{
				ControlFocusEvent += value;
			}
			remove
			{
				ControlFocusEvent -= value;
			}
		}
		/// <summary>
		/// Event to get the enter event from the contained control as well
		/// as to set the selectedText and such
		/// </summary>
		public event ControlEvent ControlEnter;

		/// <summary>
		/// Returns the spin control for this cell.
		/// </summary>
		public Control FocusedControl 
		{
			get
			{ 
				return spinControl;
			}
		}


		/// <summary>
		/// Construct the custom datagrid column 
		/// </summary>
		/// <param name="column">parent column</param>
		/// <param name="cellControl">The numeric upDown control that is placed in this column as the cell for this </param>
		public CustomDataGridNumUpDownColumn(Control cellControl, int column)
		{
			this.spinControl = (CustomNumericUpDown.CustomNumericUpDown)cellControl;
			// One spin control instance is reused for every row in this column.
			this.spinControl.ImeMode = ImeMode.On;
                        
			// Remove-then-add keeps each handler attached once even if the same control is handed
			// to another column instance.
			this.spinControl.Leave -=new System.EventHandler(this.SpinControlLeave);
			this.spinControl.Leave +=new System.EventHandler(this.SpinControlLeave);

			this.spinControl.GotFocus -=new System.EventHandler(this.SpinControlGotFocus);
			this.spinControl.GotFocus +=new System.EventHandler(this.SpinControlGotFocus);

			this.spinControl.Enter -=new System.EventHandler(this.SpinControlEnter);
			this.spinControl.Enter +=new System.EventHandler(this.SpinControlEnter);

			this.spinControl.KeyUp -=new System.Windows.Forms.KeyEventHandler(this.SpinControlKeyUp);
			this.spinControl.KeyUp +=new System.Windows.Forms.KeyEventHandler(this.SpinControlKeyUp);

			this.spinControl.MouseUp -=new System.Windows.Forms.MouseEventHandler(this.SpinControlMouseUp);
			this.spinControl.MouseUp +=new System.Windows.Forms.MouseEventHandler(this.SpinControlMouseUp);

			this.spinControl.ValueChanged -=new System.EventHandler(this.SpinControlValueChanged);
			this.spinControl.ValueChanged +=new System.EventHandler(this.SpinControlValueChanged);

			// SaveValue and ValueChanged share one handler, so both save paths raise the same
			// events.
			this.spinControl.SaveValue-=new CustomNumericUpDown.CustomNumericUpDown.ValueChangedDelegate(this.SpinControlValueChanged);
			this.spinControl.SaveValue+=new CustomNumericUpDown.CustomNumericUpDown.ValueChangedDelegate(this.SpinControlValueChanged);


			this.spinControl.TextChanged -=new System.EventHandler(this.SpinControlTextChanged);
			this.spinControl.TextChanged +=new System.EventHandler(this.SpinControlTextChanged);

			currentColumn = column;

			// Marks this as a text-box-based column.
			this.isInheritTextBox = true;
			isHandleUpDown = false;
		}

		/// <summary>Boolean to indicate if the current column is a spin control column, for capslock checking
		///which is only done for regular datagid columns, 
		///this does not have to be set for textbox column only for  </summary>
		private bool isHandleUpDown;

		/// <summary>Read write accesor to the bool as to whether the column is a spin control column</summary>
		public bool IsUpDown
		{
			get
			{ 
				return this.isHandleUpDown;
			}
			set
			{ 
				isHandleUpDown = value;
			}
		}
		#region PaintingCode
		/// <summary>
		/// This code paints the cells of this column.
		/// </summary>
		/// <param name="g">Graphics object.</param>
		/// <param name="bounds">Bounds of the column cell.</param>
		/// <param name="source">Currency manager object.</param>
		/// <param name="rowNum">Row number.</param>
		/// <param name="backBrush">Background brush.</param>
		/// <param name="foreBrush">Foreground brush.</param>
		/// <param name="alignToRight">align to right if true otherwise false.</param>
		protected override void Paint(
			Graphics g,
			Rectangle bounds,
			CurrencyManager source,
			int rowNum,
			Brush backBrush,
			Brush foreBrush,
			bool alignToRight)
		{
			DataTable table = (DataTable)this.DataGridTableStyle.DataGrid.DataSource;
			// Column 0 starts a new list of text heights for the row; later columns add to it and
			// the last column fits the row, so the columns must be painted in order, starting at
			// 0.
			if(currentColumn == 0)
			{
				// The argument is only a starting capacity; the list starts empty.
				RowHeights = new ArrayList(table.Columns.Count);
			}
			StringFormat format = new StringFormat();
			if(this.Alignment == HorizontalAlignment.Left)
			{
				format.Alignment = StringAlignment.Near;
			}
			else if(this.Alignment == HorizontalAlignment.Center)
			{
				format.Alignment = StringAlignment.Center;
			}
			else
			{
				format.Alignment = StringAlignment.Far;
			}
			// Selected rows skip the host's formatting event and draw in white on the table's
			// selection colour.
			if(((CustomDataGrid)this.DataGridTableStyle.DataGrid).SelectedRowsContains(rowNum))
			{
				Object val = this.GetColumnValueAtRow(source, rowNum);
				string displayStr = val.ToString();
				using(Brush selectionBrush = new SolidBrush(this.DataGridTableStyle.SelectionBackColor))
				{
					g.FillRectangle(selectionBrush, bounds);
				}
				// Text height stuff;
				float height = g.MeasureString(displayStr, this.TextBox.Font, Width, format).Height;
				int textHeight =  (int)Math.Ceiling(height);

				// Hack for auto width;
				int yPos = bounds.Y + (bounds.Height / 2) - (this.DataGridTableStyle.DataGrid.Font.Height / 2);
				SizeF sizeF = g.MeasureString(displayStr, this.DataGridTableStyle.DataGrid.Font);
				float floatWidth = sizeF.Width;
				int textWidth = (int)floatWidth;
				int xPos = bounds.X + ((bounds.Width - textWidth) / 2);
				// Each painted cell adds exactly one height, so the list has one entry per column
				// when the last column paints.
				RowHeights.Add(textHeight);
				g.DrawString(displayStr, this.DataGridTableStyle.DataGrid.Font, Brushes.White, xPos, yPos);
			}
			else
			{
				Object val = this.GetColumnValueAtRow(source, rowNum);
				string displayStr = val.ToString();
				// The host may change the back brush through SetNumCellFormat; the text is still
				// drawn in black.
				DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(rowNum, currentColumn, this.DataGridTableStyle.DataGrid.Font, backBrush, foreBrush);
				if(SetNumCellFormatEvent != null)
				{
					SetNumCellFormatEvent(this, args);
				}
				g.FillRectangle(args.BackBrush, bounds.X, bounds.Y, bounds.Width, bounds.Height );
				// Text height stuff;
				SizeF size = g.MeasureString(displayStr, this.TextBox.Font, Width, format);
				int textHeight =  (int)Math.Ceiling(size.Height);
				RowHeights.Add(textHeight);
				Font font = this.DataGridTableStyle.DataGrid.Font;
				int yPos = bounds.Y + (bounds.Height / 2) - (font.Height / 2);

				// Hack for auto width;
				SizeF sizeF = g.MeasureString(displayStr, font);
				float floatWidth = sizeF.Width;
				int textWidth = (int)floatWidth;
				int xPos = bounds.X + ((bounds.Width - textWidth) / 2);
				g.DrawString(displayStr, font, Brushes.Black, xPos, yPos);
			}
			// Only the last column fits the row, once all heights for it have been collected.
			if(currentColumn == (table.Columns.Count -1))
			{			
				UpdateRowHeight(rowNum);
			}
			format.Dispose();
		}
		#endregion


		#region Event Handlers
	
		private void HandleScroll ( Object sender, EventArgs e ) 
		{
			// Hides the editor on scroll so it does not float over another row, and resets its
			// height for the next edit.
			if(spinControl.Visible)
			{
				spinControl.Hide ();
				spinControl.Height = ((CustomDataGrid)this.DataGridTableStyle.DataGrid).PrefRowHeight;
			}
		}

		/// <summary>
		/// Event handler to receive the selected value upon changing it
		/// </summary>
		/// <param name="sender">Sending NumUpDown buttong</param>
		/// <param name="e">unused</param>
		public void SpinControlValueChanged(System.Object sender, System.EventArgs e)
		{
			DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(this.currentRow, this.currentColumn, this.spinControl.Value.ToString());
			((CustomDataGrid)this.DataGridTableStyle.DataGrid).TextStringChanged = true;
			// Marks the grid as changed and clears the control's own modified flag before telling
			// listeners.
			spinControl.TextModified = false;
			
			DataGridFormatCellEventArgs modifiedArgs = new DataGridFormatCellEventArgs(this.currentRow, this.currentColumn);
			if(DataGridNumSaveEvent != null)
			{
				// Listeners are told about the save before the new value goes out through
				// ChangeSpinValue.
				DataGridNumSaveEvent(this, modifiedArgs);
			}

			if (ChangeSpinValueEvent != null)
			{
				  ChangeSpinValueEvent(this.spinControl, args);
			}
		}

		/// <summary>
		/// Event handler fired when leaving the Spincontrol cell, to hide the spin control
		/// </summary>
		/// <param name="sender">The sender object, the sending NumUpDown control</param>
		/// <param name="e">The event parameters</param>
		public void SpinControlLeave(System.Object sender, System.EventArgs e)
		{
			spinControl.Hide();
			// Height is reset because multi-row cells may have made the control taller.
			spinControl.Height = ((CustomDataGrid)this.DataGridTableStyle.DataGrid).PrefRowHeight;
		}
		#endregion
		
		/// <summary>
		/// Inherited edit method from the DataGridTextBoxColumn
		/// </summary>
		/// <param name="source">The datasource currency manager</param>
		/// <param name="rowNum">The row number</param>
		/// <param name="bounds">Bounds of the edit region</param>
		/// <param name="readOnly">if readonly</param>
		/// <param name="instantText">instant text for the cell</param>
		/// <param name="cellIsVisible">Cell is currently visible</param>
		protected override void Edit(
			CurrencyManager source, 
			int rowNum, 
			Rectangle bounds, 
			bool readOnly, 
			string instantText,
			bool cellIsVisible)
		{
			// Unlike the base Edit, a refused edit still raises the focus event so the host can
			// update its state.
			DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(rowNum, currentColumn);
			if(SetNumCellFormatEvent != null)
			{
				SetNumCellFormatEvent(this, args);
			}
			if(!args.IsEditable)
			{
				if(ControlFocusEvent != null)
				{
					ControlFocusEvent(this.spinControl);
				}
				return;
			}

			if(((CustomDataGrid)this.DataGridTableStyle.DataGrid).SelectedColumn == -1)
			{
				return;
			}
			// The base Edit places the text box; the spin control then takes its parent and place
			// and the text box is hidden.
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);


			this.spinControl.BringToFront();
			this.spinControl.Parent = this.TextBox.Parent;
			// Centres the spin control in the cell; for a 40-pixel row and a 20-pixel control, Top
			// is bounds.Top + 10.
			spinControl.Top = bounds.Top + (bounds.Height / 2) - (spinControl.Height / 2);

			spinControl.Left = bounds.Left;
			this.TextBox.Visible = false;
			
			spinControl.Visible = true;
			this.DataGridTableStyle.DataGrid.Scroll -= new EventHandler(HandleScroll);
			this.DataGridTableStyle.DataGrid.Scroll += new EventHandler(HandleScroll);

			// Check to see if the text box's value is within the bounds of the spincontrol's value.
			// Then load the value and if not don't load the value.
			if(this.TextBox.Text != String.Empty && decimal.Parse(this.TextBox.Text) >= spinControl.Minimum
				&& decimal.Parse(this.TextBox.Text) <= spinControl.Maximum
				&& ((decimal.Parse(this.TextBox.Text) - spinControl.Minimum) % spinControl.Increment == 0))
			{
				// LoadingValue is raised while loading so the control can tell loading apart from
				// a user change.
				spinControl.LoadingValue = true;
				spinControl.Text = TextBox.Text;
				spinControl.SetStandardValue(spinControl.Text);
				
				spinControl.LoadingValue = false;
			}

			textBoxEnterString = spinControl.Text;
			spinControl.TextModified = false;
			((CustomDataGrid)this.DataGridTableStyle.DataGrid).TextStringChanged = false;
			this.spinControl.Select(0, 0);
			spinControl.Focus();
			if(ControlFocusEvent != null)
			{
				ControlFocusEvent(this.spinControl);
			}
		}

		/// <summary>
		/// Sets the current row and column when the control is selected to enter a cell
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event parameters</param>
		private void SpinControlGotFocus(System.Object sender, System.EventArgs e)
		{
			// The row is taken from the grid's current cell, since focus can arrive without Edit
			// having run for it.
			this.currentRow = ((CustomDataGrid)this.DataGridTableStyle.DataGrid).CurrentCell.RowNumber;
			if(ControlFocusEvent != null)
			{
				ControlFocusEvent(sender);
			}
		}

		/// <summary>
		/// gets the focus of the control
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event parameters</param>
		private void SpinControlEnter(System.Object sender, System.EventArgs e)
		{
			// Reads the hidden text box, so this is the cell value as it was loaded, not the spin
			// text.
			textBoxEnterString = TextBox.Text;
			if(ControlEnter != null)
			{
				ControlEnter(this.spinControl, e);
			}
		}
		/// <summary>
		/// Key up to show focus event
		/// of control
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event parameters</param>
		private void SpinControlKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
			if(ControlFocusEvent != null)
			{
				ControlFocusEvent(this.spinControl);
			}        
		}

		/// <summary>
		/// When the text changed the focus event from the passed in function is fired
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event parameters</param>
		private void SpinControlTextChanged(object sender, System.EventArgs e)
		{
			if(ControlFocusEvent != null)
			{
				ControlFocusEvent(this.spinControl);
			}
		}

		/// <summary>
		/// drop down may call this method
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event parameters</param>
		private void SpinControlMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(ControlFocusEvent != null)
			{
				ControlFocusEvent(this.spinControl);
			}
		}

        /// <summary>
		/// Resolves Faulty detaching by 
		/// detaching all instances of the attached
		/// events from the spin control.
		/// </summary>
		public void DetachEvents()
		{
			if(this.spinControl != null)
			{
				this.spinControl.Leave -=new System.EventHandler(this.SpinControlLeave);
				this.spinControl.GotFocus -=new System.EventHandler(this.SpinControlGotFocus);
				this.spinControl.Enter -=new System.EventHandler(this.SpinControlEnter);
				this.spinControl.KeyUp -=new System.Windows.Forms.KeyEventHandler(this.SpinControlKeyUp);
				this.spinControl.MouseUp -=new System.Windows.Forms.MouseEventHandler(this.SpinControlMouseUp);
				this.spinControl.ValueChanged -=new System.EventHandler(this.SpinControlValueChanged);
				this.spinControl.SaveValue-=new CustomNumericUpDown.CustomNumericUpDown.ValueChangedDelegate(this.SpinControlValueChanged);
				this.spinControl.TextChanged -=new System.EventHandler(this.SpinControlTextChanged);
			}			
		}

		/// <summary>
		/// Change the location of the spin control
		/// Needs to be called whenever the arrays are changed
		/// </summary>
		/// <param name="heights"></param>
		public void ChangeLocation(ref ArrayList heights)
		{
			// This is for multi-row
			int yPos = 0;
			if(this.spinControl != null)
			{
				GetRowLocation(currentRow, ref yPos, ref heights);
				if(heights[currentRow] != null)
				{
					#region Use Reflection to get the "Height"
					PropertyInfo propertyInfoHeight = heights[currentRow].GetType().GetProperty(CustomDataGridTextBoxColumn.HEIGHT_PROPERTY);				
					Int32 heightValue = (Int32)propertyInfoHeight.GetValue(heights[currentRow], null);
					#endregion

					// Centres the control in the row, plus one pixel; for yPos 100, height 40 and
					// control 20, Y is 111.
					spinControl.Location = new Point(spinControl.Location.X, yPos + heightValue/2 - spinControl.Height/2 + NUM_OFFSET);
				}
				else
				{	// Fix for row height = 0 issue
					// With no height entry the control goes to the top of the row.
					spinControl.Location = new Point(spinControl.Location.X, yPos);
				}
			}
		}
	}
}
