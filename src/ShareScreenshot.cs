using UnityEngine;
using System;
using System.IO;
using System.Collections;

// Necesitas agregar el siguiente manifiesto android en el apk
//<uses-permission android:name="android.permission.WRITE_EXTERNAL_STORAGE"/>
public class ShareScreenshot : MonoBehaviour
{
    // bandera para saber cuando se esta capturando la pantalla
    private bool isProcessing;
    public float startX;
    public float startY;

    public int valueX;
    public int valueY;

    // Este va a ser el texto que se mande al compartir el resultado.
    public string message;

    public void shareScreenshot()
    {
        // Calls made while a capture is running are ignored; the flag is cleared only when the
        // coroutine reaches its last line.
        if (!isProcessing)
            StartCoroutine(captureScreenshot());
    }

    // Aqui es donde sucede la magia de la captura de pantalla y abrir un menú para compartir el archivo
    public IEnumerator captureScreenshot()
    {
        isProcessing = true;

        // espera a que se acabe de renderizar el frame (full view)
        yield return new WaitForEndOfFrame();

        // Create a texture the size of the screen, RGB24 format
        int width = Screen.width;
        int height = Screen.height;
        // ReadPixels copies from the active render target, which holds the finished frame only
        // after WaitForEndOfFrame. RGB24 drops alpha.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        Debug.Log(Application.persistentDataPath);

        // guarda los pixeles
        tex.Apply();

        // encodifica los pixeles en un archivo png
        byte[] dataToSave = tex.EncodeToPNG();

        // guarda el archivo png a la disco
        string destination = Path.Combine(Application.persistentDataPath, DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        // The name has one-second resolution, so two captures in the same second write to the same
        // file.
        File.WriteAllBytes(destination, dataToSave);

        // The intent is built only on a device. In the editor the PNG is still written, but no
        // share menu opens.
        if (!Application.isEditor)
        {
            // se necesita crear un objeto intent
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

            // llama la parte de "setAction"
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            // Agregar el URI del archivo de imagen y poner en el objeto
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            // The stream extra is a file-scheme URI built from the absolute path under
            // persistentDataPath.
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

            // establece el tipo base para compartir captura de pantalla
            intentObject.Call<AndroidJavaObject>("setType", "image/png");

            // Obtiene la actividad actual de Unity
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

            // Show dialog
            currentActivity.Call("startActivity", intentObject);
        }

        // todo se realizo correctamente
        isProcessing = false;
    }
}
