// Replacement for the sprite and GUI kit the scripts were written with (sprites, sprite managers,
// buttons, toggles, text): only the members the scripts call. Nothing is drawn; the host clicks.
using System.Collections.Generic;
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public SpriteManager manager;
	public bool managed;
	public int drawLayer;
	public Color color = new Color(1, 1, 1, 1);

	public bool Managed { get { return managed; } set { managed = value; } }

	public void SetColor(Color c) { color = c; }
}

public class SpriteAnimation
{
	public string name;
}

public class PackedSprite : SpriteRoot
{
	/// <summary>The sprite's animations by index, for PlayAnim(int).</summary>
	public string[] animations = new string[0];
	SpriteAnimation current;
	public bool paused;

	public SpriteAnimation GetCurAnim() { return current; }
	public void PlayAnim(string name) { current = new SpriteAnimation { name = name }; }
	public void PlayAnim(int index) { PlayAnim(animations[index]); }
	public void StopAnim() { current = null; }
	public void PauseAnim() { paused = true; }
	public void UnpauseAnim() { paused = false; }
}

public class SpriteManager : MonoBehaviour
{
	public readonly List<SpriteRoot> sprites = new List<SpriteRoot>();

	public void AddSprite(GameObject go) { AddSprite(go.GetComponent<SpriteRoot>()); }
	public void AddSprite(SpriteRoot sprite) { sprites.Add(sprite); }
}

public interface IUIObject { }

public delegate void ValueChangedDelegate(IUIObject obj);

/// <summary>A click calls methodToInvoke on scriptWithMethodToInvoke.</summary>
public class UIButton : SpriteRoot, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;
	public int frame;

	public void SetCurFrame(int index) { frame = index; }
}

/// <summary>A click and ToggleState move to the next state, wrapping; every change calls the delegate.</summary>
public class UIStateToggleBtn : SpriteRoot, IUIObject
{
	public int states = 2;
	int state;
	ValueChangedDelegate changed;

	public int StateNum { get { return state; } }

	public void SetValueChangedDelegate(ValueChangedDelegate del) { changed = del; }
	public void ToggleState() { SetToggleState((state + 1) % states); }

	public void SetToggleState(int s)
	{
		state = s;
		if (changed != null) changed(this);
	}
}

public class UITextField : SpriteRoot, IUIObject
{
	public string Text = "";
}

public class SpriteText : MonoBehaviour
{
	public string Text = "";
}
