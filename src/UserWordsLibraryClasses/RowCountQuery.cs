namespace UserWordsLibraryClasses
{
	/// <summary>
	/// Target row for "COUNT(*) as Count" queries; the column alias must match the property name.
	/// </summary>
	public class RowCountQuery
	{
		//Standard constructor must be present for processing by SQL 
		public RowCountQuery()
		{
		}

		//Member variables must be public properties for processing
		public int Count {get; set;}
	}
}
