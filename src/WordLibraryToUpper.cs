using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//Adds an automatic capitalized * version of a given dictionary with " non char alpha" removed

/// <summary>
/// Build an uppercase-keyed copy of the word library
/// </summary>
public class WordLibraryToUpper : MonoBehaviour
{
	IEnumerator Start()
	{
		SQLite.SQLiteConnection _wordLibrary = new SQLite.SQLiteConnection(Application.dataPath + "/WordLibrary/Packed/WordLibrary.sqlite", false);
		SQLite.SQLiteConnection _wordLibraryUpper = new SQLite.SQLiteConnection(Application.dataPath + "/WordLibrary/Packed/dict.dat", false);

		var result = _wordLibrary.DeferredQuery<Word>("Select * from Word Order by Spelling Asc");

		var dict = new Dictionary<string,string>(250000);

		int count = 0;
		// Pass 1 stores only all-lowercase, all-letter spellings, keyed by their uppercase form.
		// This way plain words claim their key before the capitalised variants arrive.
		foreach (Word word in result)
		{
			if(AnyCapitals(word.Spelling))
				continue;

			if(IsNotAlphabetical(word.Spelling))
				continue;

			//first add normal wordy
			try {
				dict.Add(word.Spelling.ToUpper(), word.Text);
			} catch {
				Debug.Log(word.Spelling);
			}

			count ++;
			if((count % 50000) == 0)
			{
				yield return null;
			}
		}
		Debug.Log("Part 1 Complete");

		count = 0;
		result = _wordLibrary.DeferredQuery<Word>("Select * from Word Order by Spelling Asc");
		foreach (Word word in result)
		{
			if(IsNotAlphabetical(word.Spelling))
				continue;

			if(AnyCapitals(word.Spelling) == false)
				continue;
			
			//then process making words uppercase and add any new words caused by capitalization
			string upperWord = word.Spelling.ToUpper();
			
			//first handle normal case
			bool changed = dict.ContainsKey(upperWord);
			
			if(changed == false) //If it's new 
			{
				// Capitalised spellings are marked with "&" and their own spelling. For example,
				// "Polish" is stored under "POLISH" after the text of "polish", if that word
				// exists.
				dict.Add(upperWord,"&" + word.Spelling + "\n" + word.Text);
			}
			else //else add a new entry meaning, with different spelling
			{
				dict[upperWord] += "&" + word.Spelling + "\n" + word.Text;
			}
			
			count ++;
			if((count % 10000) == 0)
			{
				yield return null;
			}
		}
		Debug.Log("Part 2 Complete");

		count = 0;

		//insert into the new table
		_wordLibraryUpper.CreateTable<Word>();
		
		foreach(KeyValuePair<string,string> pair in dict)
		{
			// Trim removes the newline left over from the last definition and any whitespace in
			// front.
			_wordLibraryUpper.Insert(new Word() { Spelling = pair.Key, Text = pair.Value.Trim() });
			
			count ++;
			if((count % 5000) == 0)
			{
				print(count);
				yield return null;
			}
		}
		
		_wordLibrary.Close();
		_wordLibraryUpper.Close();
		Debug.Log("Part 3 Complete");
	}

	bool AnyCapitals(string word)
	{
		for(int i = 0; i < word.Length; i++)
			if(char.IsUpper(word[i]))
				return true;

		return false;
	}

	bool IsNotAlphabetical(string word)
	{
		for(int i = 0; i < word.Length; i++)
			if(char.IsLetter(word[i]) == false)
				return true;
		
		return false;
	}
}//end Class
