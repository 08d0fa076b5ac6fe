/*
 * Enemy that kills the goat on contact unless the goat is shielded, can kill enemies, or is
 * falling onto it, in which case the vulture dies instead. Update recomputes canDie from the
 * goat's height and vertical speed, and OnCollisionEnter acts on it. On death it turns into a
 * trigger, plays a random clip and the "die" animation, throws feathers and falls under gravity.
 * CanDispose blocks disposal until the clip finishes.
 */
using UnityEngine;

public class Vulture : MonoBehaviour, ICanDispose
{
    public GameObject TargetPrefab;
    public AudioClip[] fx_die;
    GameObject goatGameObject;
    Goat goat;
    BoxCollider boxCollider;
    bool canDie = false;
    float halfGoatHeight;
    PackedSprite sprite;
    float gravity = -370f;
    float ySpeed = 50f;
    bool isDead = false;
    float y = 0f;
    LevelLoader levelLoader;
    
    public bool CanDie 
    {
        get { return canDie; }
    }

    /// <summary>
    /// Returns the vulture to its flying, solid state; the fall values only take effect after
    /// death.
    /// </summary>
    public void Reset()
    {
        y = 0;
        ySpeed = 0;
        if (boxCollider != null)
        {
            boxCollider.isTrigger = false;
        }
        if (sprite != null)
        {
            sprite.PlayAnim("horizontal");
        }
        isDead = false;
    }

    private void Start()
    {
        GameObject levelLoaderGameObject = GameObject.Find("LevelLoader");
        if (levelLoaderGameObject != null)
        {
            levelLoader = GameObject.Find("LevelLoader").GetComponent<LevelLoader>();		
        }
        boxCollider = transform.GetComponent<BoxCollider>();
        goatGameObject = GameObject.Find("Goat");
        goat = goatGameObject.GetComponent<Goat>();
        // Gives the distance from the goat's centre to its bottom edge, used by the height tests.
        halfGoatHeight = goatGameObject.GetComponent<BoxCollider>().collider.bounds.size.y / 2f;
        sprite = transform.GetComponent<PackedSprite>();
    }

    private void Update()
    {
        if (isDead == false)
        {
            // Clears last frame's shield trigger so the collider is solid again once the shield
            // ends.
            if (boxCollider.isTrigger)
            {
                boxCollider.isTrigger = false;
            }
            // The vulture can die when the goat can kill enemies, or when the goat is falling and
            // the vulture's top is under the goat's bottom plus 10. For example, with the goat at
            // y 50 and half height 15, the limit is 45.
            if (goat.WillKillEnemies || (goat.ySpeed < 0f && (boxCollider.transform.position.y + boxCollider.collider.bounds.size.y / 2f < goatGameObject.transform.position.y - halfGoatHeight + 10f)))
            {
               canDie = true; 
            }
            else if (boxCollider.transform.position.y + boxCollider.collider.bounds.size.y / 2f > (goatGameObject.transform.position.y - halfGoatHeight))
            {
                // Contact from the side or below kills the goat; a shielded goat passes through
                // the trigger instead.
                canDie = false;
                if (goat.IsShield)
                {
                    boxCollider.isTrigger = true;
                }
            }
        }
        else
        {
            if (!boxCollider.isTrigger)
            {
                // Removendo a colisao do box
                boxCollider.isTrigger = true;
            }
            
            // aplicando fisica de queda;
            ySpeed += gravity * Time.deltaTime;
		
            // aplicando o calculo de Y (altura do pulo);
            y += ySpeed * Time.deltaTime;

            // The fall starts at speed 50 under gravity of -370, so the body rises about 3.4 units
            // before dropping.
            transform.position = new Vector3(transform.position.x, 
                    y, 0f);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (isDead == false)
        {
            bool isPlayer = collision.gameObject.tag == "Player";
            if (canDie == false && isPlayer)
            {
                // A shield lets the goat survive a losing contact, and nothing else happens.
                if (goat.IsShield == false)
                {
                    goat.Die();
                }
            }
            else if (isPlayer)
            {
                if (isDead == false)
                {
                    // The int overload of Random.Range excludes its upper bound, so any clip can play.
                    audio.clip = fx_die[ Random.Range(0, fx_die.Length) ];
                    audio.loop = false;
                    audio.Play();

                    isDead = true;
                }

                sprite.PlayAnim("die");
                boxCollider.isTrigger = true;
                // Sets the upward start speed and the height from which Update integrates the
                // fall.
                ySpeed = 50f;
                y = transform.position.y;

                if (levelLoader != null)
                {
                    GameObject feathers = levelLoader.Create("VultureFeathers");
                    feathers.active = true;
                    feathers.transform.position = transform.position;
                    for (int i = 0; i < feathers.transform.GetChildCount(); i++)
                    {
                        GameObject child = feathers.transform.GetChild(i).gameObject;
                        child.active = true;
                    }
                    feathers.GetComponent<BoxExplode>().Explode(0, -20, 0.2f);
                }
            }
        }
    }

    public void onDispose()
    {
    }

    public bool CanDispose()
    {
        // Returns false only while a non-looping sound is still playing, so the death clip is not
        // cut off.
        if (audio != null)
        {
            if (audio.isPlaying == false || audio.loop == true)
            {
                return true;
            }
            return false;
        }
        return true;
    }
}
