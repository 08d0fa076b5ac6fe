/*
 * Shows a dash marker on this object when the goat is below it, in dash range, and has chosen it
 * as its next lock target. Each frame it reports its distance, which Goat uses to choose the
 * target. It creates the marker once on entering that state and hides it once on leaving.
 */
using UnityEngine;

public class TargetLock : MonoBehaviour 
{
	public Vector3 positionAdjust;
	
	GameObject goatGameObject;
	Goat goat;
	
	GameObject target;

	LevelLoader levelLoader;
	
	private bool CanShowTarget
	{
		get;
		set;
	}
	
	private bool IsShowingTarget
	{
		get;
		set;
	}
	
	private void Start()
	{
		GameObject levelLoaderGameObject = GameObject.Find("LevelLoader");
		if (levelLoaderGameObject != null)
		{
			levelLoader = levelLoaderGameObject.GetComponent<LevelLoader>();		
		}
		goatGameObject = GameObject.Find("Goat");
		goat = goatGameObject.GetComponent<Goat>();
		
		IsShowingTarget = false;
		CanShowTarget = true;
	}
	
	private void Update()
	{
		float distance;
		
		Vector3 goatPosition = goat.transform.position;
		if (goatPosition.y < transform.position.y)
		{
			distance = Vector3.Distance(goatPosition, transform.position);
			goat.SetNextLockTarget(gameObject, distance);			
		}
		else
		{
			// An object at or below the goat reports the largest distance, which rules it out.
			distance = float.MaxValue;
			goat.SetNextLockTarget(gameObject, float.MaxValue);			
		}
		
		if (goat.NextLockTarget == gameObject && goat.NextLockTargetDistance != float.MaxValue && distance < Constants.DashDistance)
		{
			if (!IsShowingTarget)
			{
				// The flag is set even when no marker is created, so creation is tried only once
				// per showing.
				IsShowingTarget = true;
				ShowTarget();
			}	
		}
		else if (IsShowingTarget)
		{
			IsShowingTarget = false;
			HideTarget();
		}
	}
	
	private void ShowTarget()
	{
		if (CanShowTarget && levelLoader != null)
		{
			target = levelLoader.Create("DashTarget");
			target.active = true;
			DashTarget dash = target.GetComponent<DashTarget>();
			dash.attachedTo = gameObject;
			dash.PositionAdjust = positionAdjust;
		}
	}
	
	private void HideTarget()
	{
		if (target != null)
		{
			DashTarget dash = target.GetComponent<DashTarget>();
			// A marker already following another object is left visible.
			if (dash.attachedTo == gameObject)
			{
				target.active = false;
			}
		}
	}
	
	private void SetCanShowTarget()
	{
		CanShowTarget = true;
	}
}
