/*
 * Extends the Windows Forms DataGrid bool column so that event handlers decide, row by row,
 * whether a cell may be edited and which back brush paints it. Edit and Paint each build a
 * DataGridFormatCellEventArgs from the row and the column index given to the constructor. They
 * raise the events and read the args back before calling the base implementation. Rows that the
 * owning CustomDataGrid reports as selected skip the formatting event and are painted on the table
 * style's selection back color.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CustomDataGrid
{
	/// <summary>
	/// Summary description for CustomDataGridBoolColumn.
	/// </summary>
	public class CustomDataGridBoolColumn : DataGridBoolColumn
	{
		/// <summary>
		/// Index of this column, which every args object carries to subscribers.
		/// </summary>
		private int currentColumn;
		private FormatCellEventHandler setCellEventHandler;
		private FormatCellEventHandler datagridModifiedEventHandler;
		private bool isHandleUpDown;
		
		/// <summary>
		/// Handlers may set IsEditable during Edit and BackBrush during Paint. Add and remove take
		/// a lock on the column instance.
		/// </summary>
		public event FormatCellEventHandler SetCellFormat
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
		public CustomDataGridBoolColumn(int col)
		{
			currentColumn = col;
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
		/// <summary>
		/// Both events receive the same args object, so a DatagridHasModified handler sees what
		/// SetCellFormat decided about IsEditable and can override it.
		/// </summary>
		protected override void Edit(System.Windows.Forms.CurrencyManager source, int rowNum, System.Drawing.Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
			DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(rowNum, currentColumn);
			if(setCellEventHandler!=null)
			{
				setCellEventHandler(this, args);
			}
			
			if(datagridModifiedEventHandler!=null)//here only access is to be checked
			{
				datagridModifiedEventHandler(this, args);
			}
			// A non-editable cell sets the column ReadOnly and returns before base.Edit, so no
			// editor opens. An editable cell clears ReadOnly first, because the flag persists
			// between calls.
			if(!args.IsEditable) 
			{
				this.ReadOnly = true;
				return;
			}
			
			this.ReadOnly = false;
			base.Edit(source, rowNum, bounds, readOnly, instantText ,  cellIsVisible);
			
		}

        protected override void Paint(System.Drawing.Graphics g, System.Drawing.Rectangle bounds, System.Windows.Forms.CurrencyManager source, int rowNum, System.Drawing.Brush backBrush, System.Drawing.Brush foreBrush, bool alignToRight)
        {
            if (((CustomDataGrid)this.DataGridTableStyle.DataGrid).SelectedRowsContains(rowNum) == false)
            {

                // For unselected rows, SetCellFormat subscribers may replace the back brush. The
                // fore brush passed to base.Paint is always the incoming one.
                DataGridFormatCellEventArgs args = new DataGridFormatCellEventArgs(rowNum, currentColumn, this.DataGridTableStyle.DataGrid.Font, backBrush, foreBrush);

                if (setCellEventHandler != null)
                {
                    setCellEventHandler(this, args);
                }

				base.Paint(g, bounds, source, rowNum, args.BackBrush, foreBrush, alignToRight);
                

            }
            else
            {
                // Selected rows ignore the incoming back brush. A brush for the selection back
                // color is created and disposed for each cell.
                using (Brush selectionBrush = new SolidBrush(this.DataGridTableStyle.SelectionBackColor))
                {
                    base.Paint(g, bounds, source, rowNum, selectionBrush, foreBrush, alignToRight);
                }
                
            }

        }


	}
}
