/*
 * Fills the Word table of a SQLite file with upper-case spellings and their meanings read from raw
 * text files, running as a coroutine when the component starts. Each line containing '{' is split
 * into spellings by GetWordSpellingList, and FormatMeaning cuts the line's last parenthesised
 * group down to the text before a quoted example. Each spelling of three or more letters gets a
 * row holding the part of speech, taken from the file name, plus that meaning. A spelling seen
 * again gets the new meaning appended on a new line.
 */
using System;
using System.IO;
using UnityEngine;
using SQLite;
using System.Collections;
using System.Text;
using System.Collections.Generic;

public class WordNetMeaningParser : MonoBehaviour 
{
    private SQLiteConnection _connection;

    private IEnumerator Start()
    {
        //Produces seconds from epoch
        TimeSpan timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0);
        int startTime = (int)timeSpan.TotalSeconds;
        Debug.Log(startTime);


        // The second argument asks SQLite-net to store DateTime values as ticks; the Word table
        // is made here when the file does not have it yet.
        _connection = new SQLiteConnection(Application.dataPath + "/WordLibrary/Packed/wordNet.sqlite", true);
        _connection.CreateTable<Word>();

        string[] fileNameArray = 
        {
            "adj.all"
        };

        for (int fileNameIdx = 0; fileNameIdx < fileNameArray.Length; fileNameIdx++)
        {
            using StreamReader reader = File.OpenText(Application.dataPath + "/WordLibrary/Raw/" + fileNameArray[fileNameIdx]);

            int totalWordsParsed = 0;

            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine();

                if (line.IndexOf('{') >= 0)
                {
                    List<string> spellingList = GetWordSpellingList(line);

                    //Process spellings
                    for (int i = 0; i < spellingList.Count; i++)
                    {
                        string spelling = spellingList[i];

                        if (!spelling.Equals(string.Empty) && spelling.Length >= 3)
                        {
                            int idx = line.IndexOf('(');

                            if (idx >= 0)
                            {
                                string unformattedMeaning = line.Substring(idx);
                                string formattedMeaning = FormatMeaning(unformattedMeaning);

                                // Part of speech comes from the file name prefix, with noun as the
                                // default; "adj.all" gives "adjective".
                                string partOfSpeechPrefix = "noun";

                                if (fileNameArray[fileNameIdx].StartsWith("adj"))
                                {
                                    partOfSpeechPrefix = "adjective";
                                }
                                else if (fileNameArray[fileNameIdx].StartsWith("adv"))
                                {
                                    partOfSpeechPrefix = "adverb";
                                }
                                else if (fileNameArray[fileNameIdx].StartsWith("verb"))
                                {
                                    partOfSpeechPrefix = "verb";
                                }

                                string meaning = partOfSpeechPrefix + " - " + formattedMeaning;

                                // If the spelling already has a row, its text plus a line feed
                                // plus the new meaning replaces it; with no row the subquery is
                                // NULL, so the concatenation stays NULL and coalesce falls back to
                                // the meaning alone. HAPPY stored as "adjective - glad" and met
                                // again with "adjective - joyful" becomes "adjective -
                                // glad\nadjective - joyful".
                                string insertCMD = "INSERT OR REPLACE INTO Word (Spelling, Text) VALUES(?,coalesce((SELECT Text FROM Word WHERE Spelling LIKE ?)||x'0A'||?, ?))";

                                _connection.Execute(insertCMD, spelling, spelling, meaning, meaning);

                                totalWordsParsed++;

                                // Every 250 inserts from one file, progress is logged and the
                                // coroutine yields for a frame before going on.
                                if(totalWordsParsed%250 == 0)
                                {
                                    Debug.Log(totalWordsParsed + " words processed from " + fileNameArray[fileNameIdx]);
                                    yield return null;
                                }

                                //Check if word spelled incorrectly
                                if (meaning.Equals(string.Empty))
                                {
                                    Debug.LogWarning(spelling + " - CHECK MEANING DEFITINTION!!!!");

                                }
                            }
                            else
                            {
                                Debug.LogWarning(spelling + " - CHECK MEANING DEFITINTION!!!!");
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads up to the first '(' and keeps a token only when ", " follows it and it held no '-' or
    /// '_'; a space starts a new token, and non-letters such as digits are dropped. For example
    /// "abc, d_e, fgh, (x)" yields ABC and FGH, since "d_e" was flagged at '_'.
    /// </summary>
    private List<string> GetWordSpellingList(string line)
    {
        List<string> spellingList = new List<string>();
        StringBuilder sb = new StringBuilder();

        int i = 0;
        bool hasNonAlphabet = false;

        while (line[i] != '(')
        {
            if(line[i] == ',' && line[i+1] == ' ' && !hasNonAlphabet)
            {
                spellingList.Add(sb.ToString().ToUpper());
            }

            if(line[i] == ' ')
            {
                hasNonAlphabet = false;
                sb = new StringBuilder();
            }

            if (!hasNonAlphabet)
            {
                if(line[i] == '-' || line[i] == '_')
                {
                    hasNonAlphabet = true;
                }
                else if((line[i] >= 'a' && line[i] <= 'z') || (line[i] >= 'A' && line[i] <= 'Z'))
                {
                    sb.Append(line[i]);
                }
            }

            i++;
        }

        return spellingList;
    }

    private string FormatMeaning(string meaning)
    {
        StringBuilder sb = new StringBuilder();

        int depth = 0;

        //Find last () ending, then move inward to find starting index
        for (int i = meaning.Length - 1; i >= 0; i--)
        {
            if (meaning[i] == '(')
            {
                depth--;

                //Reached just before beginning of text, terminate loop
                if (depth <= 0)
                {
                    break;
                }
            }

            //Collect useful results, which resides between the last set of ()
            if(depth > 0)
            {
                sb.Append(meaning[i]);
            }

            if(meaning[i] == ')')
            {
                depth++;
            }
        }

        //Convert first two paren
        char[] charArr = sb.ToString().ToCharArray();

        sb = new StringBuilder();

        //Moving backwards to form back into string
        for (int i = charArr.Length - 1; i >= 0 ; i--)
        {
            //Find quote to remove
            if(charArr[i] == ';')
            {
                //Index out of bound, meaning starts with (, terminate
                if(i - 3 < 0)
                {
                    break;
                }

                if (charArr[i - 1] == '"' || charArr[i - 2] == '"' || charArr[i - 3] == '"')
                {
                    break;
                }
            }

            sb.Append(charArr[i]);
        }

        // Single quotes and backticks in the kept text become double quotes.
        sb.Replace('\'', '"');
        sb.Replace('`', '"');

        return sb.ToString();
    }
}
