using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene-selection test screen. Each call loads one scene by name, replacing all loaded scenes.
/// </summary>
public class LoadColl_test : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void LoadPPG()
    {
        SceneManager.LoadScene("PowerPuff Girls");
    }
    public void LoadSteven()
    {
        SceneManager.LoadScene("Steven Universe");
    }
    public void LoadWBB()
    {
        SceneManager.LoadScene("We Bare Bears");
    }
    public void LoadAdventure()
    {
        SceneManager.LoadScene("Adventure Time Marceline Stakes");
    }
}
