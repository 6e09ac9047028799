/// <summary>
/// Bounty whose title shows the word to find.
/// </summary>
public class WordBounty : Bounty
{
	public SecuredString WordToFind;

	public override string Title => "Find the word:\n\"" + (string)WordToFind + "\"";
}
