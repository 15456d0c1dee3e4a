/*
 * Trigger zone that ends the current path of any Character entering its collider.
 */
namespace AirportTycoon
{
	using UnityEngine;

	public class CharacterDestroy : MonoBehaviour
	{
		void OnTriggerEnter(Collider other)
		{
			var character = other.GetComponent<Character>();

			if (character != null)
			{
				character.EndPath();
			}
		}
	}
}
