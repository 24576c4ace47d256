// Part of the Unity engine stand-in: base of the game's scripts; messages (Awake, Update, ...) are found by reflection.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
	}
}
