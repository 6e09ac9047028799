// The dictionary-building editor tools, each run through Host.Run on a few lines of input written into a temp data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using SQLite;
using Xunit;

public class EditorToolTests
{
    /// <summary>
    /// Four pages in the XML dump layout the grabbers read. cat puts its English section between
    /// French and German ones and has an inflection template, dog has an English section with no
    /// definition, zebra is plain, and polish has a label template and a link template inside its
    /// definition.
    /// </summary>
    const string Pages = "<mediawiki>"
        + "<page><title>cat</title><revision><text>==French==\n# chat\n==English==\n===Noun===\n{{en-noun|cats}}\n# A small furry pet.\n----\n==German==\n# Katze</text></revision></page>"
        + "<page><title>dog</title><revision><text>==English==\n===Etymology===\nOld.</text></revision></page>"
        + "<page><title>zebra</title><revision><text>==English==\n===Noun===\n# A striped horse.</text></revision></page>"
        + "<page><title>polish</title><revision><text>==English==\n===Verb===\n# {{lb|en|transitive}} To make {{l|en|shiny}}.</text></revision></page>"
        + "</mediawiki>";

    /// <summary>A temp data folder with the tools' folders and these files (path, text, path, text...).</summary>
    static string Dir(params string[] files)
    {
        string dir = Directory.CreateTempSubdirectory("tools-").FullName;
        // CreateDirectory also creates parent folders, so WordLibraryTemp exists too.
        // File.WriteAllText does not create folders, so every file path given must fall under one
        // of these.
        foreach (string sub in new[] { "WordLibrary/Raw", "WordLibrary/Packed", "WordLibraryTemp/Packed/SQLiteFormat", "StreamingAssets" })
            Directory.CreateDirectory(Path.Combine(dir, sub));
        // Files come as path and text pairs. An odd count makes files[i + 1] throw
        // IndexOutOfRangeException.
        for (int i = 0; i < files.Length; i += 2)
            File.WriteAllText(Path.Combine(dir, files[i]), files[i + 1]);
        return dir;
    }

    /// <summary>
    /// The tools find their folder through GAME_DATA_DIR. The variable points at dir only for this
    /// call and is restored in finally even when the assertion fails; if it was unset before, it is
    /// deleted again. A nonzero exit fails the test with everything the tool wrote as the message.
    /// Returning dir lets a test chain Run(tool, Dir(...)).
    /// </summary>
    static string Run(string tool, string dir)
    {
        string old = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        try
        {
            var output = new StringWriter();
            Assert.True(Host.Run(tool, output) == 0, output.ToString());
            return dir;
        }
        finally { Environment.SetEnvironmentVariable("GAME_DATA_DIR", old); }
    }

    /// <summary>The Word rows of a SQLite file as "Spelling=Text", in ordinal spelling order.</summary>
    static string[] Rows(string dir, string file)
    {
        // SQLite compares text bytewise here, so capitals sort before small letters and 32 b's
        // sort before "cat".
        using (var db = new SQLiteConnection(Path.Combine(dir, file)))
            return db.Query<Word>("select * from Word order by Spelling").ConvertAll(w => w.Spelling + "=" + w.Text).ToArray();
    }

    static void Insert(string dir, string file, params string[] spellingsAndTexts)
    {
        using (var db = new SQLiteConnection(Path.Combine(dir, file)))
        {
            // CreateTable comes first so a new file has the Word table before the inserts. Each
            // spelling and text pair becomes one row.
            db.CreateTable<Word>();
            for (int i = 0; i < spellingsAndTexts.Length; i += 2)
                db.Insert(new Word { Spelling = spellingsAndTexts[i], Text = spellingsAndTexts[i + 1] });
        }
    }

    static string Read(string dir, string file) { return File.ReadAllText(Path.Combine(dir, file)); }

    static string Gunzip(Stream s)
    {
        // Disposing the reader also closes the GZipStream and the stream passed in, so callers can
        // hand over File.OpenRead directly.
        using (var reader = new StreamReader(new GZipStream(s, CompressionMode.Decompress)))
            return reader.ReadToEnd();
    }

    [Fact]
    public void WordPagesSubStringKeepsLetterTitlesWithAtMostOneCapital()
    {
        // Only cat and Polish survive. NASA has more than one capital, dog!, big_cat and e.g
        // contain a character that is not a letter, and café is dropped for its accented letter.
        string dir = Run("WikitionaryWordPagesSubString", Dir("WordLibrary/Raw/enwiktionary-pages.txt", "cat\nPolish\nNASA\ndog!\nbig_cat\ne.g\ncafé\n"));
        Assert.Equal("cat\nPolish\n", Read(dir, "WordLibrary/Raw/wordList.txt"));
    }

