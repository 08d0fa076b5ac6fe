/*
 * Each frame moves this object to attachedTo's position plus PositionAdjust, so attachedTo must be
 * assigned before the first Update.
 */
using UnityEngine;

public class DashTarget : MonoBehaviour
{
	public Vector3 PositionAdjust { get; set;}
	
	[HideInInspector]
	public GameObject attachedTo;
	
	private void Start()
	{
	}
	
	private void Update()
	{
		transform.position = attachedTo.transform.position + PositionAdjust;
	}
}
