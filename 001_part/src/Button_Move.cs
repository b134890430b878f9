/*
 * Sets the button's DropHandled flag again on every frame.
 */
using UnityEngine;

public class Button_Move : MonoBehaviour
{
	public UIButton		btn;
	
	void Update()
	{
		btn.DropHandled = true;
	}
}
