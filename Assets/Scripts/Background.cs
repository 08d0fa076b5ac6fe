/*
 * Keeps a column of background tiles ahead of this object as it rises, recycling the lowest tile
 * to the top and choosing its animation from the score. Start stacks eight tiles with alternating
 * draw layers and registers them with the child sprite manager. Update moves one tile per trigger.
 * Once NextAnim returns -1, Update counts those results instead and finally destroys every tile
 * and this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Background : MonoBehaviour {
    public GameObject background;
    private float backgroundHeight;
    private int size = 8;
    private float x = -300;

    private IList<GameObject> backgrounds = new List<GameObject>();
    private IList<PackedSprite> packedSprites = new List<PackedSprite>();

    private int layer;
    private int top;
    private float height;

    private SpriteManager manager;
    private Score score;
    private int count;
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

        float yOffeset = -800f;

        for (int i = 0; i < size; i++)
        {
            // backgroundHeight is still zero on the first pass, so tile 0 sits at -800 and the
            // height is read from it. With a height of 400 the rest go to -400, 0, 400 and so on.
            GameObject backgroundIns = Instantiate(background, new Vector3(x, yOffeset + (backgroundHeight * i), -1), Quaternion.identity) as GameObject;
            if (i == 0)
                backgroundHeight = backgroundIns.GetComponent<PackedSprite>().height;
            backgrounds.Add(backgroundIns);

            packedSprites.Add(backgroundIns.GetComponent(typeof(PackedSprite)) as PackedSprite);
            packedSprites[i].manager = manager;
            packedSprites[i].Managed = true;
            packedSprites[i].drawLayer = NextLayer();

            manager.AddSprite(packedSprites[i]);
        }

        top = size - 1;
    }

    int NextLayer()
    {
        int t = layer;
        // Toggles between layers 0 and 1, so neighbouring tiles alternate draw order.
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

        // Fires when the top tile's upper edge, raised by count*(backgroundHeight-1), is below
        // this object's y plus one view height.
        if (current.transform.position.y + (count * (backgroundHeight - 1)) + backgroundHeight / 2 < pos.y + height)
        {
            yOffeset = current.transform.position.y;
            // The next index in the ring is the lowest tile; it is moved above the current top
            // with a one-unit overlap.
            top = (top + 1) % size;

            newAnim = NextAnim();
            
            if (newAnim == -1)
            {
                //Finish background destroy.
                count++;

                // After NextAnim has returned -1 eight times, all tiles and this object are
                // destroyed.
                if (count == size)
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

    /// <summary>
    /// Gives animation 0 below 5000 points, 1 once at 5000, 2 until 10000, then 3 once; every later
    /// call returns -1. At score 6000 after anim 0 it returns 1, and the next call returns 2.
    /// </summary>
    private int NextAnim()
    {
        if (score.MyScore < 5000)
        {
            currentAnim = 0;
            return 0;
        }

        if (currentAnim < 1)
        {
            currentAnim = 1;
            return 1;
        }

        if (score.MyScore < 10000)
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
