/*
 * Shows a random two-digit-by-one-digit multiplication and calls shareFB.ShareOnFb only when the
 * typed answer matches. A wrong answer plays a sound, shows the error for 4 s, asks a new question
 * and clears the input. Texts come from arrays indexed by language, so each array needs an entry
 * for every language code.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParentControl : MonoBehaviour 
{
    public ShareScript shareFB;
    public Animator animParent;
    public GameObject errorResult;
    public Text operation;
    public Text result;
    public Text textTitle;
    public Text textError;
    public Text textbuttonNext;
    public InputField enterResult;

    public int firstNumber;
    public int firstNumber_1;
    public int firstNumber_2;
    public int secondNumber;
    public int resultOp;
    public int[] numberList;

    public int shareType;

    public AudioClip wrongResultAudio;

    [TextArea(2,20)]
    public string[] localizationTitle;

    [TextArea(2,20)]
    public string[] localizationError;

    [TextArea(2,20)]
    public string[] localizationbtn;

	// Use this for initialization
	void Start ()
    {
        GetOperation();
        textTitle.text = localizationTitle[PersistentData.languange];
        textError.text = localizationError[PersistentData.languange];
        textbuttonNext.text = localizationbtn[PersistentData.languange];
    }
	
	// Update is called once per frame
	void Update () 
    {
	}

    public void ExitParentCtrl()
    {
        errorResult.SetActive(false);
        this.gameObject.SetActive(false);
    }

    public void GetOperation()
    {
        // Int Range excludes the upper bound: the tens digit is 1 to 8, units come from
        // numberList, and the multiplier is 1 to 4; for example 3 and 5 give 35, and 35 × 4 is
        // 140.
        firstNumber_1 = Random.Range(1, 9);
        firstNumber_2 = Random.Range(0, numberList.Length);
        firstNumber_2 = numberList[firstNumber_2];
        firstNumber = firstNumber_1*10 + firstNumber_2;
        secondNumber = Random.Range(1, 5);
        resultOp = firstNumber * secondNumber;
        operation.text = firstNumber.ToString() + " X " + secondNumber.ToString();
    }

    public void CheckResult()
    {
        // Exact string comparison, so "140 " with a space fails.
        if (result.text == resultOp.ToString ()) {
			this.gameObject.SetActive(false);
            shareFB.ShareOnFb(shareType);
			Debug.Log ("BUEN RESULTADO");
		} else {
            GameUtilities.PlaySound.PlayOneShot(PersistentData.effectsGroup, wrongResultAudio, 1);
			errorResult.SetActive(true);
			GetOperation ();
			Invoke ("HideMessageError", 4);
			enterResult.text = string.Empty;
			Debug.Log ("ERROR");
		}
    }

    public void HideMessageError()
    {
        errorResult.SetActive(false);
    }
}
