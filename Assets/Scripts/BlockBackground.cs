/*
 * Sums the heights of all direct child sprites into height in Start and stores the child count,
 * giving the block's total stacked height.
 */
using UnityEngine;

public class BlockBackground : MonoBehaviour
{
    [HideInInspector] public float height;
    [HideInInspector] public int childCount;

	// Use this for initialization
	void Start () {
        childCount = transform.GetChildCount();

        for (int i = 0; i < childCount; i++)
        {
            Transform child = transform.GetChild(i);
            SpriteRoot sr = child.gameObject.GetComponent(typeof(SpriteRoot)) as SpriteRoot;
            height += sr.height;
        }
	
	}
}
