/*
 * Builds a plain-text dictionary from a Wiktionary XML dump. A page is kept only if its title is 3
 * to 25 characters long and appears in a sorted word list. Each kept page's English section is
 * reduced to part-of-speech headers, template lines and definitions, then appended to
 * meanings.txt. index.txt gets a line "title,startLine" for each entry, where startLine is the
 * zero-based line in meanings.txt at which that entry begins. The whole job runs in one coroutine
 * that yields a frame every 10 entries.
 */
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class WikitionaryMeaningGrabberTxt : MonoBehaviour
{
	int _fileCompressionCount;
	int _indexCompressionCount;
	
	IEnumerator Start()
	{
		//Loads word list
		StreamReader wordListStream = File.OpenText(Application.dataPath + "/WordLibraryTemp/wordList.txt");
		//Loads Wikitionary.
		StreamReader wikitionaryStream = File.OpenText(Application.dataPath + "/WordLibraryTemp/enwiktionaryPages.xml");

		StreamWriter indexFile = File.CreateText (Application.dataPath + "/WordLibraryTemp/index.txt");
		StreamWriter meaningFile = File.CreateText (Application.dataPath + "/WordLibraryTemp/meanings.txt");

		char[] splitLineAt = {'\n'};

		
		//Load words into memory list
		List<string> _wordList = new List<string>(2500000);
		// Reads every line of wordList.txt into the list. The BinarySearch below assumes the file
		// is already sorted in ordinal order; otherwise words that are present can be missed.
		while(true)
		{
			string word = wordListStream.ReadLine();
			if(word == null)
				break;

			_wordList.Add(word);
		}
		wordListStream.Close();

		long indexFileLineCount = 0;
		long meaningFileLineCount = 0;

		// Parsing begins here
		// ---------------------

		// See http://msdn.microsoft.com/en-US/library/9d83k261.aspx
		XmlTextReader reader = new XmlTextReader(wikitionaryStream);
		// With no resolver, external DTDs or entities named in the dump are not fetched.
		reader.XmlResolver = null;

		while(true)
		{
			bool eof = !reader.ReadToFollowing("title");
			if(eof)
				break; // done processing

			string title = reader.ReadElementContentAsString(); // page title

			reader.ReadToFollowing("text");
			string text = reader.ReadElementContentAsString();

			if(reader.EOF) // prevent this: Wikitionary - wikitionary-20120516-pages-articles.xml: Root element does not have a closing tag.
				break;

			// Only titles of 3 to 25 characters, inclusive, go on to the word-list check.
			if(title.Length>25)
				continue;

			if (title.Length < 3)
				continue;

			//Skip word if it isn't in wordlist
			if(_wordList.BinarySearch(title, System.StringComparer.Ordinal) < 0)
				continue;

			//Filter meaning
			string[] textSplit = text.Split(splitLineAt);
			int textSplitLineCount = 0;
			bool englishSection = false;
			string category = null; //What word type are we currently in? Verb/Noun/Adverb/
			StringBuilder filteredText = new StringBuilder();
			int linesInFilteredText = 0;
			while(textSplitLineCount < textSplit.Length)
			{
				string textLine = textSplit[textSplitLineCount];
				textSplitLineCount++;
				// Lines before the first one starting ==English== are skipped. After it, the first
				// line starting ---- ends the page, so only the English section is filtered.
				if(!englishSection && textLine.StartsWith("==English=="))
					englishSection = true;

				if(!englishSection)
					continue;

				if(englishSection && textLine.StartsWith("----"))
					break;

				//Look for meaning grouping headers
				if(textLine.StartsWith("="))
					category = null;

				// Part-of-speech headers are looked for only in the first 20 characters. A
				// matching line has every = removed, so ===Noun=== becomes Noun and is written as
				// =Noun. Any other = heading clears the category, and lines under it are dropped.
				int headerMax = Mathf.Min(textLine.Length, 20);
				if(textLine.IndexOf("=noun=", 0, headerMax,System.StringComparison.OrdinalIgnoreCase)>=0 || textLine.IndexOf("=verb=", 0, headerMax, System.StringComparison.OrdinalIgnoreCase)>=0 ||
					textLine.IndexOf("=adverb=", 0, headerMax, System.StringComparison.OrdinalIgnoreCase)>=0 || textLine.IndexOf("=preposition=", 0, headerMax, System.StringComparison.OrdinalIgnoreCase)>=0 ||
					textLine.IndexOf("=adjective=", 0, headerMax, System.StringComparison.OrdinalIgnoreCase)>=0 ||
					textLine.IndexOf("=proper noun=", 0, headerMax, System.StringComparison.OrdinalIgnoreCase)>=0 || textLine.IndexOf("=particle=",0,headerMax, System.StringComparison.OrdinalIgnoreCase)>=0 ||
					textLine.IndexOf("=interjection=", 0, headerMax, System.StringComparison.OrdinalIgnoreCase)>=0 || textLine.IndexOf("=conjunction=",0,headerMax, System.StringComparison.OrdinalIgnoreCase)>=0)
				{
					category = textLine.Replace("=",string.Empty);
					filteredText.AppendLine("=" + category);
					linesInFilteredText++;
				}

				//Proceed to filter if we are pass inside a grouping (Verb/Noun etc)
				if(category != null)
				{
					// Template lines drop the listed template names, each pipe form before the
					// bare name so its separator goes too, and then collapse braces. For example,
					// {{en-noun|es}} becomes {{es}}, then {es.
					if(textLine.StartsWith("{{"))
					{
						string line = textLine;
						line = line.Replace("en-noun|",string.Empty);
						line = line.Replace("en-noun",string.Empty);
						line = line.Replace("en-verb|",string.Empty);
						line = line.Replace("en-verb",string.Empty);
						line = line.Replace("en-adj|",string.Empty);
						line = line.Replace("en-adj",string.Empty);
						line = line.Replace("en-adv|",string.Empty);
						line = line.Replace("en-adv",string.Empty);
						line = line.Replace("en-pron|",string.Empty);
						line = line.Replace("en-pron",string.Empty);
						line = line.Replace("en-con|",string.Empty);
						line = line.Replace("en-con",string.Empty);
						line = line.Replace("en-interj|",string.Empty);
						line = line.Replace("en-interj",string.Empty);
						line = line.Replace("en-prep|",string.Empty);
						line = line.Replace("en-prep",string.Empty);
						line = line.Replace("en-det|",string.Empty);
						line = line.Replace("en-det",string.Empty);
						line = line.Replace("en-proper noun|",string.Empty);
						line = line.Replace("en-proper noun",string.Empty);
						line = line.Replace("en-cont|",string.Empty);
						line = line.Replace("en-cont",string.Empty);
						line = line.Replace("{{","{");
						line = line.Replace("}}",string.Empty);
						filteredText.AppendLine(line);
						linesInFilteredText++;
					}

					if(textLine.StartsWith("# "))
					{
						string line = textLine;
						//Remove nested curly brackets
						int nestedCurlyBracketStart =  line.IndexOf("{{",Mathf.Min(textLine.Length, 2)) ;

						if(nestedCurlyBracketStart>0)
						{
							line = line.Remove(nestedCurlyBracketStart, Mathf.Max(line.IndexOf("}}",nestedCurlyBracketStart) + 2 - nestedCurlyBracketStart,0));
						}

						// Remaining templates become parenthesised text, with spaces for pipes:
						// {{foo|bar}} becomes (foo bar).
						line = line.Replace("# ", "#");
						line = line.Replace("|", " ");
						line = line.Replace("{{", "(");
						line = line.Replace("}}", ")");
						
						line = line.Replace("&lt;ref name=SOED/&gt;",string.Empty);
							filteredText.AppendLine(line);
						
						linesInFilteredText++;
					}
				}
			}

			// Each entry ends with a % line, counted like the others. So even a page with no
			// English section adds one line to meanings.txt.
			filteredText.AppendLine("%");
			linesInFilteredText++;
			
			//Store and serialize this into two files - one for index; one for meaning.
			indexFile.WriteLine(title + "," + meaningFileLineCount);
			// The index was given the line count from before this entry was added. For example,
			// after entries of 4 and 6 lines, the third title is stored with 10.
			meaningFile.Write(filteredText.ToString());
			
			//Increment Meaning linecount for meaning file
			meaningFileLineCount += linesInFilteredText;

			//Update stats module every few rows
			indexFileLineCount +=1;
				
			if(indexFileLineCount %10 == 0)
			{
				print("Processed items: " + indexFileLineCount);
				yield return null;
			}
		}

		reader.Close();
		wikitionaryStream.Close();
		indexFile.Flush();
		meaningFile.Flush();

		print("Complete parsing! Compressing now!");
		
		yield return null;

		indexFile.BaseStream.Position = 0;

		meaningFile.BaseStream.Position = 0;
		indexFile.Close();
		meaningFile.Close();
		
		print("Totally complete!");
	}

	void _compressMeaningFileAdd()
	{
		_fileCompressionCount ++;
		Debug.Log("Meaning file compression " + _fileCompressionCount + "% done");
	}

	void _compressMeaningIndexAdd()
	{
		_indexCompressionCount ++;
		Debug.Log("Index file compression " + _indexCompressionCount + "% done");
	}
}
