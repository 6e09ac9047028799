/*
 * Builds a word library in two phases. Start first loads every line of Raw/wordList.txt,
 * uppercased, into sourceList. It then streams pages from the XML dump and gives each page whose
 * title is 3 to 25 characters long its own thread running ProcessWord. ProcessWord filters the
 * title, which must also appear in sourceList, and extracts English definitions, keeping at most
 * four per category. It adds a Word to wordList, or adds the raw page to discardedWordList when an
 * English section yielded nothing. Two saver threads drain those lists into two SQLite files.
 * Shutdown order matters: Start waits for the processing threads, sets destroyThreadProcessing,
 * joins both savers, then closes the connections.
 */
using UnityEngine;
using SQLite;
using System;
using System.IO;
using System.Xml;				
using System.Text;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Grab Wikitionary meanings from biiiiiiiiiigggggg enwiktionary.xml
/// </summary>
public class WikitionaryMeaningGrabberSQLiteThreaded : MonoBehaviour
{
	static readonly char[] invalidChars = new char[] { '!' , '_' , '.' };
	
	SQLiteConnection wordLibrary;
	SQLiteConnection wordLibraryDiscarded;

	Thread wordDataSaveThread;
	Thread wordDataDiscardSaveThread;

	/// <summary>
	/// Number of ProcessWord threads launched and not yet finished. It is changed with Interlocked
	/// and read by Start to throttle and wait, and by the savers to decide when to exit.
	/// </summary>
	int activeWordProcessingThreads = 0;
	/// <summary>
	/// Total of inserted words, updated by the word saver thread and by Start only after that
	/// thread has been joined.
	/// </summary>
	int wordCount = 0;

	/// <summary>
	/// volatile so that the saver threads' polling loops see the flag when the main thread sets it.
	/// </summary>
	volatile bool destroyThreadProcessing;

	/// <summary>
	/// Shared between the processing threads, which add under lock on the list, and the word saver,
	/// which copies and clears it under the same lock.
	/// </summary>
	List<Word> wordList = new List<Word>(500);
	List<Word> discardedWordList = new List<Word>(500);
	/// <summary>
	/// Uppercased allowed titles; WordIsFilteredOut checks each title against it with Contains, a
	/// linear scan.
	/// </summary>
	List<string> sourceList = new List<string>(300000);

	IEnumerator Start()
	{
		using StreamReader stream = File.OpenText(Application.dataPath + "/WordLibrary/Raw/wordList.txt");
		int bufferCounter = 0;
		while(!stream.EndOfStream)
		{
			// Every 1000th line read logs progress and yields a frame, so loading is spread across
			// frames.
			bufferCounter++;
			string buf = stream.ReadLine();
			if(buf != null)
				sourceList.Add(buf.ToUpper());

			if((bufferCounter % 1000) == 0)
			{
				Debug.Log(bufferCounter + " words read.");
				yield return null;
			}
		}

		Debug.Log("wordList done");
		yield return null;

		// Both connections must exist before the saver threads start, since the savers insert
		// through them.
		wordLibrary = new SQLiteConnection(Application.dataPath + "/WordLibrary/Packed/WordLibrary.sqlite",true);
		wordLibraryDiscarded = new SQLiteConnection(Application.dataPath + "/WordLibrary/Packed/wordLibraryDiscarded.dat",true);
		wordLibrary.CreateTable<Word>();
		wordLibraryDiscarded.CreateTable<Word>();
		using StreamReader wikitionaryStream = File.OpenText(Application.dataPath + "/WordLibrary/Raw/enwiktionaryPages.xml");
		using XmlReader xmlReader = new XmlTextReader(wikitionaryStream);
		Debug.Log("stream reader open");
		yield return null;

		//1. Goto '<title>' 'Number'
		//2. Goto '==English==' Parse till '----
		//3. Sometimes look for '=Noun=' or '=Verb====' / {{en}}
		//4. Look for '# Definition', store stored in internal data of Dicitonary.
		wordDataSaveThread = LaunchWordListPopulationThreaded();
		// The savers are running before any processing thread starts, so batches can be drained as
		// soon as they fill.
		wordDataDiscardSaveThread = LaunchDiscardedListPopulationThreaded();

		int count = 0;
		while(true)
		{
			// Counts every page read, including those skipped below; it resets after passing 1000,
			// so a frame is yielded about every 1001 pages.
			count++;
			//read title of page
			bool eof = xmlReader.ReadToFollowing("title") == false;

			if(eof)
				break;
			string title = xmlReader.ReadElementContentAsString();

			xmlReader.ReadToFollowing("text");
			string text = xmlReader.ReadElementContentAsString();


			if(xmlReader.EOF) 
				break;

			//parse meaning for title
			if(title.Length > 25)//skip overly long titles
				continue;

			//filter out Simple Words
			if(title.Length < 3)
				continue;

			// While more than 30000 processing threads are alive, the coroutine yields frames
			// instead of launching more.
			while(activeWordProcessingThreads > 30000)
				yield return null;

			// Each page gets its own thread.
			LaunchWordProcessingThread(title, text);

			if( count > 1000)
			{
				count = 0;
				yield return null;
			}
		}

		Debug.Log("Read till end of file");



		//wait for threads to finish
		float timeOut = 30.0f;
		// Polls once per frame until activeWordProcessingThreads reaches 0, giving up after about
		// 30 seconds, since timeOut drops by Time.deltaTime each frame.
		while(true)
		{
			int runningThreads = 0;

			lock(this)
			{
				runningThreads = activeWordProcessingThreads;
			}

			if(runningThreads <= 0)
				break;

			if(timeOut < 0)
			{
				Debug.Log("Wait for threads complete timeout");
				break;
			}

			timeOut -= Time.deltaTime;
			yield return null;
		}


		//Kill DB thread
		lock(this)
		{
			// Once this is set, each saver thread flushes whatever is left in its list and then
			// exits when no processing thread is left to add more.
			destroyThreadProcessing = true;
		}
		
		// Join blocks the main thread until both savers have flushed and returned. They return
		// only when no processing thread is active, so this wait lasts even if the 30-second wait
		// above timed out.
		wordDataSaveThread.Join();
		wordDataDiscardSaveThread.Join();

		//one last save to make sure all entries are in
		if(wordList.Count > 0)
		{
			// The word saver returns only after seeing an empty list with no active processing
			// thread, and ProcessWord adds its Word before decrementing, so this branch is a last
			// guard.
			wordCount += wordList.Count;
			wordLibrary.InsertAll(wordList);
			Debug.Log("Should not add word here, word count: " + wordCount);
		}
		wordLibrary.Close();
		wordLibraryDiscarded.Close();

		print("Complete!");
		yield return null;
	}

