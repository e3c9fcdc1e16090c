/*
 * While GameManager.enableControl is true, Return or gamepad button 7 opens the pause menu and
 * freezes time by setting timeScale to 0. BackButton unfreezes. LoadButton unfreezes and, only
 * once, loads MainMenu after a three-second real-time wait behind the loading object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class PauseMenu : MonoBehaviour
{
    public GameObject Button;
    public GameObject Loading;
    public GameObject Pausemenu;
    /// <summary>
    /// Stops repeated LoadButton presses from starting extra loads.
    /// </summary>
    bool loading = false;
    public EventSystem ES;
    // Start is called before the first frame update
    void Start() {}
    
    // Update is called once per frame
    void Update()
    {
        if (GameManager.enableControl == true)
        {
            if (Input.GetKeyDown(KeyCode.Joystick1Button7) || Input.GetKeyDown(KeyCode.Return))
            {
                Pausemenu.SetActive(true);
                ES.SetSelectedGameObject(Button);
                Time.timeScale = 0f;
            }
        }
    }

    public void LoadButton()
    {
        if (loading == false)
        {
            StartCoroutine("LoadMainMenu");
            loading = true;
            // Time is restored so the loaded scene does not start frozen.
            Time.timeScale = 1f;
        }
    }

    public void BackButton()
    {
        Pausemenu.SetActive(false);
        Time.timeScale = 1f;
    }
    IEnumerator LoadMainMenu()
    {
        Loading.SetActive(true);
        yield return new WaitForSecondsRealtime(3);
        SceneManager.LoadSceneAsync("MainMenu");
    }
}
