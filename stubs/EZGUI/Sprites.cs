// Stand-in for EZ GUI's sprites and labels (SpriteRoot, PackedSprite, SimpleSprite, UVAnimation, SpriteText): they keep state, draw nothing.
using UnityEngine;

public class UVAnimation
{
	public string name;
}

// Base of sprites and controls: colour, hiding and the animation state.
public class SpriteRoot : MonoBehaviour
{
	public Color color = Color.white;
	public UVAnimation[] animations = new UVAnimation[0];
	public int CurAnimIndex { get; set; }
	bool hidden, playing;

	public Color Color { get { return color; } set { color = value; } }
	public void SetColor(Color c) { color = c; }
	public void SetOffset(Vector3 o) { }

	public virtual void Hide(bool tf) { hidden = tf; }
	public bool IsHidden() { return hidden; }

	public int GetStateIndex(string stateName)
	{
		for (int i = 0; i < animations.Length; i++) if (animations[i] != null && animations[i].name == stateName) return i;
		return -1;
	}
	public UVAnimation GetCurAnim() { return CurAnimIndex >= 0 && CurAnimIndex < animations.Length ? animations[CurAnimIndex] : null; }
	public bool IsAnimating() { return playing; }
	public void SetState(int index) { CurAnimIndex = index; }
	public void PlayAnim(int index) { CurAnimIndex = index; playing = true; }
	public void PlayAnim(int index, int frame) { PlayAnim(index); }
	public void PlayAnimInReverse(int index) { PlayAnim(index); }
	// An animation the sprite does not hold is not played.
	public void PlayAnim(string animName) { int i = GetStateIndex(animName); if (i >= 0) PlayAnim(i); }
}

// `show` prints the animation it plays, where it holds named ones.
public class PackedSprite : SpriteRoot, IHostText
{
	public string HostText { get { UVAnimation a = GetCurAnim(); return a == null || IsHidden() ? null : a.name; } }
}

public class SimpleSprite : SpriteRoot
{
	public void SetTexture(Texture2D tex) { }
}

public class SpriteText : MonoBehaviour, IHostText
{
	public Color color = Color.white;
	public float characterSize = 1f;
	[SerializeField] string text = "";

	public string Text { get { return text; } set { text = value; } }
	public string DisplayString { get { return text ?? ""; } }
	public string HostText { get { return text; } }

	public void SetColor(Color c) { color = c; }
	public void SetCharacterSize(float size) { characterSize = size; }
	// One unit of characterSize per character.
	public float GetWidth(string s) { return s.Length * characterSize; }
	public int GetDisplayLineCount() { return DisplayString.Split('\n').Length; }
}