    [Fact]
    public void MeaningGrabberTxtIndexesTheEnglishMeaningsOfListedWords()
    {
        string dir = Run("WikitionaryMeaningGrabberTxt", Dir("WordLibraryTemp/wordList.txt", "Polish\ncat\ndog\npolish\nzebra\n", "WordLibraryTemp/enwiktionaryPages.xml", Pages));
        Assert.Equal("cat,0\ndog,4\nzebra,5\npolish,8\n", Read(dir, "WordLibraryTemp/index.txt"));
        // The dump text is rewritten: "# A" loses its space, {{en-noun|cats}} becomes "{cats", the
        // label template disappears, and {{l|en|shiny}} becomes "(l en shiny)".
        Assert.Equal("=Noun\n{cats\n#A small furry pet.\n%\n%\n=Noun\n#A striped horse.\n%\n=Verb\n# To make (l en shiny).\n%\n", Read(dir, "WordLibraryTemp/meanings.txt"));
    }

    [Fact]
    public void MeaningGrabberTxtThreadedIndexesWordsThatKeptLines()
    {
        string dir = Run("WikitionaryMeaningGrabberTxtThreaded", Dir("WordLibraryTemp/wordList.txt", "Polish\ncat\ndog\npolish\nzebra\n", "WordLibraryTemp/enwiktionaryPages.xml", Pages));
        string[] meanings = Read(dir, "WordLibraryTemp/meanings.txt").Split('\n');
        var found = new List<string>();
        foreach (string entry in File.ReadAllLines(Path.Combine(dir, "WordLibraryTemp/indices.txt")))
        {
            string[] parts = entry.Split(',');
            // Each index entry is paired with its block's first two lines. found is sorted because
            // the threads can write their blocks in any order.
            found.Add(parts[0] + " " + meanings[int.Parse(parts[1])] + " " + meanings[int.Parse(parts[1]) + 1]);
        }
        found.Sort(StringComparer.Ordinal);
        Assert.Equal(new[] { "cat =Noun {cats", "polish =Verb # To make (l en shiny).", "zebra =Noun #A striped horse." }, found);
        // 11 = cat's 4 lines + polish's 3 + zebra's 3, plus the empty string after the final
        // newline. dog takes no lines at all.
        Assert.Equal(11, meanings.Length);
    }

    [Fact]
    public void MeaningGrabberSQLiteStoresPartsOfSpeechInflectionsAndDefinitionsAndSkipsOddOrLongTitlesAndObsoleteDefinitions()
    {
        string pages = "<page><title>cat</title><revision><text>==English==\n===Noun===\n{{en-noun|cat|cats}}\n# A small furry pet.\n===Verb===\n{{en-verb}}\n# {{lb|en|transitive}} To hunt {{l|en|mice}}.\n----\n==French==\n===Noun===\n# chat</text></revision></page>"
            + "<page><title>old</title><revision><text>==English==\n===Noun===\n# {{obsolete}} Gone.</text></revision></page>";
        // Around the length limit, 33 a's is dropped while 32 b's is kept. The other titles are
        // dropped for their punctuation or capitals.
        foreach (string title in new[] { "dog!", "big_cat", "e.g", "NASA", new string('a', 33), new string('b', 32) })
            pages += "<page><title>" + title + "</title><revision><text>==English==\n===Noun===\n# {{obsolete}} A whip.\n# A pet.</text></revision></page>";
        string dir = Run("WikitionaryMeaningGrabberSQLite", Dir("WordLibrary/Raw/adj.all", "<mediawiki>" + pages + "</mediawiki>"));
        // Obsolete definitions are left out, so "old" gets no row at all. {{en-verb}} has no
        // arguments and adds no "{" line, while {{en-noun|cat|cats}} keeps its arguments joined by
        // "|".
        Assert.Equal(new[] { new string('b', 32) + "==Noun\n#A pet.\n", "cat==Noun\n{cat|cats\n#A small furry pet.\n=Verb\n# To hunt (l en mice).\n" },
            Rows(dir, "WordLibrary/Packed/wordNet.sqlite"));
    }

    [Fact]
    public void MeaningGrabberSQLiteThreadedStoresListedWordsAndDiscardsEnglishPagesWithoutDefinitions()
    {
        string dir = Run("WikitionaryMeaningGrabberSQLiteThreaded", Dir("WordLibrary/Raw/wordList.txt", "cat\ndog\nPolish\n", "WordLibrary/Raw/enwiktionaryPages.xml", Pages));
        // "Polish" in the list still finds the page "polish", and the row is stored under the
        // lowercase spelling. zebra is not listed, so it is never stored.
        Assert.Equal(new[] { "cat==Noun\n#A small furry pet.\n", "polish==Verb\n# To make (l en shiny).\n" }, Rows(dir, "WordLibrary/Packed/WordLibrary.sqlite"));
        // dog has no definition, so its whole raw page text goes to the discarded file.
        Assert.Equal(new[] { "dog===English==\n===Etymology===\nOld." }, Rows(dir, "WordLibrary/Packed/wordLibraryDiscarded.dat"));
    }

