/*
 * Keeps three background tiles stacked above a fixed start height and reuses them without end. A
 * tile is switched on when it overlaps the screen band centred on this object, and once an active
 * tile leaves that band it is switched off and moved up past the other two. Switching a tile on
 * sets a flag that the next Update consumes to start an animation, with a running activation count
 * deciding which one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Three tiles that cycle endlessly: a tile leaving the view is moved three tile heights up, and
/// every third tile that appears plays animation 1 or 2 at random instead of 0.
/// </summary>
public class Background_04 : MonoBehaviour
{
    public GameObject background;
    private float backgroundHeight;
    private float yOffeset = 942.3416f;
    private int size = 8;
    private float x = -1200;

    private IList<GameObject> backgrounds = new List<GameObject>();
    private IList<PackedSprite> packedSprites = new List<PackedSprite>();

    private int layer;
    private int top;
    private float height;

    private SpriteManager manager;
    private int count;
    private int newCount;

    private Score score;
    /// <summary>
    /// Set when a tile is switched on and cleared after its animation is started, so the animation
    /// begins on the following Update.
    /// </summary>
    private bool[] playAnim = new bool[3];

    private System.Random rnd = new System.Random();

    // Use this for initialization
    void Start()
    {
        manager = transform.FindChild("BackgroundSpriteManager").gameObject.GetComponent(typeof(SpriteManager)) as SpriteManager;
        score = GameObject.Find("Score").GetComponent(typeof(Score)) as Score;

        Vector3 bottomLeft = Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 topRight = Camera.mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector3 dif = topRight - bottomLeft;
        height = dif.y;

        for (int i = 0; i < 3; i++)
        {
            // The tile is created at the origin only to read its sprite height; it is moved into
            // the stack on the next line, and backgroundHeight keeps the value from the last tile.
            GameObject backgroundIns = Instantiate(background, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
            backgroundHeight = backgroundIns.GetComponent<PackedSprite>().height;
            backgroundIns.transform.position = new Vector3(x, yOffeset + (backgroundHeight * i), -1);
            backgrounds.Add(backgroundIns);

            packedSprites.Add(backgroundIns.GetComponent(typeof(PackedSprite)) as PackedSprite);
            packedSprites[i].manager = manager;
            packedSprites[i].Managed = true;
            packedSprites[i].drawLayer = NextLayer();

            manager.AddSprite(packedSprites[i]);

            // Tiles start off; the first Update switches on whichever ones overlap the view.
            backgroundIns.active = false;
        }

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
        for (int i = 0; i < 3; i++)
        {
            if (playAnim[i])
            {
                // count totals activations across all three tiles, not per tile.
                count++;

                // count is incremented first, so (count - 1) % 3 == 2 is true on activations 3, 6,
                // 9 and so on.
                if (((count - 1) % 3) == 2)
                {
                    double num = rnd.NextDouble();

                    // NextDouble lies in [0, 1), so animations 1 and 2 each come up about half the
                    // time.
                    if(num < 0.5)
                        packedSprites[i].PlayAnim(1);
                    else
                        packedSprites[i].PlayAnim(2);
                }
                else
                    packedSprites[i].PlayAnim(0);

                playAnim[i] = false;
            }

            // The tile's bottom edge is at or below the top of the view band; the nested test
            // checks its top edge against the band's bottom, and both together mean overlap.
            if (backgrounds[i].transform.position.y - backgroundHeight / 2 <= transform.position.y + height / 2)
            {
                if (backgrounds[i].transform.position.y + (backgroundHeight / 2) >= transform.position.y - height / 2)
                {
                    if (!backgrounds[i].active)
                    {
                        backgrounds[i].active = true;
                        playAnim[i] = true;
                    }
                }
                else
                {
                    if (backgrounds[i].active)
                    {
                        // Moving a tile three tile heights places it directly above the other two.
                        backgrounds[i].transform.position += new Vector3(0, backgroundHeight * 3, 0);
                        backgrounds[i].active = false;
                    }
                }
            }
            else
            {
                // An active tile wholly above the view band is shifted up the same way.
                if (backgrounds[i].active)
                {
                    backgrounds[i].transform.position += new Vector3(0, backgroundHeight * 3, 0);
                    backgrounds[i].active = false;
                }
            }
        }
    }
}
