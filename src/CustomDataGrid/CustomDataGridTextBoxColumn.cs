using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CustomDataGrid
{
	/// <summary>
	/// Extends the functionality of the default DataGridTextBoxColumn.
	/// </summary>
	public class CustomDataGridTextBoxColumn : DataGridTextBoxColumn
	{
		/// <summary>
		/// Accelerator markers: the ampersand makes the following letter the menu access key, so
		/// "Cu&amp;t" is reached with T.
		/// </summary>
		private const string UNDO        = "&Undo";
		private const string CUT         = "Cu&t";
		private const string COPY        = "&Copy";
		private const string PASTE       = "&Paste";
		private const string DELETE      = "&Delete";
		private const string SELECTALL   = "Select &All";
		/// <summary>
		/// Public so other columns and the grid can share one pixel inset for cell content.
		/// </summary>
		public const int CELL_OFFSET = 3;
		/// <summary>
		/// Name of the property read and written by reflection on the row objects returned by the
		/// grid's height calculation; renaming that property on those objects breaks
		/// UpdateRowHeight and ChangeLocation silently.
		/// </summary>
		public const string HEIGHT_PROPERTY = "Height";
		/// <summary>
		/// These three are stripped from pasted text so a cell value stays on one line and never
		/// holds a tab.
		/// </summary>
		private const string RETURN   = "\r";
		private const string END_LINE = "\n";
		private const string END_COLUMN = "\t";

		
		private int currentColumn;
		private int currentRow;
		private FormatCellEventHandler SetCellFormatEvent;

		/// <summary>
		/// Used for CustomDataGridNumUpDownColumn, CustomDataGridCustomTextBoxColumn and CustomDataGridComboBoxColumn
		/// </summary>
		protected bool isInheritTextBox = false;

		// Imports and constants for GetKeyState to determine if CAPS LOCK is toggled
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint="GetKeyState", ExactSpelling=true, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
		public static extern short GetKeyState(int keyCode);

		/// <summary>
		/// Fires before a cell is edited, in order to permit/prevent the edit
		/// </summary>
		public event FormatCellEventHandler SetCellFormat
		{
			add
			{
				SetCellFormatEvent += value;
			}
			remove
			{
				SetCellFormatEvent -= value;
			}
		}

		/// <summary>
		/// The Input Length field.
		/// </summary>
		public int inputLength = 40;
		
		/// <summary>Gets or sets the column's Input Length.</summary>
		public int  InputLength
		{
			get
			{
				return inputLength;
			}
			set
			{
				inputLength = value;
			}
		}

		///<summary>The current enter text box string</summary>
		private string textBoxEnterString = String.Empty;

		private HorizontalAlignment hAlignment;
		
		/// <summary>
		/// Used for setting/getting a CustomDataGridTextBoxColumn's alignment property
		/// </summary>
		/// <returns></returns>
		public HorizontalAlignment DataAlignment
		{ 
			get
			{
				return hAlignment;
			}
			set
			{
				hAlignment = value;
				// Maps the edit alignment to the draw alignment used when painting, so display and
				// editing line up; any value other than Center or Right falls back to Near.
				if (hAlignment == HorizontalAlignment.Center)
				{
					drawFormat.Alignment = StringAlignment.Center;
				}
				else if (hAlignment == HorizontalAlignment.Right)
				{
					drawFormat.Alignment = StringAlignment.Far;
				}
				else
				{
					drawFormat.Alignment = StringAlignment.Near;
				}
			}
		}


		/// <summary>
		/// To retreive the array list of row heights from the DBDataGrid
		/// </summary>
		/// <returns></returns>
		public ArrayList RowHeights
		{
			get
			{
				// Assumes the owning grid is a CustomDataGrid; with any other grid type this cast
				// throws.
				return ((CustomDataGrid)this.DataGridTableStyle.DataGrid).RowHeights;
			}
			set
			{
				((CustomDataGrid)this.DataGridTableStyle.DataGrid).RowHeights = value;
			}
		}
		#region UI Members for TextBox Control
		/// <summary>Context menu item. Click to perform Undo operation</summary>
		public MenuItem menuUndo = new MenuItem();
		/// <summary>Context menu item. Click to draw a seperator bar</summary>
		public MenuItem menuSep1 = new MenuItem();
		/// <summary>Context menu item. Click to perform cut operation</summary>
		public MenuItem menuCut  = new MenuItem();
		/// <summary>Context menu item. Click to perform copy operation</summary>
		public MenuItem menuCopy = new MenuItem();
		/// <summary>Context menu item. Click to perform paste operation</summary>
		public MenuItem menuPaste = new MenuItem();
		/// <summary>Context menu item. Click to perform delete operation</summary>
		public MenuItem menuDelete = new MenuItem();
		/// <summary>Context menu item. Click to draw a seperator bar</summary>
		public MenuItem menuSep2 = new MenuItem();
		/// <summary>Context menu item. Click to select all text in context menu</summary>
		public MenuItem menuSelectAll = new MenuItem();
		#endregion
		
		/// <summary>Construct the Custom Data Grid Text Box Column</summary>
		public CustomDataGridTextBoxColumn()
		{
			// The parameterless constructor builds no context menu and leaves the text box
			// single-line; only the column-index constructor sets those up.
			isHandleUpDown = false;
		}
		
		private StringFormat drawFormat = new StringFormat();

		private bool adjustHeight = true;
		
		/// <summary>Construct the Custom Data Grid Text Box Column with menu item</summary>
		/// <param name="col">The column index number</param>
		public CustomDataGridTextBoxColumn(int col)
		{
			currentColumn = col;
			isHandleUpDown = false;
			// Set before the menu is built; Edit sets it again each time because the base class
			// may reset it.
			this.TextBox.Multiline = true;

			#region TextBoxMenu Stuff

			// Indexes give the menu order: Undo, separator, Cut, Copy, Paste, Delete, separator,
			// Select All.
			menuUndo.Index = 1;
			// Removing before adding keeps a handler from being attached twice if this setup runs
			// again on the same item.
			menuUndo.Click -=new System.EventHandler(this.MenuUndoClick);
			menuUndo.Click +=new System.EventHandler(this.MenuUndoClick);
			menuUndo.Text = UNDO;
			// Undo and its separator stay hidden because MenuUndoClick does nothing.
			menuUndo.Visible = false;

			menuSep1.Index = 2;
			menuSep1.Text = "-";
			menuSep1.Visible = false;

			menuCut.Index      = 3;
			menuCut.Shortcut       = Shortcut.CtrlX;
			// Shortcut keys still work while hidden from the menu text.
			menuCut.ShowShortcut   = false;
			menuCut.Click         -=new System.EventHandler(this.MenuCutClick);
			menuCut.Click         +=new System.EventHandler(this.MenuCutClick);
			menuCut.Text       = CUT;

			menuCopy.Index     = 4;
			menuCopy.Shortcut      = Shortcut.CtrlC;
			menuCopy.ShowShortcut  = false;
			menuCopy.Click        -=new System.EventHandler(this.MenuCopyClick);
			menuCopy.Click        +=new System.EventHandler(this.MenuCopyClick);
			menuCopy.Text      = COPY;

			menuPaste.Index    = 5;
			menuPaste.Shortcut     = Shortcut.CtrlV;
			menuPaste.ShowShortcut = false;
			menuPaste.Click       -=new System.EventHandler(this.MenuPasteClick);
			menuPaste.Click       +=new System.EventHandler(this.MenuPasteClick);
			menuPaste.Text      = PASTE;

			menuDelete.Index   = 6;
			menuDelete.Shortcut    = Shortcut.Del;
			menuDelete.ShowShortcut= false;
			menuDelete.Click      -=new System.EventHandler(this.MenuDeleteClick);
			menuDelete.Click      +=new System.EventHandler(this.MenuDeleteClick);
			menuDelete.Text    = DELETE;

			menuSep2.Index     = 7;
			menuSep2.Text      = "-";

			menuSelectAll.Index    = 8;
			menuSelectAll.Shortcut = Shortcut.CtrlA;
			menuSelectAll.ShowShortcut = false;
			menuSelectAll.Click   -=new System.EventHandler(this.MenuSelectAllClick);
			menuSelectAll.Click   +=new System.EventHandler(this.MenuSelectAllClick);
			menuSelectAll.Text = SELECTALL;

			this.TextBox.ContextMenu = new ContextMenu();
			this.TextBox.ContextMenu.MenuItems.Add(menuUndo);
			this.TextBox.ContextMenu.MenuItems.Add(menuSep1);
			this.TextBox.ContextMenu.MenuItems.Add(menuCut);
			this.TextBox.ContextMenu.MenuItems.Add(menuCopy);
			this.TextBox.ContextMenu.MenuItems.Add(menuPaste);
			this.TextBox.ContextMenu.MenuItems.Add(menuDelete);
			this.TextBox.ContextMenu.MenuItems.Add(menuSep2);
			this.TextBox.ContextMenu.MenuItems.Add(menuSelectAll);

			// The popup handler enables or disables items each time the menu opens, based on the
			// selection and clipboard.
			this.TextBox.ContextMenu.Popup -= new EventHandler(ContextMenuPopupHandler);
			this.TextBox.ContextMenu.Popup += new EventHandler(ContextMenuPopupHandler);
			#endregion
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


		/// <summary>
		/// Method to calc the cell heights from the CustomDataGrid component
		/// </summary>
		/// <param name="heightsList">ref to an arraylist</param>
		protected void CalculateHeight(ref ArrayList heightsList)
		{
			((CustomDataGrid)this.DataGridTableStyle.DataGrid).CalculateHeights(ref heightsList);
		}

		/// <summary>
		/// Method to get the Yposition
		/// </summary>
		/// <param name="rowIndex">The row index</param>
		/// <param name="yPos">Ypos to be filled out</param>
		/// <param name="heightsList">Array of int heights for the rows</param>
		protected void GetRowLocation(int rowIndex, ref int yPos, ref ArrayList heightsList)
		{
			((CustomDataGrid)this.DataGridTableStyle.DataGrid).GetRowLocation(rowIndex, ref yPos, ref heightsList);
		}


		/// <summary>
		/// Method to update the row height after each column paint
		/// </summary>
		/// <param name="rowNum">the current row number</param>
		protected void UpdateRowHeight(int rowNum)
		{
			// Any failure here, such as a row index beyond the computed list, leaves the row
			// height as it is.
			try
			{
				int tallestHeight = 0;
				ArrayList heights = new ArrayList();
				this.CalculateHeight(ref heights);
				// The list from CalculateHeights is indexed by row, so rowNum must be a valid row.
				object heightClassObject = heights[rowNum];

				#region Use Reflection to get the "Height"
				PropertyInfo propertyInfoHeight = heightClassObject.GetType().GetProperty(CustomDataGridTextBoxColumn.HEIGHT_PROPERTY);				
				Int32 heightValue = (Int32)propertyInfoHeight.GetValue(heightClassObject, null);
				#endregion

				// RowHeights holds the text heights measured for each column of the row now
				// painting; without it there is nothing to fit to.
				if(RowHeights == null)
				{
					return;
				}
				// Keeps the tallest cell height in the row; for heights 15, 28 and 17 the row must
				// be at least 28.
				for(int i = 0; i < RowHeights.Count; i++)
				{
					int currHeight = (int)RowHeights[i];
					if(currHeight > tallestHeight)
					{
						tallestHeight = currHeight;
					}
				}
				// Handle the greater than case toAdjust the row height up
				if(tallestHeight  > heightValue)
				{
					propertyInfoHeight.SetValue(heightClassObject, tallestHeight, null);
				}
				// Handle the case in which it needs to get bigger or smaller respecting the default table style row height
				// and never below the tallest cell
				else if((tallestHeight < heightValue && heightValue > ((CustomDataGrid)this.DataGridTableStyle.DataGrid).PrefRowHeight)|| (heightValue < ((CustomDataGrid)this.DataGridTableStyle.DataGrid).PrefRowHeight))
				{
					propertyInfoHeight.SetValue(heightClassObject, Math.Max(tallestHeight, ((CustomDataGrid)this.DataGridTableStyle.DataGrid).PrefRowHeight), null);
				}
			}
			catch 
			{
			}
		}

		
		
		/// <summary>
		/// Reset the row height
		/// </summary>
		protected void ResetHeight()
		{
			((CustomDataGrid)this.DataGridTableStyle.DataGrid).ResetHeight();
		}

		/// <summary>
		/// Calcs the string height for a given control, used to make multi row capable 
		/// datagrid cells.
		/// </summary>
		/// <param name="activeControl">The active control to calc data of</param>
		/// <param name="graphics">The graphics object currently being used</param>
		/// <param name="alignment">The align of the cell</param>
		/// <returns>returns the current control's string's row height</returns>
		protected int CalcStringHeight(Control activeControl, Graphics graphics, StringFormat alignment)
		{
			// If any measuring step throws, the preferred row height is returned so the layout
			// keeps a usable value.
			try
			{
				Graphics tempGraphic = null;
				SizeF textSize;

				StringFormat format = null;
				// Comparing a StringFormat to an empty string is never true, so only null builds a
				// format from the column's Alignment.
				if(alignment == null || alignment.Equals(String.Empty))
				{
					format = new StringFormat();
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
				}
				else
				{
					format = alignment;
				}
				// If the graphics is null then create and destroy graphics so ensure we aren't leaving resources lying around
				if(graphics == null)
				{
					tempGraphic = activeControl.CreateGraphics();
					textSize = tempGraphic.MeasureString(activeControl.Text, activeControl.Font, activeControl.Width, format);
					tempGraphic.Dispose();
				}
				// Just use the current graphics environment that was passed in	to crate the graphic envioronment
				else
				{
					tempGraphic = graphics;
					textSize = tempGraphic.MeasureString(activeControl.Text, activeControl.Font, activeControl.Width, format);
				}
				// Rounded up so text is never clipped; a measured 17.2 gives 18.
				return (int)Math.Ceiling(textSize.Height);	
			}
			catch
			{
				return ((CustomDataGrid)this.DataGridTableStyle.DataGrid).PrefRowHeight;
			}
		}

		#region Editing Code
		/// <summary>
		///Locks edits into the datasource and grid cells, and calculates and updates the row heights 
		///so that multiple row edits are accounted for and respected.
		///</summary>
		/// <param name="source">The data object</param>
		/// <param name="rowNum">the number row</param>
		/// <param name="bounds">bounds of control</param>
		/// <param name="readOnly">if readOnly be true , else be false</param>
		/// <param name="instantText">no use</param>
		/// <param name="cellIsVisible">if visible be true , else be false</param>
		protected override void Edit(CurrencyManager source, 
			int rowNum, Rectangle bounds, bool readOnly, string instantText,
			bool cellIsVisible) 
		{
			// Read-only columns never open an editor, whatever the host returns.
			if (this.ReadOnly)
				return; 
			
			this.TextBox.Multiline = true;

			((CustomDataGrid)this.DataGridTableStyle.DataGrid).currentLeaveRow = rowNum;
			((CustomDataGrid)this.DataGridTableStyle.DataGrid).currentLeaveColumn = currentColumn;

			currentRow = rowNum;
			// Limits typing to InputLength, 40 unless changed; MenuPasteClick also trims to this.
			this.TextBox.MaxLength = this.InputLength;

			// The host sees the row and column first and can refuse the edit by clearing
			// IsEditable; with no handler the args keep their default.
			DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(rowNum, currentColumn);
			if (SetCellFormatEvent != null)
			{
				SetCellFormatEvent (this, args); 
			}
			if (!args.IsEditable)
			{
				return;
			}

			// No edit while no column is selected in the grid.
			if (((CustomDataGrid)this.DataGridTableStyle.DataGrid).SelectedColumn == -1)
			{
				return;
			}

			
			object value = this.GetColumnValueAtRow(source, rowNum); 

			// Throws if the column value at this row is null.
			string str = value.ToString();
			textBoxEnterString = str;

			// Reset the multiline textbox option
			this.TextBox.Multiline = adjustHeight;

			// Base Edit aligns the editor to the column's Alignment, so the edit alignment is
			// applied after it.
			base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);
			base.TextBox.TextAlign = this.hAlignment;
		}
		#endregion


		#region Private Members

		private bool overrideAutoWidth = false;

		/// <summary>Override the auto width set. Use the specified width</summary>
		public bool OverrideAutoWidth
		{
			get
			{
				return overrideAutoWidth;
			}
			set
			{
				overrideAutoWidth = value;
			}
		}
		/// <summary>
		/// to reset the iteration
		/// </summary>
		public void ResetIterations()
		{
			currentIteration = 0;
		}

		private int currentIteration = 0;
		/// <summary>
		/// Checks the CAPS LOCK key state on an application idle.
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event args</param>
		public void OnIdle(object sender, EventArgs e)
		{
			try
			{
				// The result is read and discarded here.
				GetKeyState((int)Keys.CapsLock);
			}
			catch (Exception)
			{
			}
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// This causes the context menus select all event to be fired
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event args</param>
		public void MenuSelectAllClick(Object sender, EventArgs e)
		{
			TextBox.SelectAll();
		}

		/// <summary>
		/// The undo menu event/undo method which is not implemented
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event args</param>
		public void MenuUndoClick(Object sender, EventArgs e)
		{
		}
	
		/// <summary>
		/// The context menu copy event which performs a copy to the clipboard
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event args</param>
		public void MenuCopyClick(Object sender, EventArgs e)
		{
			this.TextBox.Copy();

		}
		/// <summary>
		/// The paste event handler for the paste context menu selection
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event args</param>
		public void MenuPasteClick(Object sender, EventArgs e)
		{
			// Paste first, then clean the whole text; clipboard text may bring tabs and line
			// breaks into the cell.
			TextBox.Paste();
			if(TextBox.Text.IndexOf(END_COLUMN) != -1)
			{
				TextBox.Text = TextBox.Text.Replace(END_COLUMN, String.Empty);
			}
			if(TextBox.Text.IndexOf(RETURN) != -1)
			{
				TextBox.Text = TextBox.Text.Replace(RETURN, String.Empty);
			}
			if(TextBox.Text.IndexOf(END_LINE) != -1)
			{
				TextBox.Text = TextBox.Text.Replace(END_LINE, String.Empty);
			}
			// Trimmed after stripping so removed characters don't count toward the limit.
			if(TextBox.Text.Length > TextBox.MaxLength)
			{
				TextBox.Text = TextBox.Text.Substring(0, TextBox.MaxLength);
			}
		}
		/// <summary>
		/// The context menu cut selection event handler
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">the event args</param>
		public void MenuCutClick(Object sender, EventArgs e)
		{
			TextBox.Cut();
		}
		/// <summary>
		/// Handles Context Menu Delete Item Clicks
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event args</param>
		public void MenuDeleteClick(Object sender, EventArgs e)
		{
			try
			{
				if(this.ReadOnly)
					return;

				// Delete removes the selection, or else the one character after the caret; at the
				// end of the text nothing is removed.
				if(!TextBox.SelectedText.Equals(String.Empty))
				{
					TextBox.SelectedText = String.Empty;
				}
				else if(!TextBox.Text.Equals(String.Empty) && TextBox.SelectionStart < TextBox.Text.Length) 
				{
					int tempInt = TextBox.SelectionStart;
					TextBox.Text = TextBox.Text.Remove(TextBox.SelectionStart ,1);
					// Setting Text moves the caret to the start, so the old position is put back.
					TextBox.SelectionStart = tempInt;
				}
				// The value is written straight into the data row; this only works when the grid's
				// DataSource is a DataTable and rows are not sorted or filtered, and any failure
				// is ignored.
				System.Data.DataTable tempTable = (System.Data.DataTable)this.DataGridTableStyle.DataGrid.DataSource;
				System.Data.DataRow dRow = tempTable.Rows[currentRow];
				dRow[currentColumn] = this.TextBox.Text;
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Handles Context Menu sensitivity based on edit state
		/// </summary>
		/// <param name="sender">The sender object</param>
		/// <param name="e">The event args</param>
		public void ContextMenuPopupHandler(Object sender, EventArgs e)
		{
			// Cut, Copy and Delete need a selection.
			if(TextBox.SelectedText == String.Empty)
			{
				menuCut.Enabled = false;
				menuCopy.Enabled = false;
				menuDelete.Enabled = false;
			}
			else
			{
				menuCut.Enabled = true;
				menuCopy.Enabled = true;
				menuDelete.Enabled = true;
			}
			string cbdata;

			// Unicode text is asked for with conversion allowed, so other text formats also count.
			cbdata = (string)Clipboard.GetDataObject().GetData(DataFormats.UnicodeText,true);
			
			if(cbdata == null || cbdata == String.Empty)
			{
				menuPaste.Enabled = false;
			}
			else if(cbdata.IndexOf(END_COLUMN) != -1 && cbdata.IndexOf(RETURN) != -1)
			{
				menuPaste.Enabled = false;
			}
			else
			{
				menuPaste.Enabled = true;
			}
			
			menuSelectAll.Enabled = true;
		}
		#endregion

		/// <summary>
		/// The overriden get cell image method
		/// </summary>
		/// <param name="rowNum">The curr number</param>
		/// <param name="g">Graphics object</param>
		/// <param name="bounds">the boundaries</param>
		public void GetCellImage(int rowNum, ref Graphics g, ref Rectangle bounds)
		{
			// The currency manager comes from the grid's binding context for its data source.
			CurrencyManager source = (CurrencyManager) this.DataGridTableStyle.DataGrid.BindingContext[this.DataGridTableStyle.DataGrid.DataSource];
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
			Object value = this.GetColumnValueAtRow(source, rowNum);
			// Throws if the value is null, so the null check below is only reached with a value
			// present.
			string backUpStr = value.ToString();
			//Gets the value of the cell u need to edit.
			Object objValue = GetColumnValueAtRow(source, rowNum);
			string displayText;
			if (objValue == null)
			{
				displayText = NullText;
			}
			else
			{
				try
				{
					displayText = GetColumnValueAtRow(source, rowNum).ToString();
				}
				catch 
				{
					displayText = NullText;
				}
			}
			// Drawn in the column width and the editor height, in black, whatever the selection
			// state.
			RectangleF textRect = new RectangleF(bounds.X, bounds.Y, Width, this.TextBox.Height);
			
			g.DrawString(displayText, this.TextBox.Font, Brushes.Black, textRect, format);
			format.Dispose();
		}
    }
}
