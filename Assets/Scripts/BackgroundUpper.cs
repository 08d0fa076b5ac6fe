/*
 * Builds a column of background tiles one at a time above a fixed start height, then recycles them
 * upward as the view climbs, choosing each recycled tile's animation from the score. Start places
 * one tile, and each Update compares the top tile's upper edge with the top of the screen band
 * measured from this object's position. Growth and recycling share the top index and the
 * alternating layer counter. Once NextAnim signals the end, newCount counts down the remaining
 * tiles before everything is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Same recycling column as Background, but it starts with one tile and grows to eight before
/// recycling, with thresholds of 15000 and 20000.
/// </summary>
public class BackgroundUpper : MonoBehaviour
{
    public GameObject background;
    private float backgroundHeight;
    /// <summary>
    /// Used only in Start; Update declares a local of the same name that shadows it.
    /// </summary>
    private float yOffeset = 10316.39f;
    private int size = 8;
    private float x = -600;

    private IList<GameObject> backgrounds = new List<GameObject>();
    private IList<PackedSprite> packedSprites = new List<PackedSprite>();

    private int layer;
    private int top;
    private float height;

    private SpriteManager manager;
    /// <summary>
    /// Number of tiles created so far; it starts at 1 after Start and caps growth at size.
    /// </summary>
    private int count;
    /// <summary>
    /// Counts triggers after NextAnim has returned -1; each adds one tile height minus one to the
    /// threshold, and reaching size ends the column.
    /// </summary>
    private int newCount;

    private Score score;
    private int currentAnim;

    // Use this for initialization
    void Start()
    {
        manager = transform.FindChild("BackgroundSpriteManager").gameObject.GetComponent(typeof(SpriteManager)) as SpriteManager;
        score = GameObject.Find("Score").GetComponent(typeof(Score)) as Score;

        Vector3 bottomLeft = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 topRight = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector3 dif = topRight - bottomLeft;
        height = dif.y;

        //Instanciate first background
        GameObject backgroundIns = Instantiate(background, new Vector3(x, yOffeset, -1), Quaternion.identity) as GameObject;
        backgroundHeight = backgroundIns.GetComponent<PackedSprite>().height;
        // The first tile is placed a full tile height above yOffeset once its height is known.
        backgroundIns.transform.position = new Vector3(x, yOffeset + backgroundHeight, -1);
        backgrounds.Add(backgroundIns);

        packedSprites.Add(backgroundIns.GetComponent(typeof(PackedSprite)) as PackedSprite);
        packedSprites[0].manager = manager;
        packedSprites[0].Managed = true;
        packedSprites[0].drawLayer = NextLayer();

        manager.AddSprite(packedSprites[0]);
        count++;
        top = 0;
    }

    int NextLayer()
    {
        int t = layer;
        layer = (layer + 1) % 2;
        return t;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 pos = transform.position;
        GameObject current = backgrounds[top];
        float yOffeset;
        int newAnim;

        // With a tile height of 100 and newCount at 0, a top tile at y = 500 triggers once pos.y +
        // height exceeds 550.
        if (current.transform.position.y + (newCount * (backgroundHeight - 1)) + backgroundHeight / 2 < pos.y + height)
        {
            // Until eight tiles exist, each trigger adds a new tile on top instead of recycling
            // one, and the new tile becomes the top.
            if (count < size)
            {
                yOffeset = current.transform.position.y;
                current = Instantiate(background, new Vector3(x, yOffeset + (backgroundHeight - 1), -1), Quaternion.identity) as GameObject;

                backgrounds.Add(current);
                packedSprites.Add(current.GetComponent(typeof(PackedSprite)) as PackedSprite);
                // The list held count sprites before the Add, so index count is the one just
                // added.
                packedSprites[count].manager = manager;
                packedSprites[count].Managed = true;
                packedSprites[count].drawLayer = NextLayer();
                manager.AddSprite(packedSprites[count]);

                top = count;
                count++;
            }
            else
            {
                yOffeset = current.transform.position.y;
                // After growth, top is the newest tile, so the next index wraps to the lowest
                // tile, which is then placed just above the old top.
                top = (top + 1) % size;

                newAnim = NextAnim();

                if (newAnim == -1)
                {
                    //Finish background destroy.
                    newCount++;

                    if (newCount == size)
                    {
                        foreach (GameObject go in backgrounds)
                        {
                            Destroy(go);
                        }

                        Destroy(gameObject);
                    }
                }
                else
                {
                    backgrounds[top].transform.position = new Vector3(x, yOffeset + (backgroundHeight - 1), 0);
                    packedSprites[top].drawLayer = NextLayer();
                    packedSprites[top].PlayAnim(newAnim);
                }
            }
        }
    }

    /// <summary>
    /// Each threshold step is returned once; for example, with the score already at 20000 or more,
    /// the calls return 1, then 3, then -1 from then on.
    /// </summary>
    private int NextAnim()
    {
        if (score.MyScore < 15000)
        {
            currentAnim = 0;
            return 0;
        }

        if (currentAnim < 1)
        {
            currentAnim = 1;
            return 1;
        }

        if (score.MyScore < 20000)
        {
            currentAnim = 2;
            return 2;
        }

        if (currentAnim < 3)
        {
            currentAnim = 3;
            return 3;
        }

        currentAnim = 4;
        return -1;
    }
}
