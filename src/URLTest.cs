/*
 * At Start, parses the pretty JSON text entered in the Inspector into gamesArray with JsonUtility,
 * which fills only the fields whose names match CollaborativeGameData and DateInfo.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class JsonTestData
{
	public int puntaje;
	public string[] nombres;
}

public class URLTest : MonoBehaviour
{
	public JsonTestData toJson;
	public JsonTestData fromJson;
	public CollaborativeGameDataArray gamesArray;
	
	[TextArea(2, 20)]
	public string jsonItSelf;
	[TextArea(2, 20)]
	public string jsonItSelfPretty;

	void Start ()
	{
		// The JSON must be an object with a collaborativeGames array, because JsonUtility cannot
		// read a top-level array.
		gamesArray = JsonUtility.FromJson<CollaborativeGameDataArray>(jsonItSelfPretty);
	}
	
	IEnumerator WaitForRequest(WWW www)
	{
		// wait until the download is done
		yield return www;
	
		// check for errors
		if(www.error == null)
		{
		}
	}
}
