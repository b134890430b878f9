// Stand-in for EZ GUI's controls (IUIObject, EZValueChangedDelegate, UIButton, UIBtnChangePanel, UIRadioBtn, UIStateToggleBtn, UITextField, UISlider, UIProgressBar).
using UnityEngine;

public interface IUIObject
{
	Transform transform { get; }
	GameObject gameObject { get; }
}

public delegate void EZValueChangedDelegate(IUIObject obj);

// Base of the controls: text, enabled flag, value-changed delegates and the method to invoke.
public class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke;
	[SerializeField] bool enabledFlag = true;
	[SerializeField] string text = "";
	EZValueChangedDelegate changeDelegate;

	public virtual bool controlIsEnabled { get { return enabledFlag; } set { enabledFlag = value; } }
	public virtual string Text { get { return text; } set { text = value; } }
	public string HostText { get { return IsHidden() ? null : text; } }

	public void SetValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate = del; }
	public void AddValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate += del; }
	public void RemoveValueChangedDelegate(EZValueChangedDelegate del) { changeDelegate -= del; }

	// The delegates, then the method to invoke (by name, as SendMessage does).
	internal void Changed()
	{
		if (changeDelegate != null) changeDelegate(this);
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke)) scriptWithMethodToInvoke.SendMessage(methodToInvoke);
	}

	// A tap: the control's own state change, then its delegates; inside a scroll list the list learns
	// the clicked control and item first and runs its own delegates after.
	public void HostPress()
	{
		if (!controlIsEnabled) return;
		Tapped();
		UIListItemContainer item = null;
		UIScrollList list = null;
		for (Transform t = transform; t.parent != null && list == null; t = t.parent) {
			UIScrollList[] lists = t.parent.GetComponents<UIScrollList>();
			if (lists.Length == 0) continue;
			list = lists[0];
			UIListItemContainer[] items = t.GetComponents<UIListItemContainer>();
			if (items.Length > 0) item = items[0];
		}
		if (list != null) list.Clicked(this, item);
		Changed();
		if (list != null) list.Changed();
	}

	protected virtual void Tapped() { }
}

public class UIButton : AutoSpriteControlBase, IHostText, IHostPress
{
	public enum CONTROL_STATE { NORMAL, OVER, ACTIVE, DISABLED }

	public bool DropHandled;
	[SerializeField] CONTROL_STATE state;
	int tapped;
	// a tap holds the button down (ACTIVE) for the frame of the tap
	public CONTROL_STATE controlState
	{
		get { return state == CONTROL_STATE.ACTIVE && tapped != 0 && Time.frameCount > tapped ? CONTROL_STATE.NORMAL : state; }
		private set { state = value; tapped = 0; }
	}
	protected override void Tapped() { controlState = CONTROL_STATE.ACTIVE; tapped = Time.frameCount; }

	public override bool controlIsEnabled
	{
		get { return base.controlIsEnabled; }
		set { base.controlIsEnabled = value; controlState = value ? CONTROL_STATE.NORMAL : CONTROL_STATE.DISABLED; }
	}

	public void SetControlState(CONTROL_STATE s) { controlState = s; }
}

public class UIBtnChangePanel : UIButton { }

public class UIRadioBtn : AutoSpriteControlBase, IHostText, IHostPress
{
	[field: SerializeField] public bool Value { get; set; }

	protected override void Tapped() { Value = true; }
}

// Two states, 0 "OFF" and 1 "ON"; a tap moves to the next.
public class UIStateToggleBtn : AutoSpriteControlBase, IHostText, IHostPress
{
	static readonly string[] states = { "OFF", "ON" };

	[field: SerializeField] public int StateNum { get; private set; }
	public string StateName { get { return states[StateNum]; } }

	public void SetToggleState(int s) { if (s >= 0 && s < states.Length) StateNum = s; }
	public void SetToggleState(string s) { SetToggleState(System.Array.IndexOf(states, s)); }

	protected override void Tapped() { StateNum = (StateNum + 1) % states.Length; }
	public new string HostText { get { return IsHidden() ? null : Text != "" ? Text : StateName; } }
}

public class UITextField : AutoSpriteControlBase, IHostText, IHostType
{
	public SpriteText spriteText;

	public override string Text { get { return base.Text; } set { base.Text = value; if (spriteText != null) spriteText.Text = value; } }
	public string text { get { return Text; } set { Text = value; } }

	// Typing commits the text: it is set, then the delegates and the method to invoke run.
	public void HostType(string s)
	{
		if (!controlIsEnabled) return;
		Text = s;
		Changed();
	}
}

// `show` prints a slider's position and a toggle's state where it has no text.
public class UISlider : AutoSpriteControlBase, IHostText
{
	[field: SerializeField] public float Value { get; set; }
	public new string HostText { get { return IsHidden() ? null : Value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture); } }
}

public class UIProgressBar : AutoSpriteControlBase
{
	[field: SerializeField] public float Value { get; set; }
}
