/*
 * Reads the XML file Raw/adj.all one page at a time and cuts each page's English section down to
 * part-of-speech headers, inflection lines and cleaned definition lines, then stores title and
 * text as Word rows in SQLite. Start runs as a Unity coroutine. It opens the database and creates
 * the table, then streams pages with XmlReader and filters titles through WordIsFilteredOut. Each
 * surviving page's text is built line by line, and the resulting Word objects are buffered in
 * wordSet and flushed with InsertAll in batches, with a frame yielded after each flush. After the
 * last page it inserts what remains and closes the connection.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;				
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Grab Wikitionary meanings from biiiiiiiiiigggggg enwiktionary.xml
/// </summary>
public class WikitionaryMeaningGrabberSQLite : MonoBehaviour
{
	/// <summary>
	/// Titles containing any of these characters are rejected before their text is parsed.
	/// </summary>
	static readonly char[] invalidChars = new char[] { '!' , '_' , '.' };

	SQLite.SQLiteConnection wordLibrary;
	/// <summary>
	/// Rows waiting for the next batch insert; the list is cleared right after each InsertAll, so
	/// each Word is inserted once.
	/// </summary>
	List<Word> wordSet = new List<Word>(500);

	IEnumerator Start()
	{
		wordLibrary = new SQLite.SQLiteConnection(Application.dataPath + "/WordLibrary/Packed/wordNet.sqlite",true);
		wordLibrary.CreateTable<Word>();
		using StreamReader wikitionaryStream = File.OpenText(Application.dataPath + "/WordLibrary/Raw/adj.all");
		using XmlReader xmlReader = new XmlTextReader(wikitionaryStream);

		// Counts only pages that produced at least one definition, and drives the batch flush at
		// the end of the loop.
		long totalAdded = 0;
		while(true)
		{
			//read title of page
			bool eof = xmlReader.ReadToFollowing("title") == false;
			// ReadToFollowing returns false when no further title element exists, which ends the
			// loop.
			if(eof)
				break;

			//read text of page
			string title = xmlReader.ReadElementContentAsString();
			xmlReader.ReadToFollowing("text");
			string text = xmlReader.ReadElementContentAsString();

			// If the reader reaches end of input while reading this text, the loop stops before
			// this page is parsed.
			if(xmlReader.EOF) 
				break;

			//parse meaning for title
			if(title.Length > 32)//skip overly long titles
				continue;

			if(WordIsFilteredOut(title))
				continue;

			//go through text looking between 'English==' and '----' for first instance of '=noun=' or '=verb='
			string[] textSplit = text.Split('\n');
			int textSplitLineCount = 0;
			bool englishSection = false;
			string category = null;

			// Holds the cleaned last "{{en" line until the first definition of the current
			// category is written, then is cleared.
			string inflection = null;
			System.Text.StringBuilder filteredText = new System.Text.StringBuilder();
			int linesInFilteredText = 0;
			int definitionCount = 0;

			// The "=category" line is written once per category and only when a definition follows
			// it, so a category with no definitions leaves nothing in the output.
			bool categoryInserted = false;

			while(textSplitLineCount < textSplit.Length)
			{
				string line = textSplit[textSplitLineCount];
				textSplitLineCount++;

				//look for English
				if(englishSection == false)
					if(line.StartsWith("==English=="))
						englishSection = true;

				// Lines before "==English==" are skipped; once found, the flag stays set for the
				// rest of the page.
				if(englishSection == false) 
					continue;

				//if we find the next lang bail
				if(englishSection == true)
					if(line.StartsWith("----"))
						break;

				//reset category if we come across extra headers
				if(line.StartsWith("="))
					category = null;

				//Looking for category
				int headerMax = Mathf.Min(line.Length,20);

				// The whole pattern must fit in the first 20 characters: "===Cardinal numeral==="
				// matches at index 2, but "====Cardinal numeral====" puts the closing '=' at index
				// 20 and is missed. Because any "=" line first cleared category, an unlisted
				// header such as an etymology heading leaves the following lines ignored until a
				// listed one appears.
				if(line.IndexOf("=noun=",0,headerMax,StringComparison.OrdinalIgnoreCase) >= 0 ||
				   line.IndexOf("=verb=",0,headerMax,StringComparison.OrdinalIgnoreCase) >= 0 || 
				   line.IndexOf("=adverb=",0,headerMax,StringComparison.OrdinalIgnoreCase) >= 0 || 
				   line.IndexOf("=preposition=",0,headerMax,StringComparison.OrdinalIgnoreCase) >= 0 || 
				   line.IndexOf("=adjective=",0,headerMax,StringComparison.OrdinalIgnoreCase) >= 0 || 
				   line.IndexOf("=proper noun=",0,headerMax,StringComparison.OrdinalIgnoreCase) >= 0 || 
				   line.IndexOf("=particle=",0,headerMax,StringComparison.OrdinalIgnoreCase) >= 0 || //kinda weird
				   line.IndexOf("=interjection=",0,headerMax,StringComparison.OrdinalIgnoreCase) >= 0 || 
				   line.IndexOf("=conjunction=",0,headerMax,StringComparison.OrdinalIgnoreCase) >= 0 || 
				   line.IndexOf("=Cardinal numeral=",0,headerMax,StringComparison.OrdinalIgnoreCase) >= 0 )
				{
					categoryInserted = false;
					// Removing every '=' turns "===Noun===" into "Noun", written later as "=Noun".
					category = line.Replace("=",string.Empty);
				}

				//save inflections
				if(category != null)
				{
					//check inflections
					if(line.StartsWith("{{en"))
					{
						// Each "|" form is stripped before its bare name, so "{{en-noun|s|es}}"
						// loses "en-noun|" whole and, after the brace replacements, becomes
						// "{s|es".
						inflection = line;
						inflection = inflection.Replace("en-noun|",string.Empty);
						inflection = inflection.Replace("en-noun",string.Empty);
						inflection = inflection.Replace("en-verb|",string.Empty);
						inflection = inflection.Replace("en-verb",string.Empty);
						inflection = inflection.Replace("en-adj|",string.Empty);
						inflection = inflection.Replace("en-adj",string.Empty);
						inflection = inflection.Replace("en-adv|",string.Empty);
						inflection = inflection.Replace("en-adv",string.Empty);
						inflection = inflection.Replace("en-pron|",string.Empty);
						inflection = inflection.Replace("en-pron",string.Empty);
						inflection = inflection.Replace("en-con|",string.Empty);
						inflection = inflection.Replace("en-con",string.Empty);
						inflection = inflection.Replace("en-interj|",string.Empty);
						inflection = inflection.Replace("en-interj",string.Empty);
						inflection = inflection.Replace("en-prep|",string.Empty);
						inflection = inflection.Replace("en-prep",string.Empty);
						inflection = inflection.Replace("en-det|",string.Empty);
						inflection = inflection.Replace("en-det",string.Empty);
						inflection = inflection.Replace("en-proper noun|",string.Empty);
						inflection = inflection.Replace("en-proper noun",string.Empty);
						inflection = inflection.Replace("en-cont|",string.Empty);
						inflection = inflection.Replace("en-cont",string.Empty);
						inflection = inflection.Replace("{{","{");
						inflection = inflection.Replace("}}",string.Empty);

						//does not record things like genders ATM, not very important
						//and can't tell if it's a strict inflection

						//tidy
						int bracket1 = inflection.IndexOf("<ref");
						if(bracket1 > 0)
						{
							int bracket2 = inflection.IndexOf("</ref>",bracket1);
							if(bracket2 > 0)
							{
								// 6 is the length of "</ref>": for "abc<ref>x</ref>d", bracket1 =
								// 3 and bracket2 = 9, and removing 12 characters from index 3
								// leaves "abcd". A "<ref" at index 0 stays, since the test is > 0.
								inflection = inflection.Remove(bracket1, bracket2 - bracket1 + 6);
							}
						}
					}

					//look for definitions
					if(line.StartsWith("# "))
					{
						string newLine = line;

						//get rid of anyting c.f "{{obsolete|"

						int obs = newLine.IndexOf("obsolete");
						//filter out Obsolete Forms
						if(obs > 0)
						{
							// The definition is skipped when "obsolete" lies after the first "{{"
							// and before the first "}}", as when that word is a template argument.
							if(newLine.IndexOf("{{") < obs && newLine.IndexOf("}}") > obs)
								continue;
						}

						//tidy
						int bracket1 = line.IndexOf("<ref");
						if(bracket1 > 0)
						{
							int bracket2 = newLine.IndexOf("</ref>",bracket1);
							if(bracket2 > 0)
							{
								newLine = newLine.Remove(bracket1, bracket2 - bracket1 + 6);
							}
						}
						
						// The search starts at offset 2, just past the "# " marker, and only the first
						// template found there is cut out whole.
						int bracket3 = newLine.IndexOf("{{",Mathf.Min(line.Length,2));
						if(bracket3 > 0)
						{
							int bracket4 = newLine.IndexOf("}}",bracket3);
							if(bracket4 > 0)
							{
								// The +2 covers the "}}": "# {{lb|en|slang}} cool" becomes "#
								// cool", and the "# " replacement below turns that into "# cool".
								newLine = newLine.Remove(bracket3, (bracket4 - bracket3) + 2);
							}
						}
						newLine = newLine.Replace("# ","#");
						// Remaining templates are kept but flattened: "{{w|Paris}}" becomes "{{w
						// Paris}}" here and "(w Paris)" after the next two lines.
						newLine = newLine.Replace("|"," ");
						newLine = newLine.Replace("{{","(");
						newLine = newLine.Replace("}}",")");
						newLine = newLine.Replace(" from=English",string.Empty);
						newLine = newLine.Replace("from=English",string.Empty);

						newLine = newLine.Replace(" <ref name=SOED/>",string.Empty);
						newLine = newLine.Replace("<ref name=SOED/>",string.Empty);

						//will sometimes string in {{ }} fragments of a string

						//insert categories if any definitions are found
						if(categoryInserted == false)
						{
							categoryInserted = true;
							filteredText.AppendLine("=" + category);
							linesInFilteredText++;

							if(inflection != null)
							{
								// Only an inflection with a '|' after index 0 is written: "{s|es"
								// is kept, while "{{en-noun}}" (now "{") and "{{en-noun|geese}}"
								// (now "{geese") are dropped.
								if(inflection.IndexOf('|') > 0)
								{
									filteredText.AppendLine(inflection);
									linesInFilteredText++;
								}
							}
							// Cleared so an inflection line is used for at most one category.
							inflection = null;
						}

						filteredText.AppendLine(newLine);
						linesInFilteredText++;
						definitionCount++;
					}
				}
			}

			// The stored Text is the "=Category" lines, optional inflection lines and
			// "#definition" lines, each ended by a line break.
			if(linesInFilteredText > 0 && definitionCount > 0)
			{
				Word word = new Word() { Spelling = title, Text = filteredText.ToString() };
				wordSet.Add(word);
				totalAdded++;
			}

			// totalAdded changes only for stored pages, so this also runs for each parsed page
			// that stores nothing while the total sits on a multiple of 100, including 0 at the
			// start; InsertAll then receives an empty list.
			if((totalAdded % 100) == 0)  
			{   
				print("Processed items: " + totalAdded);  
				wordLibrary.InsertAll(wordSet);
				wordSet.Clear();
				yield return null;
			}
		}

		// Inserts the last partial batch of fewer than 100 rows before the connection is closed.
		wordLibrary.InsertAll(wordSet);
		wordSet.Clear();
		wordLibrary.Close();

		print("Complete!");
		yield return null;
	}//end start

	bool WordIsFilteredOut(string wordFragment)
	{
		// A title is rejected if it has '!', '_' or '.', any character outside the code range 'A'
		// to 'z', or more than one uppercase letter. For example, "Paris" passes with one capital,
		// "USA" fails with three, and "ice cream" fails on the space. The range still admits '[',
		// ']', '^' and '`'.
		if(wordFragment.IndexOfAny(invalidChars) >= 0)
			return true;

		bool containsWeirdCharacters = false;
		int numCapitals = 0;
		// The loop stops at the first out-of-range character, since the title is rejected either
		// way.
		for(int i = 0; i < wordFragment.Length && containsWeirdCharacters == false; i++)
		{
			if(char.IsUpper(wordFragment[i]))
				numCapitals++;

			if(wordFragment[i] > 'z' || wordFragment[i] < 'A') 
				containsWeirdCharacters = true;
		}

		if(containsWeirdCharacters || numCapitals > 1)
			return true;

		return false;
	}


}//end Class
