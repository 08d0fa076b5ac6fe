using UnityEngine;

/// <summary>
/// In app purchase controller
/// </summary>
public class InAppPurchase : MonoBehaviour
{
	/// <summary>
	/// The tracker.
	/// </summary>
	private InAppPurchaseFacade tracker;
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		tracker = InAppPurchaseFacade.Instance;
		// Init runs once at scene start.
		tracker.Init();
		
		Debug.Log("Started IAP");
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
	}
}
