/*
 * Turns device tilt into a horizontal position for a controlled object: the caller passes its
 * current posX to getXPosition and gets the new value back. The reading is smoothed by an adaptive
 * low-pass filter whose state (previousValue, valueY) carries from call to call. It is then mapped
 * to a facing direction, which flips the sprite, and to a capped speed. The same call kills the
 * goat when it drops below the view, mirrors the position when the object leaves the screen
 * sideways, and adds arrow-key movement. Start must run first to fill the screen size and the goat
 * and camera references.
 */
using UnityEngine;

public class AccelerometerController : MonoBehaviour
{
	private CameraFollowGoat mainCamera;

	private PackedSprite sprite;

    public float moveSpeed = 500.0f;
    public float maxMoveSpeed = 300.0f;
    private float precision = 100.0f;
    private Plane[] planes;
    private float baseValueX;
    private float baseValue;
    private float baseValueZ;
    private float newAcceleration;
    private float accelerometerFilteredData;
    private bool changedDir;
    private int direction;
    private float FILTERFACTOR = 0.4f; //Force to not instantly react, where lower number = smoother
    private float ATTENUATION = 5f;    //How much will user movement be attenuated
    private float MINSTEP = 0.02f;     //Minimum values to check for motionless user
    private float lastDir = 1;
    private float valueY;
    public float posX;
    private float width;
    private float height;

    void Start () {
		goat = GameObject.Find ("Goat").GetComponent<Goat> ();
        direction = 0;
		mainCamera = GameObject.Find ("Main Camera").GetComponent<CameraFollowGoat> ();
        // Width and height are the visible area in world units, taken from the difference between
        // the bottom-left and top-right screen corners.
        Vector3 bottomLeft = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 topRight = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector3 dif = topRight - bottomLeft;
        width = dif.x;
        height = dif.y;
    }

    void Update() {
    }

    //Norm of a 3d vector (magnitude)
    public float Norm(float x, float y, float z) {
        return Mathf.Sqrt(x*x + y*y + z*z);
    }

    private GameObject myControlled;
    private float myControlledBoundsX;
    private Goat goat;
    private GUIText accelDataGUI;
    private GUIText accelDataFilteredGUI;
    private float x;
    private float previousValue;
    private float z;

