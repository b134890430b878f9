// Stand-in for EZ GUI's scroll list and its items (UIScrollList, IUIListObject, UIListItemContainer, UIListItem): items are real children of the list.
using System.Collections.Generic;
using UnityEngine;

public interface IUIListObject : IUIObject { }

// An item of a list, holding controls; GetItem returns this type.
public class UIListItemContainer : UIButton, IUIListObject { }

// A one-button item; it derives from the container so that GetItem's result casts to it.
public class UIListItem : UIListItemContainer
{
	public bool selected { get; set; }
}

public class UIScrollList : AutoSpriteControlBase
{
	public UISlider slider;
	readonly List<UIListItemContainer> items = new List<UIListItemContainer>();

	public int Count { get { return items.Count; } }
	public float ScrollPosition { get; set; }
	public IUIObject LastClickedControl { get; private set; }
	public IUIListObject SelectedItem { get; private set; }

	public UIListItemContainer GetItem(int index) { return items[index]; }

	public IUIListObject CreateItem(GameObject prefab) { return CreateItem(prefab, items.Count); }

	// A copy of the prefab, inserted at index; a prefab without an item component gets a UIListItem.
	public IUIListObject CreateItem(GameObject prefab, int index)
	{
		return Insert((GameObject)Instantiate(prefab), index);
	}

	public void AddItem(GameObject obj) { Insert(obj, items.Count); }

	UIListItemContainer Insert(GameObject obj, int index)
	{
		UIListItemContainer[] own = obj.GetComponents<UIListItemContainer>();
		UIListItemContainer item = own.Length > 0 ? own[0] : obj.AddComponent<UIListItem>();
		items.Insert(System.Math.Clamp(index, 0, items.Count), item);
		obj.transform.parent = transform;
		return item;
	}

	public void RemoveItem(int index, bool destroy)
	{
		UIListItemContainer item = items[index];
		items.RemoveAt(index);
		if (SelectedItem == item) SelectedItem = null;
		if (destroy) Destroy(item.gameObject); else item.transform.parent = null;
	}

	public void RemoveItem(IUIListObject item, bool destroy)
	{
		int i = items.IndexOf(item as UIListItemContainer);
		if (i >= 0) RemoveItem(i, destroy);
	}

	public void ClearList(bool destroy = true)
	{
		for (int i = items.Count - 1; i >= 0; i--) RemoveItem(i, destroy);
	}

	public void ScrollListTo(float pos) { ScrollPosition = pos; }

	// A control inside item was tapped: it becomes the last clicked control and the item the selected one.
	internal void Clicked(IUIObject control, UIListItemContainer item)
	{
		LastClickedControl = control;
		if (item == null) return;
		if (SelectedItem is UIListItem old) old.selected = false;
		SelectedItem = item;
		if (item is UIListItem li) li.selected = true;
	}
}
