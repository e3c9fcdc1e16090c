using UnityEngine;

public class SoundEffect : MonoBehaviour
{
    public AudioSource Woosh;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Called by name (for example from an animation event), since nothing here calls it.
    /// </summary>
    void WooshPlay()
    {
        Woosh.Play();
    }
}
