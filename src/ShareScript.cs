using UnityEngine;
using System.Collections;
 
using Facebook.Unity;
using System.Collections.Generic;

public class ShareScript : MonoBehaviour {

	public	string puntaje;
	private Interfaz_Col_manager colManager;
	[TextAreaAttribute(2, 20)]
	public string[] localizationCollaborative;
	[TextAreaAttribute(2, 20)]
	public string[] localizationTips;
	[TextAreaAttribute(2, 20)]
	public string[] localizationAchivement;
	[TextAreaAttribute(2, 20)]
	public string[] localizationDescription;


	[TextAreaAttribute(2, 20)]
	public string[] urlCollaborative;
	[TextAreaAttribute(2, 20)]
	public string[] urlTips;
	[TextAreaAttribute(2, 20)]
	public string[] urlAchivement;

	private Texture2D lastResponseTexture;

	private bool leftApp = false;
	string lastResponse = string.Empty;
	public string ApiQuery = string.Empty;

	private void Awake()
	{
	}
 
	private void Start()
	{
		// Login is requested immediately after FB.Init is called, without waiting for
		// InitCallback.
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity, null);
			LoginWithPublishPermission();
		} else {
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
			LoginWithPublishPermission();

		}

		colManager = gameObject.GetComponent<Interfaz_Col_manager>();

	}


	void LogCallback(IShareResult response)
	{
		 
	}

	void ShareCallback(IShareResult result)
	{
		// A cancelled share and a failed share both take this branch.
		if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
		{
			Debug.Log("ShareLink Error: " + result.Error);
		}
		else if (!string.IsNullOrEmpty(result.PostId))
		{

			Debug.Log(result.PostId);
		}
		else
		{

			Debug.Log("ShareLink success!");
		}
	}

	/// <summary>
	/// idShare 1 shares the collaborative post, 2 the tips post and 3 the achievement post; any
	/// other value does nothing. Each array is indexed by PersistentData.languange, so every
	/// localization and url array needs an entry for every language index.
	/// </summary>
	public void ShareOnFb(int idShare)
	{
		switch(idShare)
		{
			case 1:
				FB.FeedShare(string.Empty, new System.Uri("https://www.facebook.com/photo.php?fbid=1000000000000000"), localizationCollaborative[PersistentData.languange], string.Empty, localizationDescription[PersistentData.languange], new System.Uri(urlCollaborative[PersistentData.languange]), string.Empty, ShareCallback);

		        break;
			case 2:
				FB.FeedShare(string.Empty, new System.Uri("https://play.google.com/store/apps/details?id=com.elrador.carreracartoon&hl=es_419"), localizationTips[PersistentData.languange], string.Empty, localizationDescription[PersistentData.languange], new System.Uri(urlTips[PersistentData.languange]), string.Empty, ShareCallback);

				break;
			case 3:
				FB.FeedShare(string.Empty, new System.Uri("https://play.google.com/store/apps/details?id=com.elrador.carreracartoon&hl=es_419"), localizationAchivement[PersistentData.languange], string.Empty, localizationDescription[PersistentData.languange], new System.Uri(urlAchivement[PersistentData.languange]), string.Empty, ShareCallback);

				break;
		}
	}
	public void LoginWithReadPermission()
	{
		var perms = new List<string>() { "public_profile", "email", "user_friends" };

		// It is generally good behavior to split asking for read and publish
		// permissions rather than ask for them all at once.
		//
		// In your own game, consider postponing this call until the moment
		// you actually need it.
		FB.LogInWithReadPermissions(perms, AuthCallback);
	}

	public void LoginWithPublishPermission()
	{
		var perms = new List<string>(){ "publish_actions","user_photos" };

		// It is generally good behavior to split asking for read and publish
		// permissions rather than ask for them all at once.
		//
		// In your own game, consider postponing this call until the moment
		// you actually need it.
		FB.LogInWithPublishPermissions(perms, AuthCallback);
	}
	private void AuthCallback(ILoginResult result) {
		if (FB.IsLoggedIn)
		{
			// AccessToken class will have session details
			var aToken = AccessToken.CurrentAccessToken;
			// Print current access token's User ID
			Debug.Log(aToken.UserId);
			// Print current access token's granted permissions
			foreach (string perm in aToken.Permissions)
			{
				Debug.Log(perm);
			}

			// Every successful login posts the collaborative share straight away, because Start
			// requests login on each run.
			ShareOnFb(1);
		}
		else
		{
			Debug.Log("User cancelled login");

		}
	}



	void LoginCallback(IResult response)
	{
		if (response.Error == null)
	    {
			// LOGGED
			if (FB.IsLoggedIn)
			{

				ShareOnFb(1);

		    }
		}
		else{

			Debug.LogError("NOPE!!!");
		}
			
	}




	private IEnumerator OpenTwitter(string text)
	{
		Application.OpenURL("twitter://post?message=" + WWW.EscapeURL(text));
		yield return new WaitForSeconds(1);
		if (!leftApp)
		{
			Application.OpenURL("https://twitter.com/intent/tweet?text=" + WWW.EscapeURL(text)  +"&url=https://play.google.com/store/apps/details?id=com.welratra.familia&related=&lang=en");
		}
		else
		{
			leftApp = false;
		}
	}

	public void TakeScreen()
	{
		StartCoroutine(TakeScreenshot());
	}



	private IEnumerator TakeScreenshot()
	{
		yield return new WaitForEndOfFrame();

		var width = Screen.width;
		var height = Screen.height;
		var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();

		byte[] screenshot = tex.EncodeToPNG();

		var wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image", screenshot, "Screenshot.png");
		wwwForm.AddField("message", "herp derp.  I did a thing!  Did I do this right?");

		// The PNG goes as the multipart field "image" to me/photos, and the result arrives in
		// Callback.
		FB.API("me/photos", HttpMethod.POST, Callback, wwwForm);


	}

	void Callback(IGraphResult result)
	{
		lastResponseTexture = null;
		if (result.Error != null)
		{
			lastResponse = "Error Response:\n" + result.Error;
		}
		else if (!ApiQuery.Contains("/picture"))
		{
			lastResponse = "Success Response:\n" + result.RawResult;
		}
		else
		{
			lastResponseTexture = result.Texture;
			lastResponse = "Success Response:\n";
		}
	}


	/// <summary>
	/// Returns the text between the first strStart and the next strEnd after it, or empty if either
	/// is absent. Example: ("a[b]c", "[", "]") gives "b". strEnd must also occur after strStart;
	/// otherwise IndexOf gives -1 and Substring throws.
	/// </summary>
	public static string getBetween(string strSource, string strStart, string strEnd)
	{
		
		int Start, End;
		if (strSource.Contains(strStart) && strSource.Contains(strEnd))
		{
			Start = strSource.IndexOf(strStart, 0) + strStart.Length;
			End = strSource.IndexOf(strEnd, Start);
			return strSource.Substring(Start, End - Start);
		}
		else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Any pause sets the flag, not only one caused by OpenTwitter. A pause before sharing
	/// therefore skips the next web fallback once.
	/// </summary>
	private void OnApplicationPause()
	{
		leftApp = true;
	}

	public void ShareToTwitter()
	{


		StartCoroutine(OpenTwitter("¿Sientes que es hora de que tu hijo aprenda a ir al baño solito y quieres enseñarle de una manera divertida?"));

	}




	private void OnHideUnity(bool isGameShown)
	{


		// Setting timeScale to 0 halts physics and scaled time while the SDK overlay covers the
		// game. Resuming always sets 1, not any earlier value.
		if (!isGameShown)
		{
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		}
		else
		{
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	private void InitCallback()
	{
		if (FB.IsInitialized) {
			FB.ActivateApp();
		} else {
			Debug.Log ("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnInitComplete()
	{
		if (FB.IsInitialized)
		{
			// Signal an app activation App Event
			FB.ActivateApp();
		}
		else
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

}
