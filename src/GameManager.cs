using UnityEngine;

/// <summary>
/// Round state shared by the gameplay scripts; reset when the gameplay scene starts, with the wallet
/// read back from where LoadMainMenu saves it.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static int HitValue;
    public static int wallet;
    public static bool enableControl;
    public static int PlayerHP;

    public int StartHP = 100;

    // Start is called before the first frame update
    void Start()
    {
        wallet = PlayerPrefs.GetInt("playerWallet");
        HitValue = 0;
        PlayerHP = StartHP;
        enableControl = true;
    }
}
