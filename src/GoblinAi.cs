/*
 * Drives one goblin enemy. Start finds the camera shake component and the player by tag and adds
 * the goblin to EnemySpawner.enemyCounter. Update handles death (when HP reaches 0 or the
 * spawner's timeleft runs out), faces the player along z, and walks toward the player until within
 * 2 units, where it starts a delayed attack. Tagged trigger contacts set a vertical speed Vhit and
 * a push Hhit that HitForce applies; most also run Hitstop, which costs one HP, adds to
 * GameManager.HitValue and briefly freezes time. The air, bounce, hurt, isattacking and dead flags
 * decide when it chases or lands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoblinAi : MonoBehaviour
{
    /// <summary>
    /// Found through the Shake tag in Start; nearly every hit reaction calls its CamShake.
    /// </summary>
    private CamSystem cam;
    private Rigidbody rb;
    private Animator anim;
    /// <summary>
    /// Vertical velocity that HitForce sets; each hit case writes it just before calling HitForce.
    /// </summary>
    private float Vhit;
    /// <summary>
    /// Impulse along transform.forward. The goblin always turns to face the player along z, so a
    /// negative value pushes it away from the player and a positive one toward the player.
    /// </summary>
    private float Hhit;

    /// <summary>
    /// True while airborne. It blocks Chase, hides the shadow, switches hits to their airborne
    /// variants, and is cleared only by Ground contact.
    /// </summary>
    private bool air;
    /// <summary>
    /// Set by a B hit in the air, so the next Ground contact relaunches the goblin instead of
    /// landing it; BounceOff clears it 0.1 s later.
    /// </summary>
    private bool bounce;
    /// <summary>
    /// Set by hits; while true, Update does not call Chase.
    /// </summary>
    private bool hurt;
    /// <summary>
    /// Set when Chase reaches attack range, so Update stops calling Chase and AttackDelay starts
    /// only once.
    /// </summary>
    private bool isattacking;
    /// <summary>
    /// Latches when the death branch runs, so the coin drop and counter decrement happen a single
    /// time.
    /// </summary>
    private bool dead;

    public GameObject Shadow;
    public GameObject Player;
    public GameObject DeathFX;
    public GameObject Coin;
    public ParticleSystem HitFX;
    public AudioSource HitSfx;

    /// <summary>
    /// Reduced by one in each Hitstop. Zero or below starts the death branch in the next Update.
    /// </summary>
    public int HP;


    // Start is called before the first frame update
    void Start()
    {
        // Needs objects tagged Shake (with CamSystem) and Player in the scene when Start runs.
        cam = GameObject.FindGameObjectWithTag("Shake").GetComponent<CamSystem>();
        Player = GameObject.FindGameObjectWithTag("Player");
        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();

        // Adds this goblin to EnemySpawner.enemyCounter; the death branch takes it off again.
        EnemySpawner.enemyCounter += 1;
    }

    // Update is called once per frame
    void Update()
    {
        // When the spawner's timeleft runs out, each living goblin dies through the same death
        // path as a final blow.
        if (EnemySpawner.timeleft <= 0 && dead == false) 
        { 
            HP = 0;
        }

        if (dead == false && HP <= 0)
        {
            // Runs once, because dead is set below. Example: at HP 1 one hit leaves HP 0, and the
            // next frame drops three coins and launches the corpse 12 up and 8 back.
            EnemySpawner.enemyCounter -= 1;
            Instantiate(Coin, transform.position, transform.rotation);
            Instantiate(Coin, transform.position, transform.rotation);
            Instantiate(Coin, transform.position, transform.rotation);
            DeathFX.SetActive(true);
            dead = true;
            Vhit = 12f;
            Hhit = -8f;
            HitForce();
            anim.SetTrigger("AirHit");
            air = true;
        }

        // Faces the player only along z: 180° yaw when the player has a lower z, 0° when higher.
        // At equal z the last rotation stays.
        if (transform.position.z > Player.transform.position.z)
        {
            transform.rotation = Quaternion.Euler(0, 180, 0);
        }
        if (transform.position.z < Player.transform.position.z)
        {
            transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        // Chases only when grounded, not stunned, not attacking, and while the player still has
        // HP.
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
        // Beyond 2 units it walks forward at 2 units per second, which closes the z gap because it
        // faces the player.
        if (Vector3.Distance(Player.transform.position, transform.position) > 2f)
        {
            anim.SetBool("Walk", true);
            transform.Translate(Vector3.forward * 2f * Time.deltaTime);
        }
        else if (Vector3.Distance(Player.transform.position, transform.position) <= 2f)
        {
            anim.SetBool("Walk", false);
            // Set before the coroutine starts, so the next Update skips Chase and does not start
            // another AttackDelay.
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
        // One real-time second of wind-up. Hitstop stops this coroutine by name, so a hit during
        // the wait cancels the attack.
        yield return new WaitForSecondsRealtime(1f);
        anim.SetTrigger("Attack");
    }

    /// <summary>
    /// Each tag is checked on its own in order. The dead flag gates every reaction to player
    /// attacks, while the Wall and Ground checks further down also run after death.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (dead == false)
        {
            if (other.gameObject.tag == "L")
            {
                StartCoroutine("Hitstop");
                cam.CamShake();
                // A grounded goblin gets a flat push of 4 back; an airborne one gets a lift of 3.5
                // that keeps it juggled.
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
            // Touching the player shakes the camera and turns the player to face this goblin along
            // z.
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
            if (other.gameObject.tag == "Push")
            {
                cam.CamShake();
                Vhit = 0;
                Hhit = -6f;
                HitForce();
            }
            if (other.gameObject.tag == "H")
            {
                StartCoroutine("Hitstop");
                cam.CamShake();
                Vhit = 6f;
                Hhit = -6f;
                HitForce();
                air = true;
                anim.SetTrigger("LaunchHit");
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
            // Touching a wall while alive throws the goblin up and forward (positive Hhit) and
            // stuns it, without costing HP.
            if (other.gameObject.tag == "Wall")
            {
                cam.CamShake();
                Vhit = 6f;
                Hhit = 6f;
                HitForce();
                air = true;
                anim.SetTrigger("LaunchHit");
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
                anim.SetTrigger("AirHit");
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

        // A dead goblin that hits a wall flies off with gravity turned off and is destroyed one
        // second later.
        if (other.gameObject.tag == "Wall" && dead == true)
        {
            rb.useGravity = false;
            Vhit = 12f;
            Hhit = 6f;
            HitForce();
            air = true;
            anim.SetTrigger("LaunchHit");
            HitFX.Play();
            HitSfx.Play();
            hurt = true;
            Destroy(gameObject, 1);
        }

        // Landing without bounce grounds the goblin and stands it up if HP is left. With bounce it
        // is relaunched 6 straight up.
        if (other.gameObject.tag == "Ground" && air == true)
        {
            if (bounce == false)
            {
                air = false;
                if (HP > 0)
                {
                    anim.SetTrigger("Stand");
                }
            }
            else
            {
                Vhit = 6;
                Hhit = 0;
                HitForce();
                anim.SetTrigger("AirHit");
                StartCoroutine("BounceOff");
            }

            // A dead goblin that touches the ground is removed at once, whether it landed or
            // bounced.
            if (dead == true) 
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Runs on every physics step inside an A trigger and keeps the goblin lifted slightly. The
    /// effects restart only after HitFX stops playing, so the sound does not fire every step.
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

    void ResetState()
    {
        hurt = false;
        if (Vector3.Distance(Player.transform.position, transform.position) > 2f)
        {
            isattacking = false;
        }
    }

    /// <summary>
    /// Overwrites the velocity, which discards earlier motion, then adds the horizontal impulse.
    /// Example: Vhit 6 and Hhit -6 give an upward speed of 6 plus an impulse of 6 away from the
    /// player.
    /// </summary>
    void HitForce()
    {
        rb.velocity = new Vector3(0, Vhit, 0);
        rb.AddForce(transform.forward * Hhit, ForceMode.Impulse);
    }

    IEnumerator Hitstop()
    {
        // HP can go below zero when hits overlap; the death check uses <= 0.
        HP--;
        hurt = true;
        HitFX.Play();
        // Cancels an attack wind-up that Chase started.
        StopCoroutine("AttackDelay");
        // Shared combo counter that UpdateHitValue shows.
        GameManager.HitValue += 1;
        HitSfx.Play();
        // Freeze is skipped for the killing blow so it does not stall the game; the resume only
        // undoes a freeze this call made, even if another hit has changed HP meanwhile.
        bool freeze = HP > 0;
        if (freeze)
        {
            Time.timeScale = 0f;
        }
        // This wait must be real time: a scaled wait would never finish while timeScale is 0.
        yield return new WaitForSecondsRealtime(0.05f);
        if (freeze)
        {
            Time.timeScale = 1f;
        }
    }

    IEnumerator BounceOff()
    {
        // After 0.1 s bounce clears, so the next Ground contact is a normal landing.
        yield return new WaitForSecondsRealtime(0.1f);
        bounce = false;
    }
}
