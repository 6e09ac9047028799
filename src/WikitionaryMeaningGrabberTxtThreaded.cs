/*
 * Runs the same Wiktionary filtering as a multi-threaded pipeline. Start loads the word list and
 * launches one writer thread. It then starts a new formatter thread for each page whose title is 3
 * to 25 characters long. Each formatter filters its page and, if anything remains, adds a
 * BatchData to the shared _batch list under a lock. When the running-formatter count reaches zero,
 * or a 30 second wait runs out, Start sets _sentCompleted and joins the writer, which drains
 * _batch into indices.txt and meanings.txt. Entries are written in the order formatters finish,
 * not in dump order.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Xml;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class WikitionaryMeaningGrabberTxtThreaded : MonoBehaviour
{
	Thread writeThread;
	/// <summary>
	/// Number of formatter threads started but not yet finished. It is changed only through
	/// Interlocked and is read by the main coroutine and by the writer.
	/// </summary>
	int curThreadCountsRunning;
	int _fileCompressionCount;
	int _indexCompressionCount;

	/// <summary>
	/// Captured on the main thread in Start so the writer thread can build its file paths from a
	/// plain string.
	/// </summary>
	string dataPath;
	/// <summary>
	/// Filled once in Start before any formatter runs, then only searched by formatter threads;
	/// BinarySearch needs it sorted in ordinal order.
	/// </summary>
	List<string> _wordList = new List<string>(2500000);

	/// <summary>
	/// One filtered page waiting to be written. dataLineCount counts every line in data, including
	/// the closing % line, and is added to the writer's running line offset.
	/// </summary>
	public class BatchData
	{
		public string title;
		public string data;
		public int dataLineCount;
	}
	List<BatchData> _batch = new List<BatchData>();

	/// <summary>
	/// Set by the main thread once no more pages will be queued, and by OnDestroy. Until it is set,
	/// the writer only takes items when more than 2000 are queued.
	/// </summary>
	bool _sentCompleted;

	IEnumerator Start()
	{
		dataPath = Application.dataPath;

		StreamReader wordListStream = File.OpenText(Application.dataPath + "/WordLibraryTemp/wordList.txt");
		StreamReader wikitionaryStream = File.OpenText(Application.dataPath + "/WordLibraryTemp/enwiktionaryPages.xml");


		//Read in the word list first
		while(true)
		{
			string word = wordListStream.ReadLine();
			if(word == null)
				break;
			
			_wordList.Add(word);
		}
		wordListStream.Close();

		//Prepare writer thread
		writeThread = GetWriterThread();

		//Start reading in wikition file

		int loopCount = 0;
		XmlTextReader reader = new XmlTextReader(wikitionaryStream);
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

			//Ignore unreasonably sized words
			if(title.Length<3)
				continue;
			if(title.Length>25)
				continue;
			
			CreateFormatterThread(title,text);

			loopCount++;
			// Counts only pages that got a formatter thread, and yields a frame after every 500 of
			// them.
			if(loopCount % 500 ==0)
				yield return null;	
		}

		reader.Close();
		wikitionaryStream.Close();
		Debug.Log("XML file completed. Collecting all formatter threads..");
		yield return null;

		//Wait till all threads are executed
		float timeOut = 30;
		// Polls the running count once per frame. The 30 second limit is reduced by Time.deltaTime
		// each frame, and when it runs out the loop stops even if formatters are still running.
		while(true)
		{
			int curRunningThreads = 0;
			lock(this)
			{
				curRunningThreads = curThreadCountsRunning;
			}

			//All threads completed
			if(curRunningThreads<=0)
				break;

			if(timeOut < 0)
			{
				Debug.Log("Wait for all threads to complete has timeoutted");
				break;
			}
			timeOut -= Time.deltaTime;
			yield return null;
		}

		print("Wait for writer to finish!");
		yield return null;

		// Writer drains what is left and closes the files only after this flag and the last
		// formatter thread; Join blocks the main thread until then.
		_sentCompleted = true;
		writeThread.Join();

		print("Complete parsing! Compressing now!");
		
		yield return null;
		
		print("Totally complete!");

		yield return null;
		
	}

	void OnDestroy()
	{
		_sentCompleted = true;
		// Interrupt raises ThreadInterruptedException in the writer if it is sleeping, or the next
		// time it blocks.
		if(writeThread!=null)
			writeThread.Interrupt();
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
	
	Thread CreateFormatterThread(string title, string text)
	{
		// The lambda captures these locals. The count is raised before Start, so the main loop can
		// never see zero while a new thread has yet to run.
		string tempTitle = title;
		string tempText = text;
		Thread initThread = new Thread(() => InitWord(tempTitle, tempText));
		Interlocked.Increment(ref curThreadCountsRunning); //Increment total thread count
		initThread.Start();
		return initThread;
	}

	//IMPT: Each thread is a word
	void InitWord(string title, string text)
	{

		
		//Proceed only if word in index file
		if(_wordList.BinarySearch(title, System.StringComparer.Ordinal) < 0)
		{
			// Pages not in the word list leave at once, but they must still lower the counter;
			// otherwise the writer could not reach its closing branch.
			Interlocked.Decrement(ref curThreadCountsRunning);
			return;
		}

		//Filter meaning
		string[] textSplit = text.Split(new char[]{'\n'});
		int textSplitLineCount = 0;
		bool englishSection = false;
		string category = null; //What word type are we currently in? Verb/Noun/Adverb/
		StringBuilder filteredText = new StringBuilder();
		int linesInFilteredText = 0;
		while(textSplitLineCount < textSplit.Length)
		{
			string textLine = textSplit[textSplitLineCount];
			textSplitLineCount++;

			if(!englishSection && textLine.StartsWith("==English=="))
				englishSection = true;

			if(!englishSection)
				continue;

			if(englishSection && textLine.StartsWith("----"))
				break;

			//Look for meaning grouping headers
			if(textLine.StartsWith("="))
				category = null;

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
				// Unlike WikitionaryMeaningGrabberTxt, template lines are kept only when they
				// start with {{en. The stripping is otherwise the same, e.g. {{en-verb|ran}}
				// becomes {ran.
				if(textLine.StartsWith("{{en"))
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
				
		// Pages with no English lines are dropped here rather than written as a lone %, so the
		// line offsets count only entries that exist.
		if(linesInFilteredText>0)
		{
			filteredText.AppendLine("%");
			linesInFilteredText++;
			
			//Store and serialize this into two files - one for index; one for meaning.
			//Insert title and data into queue for writer thread to commit
			BatchData data = new BatchData();
			data.title = title;
			data.data = filteredText.ToString();
			data.dataLineCount = linesInFilteredText;
			// The add stays under the lock because the writer removes ranges from the same list
			// concurrently.
			lock(_batch)
				_batch.Add(data);
		}

		Interlocked.Decrement(ref curThreadCountsRunning);		
	}

	Thread GetWriterThread()
	{
		Thread writerThread = new Thread(()=>WriterCompressionThread());
		writerThread.Start();
		return writerThread;
	}
	
	void WriterCompressionThread()
	{
		//Prepare all streams
		StreamWriter indexFile = File.CreateText (dataPath + "/WordLibraryTemp/indices.txt");
		StreamWriter meaningFile = File.CreateText (dataPath + "/WordLibraryTemp/meanings.txt");
		int curCount = 0;
		long meaningFileLineCount = 0;

		while(true)
		{
			//Keep checking batch queue for items
			BatchData[] batchData = null;
			// Over 2000 queued items, 1000 are taken at once; below that the writer waits until
			// completion, then drains all until no formatter thread is left.
			if(_batch.Count > 2000)
			{
				lock(_batch)
				{
					// With 2500 queued, one pass moves items 0 to 999 into batchData and leaves
					// 1500.
					batchData = _batch.GetRange(0,1000).ToArray();
					_batch.RemoveRange(0,1000);
				}
			}
			else if (_sentCompleted && _batch.Count>0)
			{
				lock(_batch)
				{
					batchData = _batch.GetRange(0,_batch.Count).ToArray();
					_batch.RemoveRange(0,_batch.Count);
				}
			}
			else if(_sentCompleted && curThreadCountsRunning<=0 && _batch.Count<=0)
			{
				// Reached only when completion has been signalled, no formatter is running and the
				// queue is empty. Flushing and closing here finishes both files before Join
				// returns in Start.
				indexFile.Flush();
				meaningFile.Flush();

				indexFile.Close();
				meaningFile.Close();
				
				return;
			}

			if(batchData == null)
			{
				Thread.Sleep(1000);
				continue;
			}
			
			for(int i=0;i<batchData.Length;i++)
			{
				indexFile.WriteLine(batchData[i].title + "," + meaningFileLineCount);
				meaningFile.Write(batchData[i].data);

				meaningFileLineCount += batchData[i].dataLineCount;

				curCount ++;
				
			}

			Debug.Log("Processed items: " + curCount);
		}
	}
}
