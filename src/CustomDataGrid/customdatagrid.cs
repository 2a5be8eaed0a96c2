using System;
using System.Data;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Windows.Forms;   
using System.Reflection;

namespace CustomDataGrid
{
	/// <summary>
	/// Contains event parameters that enable us to change the font, background color,
	/// or the formatting style for the cell being displayed.
	/// </summary>
	public class DataGridFormatCellEventArgs: EventArgs
	{
		int columnNum;
		int rowNum;
		Font font;
		Brush backBrush;
		Brush foreBrush;
		bool isEditable;
        int selIndex;
        String editString;
		
		/// <summary>
		/// Event that gives us the column and the row number of the cell
		/// </summary>
		/// <param name="row"> The row number of the cell</param>
		/// <param name="col"> The column number of the cell</param>
        /// <param name="editText"> text of the cell being edited</param>
        public DataGridFormatCellEventArgs(int row, int col, string editText)
        {
            rowNum = row;
            columnNum = col;
            // Cells start editable, and the format handler can lock one by clearing IsEditable.
            isEditable = true;
            editString = editText;
        }

        /// <summary>
        /// EditString stays null with this constructor.
        /// </summary>
        public DataGridFormatCellEventArgs(int row, int col)
        {
            rowNum = row;
            columnNum = col;
            isEditable = true;
        }

		/// <summary>
		/// Only this constructor sets TextFont and the brushes. The others leave them null.
		/// </summary>
		public DataGridFormatCellEventArgs(int row, int col, Font fontType, Brush bckBrush, Brush freBrush)
		{
			rowNum = row;
			columnNum = col;
			font = fontType;
			backBrush = bckBrush;
			foreBrush = freBrush;
			isEditable = true;
		}

		/// <summary>
		/// Gets the DataGrid column number that triggered the FormatCell event.
		/// </summary>
		public int Column
		{
			get
			{
				return columnNum;
			}
			set
			{
				columnNum = value;
			}
		}
		/// <summary>
		/// Gets the DataGrid row number that triggered the FormatCell event.
		/// </summary>
		public int Row
		{
			get
			{
				return rowNum;
			}
			set
			{
				rowNum = value;
			}
		}

        public int SelIndex
        {
            get
            {
                return selIndex;
            }
            set
            {
                selIndex = value;
            }
        }

