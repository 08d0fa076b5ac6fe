/*
 * Loads the menu scene once just over four seconds of game time have passed.
 */
using UnityEngine;

public class Splash : MonoBehaviour 
{
	float time = 0;
	
	void Start () 
	{
	}
	
	void Update () 
	{
		time += Time.deltaTime;
		if (time > 4)
		{
			Application.LoadLevel("menu");
		}
	}
}
