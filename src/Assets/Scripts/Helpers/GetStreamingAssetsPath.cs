/*
 * Returns a file-system path for a streaming asset. On Android the file is read through WWW and
 * copied to persistent data. On iOS the streaming assets path is used directly. On every other
 * platform the empty string is returned.
 */
using System.IO;
using UnityEngine;

public class GetStreamingAssetsPath : MonoBehaviour
{
	public static string GetPath( string filename )
	{
		string path = string.Empty ;
		if ( Application.platform == RuntimePlatform.Android )
		{
			string uri = Path.Combine( Application.streamingAssetsPath , filename ) ;
			WWW reader = new WWW( uri );
			// Loops until the read finishes, so the call blocks until the bytes are available.
			while (!reader.isDone)
			{
			}
			path = Path.Combine(Application.persistentDataPath, filename);
			File.WriteAllBytes(path, reader.bytes);
		}
		else if ( Application.platform == RuntimePlatform.IPhonePlayer ) 
		{
			path = Path.Combine( Application.streamingAssetsPath , filename ) ;
		}
		return path ;
	}
}
