using UnityEngine;
using UnityEngine.UI;

public class DebugCity : MonoBehaviour
{
    Text textiCity;
    // Start is called before the first frame update
    void Start()
    {
        textiCity = gameObject.GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Rewritten every frame so it follows PersistentData. Needs a Text on the same object.
        textiCity.text = (PersistentData.city) + PersistentData.collaborativeGameName;
    }
}
