/*
 * Gzip-compresses dict.dat from the packed word library into StreamingAssets inside a Unity
 * coroutine, passing the file through the encoder in 24576-byte chunks.
 */
using System.Collections;
using UnityEngine;
using Ionic.Zlib;
using System.IO;
public class GZipPacker : MonoBehaviour
{
	// Use this for initialization
	IEnumerator Start () {
		string fileIn = Application.dataPath+"/WordLibrary/Packed/dict.dat";
		string fileOut = Application.dataPath + "/StreamingAssets/dict.compressed";

		GZipStream encoder = new GZipStream(new FileStream(fileOut,FileMode.Create),CompressionMode.Compress,CompressionLevel.BestCompression); 

		// Just open the file connection
		FileStream readStream = new FileStream(fileIn,FileMode.Open);
		int bufSize = 24576; 
		byte[] buffer = new byte[bufSize];
		int count;  
		int counter=0;
		while((count=readStream.Read(buffer,0,bufSize))>0){  
			encoder.Write(buffer,0,count);
			counter++;
			// Every 100 chunks (100 × 24576 = 2,457,600 bytes of input) it logs the read position
			// and yields a frame.
			if (counter % 100 == 0) {
				Debug.Log("Compress indices file: " + readStream.Position + "/" + readStream.Length);
				yield return null;
			}
		}
		readStream.Close();
		encoder.Close();
		Debug.Log("Completed. Generated: " + fileOut);
	}
}
