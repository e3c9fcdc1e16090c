/*
 * Runs the hub menu. Each of the three character buttons opens a dialogue panel, locks all three
 * buttons and moves EventSystem focus to that panel's button. The Yes and No options show a reply,
 * wait 1.2 real-time seconds, then either restore the buttons or open the guide or character menu.
 * selectID is static, set to 1 or 2 by the Alizeh and Calida yes options, so it stays set after a
 * scene change. Update only plays the cursor and select sounds and, while no dialogue is open, can
 * pull focus back to the first button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenuScript : MonoBehaviour
{
    public AudioSource Cursor;
    public AudioSource Select;
    /// <summary>
    /// 0 after Start; 1 after yesAlizehOption and 2 after yesCalidaOption. Kenward's yes path
    /// leaves it unchanged.
    /// </summary>
    public static int selectID;
    /// <summary>
    /// Focus targets by index: 0 is the first menu button, 1–3 the Alizeh, Calida and Kenward
    /// panels, 4 the guide menu and 5 the character menu.
    /// </summary>
    public GameObject[] ButtonGameObject;
    /// <summary>
    /// Four info panels; each *Info method shows one of them and hides the other three.
    /// </summary>
    public GameObject[] Info;
    public GameObject Alizeh;
    public GameObject Calida;
    public GameObject Kenward;
    public GameObject GuideMenu;
    public GameObject CharacterMenu;
    public Text KenwardText;
    public Text CalidaText;
    public Text AlizehText;
    /// <summary>
    /// The three main buttons, disabled while a dialogue is open.
    /// </summary>
    public Button[] Button;
    /// <summary>
    /// True while a dialogue holds focus. It stops the S or button 10 press from pulling focus back
    /// to the first button.
    /// </summary>
    bool selected = false;
    public EventSystem ES;
    // Start is called before the first frame update
    void Start()
    {
        // Gives keyboard and gamepad navigation a starting focus. selectID is reset so that a
        // value left in the static field from before does not carry over.
        ES.SetSelectedGameObject(ButtonGameObject[0]);
        selectID = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Only plays a sound; the EventSystem itself handles navigation.
        if (Input.GetKeyDown(KeyCode.JoystickButton9) || Input.GetKeyDown(KeyCode.JoystickButton11) || Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.D))
        {
            Cursor.Play();
        }
        // Puts focus back on the first button if it was lost, but only while no dialogue is open.
        if (Input.GetKeyDown(KeyCode.JoystickButton10) || Input.GetKeyDown(KeyCode.S))
        {
            if (selected == false)
            {
                ES.SetSelectedGameObject(ButtonGameObject[0]);
            }
        }

        if (Input.GetKeyDown(KeyCode.JoystickButton2) || Input.GetKeyDown(KeyCode.U))
        {
            Select.Play();
        }
    }

    public void SelectedAlizeh()
    { 
        // Locking all three stops another dialogue from opening over this one.
        Button[0].interactable = false;
        Button[1].interactable = false;
        Button[2].interactable = false;
        AlizehText.text = "Dear Brother, would you like to train before we enter the Dunegeon";
        Alizeh.SetActive(true);
        selected = true;
        ES.SetSelectedGameObject(ButtonGameObject[1]);
    }
    public void SelectedCalida()
    {
        Button[0].interactable = false;
        Button[1].interactable = false;
        Button[2].interactable = false;
        CalidaText.text = "Are you ready to go to the Dunegeon?";
        Calida.SetActive(true);
        selected = true;
        ES.SetSelectedGameObject(ButtonGameObject[2]);
    }
    public void SelectedKenward()
    {
        Button[0].interactable = false;
        Button[1].interactable = false;
        Button[2].interactable = false;
        KenwardText.text = "Hey! Before we head to the dungeon, let's make sure we're ready";
        Kenward.SetActive(true);
        selected = true;
        ES.SetSelectedGameObject(ButtonGameObject[3]);
    }

    public void NoKenwardOption() 
    {        
        // Started by name so the button callback returns at once while the reply shows.
        StartCoroutine("NoKenward");
    }


    IEnumerator NoKenward() 
    {
        KenwardText.text = "Alright, seems like you're ready";
        yield return new WaitForSecondsRealtime(1.2f);
        // Undoes what SelectedKenward set: unlocks the buttons, hides the panel and puts focus
        // back on the first button.
        selected = false;
        Button[0].interactable = true;
        Button[1].interactable = true;
        Button[2].interactable = true;
        Kenward.SetActive(false);
        ES.SetSelectedGameObject(ButtonGameObject[0]);
    }
    public void YesKenwardOption() 
    {        
        StartCoroutine("YesKenward");
    }

    /// <summary>
    /// Shared exit for both the guide and character menus: hides both, then restores the buttons
    /// and focus.
    /// </summary>
    public void GuideBack()
    {
        GuideMenu.SetActive(false);
        CharacterMenu.SetActive(false);
        selected = false;
        Button[0].interactable = true;
        Button[1].interactable = true;
        Button[2].interactable = true;
        ES.SetSelectedGameObject(ButtonGameObject[0]);
    }

    IEnumerator YesKenward()
    {
        KenwardText.text = "Good to be Ready before we head out";
        yield return new WaitForSecondsRealtime(1.2f);
        // The main buttons stay disabled here; GuideBack enables them again when the guide closes.
        selected = false;
        Kenward.SetActive(false);
        GuideMenu.SetActive(true);
        ES.SetSelectedGameObject(ButtonGameObject[4]);
    }

    public void NoCalidaOption() 
    {
        StartCoroutine("NoCalida");
    }

    IEnumerator NoCalida() 
    {
        CalidaText.text = "Awww, but the treasure is waiting for us";
        yield return new WaitForSecondsRealtime(1.2f);
        selected = false;
        Button[0].interactable = true;
        Button[1].interactable = true;
        Button[2].interactable = true;
        Calida.SetActive(false);
        ES.SetSelectedGameObject(ButtonGameObject[0]);
    }

    public void yesCalidaOption()
    {
        StartCoroutine("YesCalida");
        // Set at once, before the 1.2 s wait, so it is already 2 when the character menu opens.
        selectID = 2;
    }

    IEnumerator YesCalida()
    {
        CalidaText.text = "Awesome! C'mon the treasure awaits us";
        yield return new WaitForSecondsRealtime(1.2f);
        // selected stays true and the buttons stay locked until GuideBack runs.
        Calida.SetActive(false);
        CharacterMenu.SetActive(true);
        ES.SetSelectedGameObject(ButtonGameObject[5]);
    }

    public void NoAlizehOption()
    {
        StartCoroutine("NoAlizeh");
    }

    IEnumerator NoAlizeh()
    {
        AlizehText.text = "It's clear you're confident in your skills, big brother";
        yield return new WaitForSecondsRealtime(1.2f);
        selected = false;
        Button[0].interactable = true;
        Button[1].interactable = true;
        Button[2].interactable = true;
        Alizeh.SetActive(false);
        ES.SetSelectedGameObject(ButtonGameObject[0]);
    }

    public void yesAlizehOption()
    {
        StartCoroutine("YesAlizeh");
        // Set at once, like Calida's value, before the coroutine's wait.
        selectID = 1;
    }

    IEnumerator YesAlizeh()
    {
        AlizehText.text = "C'mon Big Bro let's sharpen our Skills and Combos";
        yield return new WaitForSecondsRealtime(1.2f);
        Alizeh.SetActive(false);
        CharacterMenu.SetActive(true);
        ES.SetSelectedGameObject(ButtonGameObject[5]);
    }

    /// <summary>
    /// Shows index 0; AlizInfo, CaliInfo and KenInfo do the same for 1, 2 and 3.
    /// </summary>
    public void AlexInfo()
    {
        Info[0].SetActive(true);
        Info[1].SetActive(false);
        Info[2].SetActive(false);
        Info[3].SetActive(false);
    }

    public void AlizInfo()
    {
        Info[1].SetActive(true);
        Info[0].SetActive(false);
        Info[2].SetActive(false);
        Info[3].SetActive(false);
    }

    public void CaliInfo()
    {
        Info[2].SetActive(true);
        Info[1].SetActive(false);
        Info[0].SetActive(false);
        Info[3].SetActive(false);
    }
    public void KenInfo()
    {
        Info[3].SetActive(true);
        Info[1].SetActive(false);
        Info[2].SetActive(false);
        Info[0].SetActive(false);
    }
}
