namespace CustomDataGrid
{
	/// <summary>
	/// Summary description for CellPosition.
	/// </summary>
	public struct CellPosition
	{	
		public int RowNum;
		public int ColomnNum;

		/// <summary>
		/// Holds a grid cell's row and column indices.
		/// </summary>
		public CellPosition(int row,int col)
		{
			RowNum = row;
			ColomnNum = col;
		}
	}
}
