using SQLite;

/// <summary>
/// Dictionary row holding every formatted meaning for one spelling, separated by newlines.
/// </summary>
public class Word 
{
	//Standard constructor must be present for processing by SQL 
	public Word() {}

	//Member variables must be public properties for processing
	[PrimaryKey, MaxLength(25)]
	public string Spelling {get;set;}
	public string Text {get;set;}
}
