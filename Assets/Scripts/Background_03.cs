/*
 * Shows three stacked background tiles only while they overlap the vertical view around this
 * object. Once the last tile has been seen and every tile has left the view, it destroys them all.
 * Start creates the tiles inactive and registers them with the child sprite manager. Update
 * switches each tile on or off by overlap and starts tile i's animation i on the frame after it
 * turns on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Background_03 : MonoBehaviour {
    private float yOffeset;
    public GameObject background;
    private float backgroundHeight;
    private int size = 8;
    private float x = -900;

    private IList<GameObject> backgrounds = new List<GameObject>();
    private IList<PackedSprite> packedSprites = new List<PackedSprite>();

    private int layer;
    private int top;
    private float height;

    private SpriteManager manager;
    private int count;
    private int newCount;

    private Score score;
    private bool canDestroy;

    private bool[] playAnim = new bool[3];

	// Use this for initialization
    void Start()
    {
        manager = transform.FindChild("BackgroundSpriteManager").gameObject.GetComponent(typeof(SpriteManager)) as SpriteManager;
        score = GameObject.Find("Score").GetComponent(typeof(Score)) as Score;

        Vector3 bottomLeft = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 topRight = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector3 dif = topRight - bottomLeft;
        height = dif.y;

        // backgroundHeight is still zero here, so yOffeset is 0 and tile i ends up at
        // backgroundHeight * i.
        yOffeset = backgroundHeight / 2;

        for (int i = 0; i < 3; i++)
        {
            GameObject backgroundIns = Instantiate(background, new Vector3(x, yOffeset, -1), Quaternion.identity) as GameObject;
            backgroundHeight = backgroundIns.GetComponent<PackedSprite>().height;
            // The position is set after instantiating because the height is only known from the
            // new tile's sprite.
            backgroundIns.transform.position = new Vector3(x, yOffeset + (backgroundHeight * i), -1);
            backgrounds.Add(backgroundIns);

            packedSprites.Add(backgroundIns.GetComponent(typeof(PackedSprite)) as PackedSprite);
            packedSprites[i].manager = manager;
            packedSprites[i].Managed = true;
            packedSprites[i].drawLayer = NextLayer();

            manager.AddSprite(packedSprites[i]);

            backgroundIns.active = false;
        }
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
        bool allBackgroundsAreInactive = true;

        for (int i = 0; i < 3; i++)
        {
            // The animation starts on the frame after activation, for each tile marked in
            // playAnim.
            if (playAnim[i])
            {
                packedSprites[i].PlayAnim(i);
                playAnim[i] = false;
            }

            // A tile is shown when its vertical span meets the view span centred on this object. A
            // tile at 800 with height 400 covers 600 to 1000, which meets a view of height 960
            // around 500 (20 to 980).
            if (backgrounds[i].transform.position.y - backgroundHeight / 2 <= transform.position.y + height / 2)
            {
                if (backgrounds[i].transform.position.y + (backgroundHeight / 2) >= transform.position.y - height / 2)
                {
                    if (!backgrounds[i].active)
                    {
                        backgrounds[i].active = true;
                        playAnim[i] = true;

                        // Turning on the last tile arms destruction.
                        if (i == (backgrounds.Count - 1))
                        {
                            canDestroy = true;
                        }
                    }
                }
                else
                {
                    if (backgrounds[i].active)
                    {
                        backgrounds[i].active = false;
                    }
                }
            }
            else
            {
                if (backgrounds[i].active)
                {
                    backgrounds[i].active = false;
                }
            }

            // Stays true only if every tile is inactive at the end of this frame.
            allBackgroundsAreInactive = allBackgroundsAreInactive && !backgrounds[i].active;
        }

        // Tiles start inactive, so canDestroy keeps the group alive until the last tile has been
        // shown and all have then left the view.
        if (allBackgroundsAreInactive && canDestroy)
        {
            for (int i = 0; i < 3; i++)
            {
                Destroy(backgrounds[i]);
            }

            Destroy(gameObject);
        }
    }
}