	/// <summary>
	/// Setting the flag lets both savers flush what they hold and return once no processing thread
	/// is active. Only the word saver thread is interrupted.
	/// </summary>
	void OnDestroy()
	{
		//If play is stopped before killed
		destroyThreadProcessing = true;
		if(wordDataSaveThread != null)
			wordDataSaveThread.Interrupt();
	}

	Thread LaunchWordProcessingThread(string title, string text)
	{
		string threadTitle = title;
		string threadText = text;

		Thread newThread = new Thread(() =>
		                              ProcessWord(threadTitle, threadText));
		//Shouldn't need lock, but why risk it on an increment.
		Interlocked.Increment(ref activeWordProcessingThreads);
		// The counter is raised before Start, so no reader of it can see zero while this thread
		// has yet to add its Word.
		newThread.Start();
		return newThread;
	}
	
	void ProcessWord(string title, string text)
	{
		
		//filter out Simple Words
		if(WordIsFilteredOut(title))
		{
			// Each exit path of ProcessWord decrements exactly once; a missed decrement would keep
			// Start's wait and the savers' exit checks from ever seeing zero.
			Interlocked.Decrement(ref activeWordProcessingThreads);
			return;
		}
		
		//go through text looking between 'English==' and '----' for first instance of '=noun=' or '=verb='
		string[] textSplit = text.Split('\n');
		int textSplitLineCount = 0;
		bool englishSection = false;
		string category = null;
		
		string inflection = null;
		StringBuilder filteredText = new StringBuilder();
		int linesInFilteredText = 0;
		int definitionCount = 0;
		
		bool categoryInserted = false;
		
		while(textSplitLineCount < textSplit.Length)
		{
			string line = textSplit[textSplitLineCount];
			textSplitLineCount++;
			
			//look for English
			if(englishSection == false)
				if(line.StartsWith("==English=="))
					englishSection = true;
			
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
				category = line.Replace("=",string.Empty);
				// definitionCount restarts at each listed category here, so the limit below
				// applies per category.
				definitionCount = 0;
			}
			
			//save inflections
			if(category != null)
			{
				//check inflections
				if(line.StartsWith("{{en"))
				{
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
							inflection = inflection.Remove(bracket1, bracket2 - bracket1 + 6);
						}
					}
				}
				
