/*
 * Runs the player submarine each frame: arrow-key steering and thrust, score timing, health and
 * sonar regeneration, oxygen drain and the on-screen gauges. Collisions with tagged objects refill
 * oxygen, deal mine or terrain damage and play sounds. All damage passes through decreaseHealth,
 * which sinks the submarine once health goes below zero and loads the game-over scene after a
 * delay. Escape toggles a pause that freezes time and shows the pause menu, and other scripts read
 * the public pause flag. The score lives on the shared settings instance and is reset to zero at
 * start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.UI;

public class Submarine : MonoBehaviour
{
    private Rigidbody rb;
    private Vector3 submarineLeveledRotation;
    private float rotationSpeed = 1f;
    /// <summary>
    /// Thrust speed, set to zero on death so that holding up no longer moves the hull.
    /// </summary>
    private float speed = 20f;
    public bool gamePaused = false;

    // Health Variables
    private float fullHealth = 100f;
    private float submarineHealth = 100f;
    private float criticalHealth = 20f;
    /// <summary>
    /// Health regained per second while alive and below full; ten seconds adds 4 points.
    /// </summary>
    private float healthRegenSpeed = 0.4f;
    private bool submarineAlive = true;

    //Hit damage
    private bool hitDamageEnabled = true;
    private float hitDamage = 10f;

    // Mine Damage
    private float mineDamage = 30f;

    // Suffocation
    private float suffocationDamage = 3f;

    // Oxygen Variables
    private float oxygenLevel = 100f;
    private float oxygenPickup = 20f;
    /// <summary>
    /// Oxygen lost per second, so a full 100 lasts about 167 seconds before suffocation damage
    /// starts.
    /// </summary>
    private float oxygenConsumptionLevel = 0.6f;

    // Sound
    private AudioSource audioSource;
    private AudioClip clip;
    private bool canPlayDrowningSound = true;


    // Sonar Variables
    private float sonarCharge = 3f;
    /// <summary>
    /// One sonar charge regenerates every ten seconds, up to the cap of 3.
    /// </summary>
    private float sonarRegenSpeed = 0.1f;
    public float SonarCharge
    {
        get { return sonarCharge; }
        set { sonarCharge = value; }
    }

    

    // UI variables
    public GameObject pauseMenu;

    public Text lblHealthValue;
    public Text lblOxygenValue;
    public Text lblSonarValue;

    public Image imgHealthCircle;
    public Image imgOxygenCircle;
    public Image imgSonarCircle;
    public Text lblCircleSonarValue;

    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody>();
        audioSource = transform.GetComponent<AudioSource>();
        Settings.settings.currentScore = 0;
    }

    void FixedUpdate()
    {
        
    }

    void Update()
    {
        // Score counts seconds survived and is kept on the shared settings so it outlives this
        // scene.
        if(submarineAlive)
            Settings.settings.currentScore += Time.deltaTime * 1;

        movement();
        healthRegenaration();
        oxygenConsumption();
        sonarRegenaration();
        updateGameUI();

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            pausePlay();
        }
    }

    public void pausePlay()
    {
        if (gamePaused)
        {
            // While the time scale is 0, Time.deltaTime is zero, so score, regeneration and oxygen
            // drain all stop even though Update keeps running.
            Time.timeScale = 1;
            pauseMenu.SetActive(false);
        }
        else
        {
            Time.timeScale = 0;
            pauseMenu.SetActive(true);
        }
        gamePaused = !gamePaused;
    }

    void movement()
    {
        submarineLeveledRotation = new Vector3(transform.rotation.eulerAngles.y, 0, 0);

        if (gamePaused)
            return;

        // The hull turns about its local x axis and thrusts along its negative up axis, so
        // steering changes the direction of travel.
        if (Input.GetKey(KeyCode.LeftArrow))
            transform.Rotate(new Vector3(-1 * rotationSpeed, 0, 0));

        if (Input.GetKey(KeyCode.RightArrow))
            transform.Rotate(new Vector3(rotationSpeed, 0, 0));

        // Holding up sets the velocity directly instead of adding force, so speed stays at 20
        // while the key is held and replaces whatever velocity the body had.
        if (Input.GetKey(KeyCode.UpArrow))
            rb.velocity = transform.up * -speed;       
    }

    /// <summary>
    /// A tank, a mine or a terrain hit is handled once per collision, however many contact points
    /// it has; a terrain hit is then disabled for 2 seconds.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        foreach (ContactPoint contact in collision.contacts)
        {
            if (contact.otherCollider.gameObject.CompareTag("oxygenTank"))
            {
                oxygenLevel = Mathf.Clamp(oxygenLevel + oxygenPickup, 0, 100);
                Object.DestroyObject(contact.otherCollider.gameObject);

                clip = Resources.Load("audio/Steam", typeof(AudioClip)) as AudioClip;
                audioSource.PlayOneShot(clip);

                break;
            }
            if (contact.otherCollider.gameObject.CompareTag("mine"))
            {
                decreaseHealth(mineDamage);
                Object.DestroyObject(contact.otherCollider.gameObject);

                clip = Resources.Load("audio/Mine", typeof(AudioClip)) as AudioClip;
                audioSource.PlayOneShot(clip);

                break;
            }
            
            // While terrain damage is disabled, a terrain contact does not break the loop, so a
            // later contact in the same collision can still count as a tank or mine.
            if (contact.otherCollider.gameObject.CompareTag("Terrain") && hitDamageEnabled)
            {
                decreaseHealth(hitDamage);
                hitDamageEnabled = false;
                // Terrain damage comes back after two seconds, so scraping along terrain costs at
                // most 10 health per two seconds.
                Invoke("reactivateTerrainHit", 2f);

                clip = Resources.Load("audio/carpma_metal_2", typeof(AudioClip)) as AudioClip;
                audioSource.PlayOneShot(clip);

                break;
            }
        }
    }

    private void decreaseHealth(float damage)
    {
        // A sunk submarine takes no more damage, so defeat plays and is scheduled once.
        if (!submarineAlive)
            return;

        submarineHealth -= damage;
        // For example, 5 health minus a 10-point hit gives -5, which is clamped to 0 and sinks the
        // submarine.
        if (submarineHealth < 0)
        {
            submarineHealth = 0;
            submarineAlive = false;

            clip = Resources.Load("audio/Defeat", typeof(AudioClip)) as AudioClip;
            audioSource.PlayOneShot(clip);

            speed = 0;

            Invoke("LoadGameOver", 1.39f);
        }
        else if(submarineHealth < 30 && damage >= 10)
        {
            // Below 30 health, hits of 10 or more play metal cracking from the sibling audio
            // component. Smaller amounts, such as suffocation ticks, play the drowning sound at
            // most once per four seconds.
            transform.GetComponent<SubmarineAudio>().playMetalCracking();
        }
        else if (submarineHealth < 30 && damage < 10 && canPlayDrowningSound)
        {
            clip = Resources.Load("audio/Drowning_sound_effect", typeof(AudioClip)) as AudioClip;
            audioSource.PlayOneShot(clip);

            canPlayDrowningSound = false;
            Invoke("enablePlayDrowningSound", 4f);
        }
    }

    void LoadGameOver()
    {
        SceneManager.LoadScene("GameOver");
    }

    private void healthRegenaration()
    {
        // health regeneration
        if (submarineAlive && submarineHealth > 0 && submarineHealth < fullHealth)
            submarineHealth += healthRegenSpeed * Time.deltaTime;
    }

    private void reactivateTerrainHit()
    {
        hitDamageEnabled = true;
    }

    /// <summary>
    /// Oxygen drains while above zero. Once it is clamped to exactly 0, each frame deals 3 health
    /// per second of suffocation, which goes through decreaseHealth like any hit.
    /// </summary>
    private void oxygenConsumption()
    {
        // oxygen consumption
        if (submarineAlive && oxygenLevel > 0)
            oxygenLevel = Mathf.Clamp(oxygenLevel - oxygenConsumptionLevel * Time.deltaTime, 0, 100);

        else if(submarineAlive && oxygenLevel == 0)
                decreaseHealth(suffocationDamage * Time.deltaTime);

    }
    private void enablePlayDrowningSound()
    {
        canPlayDrowningSound = true;
    }

    private void sonarRegenaration()
    {
        // Sonar regenaration
        if (submarineAlive && submarineHealth > 0 && sonarCharge < 3)
            sonarCharge = Mathf.Clamp(sonarCharge + sonarRegenSpeed * Time.deltaTime,0, 3);

    }

    void updateGameUI()
    {
        // Health and oxygen are shown rounded to whole numbers and sonar to two decimals. The
        // gauges assume a 0 to 100 range.
        lblHealthValue.text = submarineHealth.ToString("F0");
        lblOxygenValue.text = oxygenLevel.ToString("F0");
        lblSonarValue.text = SonarCharge.ToString("F2");

        imgHealthCircle.fillAmount = submarineHealth / 100;
        imgOxygenCircle.fillAmount = oxygenLevel / 100;

        // The sonar ring shows progress toward the next charge. For example, 1.4 charges fills it
        // 40% with label 1, while a whole value such as 2 shows a full ring instead of an empty
        // one.
        float modSonar = SonarCharge % 1;
        if (modSonar == 0)
            modSonar = 1;

        imgSonarCircle.fillAmount = modSonar;
        lblCircleSonarValue.text = Mathf.Floor(SonarCharge).ToString();
    }

}
