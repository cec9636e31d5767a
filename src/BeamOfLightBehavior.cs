/*
 * On start, attaches itself to the body of the first car whose GetPlayer returns 1, at that body's
 * position.
 */
using UnityEngine;

public class BeamOfLightBehavior : MonoBehaviour
{
	void Start()
	{
		CarBehavior[] behaviours = FindObjectsOfType<CarBehavior>();
		
		foreach (CarBehavior behavior in behaviours)
		{
			if (behavior.GetPlayer() == 1)
			{
				transform.parent = behavior.Body.transform;
				transform.position = behavior.Body.transform.position;
				
				break;
			}
		}
	}
	
	void Update()
	{
	}
}
