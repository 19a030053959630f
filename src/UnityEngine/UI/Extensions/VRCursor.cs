using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// Moves with the mouse and forwards enter, exit and click to VRInputModule through trigger
	/// colliders, so the cursor needs a collider and the UI targets need trigger colliders.
	/// </summary>
	[AddComponentMenu("UI/Extensions/VR Cursor")]
	public class VRCursor : MonoBehaviour
	{
		public float xSens, ySens;						//Sensitivity
		private Collider currentCollider;				//UI Collider

		private void Update()
		{
			//Movement
			var newPos = new Vector3();
			// Screen pixels scaled by sensitivity become the world position. z is kept so the
			// cursor stays in its plane.
			newPos.x = Input.mousePosition.x * xSens;
			newPos.y = Input.mousePosition.y * ySens - 1;
			newPos.z = transform.position.z;
			transform.position = newPos;
			VRInputModule.cursorPosition = transform.position;

			//UI event
			if (Input.GetMouseButtonDown(0) && currentCollider) {
				// A click only submits while the cursor overlaps a UI collider.
				VRInputModule.PointerSubmit(currentCollider.gameObject);
			}
		}

		//If cursor finds a Rect transform collider
		private void OnTriggerEnter (Collider other)
		{
			VRInputModule.PointerEnter(other.gameObject);
			currentCollider = other;
		}

		//If cursor stops finding an Rect transform collider
		private void OnTriggerExit (Collider other)
		{
			VRInputModule.PointerExit(other.gameObject);
			if (currentCollider == other)
				currentCollider = null;
		}
	}
}
