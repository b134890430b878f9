// Stand-in for EZ GUI's panel and manager (UIPanel, UIManager): BringIn shows the panel's object and all below it, Dismiss hides them.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Panels change at once; there is no transition.
	public bool IsTransitioning { get { return false; } }

	public void BringIn() { gameObject.SetActiveRecursively(true); }
	public void Dismiss() { gameObject.SetActiveRecursively(false); }
}

public class UIManager : MonoBehaviour
{
	public int TouchNum;

	public static UIManager instance { get { return (UIManager)FindObjectOfType(typeof(UIManager)); } }
}
