/*
 * Provides one shared dictionary service. Creating the static instance loads two word graphs from
 * the application data path. It also makes sure a SQLite database of word texts exists in
 * persistent storage, decompressing it from a gzip asset when the file is absent or the stored
 * version key differs from DICTIONARY_VERSION. Word checks use the full graph, and text lookups
 * use SQLite queries that return an empty string until the connection exists. A static formatter
 * turns stored text into numbered lines under part-of-speech headings.
 */
using System;
using System.IO;
using SQLite;
using PreviewLabs;
using System.Collections.Generic;
using System.Text;
using DotNetPerls;

using System.Collections;

using Ionic.Zlib;
using UnityEngine;

/// <summary>
/// Word lib integrity.
/// </summary>
public class WordLibrary {
    
    /// <summary>
    /// Returns the object built by the static field initializer, so loading and decompression run
    /// no later than the first access to the class.
    /// </summary>
    public static WordLibrary Instance {
        get {
            return instance;
        }
    }

    // Marking the ctor as private makes it impossible for anyone to instantiate a new WordLibrary last and thus
    // ruining our fun.
    private WordLibrary ()
    {
        // These paths must be set before LoadDawg runs, because the load and decompression methods
        // build their file locations from them.
        docPath = Application.dataPath;
        persistentDocPath = Application.persistentDataPath;

        // Start job manager
        JobManager.Instance.enabled = true;

        // The graphs load synchronously here, so IsDawgReady is already true once Instance
        // returns.
        LoadDawg ();
        LoadFilteredDawg ();

        // A missing preference reads as 0, which differs from DICTIONARY_VERSION of 1, so a first
        // run takes the decompression branch even if dict.dat already exists.
        int dictVersion = PreviewLabs.PlayerPrefs.GetInt (DICT_PREF_KEY, 0);
        string dictPath = persistentDocPath + "/" + DICTIONARY_SQLITEDB;

        // Check if sqlite exists, if not, uncompress database and extract from jar
        

        if (!File.Exists (dictPath) || dictVersion != DICTIONARY_VERSION) {

            Debug.Log("Sqlite file exist: " + File.Exists (dictPath));
            Debug.Log("Dict version: " + dictVersion);

            // UncompressMeaningsDb assigns sqdb before it returns, so the StartTransaction
            // coroutine handed to Job.Make finds the connection ready and records the new version.
            UncompressMeaningsDb ();
            Job.Make (StartTransaction ());
        } else {

            // The version key is already current, so nothing is written back to preferences on
            // this branch.
            sqdb = new SQLiteConnection (dictPath, false);
            // Setting progress to 1 lets callers that poll UncompressSQLiteProgress see completion
            // without a decompression pass.
            uncompressSQLiteProgress = 1.0f;

            // This matches the BeginTransaction in StartTransaction, so both branches leave a
            // transaction open on the connection.
            sqdb.BeginTransaction();
        }
    }
    

    public bool IsDawgReady {
        get {
            return isDawgReady;
        }
    }

    /// <summary>
    /// Determines whether this instance is ready.
    /// </summary>
    /// <returns><c>true</c> if this instance is ready; otherwise, <c>false</c>.</returns>
    public bool IsSqlLiteLoaded {
        get {
            // The connection is assigned only after the decompressed file has been fully written
            // and closed.
            return sqdb != null;
        }
    }

    
    /// <summary>
    /// The value ranges from 0 to 1. During decompression it is the fraction of compressed input
    /// consumed, and afterwards it is pinned at 1.
    /// </summary>
    public float UncompressSQLiteProgress {
        get {
            return uncompressSQLiteProgress;
        }
    }

    public SharpDawg Dawg {
        get {
            return dawg;
        }
    }

    public SharpDawg FilteredDawg {
        get {
            return filteredDawg;
        }
    }


