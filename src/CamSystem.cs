using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the camera; CamShake jolts it up and down about its resting position for a moment.
/// </summary>
public class CamSystem : MonoBehaviour
{
    public float Magnitude = 0.2f;
    public int Shakes = 6;
    Vector3 rest;

    // Start is called before the first frame update
    void Start()
    {
        rest = transform.position;
    }

    /// <summary>
    /// A shake that comes during another restarts it.
    /// </summary>
    public void CamShake()
    {
        StopCoroutine("Shake");
        StartCoroutine("Shake");
    }

    IEnumerator Shake()
    {
        for (int i = 0; i < Shakes; i++)
        {
            transform.position = rest + new Vector3(0, i % 2 == 0 ? Magnitude : -Magnitude, 0);
            // Realtime, since hits call this during hitstop while timeScale is 0.
            yield return new WaitForSecondsRealtime(0.03f);
        }
        transform.position = rest;
    }
}
