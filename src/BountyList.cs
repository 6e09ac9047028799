using SQLite;

/// <summary>
/// Table row holding only a spelling as its key.
/// </summary>
public class BountyList 
{
	//Standard constructor must be present for processing by SQL 
	public BountyList() {}

	//Member variables must be public properties for processing
	[PrimaryKey, MaxLength(25)]
	public string Spelling {get;set;}
}
