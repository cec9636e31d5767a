/*
 * Editor-set list of mission templates, in order, for one stadium type.
 */
using UnityEngine;

public class MissionOrderer : MonoBehaviour
{
	public Serializer.MissionPoolType StadiumType;
	public MissionTemplate[] MissionOrder;
}
