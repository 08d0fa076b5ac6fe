/*
 * Enemy that kills the goat on contact unless the goat is shielded, can kill enemies, or is
 * falling onto it from above, in which case the spider dies instead. Update sets canDie each frame
 * from the goat's height and vertical speed, and OnCollisionEnter acts on it. A dead spider turns
 * into a trigger, plays a death clip, spawns blood and falls under its own gravity. CanDispose
 * holds it back until that clip ends.
 */
using UnityEngine;

public class Spider : MonoBehaviour, ICanDispose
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
    /// Restores the walking, solid state; y and ySpeed are only read once the spider is dead.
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
            sprite.PlayAnim("walk");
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
        // Half the goat's collider height turns its centre position into its bottom edge for the
        // tests in Update.
        halfGoatHeight = goatGameObject.GetComponent<BoxCollider>().collider.bounds.size.y / 2f;
        sprite = transform.GetComponent<PackedSprite>();
        sprite.PlayAnim("walk");
    }
        
    private void Update() 
	{
        if (isDead == false)
        {
            // A trigger set for a shielded goat last frame is cleared first, so the spider becomes
            // solid again once the shield is gone.
            if (boxCollider.isTrigger)
            {
                boxCollider.isTrigger = false;
            }
            // Stomp test: the spider's top is below the goat's bottom plus 10 while the goat
            // falls. With the goat at y 100 and half height 20, a spider top of 85 is under 90, so
            // it can die.
            if (goat.WillKillEnemies || (goat.ySpeed < 0f && ( boxCollider.transform.position.y + boxCollider.collider.bounds.size.y / 2f < goatGameObject.transform.position.y - halfGoatHeight + 10f)))
            {
               canDie = true; 
            }
            else if (boxCollider.transform.position.y + boxCollider.collider.bounds.size.y / 2f > (goatGameObject.transform.position.y - halfGoatHeight))
            {
                // The spider's top is above the goat's bottom, so contact hurts the goat. If
                // neither test holds, canDie keeps its last value.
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

            // After death, ySpeed starts at 50 and gravity of -370 slows it, so the body rises
            // about 3.4 units in 0.14 s and then drops; z is forced to 0.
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
                if (goat.IsShield == false)
                {
                    goat.Die();
                }
            }
    		else if (isPlayer)
    		{
                if (isDead == false)
                {
                    // Random.Range with ints excludes the upper bound, so this picks any of
                    // fx_die.
                    audio.clip = fx_die[ Random.Range(0, fx_die.Length) ];
                    audio.loop = false;
                    audio.Play();

                    isDead = true;
                }

    				sprite.PlayAnim("bump");
                boxCollider.isTrigger = true;
                // Sets the upward kick and starting height for the fall that Update integrates.
                ySpeed = 50f;
                y = transform.position.y;
                
                if (levelLoader != null)
                {
                    GameObject blood = levelLoader.Create("SpiderBlood");
                    blood.active = true;
                    blood.transform.position = transform.position;
                    for (int i = 0; i < blood.transform.GetChildCount(); i++)
                    {
                        GameObject child = blood.transform.GetChild(i).gameObject;
                        child.active = true;
                    }
                    blood.GetComponent<BoxExplode>().Explode(0, 0, 0.8f);
                }
    		}
        }
	}

	public void onDispose()
	{
	}

	public bool CanDispose()
	{
		// Disposal waits only while a non-looping clip, such as the death sound, is still playing.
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
