/*
 * Runs an in-app camera panel that captures a webcam frame, saves it as photo.png and shows it as
 * a sprite. Start picks a camera, binds the live feed to this object's Image material and reloads
 * any saved photo. The left label's text doubles as the panel state: while it shows the localized
 * take-picture text the button captures through the TakePicture coroutine, and once TakePicture
 * sets it to "USAR" the same button loads the saved file into photoSprite and closes the panel.
 * Search handles the right button, returning to live capture.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;

public class CameraPhoto : MonoBehaviour
{
    private WebCamTexture webcamTexture;
    private WebCamDevice[] devices;

    public Text leftTextField;
    public Text rightTextField;
    public Image photoSprite;
    public AudioSource openCameraSound;
    public AudioSource cameraFlash;
    public LocalizationInfoSet_scrObj localizationInfo;

    private void Start()
    {
        devices = WebCamTexture.devices;
        webcamTexture = new WebCamTexture();

        // With two or more devices the second one is used first; with exactly one, the first.
        if (devices.Length > 1)
        {
            webcamTexture.deviceName = devices[1].name;
        }
        else
        {
            webcamTexture.deviceName = devices[0].name;
        }

        DirectoryInfo dir;

        Image image = GetComponent<Image>();
        // The live feed is drawn through the Image's material, so playing webcamTexture updates
        // this panel directly.
        image.material.mainTexture = webcamTexture;

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            dir = new DirectoryInfo(GetiPhoneDocumentsPath());

            if (!dir.Exists)
            {
                File.Create(GetiPhoneDocumentsPath());
            }
        }
        else
        {
            dir = new DirectoryInfo(Application.persistentDataPath);
        }

        FileInfo[] info = dir.GetFiles();

        // Scans the folder for photo.png so a previously saved picture is shown as soon as the
        // scene starts.
        foreach (FileInfo f in info)
        {
            if (f.Name == "photo.png")
            {
                byte[] photoBytes;

                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    photoBytes = File.ReadAllBytes(GetiPhoneDocumentsPath() + "/photo.png");
                }
                else
                {
                    photoBytes = File.ReadAllBytes(Application.persistentDataPath + "/photo.png");
                }

                // The 64x64 size is only a starting size; LoadImage replaces the texture's
                // dimensions with those of the decoded PNG.
                Texture2D tex = new Texture2D(64, 64, TextureFormat.ARGB32, false);

                tex.LoadImage(photoBytes);

                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    tex.name = Path.GetFileNameWithoutExtension(GetiPhoneDocumentsPath() + "/photo.png");
                }
                else
                {
                    tex.name = Path.GetFileNameWithoutExtension(Application.persistentDataPath + "/photo.png");
                }

                // The sprite covers the whole texture with its pivot at the bottom-left corner.
                Sprite sp = Sprite.Create(tex, new Rect(Vector2.zero, new Vector2(tex.width, tex.height)), new Vector2(0, 0));

                photoSprite.sprite = sp;

                photoSprite.color = Color.white;

                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    // On iPhone the photo is mirrored vertically through a negative Y scale.
                    photoSprite.transform.localScale = new Vector3(1, -1, 1);
                }
            }
        }

        leftTextField.text = localizationInfo.homeAndLoginInfo.takePicture[PersistentData.languange];
    }

    IEnumerator TakePicture()
    {
        yield return new WaitForEndOfFrame();

        cameraFlash.Play();

        // Pausing freezes the preview on the captured frame until Search or the use-photo branch
        // plays the feed again.
        webcamTexture.Pause();

        // Copies the webcam's current frame into a texture of the same size so it can be encoded
        // to PNG.
        Texture2D photo = new Texture2D(webcamTexture.width, webcamTexture.height);
        photo.SetPixels(webcamTexture.GetPixels());
        photo.Apply();

        //Encode to a PNG
        byte[] bytes = photo.EncodeToPNG();

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            File.WriteAllBytes(GetiPhoneDocumentsPath() + "/photo.png", bytes);
        }
        else
        {
            File.WriteAllBytes(Application.persistentDataPath + "/photo.png", bytes);
        }

        // Setting the left label to "USAR" switches TakePictureButton into its use-photo branch;
        // the left button shifts to x -220 to make room for the try-again button that becomes
        // active.
        leftTextField.text = "USAR";
        rightTextField.text = localizationInfo.homeAndLoginInfo.tryAgainPicture[PersistentData.languange];

        leftTextField.transform.parent.localPosition = new Vector2(-220, -210);
        rightTextField.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Derives a Documents folder beside the persistent data folder: drop the last five characters,
    /// cut at the last slash, then append /Documents. For "/root/app/Documents" that gives
    /// "/root/app/Docu", then "/root/app", then "/root/app/Documents".
    /// </summary>
    private string GetiPhoneDocumentsPath()
    {
        string path = Application.persistentDataPath.Substring(0, Application.persistentDataPath.Length - 5);

        path = path.Substring(0, path.LastIndexOf('/'));
        return path + "/Documents";
    }

    private void Retry()
    {
        webcamTexture.Play();
    }

    public void OpenCamera()
    {
        openCameraSound.Play();

        webcamTexture.Play();

        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "time", 1, "easetype", "easeOutElastic"));
    }

    public void CloseCamera()
    {
        webcamTexture.Stop();

        leftTextField.text = localizationInfo.homeAndLoginInfo.takePicture[PersistentData.languange];
        rightTextField.text = string.Empty;

        leftTextField.transform.parent.localPosition = new Vector2(0, -210);
        rightTextField.transform.parent.gameObject.SetActive(false);

        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f), "time", 1, "easetype", "easeOutBounce"));
    }

    public void TakePictureButton()
    {
        // The label text selects the action, so any change to the localized take-picture string or
        // to "USAR" must be matched in TakePicture, Search and CloseCamera.
        if (leftTextField.text == localizationInfo.homeAndLoginInfo.takePicture[PersistentData.languange])
        {
            StartCoroutine(TakePicture());
        }
        else if (leftTextField.text == "USAR")
        {
            byte[] photoBytes;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                photoBytes = File.ReadAllBytes(GetiPhoneDocumentsPath() + "/photo.png");
            }
            else
            {
                photoBytes = File.ReadAllBytes(Application.persistentDataPath + "/photo.png");
            }

            Texture2D tex = new Texture2D(64, 64, TextureFormat.ARGB32, false);

            tex.LoadImage(photoBytes);

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                tex.name = Path.GetFileNameWithoutExtension(GetiPhoneDocumentsPath() + "/photo.png");
            }
            else
            {
                tex.name = Path.GetFileNameWithoutExtension(Application.persistentDataPath + "/photo.png");
            }

            Sprite sp = Sprite.Create(tex, new Rect(Vector2.zero, new Vector2(tex.width, tex.height)), new Vector2(0, 0));

            photoSprite.sprite = sp;

            photoSprite.color = Color.white;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                photoSprite.transform.localScale = new Vector3(1, -1, 1);
            }

            // CloseCamera runs right after, replacing this label with the localized take-picture
            // text, stopping the camera and shrinking the panel to zero scale.
            leftTextField.text = "tomar foto";
            rightTextField.text = string.Empty;

            webcamTexture.Play();

            CloseCamera();
        }
    }

    public void Search()
    {
        if (rightTextField.text == "buscar")
        {
        }
        else if (rightTextField.text == localizationInfo.homeAndLoginInfo.tryAgainPicture[PersistentData.languange])
        {
            // In the try-again state the labels and layout return to the single take-picture
            // button and the live feed resumes.
            leftTextField.text = localizationInfo.homeAndLoginInfo.takePicture[PersistentData.languange];
            rightTextField.text = string.Empty;

            leftTextField.transform.parent.localPosition = new Vector2(0, -210);
            rightTextField.transform.parent.gameObject.SetActive(false);

            webcamTexture.Play();
        }
    }

    public void SwitchCamera()
    {
        // With fewer than two devices there is nothing to switch to.
        if (devices.Length < 2)
        {
            return;
        }

        // The texture is stopped before its device name changes and restarted afterwards; the name
        // toggles between the first two devices, so a third device is never picked here.
        webcamTexture.Stop();
        webcamTexture.deviceName = (webcamTexture.deviceName == devices[0].name) ? devices[1].name : devices[0].name;
        webcamTexture.Play();
    }
}
