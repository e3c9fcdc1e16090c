/*
 * Drives one slime with the same hit reactions and death path as GoblinAi, but with its own
 * movement and recovery. It creeps toward the player at 1 unit per second until within 4 units,
 * then after a 3-second real-time wind-up leaps 8 up and 3 forward. Tagged trigger contacts set
 * Vhit and Hhit for HitForce, and most run Hitstop, which costs one HP and briefly freezes time.
 * Landing and grounded hitstops call ResetState, which clears the stun and either frees the slime
 * to chase or, when the player is within 2 units, starts the next attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlimeAi : MonoBehaviour
{
    private CamSystem cam;
    private Rigidbody rb;
    /// <summary>
    /// Public and not fetched in Start, so it has to be assigned in the Inspector.
    /// </summary>
    public Animator anim;
    private float Vhit;
    private float Hhit;

    /// <summary>
    /// Set by launches and by the slime's own leap; only Ground contact clears it.
    /// </summary>
    private bool air;
    private bool bounce;
    /// <summary>
    /// Blocks Chase; ResetState clears it after a landing or a grounded Hitstop.
    /// </summary>
    private bool hurt;
    /// <summary>
    /// Locks Chase while a leap is pending. ResetState clears it only when the player is farther
    /// than 2 units away.
    /// </summary>
    private bool isattacking;
    private bool dead;

    public GameObject Shadow;
    public GameObject Player;
    public GameObject DeathFX;
    public GameObject Coin;
    public ParticleSystem HitFX;
    public AudioSource HitSfx;

    /// <summary>
    /// Reduced by one in each Hitstop; zero or below starts the death branch.
    /// </summary>
    public int HP;


    // Start is called before the first frame update
    void Start()
    {
        cam = GameObject.FindGameObjectWithTag("Shake").GetComponent<CamSystem>();
        Player = GameObject.FindGameObjectWithTag("Player");
        rb = GetComponent<Rigidbody>();

        // Adds this slime to EnemySpawner.enemyCounter; the death branch takes it off again.
        EnemySpawner.enemyCounter += 1;
    }

    // Update is called once per frame
    void Update()
    {
        // The spawner running out of time kills each living slime through the normal death path.
        if (EnemySpawner.timeleft <= 0 && dead == false)
        {
            HP = 0;
        }

        if (dead == false && HP <= 0)
        {
            // Runs once, because dead latches below. It drops two coins and launches the body 12
            // up and 8 back.
            EnemySpawner.enemyCounter -= 1;
            Instantiate(Coin, transform.position, transform.rotation);
            Instantiate(Coin, transform.position, transform.rotation);
            DeathFX.SetActive(true);
            Shadow.SetActive(false);
            dead = true;
            Vhit = 12f;
            Hhit = -8f;
            HitForce();
            anim.SetTrigger("Death");
            air = true;
        }

        // Faces the player along z only; at equal z the last rotation stays.
        if (transform.position.z > Player.transform.position.z)
        {
            transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        if (transform.position.z < Player.transform.position.z)
        {
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        if (air == false && hurt == false && isattacking == false && GameManager.PlayerHP > 0)
        {
            Chase();
        }

        if (air == true)
        {
            Shadow.SetActive(false);
        }
        else Shadow.SetActive(true);
    }

    void Chase()
    {
        // Range 4 and speed 1: between 2 and 4 units the slime attacks without closing in.
        if (Vector3.Distance(Player.transform.position, transform.position) > 4f)
        {
            transform.Translate(Vector3.forward * 1f * Time.deltaTime);
        }
        else if (Vector3.Distance(Player.transform.position, transform.position) <= 4f)
        {
            // Set before the coroutine so the next Update does not start another AttackDelay.
            isattacking = true;
            StartCoroutine("AttackDelay");
        }

    }

    void AddForce()
    {
        rb.velocity = new Vector3(0, 0, 0);
        rb.AddForce(transform.forward * 5f, ForceMode.Impulse);
    }

    IEnumerator AttackDelay()
    {
        // Three real-time seconds of wind-up. Hitstop stops this coroutine by name, so a hit
        // during the wait cancels the leap.
        yield return new WaitForSecondsRealtime(3f);
        anim.SetTrigger("Attack");
        // air is set so the landing runs ResetState; Hhit +3 carries the slime toward the player
        // it faces.
        air = true;
        Vhit = 8f;
        Hhit = 3f;
        HitForce();
    }

    /// <summary>
    /// Each tag is checked on its own. The dead flag gates every reaction to player attacks, while
    /// the Wall and Ground checks below also run after death.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (dead == false)
        {
            if (other.gameObject.tag == "L")
            {
                StartCoroutine("Hitstop");
                cam.CamShake();
                // A grounded slime gets a flat push of 4 back; an airborne one gets a lift of 3.5.
                if (air == false)
                {
                    Vhit = 0;
                    Hhit = -4f;
                    anim.SetTrigger("GroundHit");
                }
                else
                {
                    Vhit = 3.5f;
                    Hhit = -2f;
                    anim.SetTrigger("AirHit");
                }
                HitForce();
            }
            // Touching the player shakes the camera and turns the player toward the slime along z.
            if (other.gameObject.tag == "Player")
            {
                cam.CamShake();
                if (transform.position.z > Player.transform.position.z)
                {
                    Player.transform.rotation = Quaternion.Euler(0, 0, 0);
                }
                if (transform.position.z < Player.transform.position.z)
                {
                    Player.transform.rotation = Quaternion.Euler(0, 180, 0);
                }
            }
            if (other.gameObject.tag == "Push")
            {
                cam.CamShake();
                Vhit = 0;
                Hhit = -6f;
                HitForce();
            }
            if (other.gameObject.tag == "LA")
            {
                StartCoroutine("Hitstop");
                cam.CamShake();
                Vhit = 8f;
                Hhit = -1f;
                HitForce();
                air = true;
                anim.SetTrigger("LaunchHit");
            }
            if (other.gameObject.tag == "H")
            {
                StartCoroutine("Hitstop");
                cam.CamShake();
                Vhit = 6f;
                Hhit = -6f;
                HitForce();
                air = true;
                anim.SetTrigger("AirHit");
            }
            if (other.gameObject.tag == "DB")
            {
                StartCoroutine("Hitstop");
                cam.CamShake();
                Vhit = -2f;
                Hhit = -5f;
                HitForce();
                air = true;
                anim.SetTrigger("AirHit");
            }
            // Touching a wall while alive throws the slime up and forward and plays the Death
            // trigger; HP is not changed.
            if (other.gameObject.tag == "Wall")
            {
                cam.CamShake();
                Vhit = 6f;
                Hhit = 6f;
                HitForce();
                air = true;
                anim.SetTrigger("Death");
                HitFX.Play();
                HitSfx.Play();
                hurt = true;
            }
            if (other.gameObject.tag == "SpecialH")
            {
                cam.CamShake();
                Vhit = 6f;
                Hhit = -8f;
                HitForce();
                air = true;
                anim.SetTrigger("LaunchHit");
                HitFX.Play();
            }
            if (other.gameObject.tag == "SpecialLaunch")
            {
                StartCoroutine("Hitstop");
                cam.CamShake();
                Vhit = 6f;
                Hhit = -1f;
                HitForce();
                air = true;
                anim.SetTrigger("LaunchHit");
            }
            if (other.gameObject.tag == "D")
            {
                StartCoroutine("Hitstop");
                cam.CamShake();
                if (air == false)
                {
                    Vhit = 0;
                    Hhit = -4f;
                    anim.SetTrigger("GroundHit");
                }
                else
                {
                    Vhit = 5f;
                    Hhit = -6f;
                    anim.SetTrigger("LaunchHit");
                }
                HitForce();
            }
            if (other.gameObject.tag == "B")
            {
                StartCoroutine("Hitstop");
                cam.CamShake();
                if (air == false)
                {
                    Vhit = 5f;
                    Hhit = -1f;
                    anim.SetTrigger("AirHit");
                    air = true;
                }
                else
                {
                    Vhit = -8f;
                    Hhit = -1f;
                    anim.SetTrigger("LaunchHit");
                    bounce = true;
                }
                HitForce();
            }
        }
        // A dead slime that hits a wall floats off with gravity turned off and is destroyed one
        // second later.
        if (other.gameObject.tag == "Wall" && dead == true)
        {
            rb.useGravity = false;
            Vhit = 12f;
            Hhit = 6f;
            HitForce();
            air = true;
            anim.SetTrigger("Death");
            HitFX.Play();
            HitSfx.Play();
            hurt = true;
            Destroy(gameObject, 1);
        }

        // Only airborne contacts count. With bounce set, the slime is relaunched 6 up instead of
        // landing.
        if (other.gameObject.tag == "Ground" && air == true)
        {
            if (bounce == false)
            {
                air = false;
                anim.SetTrigger("AirHit");
                // Clears stun, and clears the attack lock if the player is beyond 2 units; nearer,
                // the next leap winds up at once.
                ResetState();
            }
            else
            {
                Vhit = 6;
                Hhit = 0;
                HitForce();
                anim.SetTrigger("AirHit");
                StartCoroutine("BounceOff");
            }
            // A dead slime that touches the ground is removed at once, whether it landed or
            // bounced.
            if (dead == true)
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Runs on every physics step inside an A trigger and keeps the slime lifted slightly. The
    /// effects restart only after HitFX stops playing.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "A" && dead == false)
        {
            Vhit = 1;
            Hhit = -0.5f;
            HitForce();
            air = true;
            anim.SetTrigger("AirHit");
            hurt = true;

            if (HitFX.isPlaying == false)
            {
                HitFX.Play();
                HitSfx.Play();
            }
        }
    }

    /// <summary>
    /// Example: at 3 units isattacking clears, and the next Update's Chase sees 3 ≤ 4 and locks it
    /// again for a new leap. At 1.5 units Chase runs directly and starts AttackDelay.
    /// </summary>
    void ResetState()
    {
        hurt = false;
        if (Vector3.Distance(Player.transform.position, transform.position) > 2f)
        {
            isattacking = false;
        }
        else
        {
            Chase();
        }
    }

    /// <summary>
    /// Overwrites velocity, then adds the impulse. Example: Vhit 8 and Hhit 3 give an upward speed
    /// of 8 and push the slime 3 toward the player.
    /// </summary>
    void HitForce()
    {
        rb.velocity = new Vector3(0, Vhit, 0);
        rb.AddForce(transform.forward * Hhit, ForceMode.Impulse);
    }

    /// <summary>
    /// Like the goblin, resets timeScale to 1 afterwards only if this call froze it. A slime still
    /// on the ground then gets its state reset, as no landing follows to do it.
    /// </summary>
    IEnumerator Hitstop()
    {
        // HP can go below zero when hits overlap; the death check uses <= 0.
        HP--;
        hurt = true;
        HitFX.Play();
        // Cancels a pending leap wind-up.
        StopCoroutine("AttackDelay");
        GameManager.HitValue += 1;
        // Shared combo counter that UpdateHitValue shows.
        HitSfx.Play();
        // No freeze at HP 0 or below, so killing blows skip the hitstop.
        bool freeze = HP > 0;
        if (freeze)
        {
            Time.timeScale = 0f;
        }
        // This wait must be real time, because a scaled wait would never finish while timeScale is
        // 0.
        yield return new WaitForSecondsRealtime(0.05f);
        if (freeze)
        {
            Time.timeScale = 1f;
        }
        if (air == false)
        {
            ResetState();
        }
    }

    IEnumerator BounceOff()
    {
        // After 0.1 s bounce clears, so the next Ground contact is a normal landing.
        yield return new WaitForSecondsRealtime(0.1f);
        bounce = false;
    }
}
