/*
 * Pauses this sprite's animation while the time scale is zero and resumes it otherwise.
 */
using UnityEngine;

public class SpriteAnimPause : MonoBehaviour 
{
	PackedSprite sprite;
	
	void Start () 
	{
		sprite = transform.GetComponent<PackedSprite>();
	}
	
	void Update () 
	{
		if (Time.timeScale == 0)
		{
            sprite.PauseAnim();
		}
		else
		{
			sprite.UnpauseAnim();
		}
	}
}