    [Fact]
    public void ThreadedGrabbersKeepAWordWhoseThreadOutlastsTheirThirtySecondWait()
    {
        // A page with a long run of quotations: its thread is still working when the wait gives up.
        string pages = "<mediawiki><page><title>yak</title><revision><text>==English==\n===Noun===\n# A long-haired ox.\n"
            + string.Concat(System.Linq.Enumerable.Repeat("#: A quotation.\n", 100000)) + "</text></revision></page></mediawiki>";
        string dir = Run("WikitionaryMeaningGrabberSQLiteThreaded", Dir("WordLibrary/Raw/wordList.txt", "yak\n", "WordLibrary/Raw/enwiktionaryPages.xml", pages));
        // Quotation lines starting "#:" are not stored; only the definition remains.
        Assert.Equal(new[] { "yak==Noun\n#A long-haired ox.\n" }, Rows(dir, "WordLibrary/Packed/WordLibrary.sqlite"));
        // The second tool gets its own fresh folder, so the two runs do not share files.
        dir = Run("WikitionaryMeaningGrabberTxtThreaded", Dir("WordLibraryTemp/wordList.txt", "yak\n", "WordLibraryTemp/enwiktionaryPages.xml", pages));
        Assert.Equal("yak,0\n", Read(dir, "WordLibraryTemp/indices.txt"));
        Assert.Equal("=Noun\n#A long-haired ox.\n%\n", Read(dir, "WordLibraryTemp/meanings.txt"));
    }

    [Fact]
    public void WordNetMeaningParserJoinsTheMeaningsOfOneSpelling()
    {
        string dir = Run("WordNetMeaningParser", Dir("WordLibrary/Raw/adj.all",
            "{ big, large, (above average in size; \"a big house\") }\n{ large, big_cat, ox, (of great size (in `extent')) }\n"));
        // Spellings are upper-cased, and the example after ";" is dropped. `extent' becomes
        // "extent" in double quotes, and the nested parentheses stay. LARGE gathers one line from
        // each group. big_cat and ox get no row.
        Assert.Equal(new[] { "BIG=adjective - above average in size", "LARGE=adjective - above average in size\nadjective - of great size (in \"extent\")" },
            Rows(dir, "WordLibrary/Packed/wordNet.sqlite"));
    }

    [Fact]
    public void WordLibraryToUpperMergesCapitalisedSpellingsWithTheirMark()
    {
        string dir = Dir();
        Insert(dir, "WordLibrary/Packed/WordLibrary.sqlite", "cat", "=Noun\n#A pet.\n", "polish", "=Verb\n#To shine.\n", "Polish", "=Adjective\n#Of Poland.\n",
            "Rome", "=Proper noun\n#A city.\n", "e-mail", "=Noun\n#A letter.\n");
        Run("WordLibraryToUpper", dir);
        // Each trailing newline is cut. A capitalised spelling is appended to its upper-cased twin
        // after a "&" line that keeps the original spelling, and Rome, having no lowercase twin,
        // starts with that mark. e-mail gets no row.
        Assert.Equal(new[] { "CAT==Noun\n#A pet.", "POLISH==Verb\n#To shine.\n&Polish\n=Adjective\n#Of Poland.", "ROME=&Rome\n=Proper noun\n#A city." },
            Rows(dir, "WordLibrary/Packed/dict.dat"));
    }

    [Fact]
    public void GZipPackerGzipsTheDictionary()
    {
        string dir = Run("GZipPacker", Dir("WordLibrary/Packed/dict.dat", "dictionary bytes"));
        Assert.Equal("dictionary bytes", Gunzip(File.OpenRead(Path.Combine(dir, "StreamingAssets/dict.compressed"))));
    }

    [Fact]
    public void GZipPacker2WritesMeaningsWithAnIndexOfTheirCompressedBytes()
    {
        // packed ends in a slash so that file names can be appended to it directly.
        string dir = Dir(), packed = Path.Combine(dir, "WordLibraryTemp/Packed/SQLiteFormat/");
        Insert(dir, packed + "WordLibrary.sqlite", "bee", "=Noun\n#A buzzing insect.\n", "ant", "=Noun\n#A small insect.\n");
        Run("GZipPacker2", dir);
        string[] index = File.ReadAllLines(packed + "indices.txt");
        // TrimEnd drops the final newline, so the split gives the same lines as ReadAllLines.
        Assert.Equal(index, Gunzip(File.OpenRead(packed + "indices.gzip")).TrimEnd('\n').Split('\n'));
        byte[] meanings = File.ReadAllBytes(packed + "meanings.gzip");
        // The meanings come out in spelling order, so ant comes before bee even though bee was
        // inserted first.
        Assert.Equal("=Noun\n#A small insect.\n=Noun\n#A buzzing insect.\n", Gunzip(new MemoryStream(meanings)));
        string[] bee = index[1].Split(',');
        // ant starts at 0, and its length equals bee's offset, so the segments sit back to back.
        Assert.Equal("ant,0," + bee[1], index[0]);
        // bee's offset and length pick out its bytes alone, and they decode as raw deflate data
        // without inflating ant's bytes first.
        var segment = new MemoryStream(meanings, int.Parse(bee[1]), int.Parse(bee[2]));
        Assert.Equal("=Noun\n#A buzzing insect.\n", new StreamReader(new DeflateStream(segment, CompressionMode.Decompress)).ReadToEnd());
    }
}
