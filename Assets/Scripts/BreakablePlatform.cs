/*
 * Makes a platform the goat passes up through but lands on, and which breaks and falls after a
 * collision. While it is intact, Update switches the collider between trigger and solid from the
 * platform's top, the goat's feet and the goat's vertical speed. OnCollisionEnter breaks it, and
 * Update then drops it under gravity.
 */
using UnityEngine;

public class BreakablePlatform : MonoBehaviour, ICanDispose
{
    private GameObject goatGameObject;
    private Goat goat;
    private BoxCollider boxCollider;
    private bool canBreak;
    private PackedSprite sprite;

    private bool isBroken;
    private bool isTriggerHelper;

    private float goatHeight;
    private float gravity = -370.0f;
    private float ySpeed = -10;
    public AudioClip[] fx_break;

    public void Reset()
    {
        // A reset platform falls from rest, while a fresh one starts at -10.
        ySpeed = 0;
        isBroken = false;

        if (sprite != null)
        {
            sprite.StopAnim();
        }
    }

    // Use this for initialization
    void Start()
    {
        goatGameObject = GameObject.Find("Goat");
        goat = goatGameObject.GetComponent(typeof(Goat)) as Goat;
        goatHeight = goatGameObject.GetComponent<BoxCollider>().bounds.size.y;
        boxCollider = GetComponent<BoxCollider>();
        sprite = GetComponent<PackedSprite>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!isBroken)
        {
            // If the platform top is below the goat's feet, breaking is allowed; if it is more
            // than 10 units above them, breaking is off. In between, the last value holds, so the
            // state does not flicker.
            if (boxCollider.transform.position.y + boxCollider.bounds.size.y / 2 < goatGameObject.transform.position.y - goatHeight / 2)
            {
                canBreak = true;
            }
            else if (boxCollider.transform.position.y + boxCollider.bounds.size.y / 2 > goatGameObject.transform.position.y - goatHeight / 2 + 10)
            {
                canBreak = false;
            }

            // Solid only while the goat falls from above; otherwise it is a trigger the goat
            // passes through. isTriggerHelper avoids setting isTrigger every frame.
            if(goat.ySpeed<0 && canBreak)
            {
                if (isTriggerHelper)
                {
                    boxCollider.isTrigger = false;
                    isTriggerHelper = false;
                }
            }
            else if (!isTriggerHelper)
            {
                boxCollider.isTrigger = true;
                isTriggerHelper = true;
            }
        }
        else
        {
            ySpeed += gravity * Time.deltaTime;
            transform.Translate(new Vector3(0, ySpeed * Time.deltaTime, 0));
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        if (!isBroken)
        {
            // Integer Random.Range excludes the upper bound, so one of the first two clips plays.
            audio.clip = fx_break[Random.Range(0,2)];
            audio.Play();
            sprite.PlayAnim("break");
            isBroken = true;
            // Becoming a trigger lets the goat pass while the platform falls.
            boxCollider.isTrigger = true;
        }
    }

    public bool CanDispose(){
        return true;
    }
}
