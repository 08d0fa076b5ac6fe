/*
 * Places the tutorial hint half the screen's width and height down and left of its parent, plus 18
 * units, and destroys it once the score reaches scoreLimit.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour {

    float height, width;
	private Score scoreScript;
	public int scoreLimit;
	private bool disable;

	void Start () 
    {
		scoreScript = GameObject.Find("Score").GetComponent<Score>();
        Vector3 screenTopLeft = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0f, 0f, 0f));
        Vector3 screenBottomRight = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
        Vector3 screenSize = screenBottomRight - screenTopLeft;
        width = screenSize.x;
        height = screenSize.y;

        Vector3 parentPos = transform.parent.transform.position;
        transform.position = new Vector3(parentPos.x - width / 2f + 18, parentPos.y - height / 2f + 18, transform.position.z);
	}
	
	private void Update()
    {
		if (!disable && scoreScript.MyScore >= scoreLimit)
		{
			// The flag stops repeat Destroy calls, because Destroy takes effect only at the end of
			// the frame.
			disable = true;
			Destroy(gameObject);
			Destroy(transform.FindChild("Tutorial_Tilt_text").gameObject);
		}
	}
}
