/*
 * Exports word meanings from a SQLite word library into one gzip file, plus a text index that
 * records where each word's bytes sit in that file. Start pages through the Word table sorted by
 * spelling and writes each word's Text as UTF-8 into the gzip stream. For each word it records the
 * spelling, the starting offset and the byte length. Once both output streams are closed, it gzips
 * the index. Only after that does it run UnCompressIndices as a nested coroutine, which rebuilds
 * indices.txt from indices.gzip.
 */
using System.Collections;
using System.IO;
using System.Text;
using System.Collections.Generic;
using SQLite;
using UnityEngine;
using Ionic.Zlib;

public class GZipPacker2 : MonoBehaviour {
private string _dbPath;
private string _indexFilePath;
private string _indexFilePathCompressed;
private string _meaningFilePath;
IEnumerator Start()
{
    _dbPath = Application.dataPath + "/WordLibraryTemp/Packed/SQLiteFormat/WordLibrary.sqlite";
    _indexFilePath = Application.dataPath + "/WordLibraryTemp/Packed/SQLiteFormat/indices.txt";
    _indexFilePathCompressed = Application.dataPath + "/WordLibraryTemp/Packed/SQLiteFormat/indices.gzip";
    _meaningFilePath = Application.dataPath + "/WordLibraryTemp/Packed/SQLiteFormat/meanings.gzip";

    // Create/open database in local folder
    using var wordLibraryDB = new SQLiteConnection(_dbPath, true); 

    int dbCurIndex = 0;
    
    StreamWriter indicesStream = new StreamWriter(new FileStream(_indexFilePath, FileMode.Create));
    FileStream meaningFileStream = new FileStream(_meaningFilePath, FileMode.Create);
    GZipStream meaningFileCompressedStream = new GZipStream(meaningFileStream, CompressionMode.Compress, CompressionLevel.BestCompression);
    // Full flush closes out each Write call, so every word's bytes reach the file before
    // Position is read after it.
    meaningFileCompressedStream.FlushMode = FlushType.Full;
    UTF8Encoding utf8Encoding = new UTF8Encoding();
    while (true) {
        // Pages 10000 rows at a time: LIMIT dbCurIndex,10000 skips dbCurIndex rows, so the second
        // pass reads rows 10000 to 19999. A page with no rows ends the loop.
        var words = wordLibraryDB.Query<Word>("Select * from Word Order By Spelling asc limit "+dbCurIndex+"," + 10000);
        if (words == null || words.Count <= 0)
            break;
        for (int i = 0; i < words.Count; i++)
        {
            byte[] meaningBytes = utf8Encoding.GetBytes(words[i].Text);
            // Offsets are read from the underlying file stream, not the gzip stream, so both
            // numbers in the index count compressed bytes. For example, a word that moves Position
            // from 120 to 158 is written as spelling,120,38.
            var oldPos = meaningFileStream.Position;
            meaningFileCompressedStream.Write(meaningBytes, 0, meaningBytes.Length);
            long length = meaningFileStream.Position - oldPos;
            indicesStream.WriteLine(words[i].Spelling + "," + oldPos + "," + length);
        }

        dbCurIndex += words.Count;
        print("Entries done: " + dbCurIndex);
        yield return null;
    }

    //Close the indices metadata file
    indicesStream.Close();

    // close the files
    meaningFileCompressedStream.Close();

    print("Proceeding to compress index file");

    yield return null;

    //Compress the indices file

    GZipStream encoder = new GZipStream(new FileStream(_indexFilePathCompressed,FileMode.Create),CompressionMode.Compress,CompressionLevel.BestCompression); 
    
    // Just open the file connection
    FileStream readStream = new FileStream(_indexFilePath,FileMode.Open);  
    int bufSize = 24576; 
    byte[] buffer = new byte[bufSize];
    int count;  
    int counter=0;
    // Same chunked copy as GZipPacker: 24576-byte reads, with a log and a frame yield every 100
    // chunks.
    while((count=readStream.Read(buffer,0,bufSize))>0){  
        encoder.Write(buffer,0,count);
        counter++;
        if (counter % 100 == 0) {
            Debug.Log("Compress indices file: " + readStream.Position + "/" + readStream.Length);
            yield return null;
        }
    }
    readStream.Close();
    encoder.Close();

    //uncompress the indices file again
    yield return StartCoroutine(UnCompressIndices());

    print("Complete!");
}

/// <summary>
/// Reads indices.gzip back through a decompressing stream and overwrites indices.txt, the text file
/// Start wrote. Progress is the fraction of compressed input consumed so far; it is logged and a
/// frame is yielded every 10 buffers, and it is logged once more at the end.
/// </summary>
IEnumerator UnCompressIndices()
{
    FileStream indicesFileStream = new FileStream(_indexFilePathCompressed, FileMode.Open);
    var decoder = new GZipStream(indicesFileStream, CompressionMode.Decompress);

    FileStream writeStream = new FileStream(_indexFilePath, FileMode.Create);
    int bufSize = 24576;
    byte[] buffer = new byte[bufSize];
    int byteCount;
    int counter = 0;
    while ((byteCount = decoder.Read(buffer, 0, bufSize)) > 0)
    {
        writeStream.Write(buffer, 0, byteCount);
        counter++;
        if (counter % 10 == 0)
        {
            Debug.Log("_uncompressIndicesFileProgress: " + (float)indicesFileStream.Position / (float)indicesFileStream.Length);
            yield return null;
        }
    }
    Debug.Log("_uncompressIndicesFileProgress: " + (float)indicesFileStream.Position / (float)indicesFileStream.Length);
        
    //Close
    writeStream.Close();
    decoder.Close();
}

}