    public float getXPosition(GameObject controlled, float posX) {
        this.posX = posX;

        // Collider width is read again only when a different object is passed in; GoatInside
        // relies on this cached value.
        if (controlled != myControlled) {
            myControlled = controlled;
            myControlledBoundsX = controlled.collider.bounds.size.x;
        }

        //Controller sprite animation.
        if (sprite == null)
        {
            // Looked up only while null, so it stays the sprite of the first controlled object.
            sprite = controlled.GetComponent<PackedSprite>();
        }

        //Get accelerometer
        float acc = 0;

        // On iPhone the x axis gives the sideways tilt; other platforms use the negated y axis.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            acc = Input.acceleration.x;
        else
            acc = -Input.acceleration.y;

        //LowPassFilter
        baseValue = (acc * FILTERFACTOR) + (previousValue * (1.0f - FILTERFACTOR));
        //Filter acceleration data depending on user movement
        float step = Mathf.Clamp(Mathf.Abs(valueY - acc)/MINSTEP - 1.0f, 0.0f, 1.0f);
        // newFilter blends between FILTERFACTOR/ATTENUATION (0.08) and FILTERFACTOR (0.4). A jump
        // of 0.02 or less gives step 0 and 0.08, and 0.04 or more gives step 1 and 0.4. Going from
        // valueY 0 to acc 0.03 gives step 0.5 and newFilter 0.24.
        float newFilter = (1.0f - step) * FILTERFACTOR / ATTENUATION + step * FILTERFACTOR;
        valueY = acc * newFilter + baseValue * (1.0f - newFilter);
        
        // Both filters read previousValue and valueY from the last call, so the smoothing spans
        // calls.
        previousValue = valueY;

        acc = valueY;

        // Readings between -0.03 and 0.03 leave direction unchanged, so small tilts near level do
        // not turn the object.
        if (acc > 0.03f){
            direction = 1;
        }
        else if(acc < -0.03f){
            direction = -1;
        }

        //Controlled if it is needed
        Vector3 scale = controlled.transform.localScale;
        // The sign of localScale.x makes the object face the direction; the Time.deltaTime check
        // skips frames where time does not advance.
        if (scale.x < 0 && direction > 0 && Time.deltaTime > 0)
        {
            controlled.transform.localScale = new Vector3(System.Math.Abs(scale.x), scale.y, scale.z);
        }
        else if (scale.x > 0 && direction < 0 && Time.deltaTime > 0)
        {
            controlled.transform.localScale = new Vector3(System.Math.Abs(scale.x) * -1, scale.y, scale.z);
        }


        // The bottom edge of the view is camera y minus half the view height; below it the goat
        // dies and the camera is told it is falling.
        if (controlled.transform.position.y < mainCamera.transform.position.y - height / 2) {
            goat.Die();
			mainCamera.GoatFalling();
        }

        if (!GoatInside(controlled))
        {
            //check collision against screen borders
            if (controlled.transform.position.x > 0)
            {
                // The object is outside the view, so the returned position is mirrored across x =
                // 0 and pulled in by a fifth of the sprite width. At x 200 with width 50, posX
                // becomes -190. At x exactly 0, posX stays as passed.
                posX = -controlled.transform.position.x + sprite.width/5; //Fix exit goat at the side of the screen.
            }
            else if (controlled.transform.position.x < 0)
            {
                posX = -controlled.transform.position.x - sprite.width/5; //Fix exit goat at the side of the screen.
            }
        }
        else
        {
            float speed = 0;

            // On the first inside frame after a direction change the speed is zero, so a reversal
            // pauses for one frame.
            if (direction != lastDir)
            {
                speed = 0;
            }
            else
            {
                // With moveSpeed 500, acc 0.5 gives 250, while acc 0.8 gives 400, which the cap
                // below cuts to 300.
                speed = moveSpeed * acc;
            }

            // The speed is capped at maxMoveSpeed either way.
            if (speed >= maxMoveSpeed)
                speed = maxMoveSpeed;
            else if (speed <= -maxMoveSpeed)
                speed = -maxMoveSpeed;

            lastDir = direction;

            posX += Time.deltaTime * speed;
        }

        //DEBUG - KEYBOARD ARROW
        if (Input.GetKey(KeyCode.LeftArrow) && Time.deltaTime > 0)
        {
                controlled.transform.localScale = new Vector3(System.Math.Abs(controlled.transform.localScale.x) * -1, controlled.transform.localScale.y, controlled.transform.localScale.z);

            // Arrow keys add a fixed moveSpeed/6 per second (about 83 with the default 500) on top
            // of any tilt movement.
            posX -= Time.deltaTime * moveSpeed / 6;
        }

        if (Input.GetKey(KeyCode.RightArrow) && Time.deltaTime > 0)
        {
                controlled.transform.localScale = new Vector3(System.Math.Abs(controlled.transform.localScale.x), controlled.transform.localScale.y, controlled.transform.localScale.z);

            posX += Time.deltaTime * moveSpeed / 6;
        }

        return posX;
    }

    /// <summary>
    /// Inside means some part of the collider overlaps -width/2 to width/2, so the view is taken as
    /// centred on x = 0. It uses the width cached by getXPosition.
    /// </summary>
    private bool GoatInside(GameObject controlled)
    {
        float goatX = controlled.collider.transform.position.x;
        bool leftGTmin = (goatX + myControlledBoundsX / 2) > -width / 2;
        bool rightLTMax = (goatX - myControlledBoundsX / 2) < width / 2;
        return leftGTmin && rightLTMax;
    }

    private float RoundToDecimal(float num) {
	    // Truncates to precision steps: 3.147 becomes 314.7, is floored to 314, then gives 3.14.
	    return Mathf.Floor(num * precision) / precision;
	}
}
