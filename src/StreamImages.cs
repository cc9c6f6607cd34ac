using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StreamImages : MonoBehaviour {

	public Image debugImage;
	public string url = "http://vignette1.wikia.nocookie.net/saintseiya/images/d/df/Seiya_con_armadura_1.png/revision/20120513021013?path-prefix=es";

	IEnumerator Start () 
	{
		// Start a download of the given URL
		WWW www = new WWW (url);
		
		// Wait for download to complete
		yield return www;
		
		// The sprite covers the whole downloaded texture with its pivot at the bottom-left corner.
		Sprite newSprite =  Sprite.Create(www.texture, new Rect(0,0,www.texture.width, www.texture.height) , Vector2.zero);
		debugImage.sprite = newSprite;
		debugImage.SetNativeSize();
	}
}
