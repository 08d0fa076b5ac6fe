/*
 * Starts loading the scene named "game" asynchronously as soon as this scene starts; Update does
 * nothing.
 */
using UnityEngine;

public class Loading : MonoBehaviour 
{
	private void Start()
	{
		Application.LoadLevelAsync("game");   
	}
	
	private void Update()
	{
	}
}
