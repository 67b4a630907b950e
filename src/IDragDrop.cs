/*
 * Lets an object react when another object is dragged and dropped onto it.
 */
using UnityEngine;

public interface IDragDrop
{
	void DragDrop(GameObject draggingObject);
}
