/*
 * Builds the pickup field and handles the start and pause controls of the raccoon minigame. Start
 * records all Spot-tagged objects. BeginPlay hides the menu, fades the music and starts a
 * three-second countdown, after which Spawner fills the field and the controller starts play. The
 * controller calls Spawner again at each end row.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;

public class FuerzaMapacheSpawner : MonoBehaviour
{
    public GameObject[] pickUps;
    /// <summary>
    /// Working list of free spots that empties as items are placed; auxSpots keeps the full set for
    /// refilling.
    /// </summary>
    public List<GameObject> spots;
    List<GameObject> auxSpots;
    public Sprite pausedIcon;
    public Sprite playIcon;
    [Range(5f, 10f)]
    public float minSpawningTimeRange;
    [Range(10f, 15f)]
    public float maxSpawningTimeRange;
    [Range(10f, 20f)]
    public int minNumberIntemsRange;
    [Range(20f, 30f)]
    public int maxNumberIntemsRange;
    public FuerzaMachapeController_ctrl playerController;

    // Start is called before the first frame update
    public void Start()
    {
        spots = new List<GameObject>(GameObject.FindGameObjectsWithTag("Spot"));
        auxSpots = new List<GameObject>(spots);
    }

    public void Spawner(float waitTime)
    {
        // The list is rebuilt from auxSpots, so each call starts with every spot free, and all
        // existing pickups are destroyed first.
        spots.Clear();
        spots = new List<GameObject>(auxSpots);
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("BadFood"))
        {
            Destroy(go);
        }
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("GoodFood"))
        {
            Destroy(go);
        }

        //spawn items
        var itemsCount = UnityEngine.Random.Range(minNumberIntemsRange, maxNumberIntemsRange);
        // Integer Random.Range excludes the maximum, so with 10 and 20 the count is 10 to 19. Each
        // used spot is removed, so no two items share a spot, and the spots list must hold at
        // least as many entries as the largest possible count.
        for (int i = 0; i < itemsCount; i++)
        {
            var randomIndex = UnityEngine.Random.Range(0, spots.Count);
            // Index 0 or 1 picks one of the first two prefabs with equal odds.
            Instantiate(pickUps[UnityEngine.Random.Range(0, 2)], spots[randomIndex].transform.position, Quaternion.identity);

            spots.RemoveAt(randomIndex);
        }
    }

    public void BeginPlay(Button beginPlayButton)
    {
        //begin count down
        beginPlayButton.transform.parent.parent.gameObject.SetActive(false);
        // The music volume is tweened to 0 over one second while the countdown sound starts.
        iTween.AudioTo(playerController.music.gameObject, iTween.Hash("volume", 0, "time", 1));
        playerController.countdownScreen.SetActive(true);
        playerController.countdown.Play();
        StartCoroutine(CountDown(beginPlayButton));
    }

    IEnumerator CountDown(Button beginPlayButton)
    {
        yield return new WaitForSeconds(3f);
        Spawner(0f);
        playerController.beginPlay = true;
        playerController.BeginMovement();
        beginPlayButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pausing works only once play has begun, and it toggles on the current time scale. Pausing
    /// mutes both mixers at -80 dB, shows the pause background and freezes time; resuming restores
    /// the PersistentData volumes and a time scale of 1.
    /// </summary>
    public void PauseGame(Image icon)
    {
        if (playerController.beginPlay)
        {
            if (Time.timeScale == 1)
            {
                playerController.sfxMixer.audioMixer.SetFloat("FXVolume", -80f);
                playerController.musicMixer.audioMixer.SetFloat("MusicVolume", -80f);
                playerController.pauseBackground.SetActive(true);
                icon.GetComponent<Image>().sprite = playIcon;
                Time.timeScale = 0;
            }
            else
            {
                playerController.sfxMixer.audioMixer.SetFloat("FXVolume", PersistentData.soundFXVolume);
                playerController.musicMixer.audioMixer.SetFloat("MusicVolume", PersistentData.musicVolume);
                playerController.pauseBackground.SetActive(false);
                icon.GetComponent<Image>().sprite = pausedIcon;
                Time.timeScale = 1;
            }
        }
    }
}
