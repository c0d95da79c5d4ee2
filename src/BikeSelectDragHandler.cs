/*
 * Forwards drag and click events from a UI element to a BikeSelectionHandler; clicks step the
 * selection one slot left or right according to ActionWhenClicked.
 */
using UnityEngine;

public class BikeSelectDragHandler : MonoBehaviour
{
	public BikeSelectionHandler HandlerScript;

	public enum ClickAction
	{
		None,
		MoveLeft,
		MoveRight
	}
	public ClickAction ActionWhenClicked;
	
	void OnDrag (Vector2 Delta)
	{
		HandlerScript.DragSelection (Delta);
	}

	void OnDragStart ()
	{
		HandlerScript.OnDragStart();
	}

	void OnDragEnd ()
	{
		HandlerScript.OnDragEnd();
	}

	void OnClick ()
	{
		// None falls through with no action.
		switch (ActionWhenClicked)
		{
			case ClickAction.MoveLeft:
			{
				HandlerScript.ChangeSelection (-1);
				break;
			}
			case ClickAction.MoveRight:
			{
				HandlerScript.ChangeSelection (1);
				break;
			}
		}
	}
}