    /// <summary>
    /// Polls once per second until sqdb is assigned, then opens a transaction and stores
    /// DICTIONARY_VERSION so that the next launch can skip decompression.
    /// </summary>
    IEnumerator StartTransaction() {
        
        // wait until sqlite ready
        while (sqdb == null)
            yield return new WaitForSeconds(1.0f);
        
        sqdb.BeginTransaction();
        
        // If this key does not persist, the next launch sees the old version and decompresses
        // again.
        PreviewLabs.PlayerPrefs.SetInt(DICT_PREF_KEY, DICTIONARY_VERSION);
        PreviewLabs.PlayerPrefs.Flush();
        PreviewLabs.PlayerPrefs.Save();
    }
    
        
    /// <summary>
    /// Determines whether word is valid.
    /// </summary>
    /// <returns><c>true</c> if this instance is valid word the specified word; otherwise, <c>false</c>.</returns>
    /// <param name="word">Word.</param>
    public bool IsWordValid(String word) {
        // Validity comes from the full graph, not the filtered one, and does not depend on the
        // SQLite database having text for the word.
        return dawg.ContainsWord (word);
    }

    public class RowCountQuery
    {
        public RowCountQuery()
        {
        }

        public int Count { get; set; }
    }

    /// <summary>
    /// Gets the text string.
    /// </summary>
    /// <returns>The text string.</returns>
    /// <param name="word">Word.</param>
    public string GetTextString(String word) {
        if (sqdb ==null) return string.Empty;
        // The word is bound through the ? placeholder, and only the first matching row's Text is
        // returned.
        var result = sqdb.Query<Word>("Select * from Word Where Spelling = ?", word);
        if (result.Count <= 0)
            return string.Empty;
        else
            return result[0].Text;
    }


    public string GetRandomWord()
    {
        if (sqdb == null) return string.Empty;
        // Ordering by RANDOM with LIMIT 0, 1 picks one random BountyList row, mapped onto Word
        // with only Spelling selected. An empty table yields an empty string.
        var result = sqdb.Query<Word>("SELECT Spelling FROM BountyList ORDER BY RANDOM() LIMIT 0, 1");
        if (result.Count <= 0)
            return string.Empty;
        else
            return result[0].Spelling;
    }


    #region PRIVATE IMPLEMENTATION

    /// <summary>
    /// Because initialization is eager, the whole constructor, including decompression, runs on
    /// whichever thread first touches the class.
    /// </summary>
    private static WordLibrary instance = new WordLibrary ();

    private String docPath;
    private String persistentDocPath;

    /// <summary>
    /// Sqlite database.
    /// </summary>
    private SQLiteConnection sqdb;

    private SharpDawg dawg;
    private SharpDawg filteredDawg;

    private bool isDawgReady;
    private float uncompressSQLiteProgress;

    /// <summary>
    /// This is the gzip asset read from the package. DICTIONARY_SQLITEDB is the decompressed file
    /// written under persistent storage.
    /// </summary>
    private readonly string SQLITEDB = "dict.compressed";
    private readonly string DICTIONARY_SQLITEDB = "dict.dat";

    // Change always when there's a new dict, to overwrite the old dict
    private readonly int DICTIONARY_VERSION = 1;
    private const string DICT_PREF_KEY = "DICTIONARY_VERSION";

    /// <summary>
    /// These values are passed to the SharpDawg constructors of the full and filtered graphs
    /// respectively.
    /// </summary>
    private readonly int FILESIZE = 67557;
    private readonly int FILTEREDFILESIZE = 67467;

    /// <summary>
    /// Yielding the request makes a Unity coroutine wait for it. The caller below also polls isDone
    /// itself.
    /// </summary>
    private IEnumerator GetWWWText(WWW www) {
        yield return www;
    }

    /// <summary>
    /// Loads the dawg.
    /// </summary>
    private void LoadDawg() {
        if (Debug.isDebugBuild) Debug.Log ("Loading Dawg");
        dawg = new SharpDawg (FILESIZE);
        dawg.Initialize (docPath);
        isDawgReady = true;
        if (Debug.isDebugBuild) Debug.Log ("Dawg loaded");
    }

    // Load filtered dawg: dawg file consists of single alpha characters, no uppercase, nor spaces.
    private void LoadFilteredDawg() {
        if (Debug.isDebugBuild) Debug.Log ("Loading Filtered Dawg");
        filteredDawg = new SharpDawg (FILTEREDFILESIZE);
        // This uses the same data path as the full graph, plus a "filtered" argument.
        filteredDawg.Initialize (docPath, "filtered");
        if (Debug.isDebugBuild) Debug.Log ("Filtered Dawg loaded");
    }

