/*
 * Keeps the player's collected words in a SQLite file under Unity's persistent data path, one
 * UserWord row per unique word with a flag for words not yet read. Awake opens or creates the
 * file, prepares one reusable insert command, opens a transaction and seeds a few words on a
 * background thread. Later calls share that connection under a lock on it, and inserts wait in the
 * open transaction until Commit ends it and starts the next. The count, page and index queries
 * take the same optional substring filter and new-only flag, so their results line up.
 */
using System.Collections.Generic;
using SQLite;
using System.Text;
using System.IO;
using System.Threading;
using UnityEngine;

public class UserWord
{
	//Standard constructor must be present for processing by SQL 
	public UserWord() { }

	//Member variables must be public properties for processing
	[PrimaryKey, MaxLength(25)]
	public string Word{ get; set; }
    /// <summary>
    /// Set to 1 by every successful insert and cleared to 0 by MarkWordRead; the newWordOnly
    /// options select rows where it is still 1.
    /// </summary>
    public bool NewWord { get; set; }
}

public class UserWordsLibrary : SolvaraMonoSingleton<UserWordsLibrary>
{
    private SQLiteConnection _wordLibrary;
    private string _persistentDataPath;
    SQLiteCommand _addWordCommand;
    private readonly string USER_SQL_PATH = "userWordList.dat";

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        _persistentDataPath = Application.persistentDataPath;
        string gamePath = _persistentDataPath + "/" + USER_SQL_PATH;

        //No existing word library
        if (!File.Exists(gamePath))
        {
            _wordLibrary = new SQLiteConnection(gamePath, false);

            _wordLibrary.CreateTable<UserWord>();
            _wordLibrary.Execute("CREATE INDEX wordIndex ON UserWord (Word ASC)");
        }
        else
        {
            _wordLibrary = new SQLiteConnection(gamePath, false);
        }

        // This one prepared command is rebound for each word; OR IGNORE turns a word already
        // stored under the primary key into a no-op, so TryAddWord then reports false.
        _addWordCommand = _wordLibrary.CreateCommand("INSERT OR IGNORE INTO UserWord (Word,NewWord) VALUES (@word,1)", string.Empty);
        _wordLibrary.BeginTransaction();

        // The seed words go through the same shared connection and command from a background
        // thread, so every use of them holds the connection's lock.
        Thread wordThread = new Thread(TryAddInitialWordsThread);
        wordThread.Priority = System.Threading.ThreadPriority.BelowNormal;
        wordThread.Start();
    }

    void TryAddInitialWordsThread()
    {
        TryAddWord("SPELL");
        TryAddWord("WORD");
        TryAddWord("WORDS");
    }

    /// <summary>
    /// COUNT(*) always yields one row, so element 0 holds the total; the filter matches anywhere in
    /// the word through LIKE '%' || ? || '%', joined with AND when newWordOnly has already added
    /// the WHERE.
    /// </summary>
    public int CountWordLibrary(string filter = null, bool newWordOnly = false)
    {
        StringBuilder query = new StringBuilder();
        List<object> args = new List<object>();
        query.Append("SELECT COUNT(*) as Count FROM UserWord");

        if (newWordOnly)
        {
            query.Append(" WHERE NewWord = 1");
        }

        if(filter != null)
        {
            if(newWordOnly)
            {
                query.Append(" AND word LIKE '%' || ? || '%'");
            }
            else
            {
                query.Append(" WHERE word LIKE '%' || ? || '%'");
            }
            args.Add(filter);
        }

        List<UserWordsLibraryClasses.RowCountQuery> countQuery;
        lock (_wordLibrary)
        {
            countQuery = _wordLibrary.Query<UserWordsLibraryClasses.RowCountQuery>(query.ToString(), args.ToArray());
        }
        return countQuery[0].Count;
    }

    public bool TryAddWord(string word)
    {
        lock (_wordLibrary)
        {
            _addWordCommand.Bind("@word", word);
            return _addWordCommand.ExecuteNonQuery() > 0;
        }
    }

    public void Commit()
    {
        lock (_wordLibrary)
        {
            _wordLibrary.Commit();
            _wordLibrary.BeginTransaction();
        }
    }

    public UserWord GetWord(int startIdx, string filter = null, bool newWordOnly = false)
    {
        StringBuilder query = new StringBuilder();
        List<object> args = new List<object>();
        query.Append("SELECT * FROM UserWord");

        if(newWordOnly)
        {
            query.Append(" WHERE NewWord = 1");
        }

        if(filter != null)
        {
            if(newWordOnly)
            {
                query.Append(" AND word LIKE '%' || ? || '%'");
            }
            else
            {
                query.Append(" WHERE word LIKE '%' || ? || '%'");
            }
            args.Add(filter);
        }

        // Rows are sorted by word and startIdx is a zero-based offset; an offset past the last
        // match gives an empty list and the method returns null.
        query.Append(" ORDER BY word ASC LIMIT 1 OFFSET " + startIdx);
        List<UserWord> wordList;
        lock (_wordLibrary)
        {
            wordList = _wordLibrary.Query<UserWord>(query.ToString(), args.ToArray());
        }

        if(wordList.Count > 0)
        {
            return wordList[0];
        }

        return null;
    }

    public bool MarkWordRead(string word)
    {
        bool result;
        lock (_wordLibrary)
        {
            result = _wordLibrary.Execute("UPDATE UserWord SET NewWord = 0 WHERE Word = ?", word) > 0;
        }
        // Commit takes the same lock again and opens a fresh transaction, so the cleared flag
        // reaches the file at once, together with any inserts still pending.
        Commit();
        return result;
    }

    /// <summary>
    /// Counts matching words that sort between 'A' and the one-letter string, then subtracts one,
    /// giving the zero-based offset of the last such word in GetWord's order when the same filter
    /// and flag are passed; with no match it returns -1.
    /// </summary>
    public int GetWordStartIdx(char alphabet, string filter = null, bool newWordOnly = false)
    {
        StringBuilder query = new StringBuilder();
        List<object> args = new List<object>();
        query.Append("SELECT COUNT(*) as Count FROM UserWord WHERE word BETWEEN 'A' AND ?");
        args.Add(alphabet.ToString());

        if (newWordOnly)
        {
            query.Append(" AND NewWord = 1");
        }

        if (filter != null)
        {
            query.Append(" AND word LIKE '%' || ? || '%'");
            args.Add(filter);
        }

        List<UserWordsLibraryClasses.RowCountQuery> countQuery;
        lock (_wordLibrary)
        {
            countQuery = _wordLibrary.Query<UserWordsLibraryClasses.RowCountQuery>(query.ToString(), args.ToArray());
        }
        return countQuery[0].Count - 1;
    }
}
