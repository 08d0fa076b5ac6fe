/*
 * Shield pickup: when the goat touches it while it can pick up items, the goat gets a shield. The
 * next Update then spawns a debris box at the icon, launches it, and hides and disposes the icon
 * through LevelLoader.
 */
using System;
using UnityEngine;

public class Shield_Icon : MonoBehaviour
{
    Goat goat;
    public GameObject box;
    public LevelLoader levelLoader;
    private bool doExplosion;

    private void Start ()
    {
        goat = GameObject.Find("Goat").GetComponent<Goat>();
        
        GameObject load = GameObject.Find("LevelLoader");
		if (load != null)
		{
			levelLoader = GameObject.Find("LevelLoader").GetComponent<LevelLoader>();		
		}
    }

    private void Update()
    {
        if (doExplosion)
        {
            doExplosion = false;
            // Gives the goat's facing from the sign of its horizontal scale (-1, 0 or 1); a scale
            // x of -2 gives -1.
            int goatMove = Math.Sign(goat.transform.localScale.x);

            GameObject box;
            if (levelLoader != null)
            {
                box = levelLoader.Create("Shield_IconBox");
                box.active = true;
                box.transform.position = transform.position;
                for (int i = 0; i < box.transform.GetChildCount(); i++)
                {
                    GameObject child = box.transform.GetChild(i).gameObject;
                    child.active = true;
                }
                box.GetComponent<BoxExplode>().Explode(goatMove, goat.ySpeed);
            }

            // The icon is hidden even without a LevelLoader, so the pickup disappears either way.
            this.gameObject.active = false;
            if (levelLoader != null)
                levelLoader.Dispose(gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (goat.CanPickItens)
        {
            goat.EnableShield();
            doExplosion = true;
        }
    }
}
