/*
 * Plays a clip when the pointer goes down on this object and another once mouse button 0 is next
 * released anywhere, by waiting in a coroutine.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;

public class PointerAudio : MonoBehaviour, IPointerDownHandler {

	[SerializeField] protected AudioClip pointerDownClip;
	[SerializeField] protected AudioClip pointerUpClip;
	
	private bool down;

	public void OnPointerDown(PointerEventData eventData) {
		down = true;
		if (pointerDownClip) {
			Singleton<AudioManager>.Instance.PlayClip(pointerDownClip);
		}
		StartCoroutine(this.onButtonUp());
	}

	/// <summary>
	///  This will simulate an Event Trigger on mouse up.
	/// </summary>
	private IEnumerator onButtonUp() {
		// WaitUntil rechecks the release once per frame.
		yield return new WaitUntil(() => Input.GetMouseButtonUp(0));
		if (pointerUpClip) {
			Singleton<AudioManager>.Instance.PlayClip(pointerUpClip);
		}
	}
}
