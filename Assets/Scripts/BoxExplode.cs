/*
 * Throws a crate's child pieces outward with random speeds and spin, drops them under gravity, and
 * hands the crate to LevelLoader once they are off screen. Explode can run again on the same
 * crate: it switches the cached pieces back on and resets their speeds. Update moves pieces only
 * after the first Explode. It watches the piece with the highest launch speed, which stays highest
 * because all pieces share start height and gravity.
 */
using UnityEngine;

public class BoxExplode : MonoBehaviour
{
    private int size;
    private Transform[] pieces;
    private float[] ySpeed;
    private float[] xSpeed;
    private float[] rotations;

    private System.Random rnd = new System.Random();

    private float gravity = -370.0f;
    private int counter;
    public AudioClip fx_onHit;
    
    private LevelLoader levelLoader;
    private GameObject mainCamera;
    private float height;
    private float radius;
    private float gravityFactor = 1;
    private int maxYSpeedIndex;

    // Use this for initialization
    void Start()
    {
        mainCamera = GameObject.Find("Main Camera");
        Vector3 bottomLeft = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 topRight = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector3 dif = topRight - bottomLeft;
        height = dif.y;

        // Half the view height; pieces count as gone once they are 10 units beyond that below the
        // camera.
        radius = height / 2;
    }

    public void Explode(float xSpeed, float ySpeed){
        // A gravity factor of 1 applies gravity unscaled.
        Explode(xSpeed, ySpeed, 1);
    }

    public void Explode(float xSpeed, float ySpeed, float gravityFactor)
    {
        this.gravityFactor = gravityFactor;

        // The child count is read on every call, while the arrays are sized on the first call
        // only.
        size = transform.GetChildCount();

        if (levelLoader == null)
        {
            levelLoader = GameObject.Find("LevelLoader").GetComponent(typeof(LevelLoader)) as LevelLoader;
        }

        // The piece list is built once; a reused crate switches its pieces back on.
        if (pieces == null)
        {
            pieces = new Transform[size];
            this.ySpeed = new float[size];
            this.xSpeed = new float[size];
            rotations = new float[size];
        }

        for (int i = 0; i < size; i++)
        {
            if (pieces[i] == null)
            {
                // Children are found by name, Piece_01, Piece_02 and so on, counting from 1.
                pieces[i] = transform.FindChild("Piece_0" + (i+1));
            }
            else
            {
                pieces[i].gameObject.active = true;
            }
        }

        counter = 0;

        if (fx_onHit != null)
        {
            audio.clip = fx_onHit;
            audio.Play();
        }

        float maxSpeed = float.MinValue;

        for (int i = 0; i < size; i++)
        {
            pieces[i].transform.position = transform.position;
            // Launch values are ySpeed plus 0 to 100, xSpeed times 10 plus -50 to 50, and a spin
            // of -500 to 500 degrees per second. With factor 1, a piece launched at 250 is falling
            // at -120 after one second.
            float y = ySpeed + (float)rnd.NextDouble() * 100;
                if (y > maxSpeed)
                {
                    maxYSpeedIndex = i;
                    maxSpeed = y;
                }
            this.ySpeed[i] = y;
            this.xSpeed[i] = (xSpeed * 10) + ((float)rnd.NextDouble() - 0.5f) * 100;
            rotations[i] = (float)(rnd.NextDouble() * 1000 - 500);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing to move before the first Explode.
        if (pieces == null)
            return;

        counter++;

        float deltaTime = Time.deltaTime;

        for (int i = 0; i < size; i++)
        {
            Transform piece = pieces[i];
            Vector3 pos = piece.transform.position;
            ySpeed[i] += gravity * deltaTime * gravityFactor;
            // Rotating about its own position spins the piece in place.
            piece.RotateAround(pos, new Vector3(0, 0, 1), rotations[i] * deltaTime);
            piece.transform.position = new Vector3(pos.x + xSpeed[i] * deltaTime, pos.y + ySpeed[i] * deltaTime, 0);
        }

        // Waits until the highest piece is off screen and the hit sound has finished.
        if (pieces[maxYSpeedIndex].position.y < mainCamera.transform.position.y - radius - 10 && !audio.isPlaying)
        {
            for (int i = 0; i < size; i++)
            {
                pieces[i].transform.position = new Vector3(pieces[i].transform.position.x, pieces[i].transform.position.y, -100);
            }

            // The crate goes to LevelLoader and is switched off with its pieces, which Explode can
            // switch back on.
            levelLoader.Dispose(gameObject);

            gameObject.active = false;

            foreach (Transform piece in pieces)
            {
                piece.gameObject.active = false;
            }
        }
    }
}