		/// <summary>
		/// Gets or sets the font of the cell being drawn.  Upon entry, this
		/// is set to the DataGrid.Font property.  
		/// </summary>
		/// <remarks>
		/// If the text font is changed for one cell, it needs to be
		/// changed for all cells in the row, otherwise the text in the
		/// non-formatted cells will appear blurry.
		/// </remarks>
		public Font TextFont
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
			}
		}
		/// <summary>
		/// gets or sets the brush used to paint the cell background.
		/// </summary>
		public Brush BackBrush
		{
			get
			{
				return backBrush;
			}
			set
			{
				backBrush = value;
			}
		}
		/// <summary>
		/// gets or sets the brush used to paint the cell text
		/// </summary>
		public Brush ForeBrush
		{
			get
			{
				return foreBrush;
			}
			set
			{
				foreBrush = value;
			}
		}
		/// <summary>
		/// Gets or sets a boolean value that tells the DataGrid if this
		/// control/cell is editable.  Allows for formatting by locking
		/// on a per cell basis.
		/// </summary>
		public bool IsEditable
		{
			get
			{
				return isEditable;
			}
			set
			{
				isEditable = value;
			}
		}

        public String EditString
        {
            get
            {
                return editString;
            }
            set
            {
                editString = value;
            }
        }
		
	}

    public class CustomDataGridComboBoxColumn : CustomDataGridTextBoxColumn
    {
        #region Events
        public event FormatCellEventHandler SetComboCellFormat;
        public event FormatCellEventHandler SetComboChoices;
        public event FormatCellEventHandler ComtComboChoices;
        public event FormatCellEventHandler LeaveComboCell;
        public event FormatCellEventHandler ClickComboChoices;
        public event ControlFocusEvent DisableEnableEdit;
        public event ControlEvent ControlEnter;
        public event FormatCellEventHandler DatagridHasModified;
        #endregion

        #region Constants
        /// <summary>
        /// Vertical offset of the combo box within a row, also taken off the masking panel's
        /// height.
        /// </summary>
        const int COMBO_OFFSET = 2;
        #endregion

        #region Private Variables

        private ComboBox comboBoxControl = null;
        private Panel maskingPanel = null;
        private int currentColumn = 0;
        private int currentRow = -1;
        DataGrid dataGridControl = null;
        /// <summary>
        /// Static, so this flag is shared by every column instance. After any one of them paints an
        /// unselected cell, the others stop refreshing dataGridControl.
        /// </summary>
        private static bool isPainted = false;

        private StringFormat drawFormat = new StringFormat();

        private bool isHandleUpDown = false;
        private bool isSave = false;

        private string textBoxEnterString;

        /// <summary>
        /// The ComboBox height at construction, restored in DetachEvents.
        /// </summary>
        private int height = 0;

        #endregion

        #region Accessors

        public int ComboBoxHeight
        {
            get
            {
                // This reports the control's current height, which can differ from the height
                // saved at construction.
                return comboBoxControl.Height;
            }
        }

        public ComboBox ComboBoxControl
        {
            get
            {
                return comboBoxControl;
            }
        }

        public Control FocusedControl
        {
            get
            {
                return comboBoxControl;
            }
        }

        #endregion

        #region Constructors
        public CustomDataGridComboBoxColumn(Control cellControl, int column)
        {
            comboBoxControl = (ComboBox)cellControl;
            height = comboBoxControl.Height;
            // Removing each handler before adding it keeps one subscription per handler for this
            // column. Handlers added by another column instance on the same ComboBox stay
            // attached, since delegate equality includes the target object.
            comboBoxControl.Leave -= new EventHandler(ComboBoxLeave);
            comboBoxControl.Leave += new EventHandler(ComboBoxLeave);
            comboBoxControl.SelectedIndexChanged -= new EventHandler(ComboBoxSelectedIndexChanged);
            comboBoxControl.SelectedIndexChanged += new EventHandler(ComboBoxSelectedIndexChanged);
            comboBoxControl.SelectionChangeCommitted -= new EventHandler(ComboBoxSelectionChangeCommitted);
            comboBoxControl.SelectionChangeCommitted += new EventHandler(ComboBoxSelectionChangeCommitted);
            comboBoxControl.Enter -= new EventHandler(ComboBoxEnter);
            comboBoxControl.Enter += new EventHandler(ComboBoxEnter);
            comboBoxControl.Click -= new EventHandler(ComboBoxClick);
            comboBoxControl.Click += new EventHandler(ComboBoxClick);
            comboBoxControl.KeyPress -= new KeyPressEventHandler(ComboBoxKeyPress);
            comboBoxControl.KeyPress += new KeyPressEventHandler(ComboBoxKeyPress);
            comboBoxControl.KeyDown -= new KeyEventHandler(ComboBoxKeyDown);
            comboBoxControl.KeyDown += new KeyEventHandler(ComboBoxKeyDown);
            comboBoxControl.SelectedValueChanged -= new EventHandler(ComboBoxValueChanged);
            comboBoxControl.SelectedValueChanged += new EventHandler(ComboBoxValueChanged);
            comboBoxControl.GotFocus -= new EventHandler(ComboBoxGotFocus);
            comboBoxControl.GotFocus += new EventHandler(ComboBoxGotFocus);
            // DropDownList lets the user pick only from the items list, so the cell can never hold
            // free-typed text.
            comboBoxControl.DropDownStyle = ComboBoxStyle.DropDownList;

            //
            // Masking Control
            //
            maskingPanel = new Panel();

            currentColumn = column;

            isInheritTextBox = true;
            isHandleUpDown = false;
            isSave = false;
        }
        #endregion constructors
       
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

        /// <summary>
        /// The combo box is placed at fixed coordinates over the cell. It would not follow a
        /// scroll, so it is hidden instead.
        /// </summary>
        private void HandleScroll(Object sender, EventArgs e)
        {
            if (comboBoxControl.Visible)
            {
                comboBoxControl.Hide();
            }
        }

        #region Events

        public void ComboBoxLeave(object sender, EventArgs e)
        {
            // Leave can fire before Edit has set a row, while currentRow is still -1. Clamping it
            // to 0 means handlers never see a negative row.
            if (currentRow < 0)
            {
                currentRow = 0;
            }

            DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(currentRow, currentColumn);

            if (LeaveComboCell != null)
            {
                this.LeaveComboCell(this, args);
            }

            comboBoxControl.Hide();
            if (maskingPanel != null)
            {
                maskingPanel.Hide();
            }
        }

        public void ComboBoxEnter(object sender, EventArgs e)
        {
			if (ControlEnter != null)
			{
                ControlEnter(comboBoxControl, e);
			}
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, String instantText, bool cellIsVisible)
        {
            // The cell's text is saved and cleared before the format handler runs. This happens
            // even when the cell then turns out to be locked.
            maskingPanel.Hide();

            textBoxEnterString = TextBox.Text;
            TextBox.Text = String.Empty;

            DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(rowNum, currentColumn);

            if (SetComboCellFormat != null)
            {
                SetComboCellFormat(this, args);
            }

            // A locked cell returns before currentRow is updated and before base.Edit, so neither
            // the text box nor the combo box is shown for it.
            if (!args.IsEditable)
            {
                if(DisableEnableEdit != null)
                {
                    DisableEnableEdit(comboBoxControl);
                }
                return;
            }

            currentRow = rowNum;

            if(SetComboChoices != null)
            {
                SetComboChoices(this, args);
            }

            //No column is selected - can occur sometimes...
            if(((CustomDataGrid)this.DataGridTableStyle.DataGrid).SelectedColumn == -1)
            {
                return;
            }

            base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);

            maskingPanel.Size = TextBox.Size;
            maskingPanel.BackColor = comboBoxControl.BackColor;
            maskingPanel.Parent = TextBox.Parent; 

            comboBoxControl.Parent = TextBox.Parent;
            comboBoxControl.Location = TextBox.Location;
            comboBoxControl.Top = bounds.Top;
            comboBoxControl.Left = bounds.Left;

            // With no items, the combo box stays hidden and the base text box edit is left as it
            // is.
            if (comboBoxControl.Items.Count > 0)
            {
                // A click or key press that changed nothing must not mark this selection as user-made.
                isSave = false;
                if (TextBox.Text == string.Empty)
                {
                    // Setting SelectedIndex raises SelectedIndexChanged and SelectedValueChanged.
                    // Those handlers copy the item text into TextBox and raise
                    // DatagridHasModified. ComtComboChoices is not raised, because isSave is
                    // false.
                    comboBoxControl.SelectedIndex = 0;
                }
                else
                {
                    // FindStringExact returns -1 when no item matches, which leaves the combo box
                    // with no selection.
                    comboBoxControl.SelectedIndex = comboBoxControl.FindStringExact(TextBox.Text);
                }

                TextBox.Visible = false;
                // This clears the text that the SelectedIndexChanged handler just copied in.
                TextBox.Text = string.Empty;
                // Mono's DataGrid takes this change for an edit and would write the empty text into
                // the row when the cell is left.
                ((DataGridTextBox)TextBox).IsInEditOrNavigateMode = true;
                comboBoxControl.Visible = true;
                maskingPanel.Location = comboBoxControl.Location;
                maskingPanel.Visible = true;
                comboBoxControl.BringToFront();

                comboBoxControl.Focus();

                // Unsubscribing first stops repeated edits from stacking Scroll handlers on the
                // grid.
                this.DataGridTableStyle.DataGrid.Scroll -= new EventHandler(HandleScroll);
                this.DataGridTableStyle.DataGrid.Scroll += new EventHandler(HandleScroll);
            }

            if(DisableEnableEdit != null)
            {
                DisableEnableEdit(comboBoxControl);
            }

            // The grid's DataSource must be a DataTable, or this cast throws.
            DataTable table = (DataTable)this.DataGridTableStyle.DataGrid.DataSource;
            if(currentRow == source.Count - 1)
            {   
                ResetHeight();
            }
        }


        /// <summary>
        /// Used to compute and store the heights of each row for the datagrid.
        /// Since the ControlWidth will perform a 3 pass String resizing for each
        /// column, we only need to compute the height on the 1st pass.  Once that
        /// is computed, we will just retrieve the size at each row for each column
        /// as we send the paint command.
        /// </summary>
        /// <param name="g"></param>
        /// <param name="bounds"></param>
        /// <param name="source"></param>
        /// <param name="rowNum"></param>
        /// <param name="alignToRight"></param>
        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            DataTable table = (DataTable)this.DataGridTableStyle.DataGrid.DataSource;

            // Column 0 starts a new list for the row. The heights then build up as columns paint
            // left to right. This relies on every column of a row painting in order before the
            // next row starts.
            if (currentColumn == 0)
            {
                RowHeights = new ArrayList(table.Columns.Count);
            }

            if (((CustomDataGrid)this.DataGridTableStyle.DataGrid).SelectedRowsContains(rowNum))
			{
                using (Brush selectionBrush = new SolidBrush(this.DataGridTableStyle.SelectionBackColor))
                {
                    g.FillRectangle(selectionBrush, bounds);
                }

				Object obj = GetColumnValueAtRow(source, rowNum);
				String objString;

				if (obj == null) 
				{
					objString = NullText;
				} else 
				{
					try
					{
						objString = GetColumnValueAtRow(source, rowNum).ToString();
					}
					catch
					{
						objString = NullText;
					}
				}

                // calculate the size of the text
                RectangleF drawClipRect = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);

                // Text is measured against the column width, so long values wrap and give a taller
                // height.
                SizeF boundSizef = g.MeasureString(objString, TextBox.Font, this.Width, drawFormat);
                // Rounds the wrapped text height up to whole pixels, e.g. 15.2 becomes 16.
                int orgheight = (int)Math.Ceiling(boundSizef.Height);

                RowHeights.Add(orgheight);

				// Selected rows get white text on the selection colour, and the format handler is
				// not consulted.
				g.DrawString(objString, TextBox.Font, Brushes.White, drawClipRect, drawFormat);
			} 
			else
            {
                if (isPainted == false)
                {
                    //Get the DataGrid control in preperation for setting the location of the ComboBox
                    dataGridControl = this.DataGridTableStyle.DataGrid;
                }

                g.FillRectangle(Brushes.White, bounds);
                Object obj = GetColumnValueAtRow(source, rowNum);
                String objString;

                if (obj == null)
                {
                    objString = NullText;
                }
                else
                {
                    try
                    {
                        objString = GetColumnValueAtRow(source, rowNum).ToString();
                    }
                    catch
                    {
                        objString = NullText;
                    }
                }

                // calculate the size of the text
                RectangleF drawClipRect = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height);

                SizeF boundSizef = g.MeasureString(objString, TextBox.Font, this.Width, drawFormat);
                int orgheight = (int)Math.Ceiling(boundSizef.Height);

                RowHeights.Add(orgheight);

                ((CustomDataGrid)this.DataGridTableStyle.DataGrid).DataGridHeight = 0;

                // The args start with the grid font and the brushes passed in. If the handler
                // changes nothing, the grid's own back brush is used.
                DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(rowNum, currentColumn, this.DataGridTableStyle.DataGrid.Font, backBrush, foreBrush);

                if (SetComboCellFormat != null)
                {
                    SetComboCellFormat(this, args);
                }

                // Only BackBrush is taken from the handler. The text is drawn in black with the
                // text box font, whatever TextFont or ForeBrush the handler set. A handler must
                // not set BackBrush to null, or FillRectangle throws.
                g.FillRectangle(args.BackBrush, bounds.X , bounds.Y, bounds.Width, bounds.Height);
                g.DrawString(objString, TextBox.Font, Brushes.Black, drawClipRect, drawFormat);

                isPainted = true;
			}

            // After the last column of the row, the collected heights are applied, and the list is
            // emptied for the next row.
            if (currentColumn == table.Columns.Count - 1)
            {
                UpdateRowHeight(rowNum);
                RowHeights.Clear();
            }

            if (rowNum == source.Count - 1)
            {
                ResetHeight();
            }

		}

        /// <summary>
        /// Copies the text of the selected item into the cell's text box
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBoxSelectedIndexChanged(object sender, System.EventArgs e)
        {
            TextBox.Text = comboBoxControl.GetItemText(comboBoxControl.SelectedItem);
        }

        private void ComboBoxSelectionChangeCommitted(object sender, System.EventArgs e)
        {
            DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(currentRow, currentColumn);
            args.SelIndex = ((ComboBox)sender).SelectedIndex;

            // isSave is set only by a click or key press on the combo box. So a commit is passed
            // on only after user input, and the flag is cleared again afterwards.
            if (ComtComboChoices != null && isSave)
            {
                ComtComboChoices(this, args);
            }

            if (DatagridHasModified != null)
            {
                DatagridHasModified(this, args);
            }

            isSave = false;
        }

        private void ComboBoxValueChanged(object sender, System.EventArgs e)
        {
            DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(currentRow, currentColumn);
            args.SelIndex = ((ComboBox)sender).SelectedIndex;

            // Index -1 (no selection) is never committed. DatagridHasModified still fires for it.
            if (args.SelIndex != -1 && isSave && ComtComboChoices != null)
            {
                ComtComboChoices(this, args);
            }

            if (DatagridHasModified != null)
            {
                DatagridHasModified(this, args);
            }

            if (maskingPanel != null)
            {
                int comboHeight = CalcStringHeight(comboBoxControl, null, null);

                maskingPanel.Location = comboBoxControl.Location;
                // The mask is sized to the measured text height less COMBO_OFFSET.
                maskingPanel.Height = comboHeight - COMBO_OFFSET;
                maskingPanel.Visible = true;
            }

            isSave = false;
        }

        private void ComboBoxClick(object sender, System.EventArgs e)
        {
            DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(currentRow, currentColumn);
            args.SelIndex = ((ComboBox)sender).SelectedIndex;

            if (ClickComboChoices != null)
            {
                ClickComboChoices(this, args);
            }

            // Marks the next value change as user-made, so it will be committed.
            isSave = true;
        }

        private void ComboBoxGotFocus(object sender, EventArgs e)
        {
            if (DisableEnableEdit != null)
            {
                DisableEnableEdit(sender);
            }
        }

        private void ComboBoxKeyPress(object sender, KeyPressEventArgs e)
        {
            DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(currentRow, currentColumn);
            args.SelIndex = ((ComboBox)sender).SelectedIndex;

            if (ClickComboChoices != null)
            {
                ClickComboChoices(this, args);
            }

            isSave = true;
        } 

        /// <summary>
        /// A key down also counts as user input for the next commit.
        /// </summary>
        private void ComboBoxKeyDown(object sender, KeyEventArgs e)
        {
            isSave = true;
        }

        #endregion
        public void DetachEvents()
        {
            if (comboBoxControl != null)
            {
                comboBoxControl.Leave -= new EventHandler(ComboBoxLeave);
                comboBoxControl.SelectedIndexChanged -= new EventHandler(ComboBoxSelectedIndexChanged);
                comboBoxControl.SelectionChangeCommitted -= new EventHandler(ComboBoxSelectionChangeCommitted);
                comboBoxControl.Click -= new EventHandler(ComboBoxClick);
                comboBoxControl.KeyPress -= new KeyPressEventHandler(ComboBoxKeyPress);
                comboBoxControl.KeyDown -= new KeyEventHandler(ComboBoxKeyDown);
                comboBoxControl.SelectedValueChanged -= new EventHandler(ComboBoxValueChanged);
                comboBoxControl.Enter -= new EventHandler(ComboBoxEnter);
                comboBoxControl.GotFocus -= new EventHandler(ComboBoxGotFocus);

                comboBoxControl.Parent = null;
                // Restores the height captured in the constructor and unparents the combo box, so
                // it can be reused by another grid.
                comboBoxControl.Size = new Size(comboBoxControl.Width, height);
            }
        }

        /// <summary>
        /// This is called from the DataGridForm - when the cell height is changed by
        /// another cell's size, this will move the textbox relative to the increased
        /// height of the row.
        /// </summary>
        /// <param name="heightsList"></param>
        /// <returns></returns>
        public void ChangeLocation(ref ArrayList heightsList)
        {
            // Receives the top of currentRow from GetRowLocation.
            int yPos = 0;

            if (comboBoxControl != null)
            {
                GetRowLocation(currentRow, ref yPos, ref heightsList);

                // currentRow must already have been set by Edit. At its initial -1, this index
                // throws.
                if (heightsList[currentRow] != null)
                {
                    // Entries are read by reflection, so each must expose an int property named by
                    // HEIGHT_PROPERTY.
                    PropertyInfo pi = heightsList[currentRow].GetType().GetProperty(HEIGHT_PROPERTY);
                    int boxHeight = (int)pi.GetValue(heightsList[currentRow], null);
                    comboBoxControl.Location = new Point(comboBoxControl.Location.X, yPos + COMBO_OFFSET);

                    if (maskingPanel != null)
                    {
                        maskingPanel.Location = comboBoxControl.Location;
                        // The mask is kept CELL_OFFSET pixels shorter than the row's stored height.
                        maskingPanel.Height = boxHeight - CELL_OFFSET;
                    }
                }
                else
                {
                    comboBoxControl.Location = new Point(comboBoxControl.Location.X, yPos + COMBO_OFFSET);
                }
            }
        }
    }

    /// <summary>
    /// The grid that hosts the custom columns. It holds the text heights they measure for the row
    /// being painted and hands them the grid's rows, whose heights they fit to the text.
    /// </summary>
    public class CustomDataGrid : DataGrid
    {
        public bool isLeaveOccured;
        public int currentLeaveRow;
        public int currentLeaveColumn;

        public ArrayList RowHeights { get; set; } = new ArrayList();
        public bool TextStringChanged { get; set; }
        public bool DataSourceModified { get; set; }
        public int DataGridHeight { get; set; }

        public int PrefRowHeight
        {
            get
            {
                return PreferredRowHeight;
            }
        }

        /// <summary>
        /// The column of the current cell, or -1 while the grid has no data to edit.
        /// </summary>
        public int SelectedColumn
        {
            get
            {
                return ListManager == null ? -1 : CurrentCell.ColumnNumber;
            }
        }

        /// <summary>
        /// The columns hide their editors on Scroll, which Mono's DataGrid does not raise.
        /// </summary>
        protected override void GridVScrolled(object sender, ScrollEventArgs se)
        {
            base.GridVScrolled(sender, se);
            OnScroll(EventArgs.Empty);
        }

        protected override void GridHScrolled(object sender, ScrollEventArgs se)
        {
            base.GridHScrolled(sender, se);
            OnScroll(EventArgs.Empty);
        }

        public bool SelectedRowsContains(int row)
        {
            return IsSelected(row);
        }

        /// <summary>
        /// Fills the list with the grid's row objects, indexed by row number. DataGrid keeps them
        /// in its non-public DataGridRows property; setting a row's Height resizes that row.
        /// </summary>
        public void CalculateHeights(ref ArrayList heightsList)
        {
            PropertyInfo rows = typeof(DataGrid).GetProperty("DataGridRows", BindingFlags.Instance | BindingFlags.NonPublic);
            heightsList = new ArrayList((ICollection)rows.GetValue(this, null));
        }

        /// <summary>
        /// Sets yPos to the top of the row in the grid's client coordinates, as the rows stand now.
        /// </summary>
        public void GetRowLocation(int rowIndex, ref int yPos, ref ArrayList heightsList)
        {
            if (heightsList == null || heightsList.Count == 0)
            {
                CalculateHeights(ref heightsList);
            }
            yPos = GetCellBounds(rowIndex, 0).Y;
        }

        /// <summary>
        /// Sets DataGridHeight to the total height of the grid's rows.
        /// </summary>
        public void ResetHeight()
        {
            ArrayList heights = new ArrayList();
            CalculateHeights(ref heights);
            DataGridHeight = 0;
            foreach (object row in heights)
            {
                DataGridHeight += (int)row.GetType().GetProperty(CustomDataGridTextBoxColumn.HEIGHT_PROPERTY).GetValue(row, null);
            }
        }
    }

    public delegate void FormatCellEventHandler(object sender, DataGridFormatCellEventArgs e);
    public delegate void ControlFocusEvent(object sender);
    public delegate void ControlEvent(object sender, EventArgs e);
}