    /// <summary>
    /// Uncompresses the meanings db.
    /// </summary>
    private void UncompressMeaningsDb () {
        Debug.Log ("Uncompressing Meaning Db: dict.dat");

        // Extract first from the jar
        Stream stream;
        // The jar URL form addresses an asset packed inside the archive found at docPath.
        string path = "jar:file://" + docPath + "!/assets/" + SQLITEDB;
        WWW www = new WWW (path);
        Job.Make (GetWWWText (www));
        // This blocks until the request completes, because the bytes are used immediately below.
        while (!www.isDone) {
        }
        // The bytes are copied into memory and rewound, so the gzip reader starts at offset 0.
        stream= new MemoryStream();
        stream.Write (www.bytes, 0, www.bytes.Length);
        stream.Seek(0, SeekOrigin.Begin);
        www = null;
        Debug.Log ("Extracted sqlite compressed from jar");

        Stream inStream = new GZipStream (stream, CompressionMode.Decompress);
        // FileMode.Create truncates any previous dict.dat, so an outdated version is overwritten.
        FileStream outStream = new FileStream (persistentDocPath + "/" + DICTIONARY_SQLITEDB, FileMode.Create);

        int count, bufferSize = 1024;
        byte[] buffer = new byte[bufferSize];
        while((count = inStream.Read(buffer, 0, bufferSize)) > 0) {
            outStream.Write(buffer, 0, count);
            // Progress is measured on the compressed source. For example, after 512 of 2048
            // compressed bytes are consumed it reports 0.25.
            uncompressSQLiteProgress = (float)stream.Position / (float)stream.Length;
        }

        // The output file is closed before SQLite opens it, so the connection sees the complete
        // file.
        outStream.Close ();
        inStream.Close ();
        stream.Close ();

        sqdb = new SQLiteConnection (persistentDocPath + "/" + DICTIONARY_SQLITEDB, false);
        uncompressSQLiteProgress = 1.0f;

        Debug.Log ("Uncompressing Meaning Db: dict.dat Complete");

    }

    #endregion
}

/// <summary>
/// This markup formatter can read a text from a single string.
/// </summary>
public static class WordLibraryMarkupFormatter
{

    #region Public methods
    /// <summary>
    /// Lines starting with = become headings and lines starting with # become numbered items; all
    /// other lines are dropped. The counter resets at each heading, so "=N", "#a", "#b", "#c", "#d"
    /// yields "Noun", "1. a", "2. b", "3. c".
    /// </summary>
    public static void ReadText(string word, string text, out string formattedString) {
        StringBuilder destination = new StringBuilder();
        int itemCounter = 0;

        // Split by new line
        string[] lines = text.Split ('\n');
        for (int i = 0; i < lines.Length; ++i) {
            string line = lines [i];
            if (line.StartsWith ("=")) {
                itemCounter = 0;
                string name = null;
                // The first letter found anywhere in the line, in this order, wins, so a line
                // holding both N and V becomes Noun. A heading with none of these letters still
                // resets the counter but writes nothing.
                if (line.Contains ("N"))
                    name = "Noun"; 
                else if (line.Contains ("V"))
                    name = "Verb";
                else if (line.Contains ("E"))
                    name = "Adverb";
                else if (line.Contains ("P"))
                    name = "Preposition";
                else if (line.Contains ("A"))
                    name = "Adjective";
                else if (line.Contains ("R"))
                    name = "Proper noun";
                else if (line.Contains ("I"))
                    name = "Interjection";
                else if (line.Contains ("C"))
                    name = "Conjunction";
                else if (line.Contains ("O"))
                    name = "Pronoun";
                else if (line.Contains ("U"))
                    name = "Number";
                if (name != null) {
                    // A blank line separates sections, except when the heading is the first input
                    // line.
                    if (i > 0)
                        destination.AppendLine ();
                    destination.AppendLine (name);
                }
            } else if (line.StartsWith ("#")) {
                // Extra items are skipped rather than ending the loop, so later headings are still
                // read.
                if (itemCounter >= 3) continue;
                line = line.Substring (1);
                destination.AppendLine (++itemCounter + ". " + line);

            }
        }
        formattedString = destination.ToString ();

    }