				//look for definitions
				if(line.StartsWith("# ") && definitionCount <= 3)
				{
					string newLine = line;
					
					//get rid of anyting c.f "{{obsolete|"
					
					int obs = newLine.IndexOf("obsolete");
					//filter out Obsolete Forms
					if(obs > 0)
					{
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
					
					// Only the first template is cut whole; later ones are flattened, so "#
					// {{lb|en|rare}} a {{w|Paris}} cafe" ends as "# a (w Paris) cafe".
					int bracket3 = newLine.IndexOf("{{",Mathf.Min(line.Length,2));
					if(bracket3 > 0)
					{
						int bracket4 = newLine.IndexOf("}}",bracket3);
						if(bracket4 > 0)
						{
							newLine = newLine.Remove(bracket3, (bracket4 - bracket3) + 2);
						}
					}
					newLine = newLine.Replace("# ","#");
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
							if(inflection.IndexOf('|') > 0)
							{
								filteredText.AppendLine(inflection);
								linesInFilteredText++;
							}
						}
						inflection = null;
					}
					
					filteredText.AppendLine(newLine);
					linesInFilteredText++;
					definitionCount++;
				}
			}
		}

		// Pages with a kept definition go to wordList. Otherwise, pages where "==English==" was
		// seen go to discardedWordList with their untouched text, and the rest are dropped. Each
		// list is locked while adding because a saver may be copying it at the same time.
		if(linesInFilteredText > 0 && definitionCount > 0)
		{
			Word word = new Word() { Spelling = title, Text = filteredText.ToString() };
			lock(wordList)
				wordList.Add(word);
		}
		else if(englishSection == true)
		{
			Word discardedWord = new Word() { Spelling = title, Text = text };
			lock(discardedWordList)
				discardedWordList.Add(discardedWord);
		}
		
		// The decrement follows the add, so once the count reads zero, every Word is already in a
		// list.
		Interlocked.Decrement(ref activeWordProcessingThreads);
	}


	Thread LaunchWordListPopulationThreaded()
	{
		Thread newThread = new Thread(() =>
		                              WordListPopulationThreaded());
		newThread.Start();
		return newThread;
	}
	
	void WordListPopulationThreaded()
	{
		while(true)
		{
			// A batch is taken at 10000 entries, or any nonempty list once shutdown is flagged.
			// ToArray and Clear share one lock so no add falls between them, and the insert runs
			// outside it so processing threads are not held up during database writes.
			if(wordList.Count >= 10000 || (destroyThreadProcessing && wordList.Count > 0))
			{
				Word[] saveArray = null;
				
				lock(wordList)
				{
					saveArray = wordList.ToArray();
					wordList.Clear();
				}
				
				wordLibrary.InsertAll(saveArray);
				wordCount += saveArray.Length;
				UnityEngine.Debug.Log("Word count: " + wordCount);
			}
			
			// Exiting needs all three conditions; otherwise the loop checks again at once, without
			// waiting.
			if(destroyThreadProcessing == true && activeWordProcessingThreads <= 0 && wordList.Count <= 0)
				return;
		}
	}

	Thread LaunchDiscardedListPopulationThreaded()
	{
		Thread newThread = new Thread(() =>
		                              DiscardListPopulationThreaded());
		newThread.Start();
		return newThread;
	}
	
	void DiscardListPopulationThreaded()
	{
		while(true)
		{
			if(discardedWordList.Count >= 10000 || (destroyThreadProcessing && discardedWordList.Count > 0))
			{
				Word[] saveArray = null;
				
				lock(discardedWordList)
				{
					saveArray = discardedWordList.ToArray();
					discardedWordList.Clear();
				}
				
				// Unlike the word saver, this one does not add to wordCount.
				wordLibraryDiscarded.InsertAll(saveArray);
			}
			
			if(destroyThreadProcessing == true && activeWordProcessingThreads <= 0 && discardedWordList.Count <= 0)
				return;
		}
	}

	
	bool WordIsFilteredOut(string wordFragment)
	{
		if(wordFragment.IndexOfAny(invalidChars) >= 0)
			return true;
		
		bool containsWeirdCharacters = false;
		int numCapitals = 0;
		for(int i = 0; i < wordFragment.Length && containsWeirdCharacters == false; i++)
		{
			if(char.IsUpper(wordFragment[i]))
				numCapitals++;
			
			if(wordFragment[i] > 'z' || wordFragment[i] < 'A') 
				containsWeirdCharacters = true;
		}
		
		if(containsWeirdCharacters || numCapitals > 1)
			return true;

		// Last test: the uppercased title must be a line of wordList.txt; "Cat" is looked up as
		// "CAT".
		if(sourceList.Contains(wordFragment.ToUpper()) == false)
			return true;
			
		return false;
	}
}//end Class
