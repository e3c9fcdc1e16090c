using System.Collections;
using UnityEngine;

/// <summary>
/// The round's timer: counts down on scaled time and, while time is left, spawns the enemy prefabs in
/// turn at its own position, keeping at most MaxEnemies alive. The enemies count themselves in and
/// out of enemyCounter, and die on their own once timeleft reaches 0.
/// </summary>
public class EnemySpawner : MonoBehaviour
{
    public static float timeleft;
    public static int enemyCounter;

    public GameObject[] Enemies;
    public float RoundTime = 60f;
    public int MaxEnemies = 3;
    public float SpawnDelay = 2f;
    int next;

    // Start is called before the first frame update
    void Start()
    {
        timeleft = RoundTime;
        enemyCounter = 0;
        StartCoroutine("Spawn");
    }

    // Update is called once per frame
    void Update()
    {
        timeleft -= Time.deltaTime;
        if (timeleft < 0)
        {
            timeleft = 0;
        }
    }

    IEnumerator Spawn()
    {
        while (timeleft > 0)
        {
            // Enemies count themselves on their first frame, so checks are spaced by SpawnDelay.
            if (enemyCounter < MaxEnemies)
            {
                Instantiate(Enemies[next], transform.position, transform.rotation);
                next = (next + 1) % Enemies.Length;
            }
            yield return new WaitForSeconds(SpawnDelay);
        }
    }
}
