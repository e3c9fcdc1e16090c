using UnityEngine;
using UnityEngine.UI;

public class UpdateHitValue : MonoBehaviour
{
    Text textHit;
    // Start is called before the first frame update
    void Start()
    {
        textHit = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Runs in LateUpdate so the label shows hits counted during this frame's Update.
    /// </summary>
    void LateUpdate() 
    {
        textHit.text = GameManager.HitValue.ToString() + " Hits";
    }
}
