using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadMainMenu : MonoBehaviour
{
    public GameObject Loading;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine("LoadMenu");
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator LoadMenu()
    {
        // Grants 10000 coins and saves the wallet immediately, so the reward survives even if the
        // scene change never happens.
        GameManager.wallet += 10000;
        PlayerPrefs.SetInt("playerWallet", GameManager.wallet);
        yield return new WaitForSeconds(8f);
        Loading.SetActive(true);
        yield return new WaitForSeconds(2f);
        SceneManager.LoadSceneAsync("MainMenu");
    }
}
