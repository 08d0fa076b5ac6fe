/*
 * Scores the highest point the goat has reached, measured against a ground reference object, and
 * animates a displayed counter toward that value. Start places the label in the top-left of the
 * parent's screen area, if the label exists. MyScore and getDistance expose the true value, not
 * the animated one.
 */
using UnityEngine;

public class Score : MonoBehaviour {
	float distance;
	int count;
	float groundReference;
	SpriteText scoreSpriteText;
	string shownText;
	GameObject goat;
	
	float height;
	float width;
	int updateCounter;
	
	Transform mainCameraTransform;

	public int MyScore {
		get {
			return Mathf.RoundToInt(distance);
		}
	}
		
	void Start () {
		goat = GameObject.Find("Goat");
		groundReference = GameObject.Find("GroundScoreReference").transform.position.y;
		GameObject scoreLabel = GameObject.Find("ScoreLabel");
		if (scoreLabel != null) {
			scoreSpriteText = scoreLabel.GetComponent<SpriteText>();
			scoreSpriteText.Text = string.Empty;
			Vector3 minPointScreen = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
			Vector3 maxPointScreen = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
			Vector3 ScreenSize = maxPointScreen - minPointScreen;
			width = ScreenSize.x;
			height = ScreenSize.y;
			
			
			Vector3 p = scoreLabel.transform.parent.transform.position;
			scoreLabel.transform.position = new Vector3(p.x-width/2+2, p.y+height/2-18, scoreLabel.transform.position.z);
		}
	}
	
	void Update () {
		if (updateCounter == 0) {				
			// The expression subtracts a tenth of groundReference from the goat's y and rounds,
			// and distance never decreases. Example with y 1234.6 and reference 50: 1234.6 − 5 =
			// 1229.6, which rounds to 1230.
			distance = Mathf.Max(distance, Mathf.Round(goat.transform.position.y - groundReference/10));
			int distanceAsInteger = Mathf.RoundToInt(distance);
			if (count < distanceAsInteger) {
				// The counter closes a seventh of the gap per update, at least 1. Example: count 0
				// and distance 700 gives +100.
				count += Mathf.Max(1, (distanceAsInteger - count)/7);
			}
			
			// Shows 0 until the counter reaches 100.
			string actualText = (count >= 100?count:0).ToString();
			
			if (actualText != shownText) {
				shownText = actualText;
				if (scoreSpriteText != null)
					scoreSpriteText.Text = actualText;
			}
			
		}	
		// Integer division: starting from 0, (0+1)/10 is 0, so updateCounter stays 0 and the block
		// above runs every frame.
		updateCounter = (updateCounter + 1)/10;
	}
	
	public float getDistance() {
		return distance;	
	}
}
