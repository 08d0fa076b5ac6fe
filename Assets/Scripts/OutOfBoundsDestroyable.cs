/*
 * Removes an object once it leaves a vertical window around the main camera. An object is only
 * tracked after it first enters that window. If it then leaves, and any ICanDispose component
 * agrees, it is either destroyed or deactivated and passed to LevelLoader.Dispose for reuse. A
 * recycled object stays idle until Reset clears its flags.
 */
using UnityEngine;


public class OutOfBoundsDestroyable : MonoBehaviour {
	
	bool objectEnabled = false;
	ICanDispose disposableObject;
	LevelLoader levelLoader;
	bool needReset = false;
	GameObject mainCamera;
	
	float radius;
	float height;
	
	public void Reset() {
		objectEnabled = false;
		needReset = false;
	}
	
	void Start () {
		disposableObject = GetComponent(typeof(ICanDispose)) as ICanDispose;
		
		GameObject levelLoaderObject = GameObject.Find("LevelLoader");
		if (levelLoaderObject != null) {
			levelLoader = levelLoaderObject.GetComponent<LevelLoader>();
		}
		mainCamera = GameObject.Find("Main Camera");
		
		Vector3 minPointScreen = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
		Vector3 maxPointScreen = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		Vector3 ScreenSize = maxPointScreen - minPointScreen;
		height = ScreenSize.y;
		// The window reaches half a screen height above and below the camera, or seven times that
		// for Background objects.
		radius = height/2;
		
		if (tag == "Background") {
			radius = radius * 7;
		}
	}
	
	void Update () {
		gameObject.active = true;
		if (!needReset) {
			float cameraY = mainCamera.transform.position.y;
			float myY = transform.position.y;
			
			// Before enabling, the upper edge is camera y + radius; once enabled, it is camera y +
			// 2·radius, so objects are not dropped as soon as they scroll in. The lower edge is
			// camera y − radius − 10. Example with camera 0 and radius 240: the object enables
			// below 240, then leaves above 480 or below −250.
			bool inBounds = (cameraY + radius + ((!objectEnabled)?0: radius) > myY) 
				&& (cameraY - radius - 10 < myY);
			
			if (inBounds && !needReset) {
				objectEnabled = true;
			}
			
			if (objectEnabled) { 
				if ((!inBounds) && (disposableObject == null || (!inBounds && (disposableObject != null && disposableObject.CanDispose())))) {
					// Ground objects are destroyed, and so is everything when no LevelLoader
					// exists; everything else is recycled.
					if ((levelLoader == null) || (tag == "Ground")) {
						DestroyObject(gameObject);					
					} else {
						gameObject.active = false;				
						objectEnabled = false;
						needReset = true;
						levelLoader.Dispose(this.gameObject);
					}
				}
			} 
		}
	}
}
