/*
 * Copies lines from Raw/enwiktionary-pages.txt to Raw/wordList.txt, keeping only lines with no
 * '!', '_' or '.', every character between 'A' and 'z', and at most one capital, the same test
 * WordIsFilteredOut applies. The threaded grabber loads this output as its title list.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Grab Wikitionary meanings
/// </summary>
public class WikitionaryWordPagesSubString : MonoBehaviour
{
	private char[] invalidChars = new char[] { '!' , '_' , '.' };

	IEnumerator Start()
	{
		using StreamReader streamReader = File.OpenText(Application.dataPath + "/WordLibrary/Raw/enwiktionary-pages.txt");
		using StreamWriter streamWriter = File.CreateText(Application.dataPath + "/WordLibrary/Raw/wordList.txt");

		int count = 0;
		long totalCount = 0;
		while(true)
		{
			count++;
			totalCount++;

			string fileReadLine = streamReader.ReadLine();

			//check for fail conditions
			if(fileReadLine == null)
				break;

			if(fileReadLine.IndexOfAny(invalidChars) >= 0)
				continue;
			
			bool containsWeirdCharacters = false;
			int numCapitals = 0;
			for(int i = 0; i < fileReadLine.Length && containsWeirdCharacters == false; i++)
			{
				if(char.IsUpper(fileReadLine[i]))
					numCapitals++;
				
				if(fileReadLine[i] > 'z' || fileReadLine[i] < 'A') 
					containsWeirdCharacters = true;
			}
			
			if(containsWeirdCharacters || numCapitals > 1)
				continue;


			streamWriter.WriteLine(fileReadLine); //copy our line

			// count rises for every line read, but this check is reached only after a line is
			// written, so progress prints at the first kept line once 100000 lines have been read.
			if(count >= 100000)
			{
				count = 0;
				print(totalCount);
				yield return null;
			}
		}

		streamWriter.Close();
		streamReader.Close();
		
		print("Complete!");
	}
}//end Class
