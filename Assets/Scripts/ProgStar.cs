/*
 * Shows progress toward the stored best Normal-mode score as a star climbing a bar in the top-left
 * corner, then celebrates when the score reaches it. Start places the bar and label relative to
 * the parent and reads the high score from PlayerPrefs JSON. With no saved scores, it destroys the
 * bar, the star and the label. While below the best, the star's height is proportional to the
 * score. Once the best is reached, time is frozen and the star flies and grows to the parent.
 * Effects then scale up until time resumes and everything is destroyed.
 */
using UnityEngine;
using Procurios.Public;
using System.Collections;

public class ProgStar : MonoBehaviour {
	
	GameObject progBar;
	float progBarHeight;
	float progBarWidth;
	/// <summary>
	/// Horizontal speed of the bar sliding left, made more negative by acc during the celebration.
	/// </summary>
	float speed = -30;
	float acc = -500;
	
	int highScore;
	
	Score score;
	
	float width;
	float height;
	
	PackedSprite sprite;
	float starTime = 0.1f;
	
	float sizeSpeed;
	float xSpeed;
	float ySpeed;
	
	bool showHighScore = false;
	
	float deltaTime;
	
	GameObject newHighScoreEffects;
	GameObject newHighScoreLabel;
	GameObject highScoreLabel;
	
	void Start () {
		highScoreLabel = GameObject.Find("HighScoreLabel");
		newHighScoreEffects = GameObject.Find("NewHighScoreEffects");
		newHighScoreLabel = GameObject.Find("NewHighScoreLabel");
		newHighScoreEffects.active = false;
		newHighScoreLabel.active = false;
		
		sprite = GetComponent<PackedSprite>();
		progBar = GameObject.Find("ProgBar");
		// The bar height minus 5 is the star's vertical travel range.
		progBarHeight = progBar.GetComponent<PackedSprite>().height - 5;
		progBarWidth = progBar.GetComponent<PackedSprite>().width;
		score = GameObject.Find("Score").GetComponent<Score>();
		
		Vector3 minPointScreen = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
		Vector3 maxPointScreen = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		Vector3 ScreenSize = maxPointScreen - minPointScreen;
		width = ScreenSize.x;
		height = ScreenSize.y;
		
		// Keeps the star's x offset from the bar after the bar is moved.
		float xdiff = (progBar.transform.position.x - this.gameObject.transform.position.x);
		Vector3 p = transform.parent.transform.position;
		progBar.transform.position = new Vector3(p.x - width/2 + 7, p.y + height/2 - 76, progBar.transform.position.z);
		transform.position = new Vector3(progBar.transform.position.x - xdiff, 0, progBar.transform.position.z);
		
		string scoresKey = PlayerPrefsKeys.Scores.ToString();
		if (PlayerPrefs.HasKey(scoresKey)) {
			string scoresValue = PlayerPrefs.GetString(scoresKey);
			Hashtable myScores = (Hashtable) JSON.JsonDecode(scoresValue);
			// The first entry of the Normal list counts as the high score. Its value is unboxed as
			// double and then truncated to int.
			highScore = (int) ((double) ((Hashtable) ((ArrayList)myScores[GameType.Normal.ToString()])[0])[ScoreKeys.Score.ToString()]);
			highScoreLabel.transform.position = new Vector3(p.x - width/2 + 14, p.y + height/2 - 34, progBar.transform.position.z);
			highScoreLabel.GetComponent<SpriteText>().Text = highScore.ToString();
		} else {
			Destroy(progBar);
			Destroy(this.gameObject);
			Destroy(highScoreLabel);
		}
	}
	
	void Update () {
		if (score.MyScore < highScore) {
			// Example with bar y 100, progBarHeight 50, score 300 and highScore 600: y = 100 − 25
			// + 50·300/600 = 100, the bar's middle.
			float y = progBar.transform.position.y - progBarHeight/2 + progBarHeight*Mathf.Min(score.MyScore,highScore)/highScore;
			transform.position = new Vector3(transform.position.x, y, transform.position.z);
		} else { //MyScore > HighScore
			// A zero xSpeed marks the first celebration frame. The star is set to cross the gap to
			// its parent in starTime of captured steps, while its scale grows from 0.09 to 1 at
			// (1−0.09)/starTime per second.
			if (xSpeed == 0) {
				xSpeed = (transform.parent.position.x - transform.position.x)/starTime;
				ySpeed = (transform.parent.position.y - transform.position.y)/starTime;
				sizeSpeed = (1.0f - 0.09f)/starTime;
				// Time.deltaTime becomes 0 once timeScale is 0, so the step is captured first and
				// reused for every later celebration frame.
				deltaTime = Time.deltaTime;
				Time.timeScale = 0.0f;
				sprite.PlayAnim("light");
				transform.localScale = new Vector3(0.09f, 0.09f, 1);
			} else {
				// Arrival is tested on x alone, against the parent's x. On arrival the star snaps
				// to the parent, the clip plays and the effects appear.
				if (transform.position.x + xSpeed*deltaTime >= transform.parent.position.x && !showHighScore) {
					audio.Play();
					transform.position = new Vector3(transform.parent.position.x, transform.parent.position.y, transform.position.z);
					showHighScore = true;
					newHighScoreEffects.active = true;
					newHighScoreLabel.active = true;
					transform.localScale = new Vector3(1, 1, 1);
				} else if (!showHighScore) {
					transform.Translate(xSpeed * deltaTime, ySpeed * deltaTime, 0);
					// Both scale axes are derived from the x scale, so the star stays uniform.
					transform.localScale = new Vector3(transform.localScale.x + sizeSpeed * deltaTime, transform.localScale.x + sizeSpeed * deltaTime, 1);
				}
			};
			if (showHighScore) {
				Vector3 s = newHighScoreEffects.transform.localScale;
				// Effects grow by 0.2% per frame until they reach 1.3. Then time resumes and all
				// celebration objects are destroyed.
				if (s.x < 1.3f) {
					float a = 1.002f;
					newHighScoreEffects.transform.localScale = new Vector3(s.x*a, s.y*a, s.z);
				} else {
					Time.timeScale = 1;
					Destroy(newHighScoreEffects);
					Destroy(newHighScoreLabel);
					Destroy(this.gameObject);
					Destroy(highScoreLabel);
				}
			}
			if (progBar != null) {
				// The speed change uses the live Time.deltaTime, which is 0 while time is frozen.
				// The translation uses the captured step.
				speed = speed + acc * Time.deltaTime;
			 	progBar.transform.Translate(speed * deltaTime, 0, 0);
				highScoreLabel.transform.Translate(speed * deltaTime, 0, 0);
				// The bar is destroyed once it is 30 bar widths past the left screen edge.
				if (progBar.transform.position.x < transform.parent.transform.position.x - width/2 - progBarWidth*30) {
					Destroy(progBar);
				}
			}
		}
	}
}