    #endregion

    #region Private implementation

    /// <summary>
    /// Detects the pronunciation format.
    /// </summary>
    /// <returns>The pronunciation format.</returns>
    /// <param name="word">Word.</param>
    /// <param name="wordType">Word type.</param>
    /// <param name="text">Text.</param>
    private static string DetectPronunciationFormat(string word, string wordType, string text) {
        // Splits the field on | and picks a phrase from the word type prefix and the number of
        // fields.
        var props = text.Split ('|');
        if (props == null)
            return string.Empty;

        // For nouns, word "box" with text "box|es" has two fields, the second starting with es,
        // giving "(plural: boxes)".
        if (wordType.StartsWith ("No")) {
            if (props.Length == 0) {
                return "(plural: " + word + "s)";
            } else if (props.Length == 1) {
                if (props [0].StartsWith ("es")) {
                    return "(plural: " + word + "es)";
                } else if (props [0].StartsWith ("-")) {
                    return "(uncountable)";
                } else if (props [0].StartsWith ("?")) {
                    return string.Empty;
                }
            } else if (props.Length == 2) {

                if (props [0].StartsWith ("s")) {
                    return "(countable and uncountable; plural: " + word + ")";
                } else if (props [1].StartsWith ("es")) {
                    return "(plural: " + word + "es)";
                } else if (props [1].StartsWith ("ies")) {
                    
                    return "(plural: " + props [0] + "ies)";
                } else
                    return "(plural: " + props [1].Replace ("pl=", string.Empty).Replace ("pl2=", string.Empty) + ")";
            }
        }else if (wordType.StartsWith ("Ve")) {
            if (props.Length == 0) {
                return "(third-person singular simple present: " + word + "s, present participle " + word + "ing, simple past and past participle " + word + "ed)";
            } else if (props.Length == 2) {
                
                if (props [1].StartsWith ("es")) {
                    return "(third-person singular simple present: " + props[0] + "es, present participle " + props[0] + "ing, simple past and past participle " + props[0] + "ed)";
                } else if (props [1].StartsWith ("d")) {
                    return "(third-person singular simple present: " + props[0] + "s, present participle " + props[0] + "ing, simple past and past participle " + props[0] + "d)";
                } else if (props [1].StartsWith ("ing")) {
                    return "(third-person singular simple present: " + word + "s, present participle " + props[0] + "ing, simple past and past participle " + props[0] + "ed)";
                }
            }else if (props.Length >= 3) {
                return "(third-person singular simple present: " + props[0] + ", present participle " + props[1] + ", simple past and past participle " + props[2] + ")";
            }
        } else if (wordType.StartsWith ("Ad", StringComparison.Ordinal)) {
            if (props.Length == 0) {
                return "(comparative more " + word + ", superlative most " + word + ")";
            } else if (props.Length == 1) {
                if (props [0].StartsWith ("er")) {
                    return "(comparative " + word + "er, superlative " + word + "est)";
                } else if (props [0].StartsWith ("-")) {
                    return "(not comparable)";
                } else if (props [0].StartsWith ("?")) {
                    return string.Empty;
                }
            } else if (props.Length == 2) {
                
                // For example, "tall|er" gives "(comparative taller, superlative tallest)".
                if (props [1].StartsWith ("er")) {
                    return "(comparative " + props[0] + "er, superlative " + props[0] + "est)";
                } else if (props [1].StartsWith ("more")) {
                    return "(comparative " + word + props[0] + " or more " + word + ", superlative " + word + "est or most " + word + ")";
                } else if(props[1].IndexOf("<!") != -1){
                    return "(comparative " + props[0] + ", superlative " + props[1].Substring(0, props[1].IndexOf ("<!")) + ")";
                }else 
                    return "(comparative " + props[0] + ", superlative " + props[1] + ")";
            }
        }

        // Any type or field count not matched above yields an empty string.
        return string.Empty;
    }

    #endregion
}
