/*
 * Holds a placement name with its reward name and amount, all set only by the constructor and
 * exposed through getters; ToString joins them as "placement : reward : amount".
 */
using UnityEngine;

public class SupersonicPlacement  {
	
	private string rewardName;
	private int rewardAmount;
	private string placementName;
	
	public SupersonicPlacement(string pName,string rName, int rAmount) {
		placementName = pName;
		rewardName = rName;
		rewardAmount = rAmount;
	}
	
	public string getRewardName() {
		return rewardName;
	}
	
	public int getRewardAmount() {
		return rewardAmount;
	}
	
	public string getPlacementName() {
		return placementName;
	}

    public override string ToString()
    {
        return placementName + " : " + rewardName + " : " + rewardAmount;
    }
}
