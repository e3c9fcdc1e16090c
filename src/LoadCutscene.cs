using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadCutscene : MonoBehaviour
{
    public GameObject Loading;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine("LoadDung");
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Scene-timed delays: about 15.5 s of cutscene, then 2 s of loading screen before gameplay.
    /// </summary>
    IEnumerator LoadDung()
    {
        // Scaled time; this wait would stall if timeScale were 0.
        yield return new WaitForSeconds(15.5f);
        Loading.SetActive(true);
        yield return new WaitForSeconds(2f);
        SceneManager.LoadSceneAsync("Gameplay");
    }
}
