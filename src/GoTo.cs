/*
 * Waits for U or joystick button 2, shows the loading object, then after three seconds starts
 * loading the MainMenu scene asynchronously.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoTo : MonoBehaviour
{
    public GameObject Loading;
    /// <summary>
    /// Set with the coroutine start, so later presses start no second load.
    /// </summary>
    bool loading = false;

    void Start() {}

    void Update() 
    {
        if (loading == false)
        {
            if (Input.GetKeyDown(KeyCode.U) || Input.GetKeyDown(KeyCode.JoystickButton2))
            {
                StartCoroutine("LoadMainMenu");
                loading = true;
            }
        }
    }

    IEnumerator LoadMainMenu()
    {
        Loading.SetActive(true);
        // The wait is in real time, so it still ends if timeScale is 0.
        yield return new WaitForSecondsRealtime(3);
        SceneManager.LoadSceneAsync("MainMenu");
    }
}
