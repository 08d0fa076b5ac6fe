/*
 * Makes the cloud a one-way platform: its collider turns solid only while the goat is falling and
 * the cloud is below the goat's feet, and it bursts on its first collision. CanDispose lets an
 * owner wait for a non-looping sound to finish.
 */
using System;
using UnityEngine;

public class Cloud : MonoBehaviour, ICanDispose 
{
	private GameObject goatGameObject;
	
	private Goat goat;
	
    private BoxCollider boxCollider;
	
	private bool isSolid;
	
	private bool isExploded;
	
	private PackedSprite sprite;
	
	public AudioClip[] fx_sound;
	
	public void Reset()
	{
		isExploded = false;
		if (sprite != null)
		{
			sprite.StopAnim();
		}
	}
	
	private void Start()
	{
		goatGameObject = GameObject.Find("Goat");
		goat = goatGameObject.GetComponent<Goat>();
		boxCollider = GetComponent<BoxCollider>();
		sprite = GetComponent<PackedSprite>();
	}
	
	private void Update()
	{
		if (!isExploded)
		{
			// The cloud becomes solid once it is below the goat's bottom edge and pass-through
			// once it is more than 10 above it; in between it keeps its last state.
			if (boxCollider.transform.position.y < (goatGameObject.transform.position.y - goatGameObject.GetComponent<PackedSprite>().height / 2))
			{
				isSolid = true;
			}
			else if (boxCollider.transform.position.y > (goatGameObject.transform.position.y - goatGameObject.GetComponent<PackedSprite>().height / 2 + 10))
			{
				isSolid = false;	
			}
			
			if (goat.ySpeed < 0 && isSolid)
			{
				boxCollider.isTrigger = false;
			}
			else
			{
				boxCollider.isTrigger = true;
			}
		}
	}
	
	public void OnCollisionEnter(Collision collision)
	{
		if(!isExploded)
		{
		
			if (collision.gameObject.tag == "Player")
			{
				// The burst animation runs on any collision, but the sound plays only for the
				// Player tag.
				if (fx_sound.Length > 0){
					audio.clip = fx_sound[UnityEngine.Random.Range(0, fx_sound.Length)];
					audio.Play();
				}
			}
			sprite.PlayAnim("explode");
			isExploded = true;
			boxCollider.isTrigger = true;
		}
	}

    public bool CanDispose()
    {
        if (audio != null)
        {
            if (audio.isPlaying && !audio.loop){
                return false;
            } else {
                return true;
            }
        }
        return true;
    }
}
