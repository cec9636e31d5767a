/*
 * Holds an error code and its description; getErrorCode and getCode return the same code, and
 * ToString formats the error as "code : description".
 */
using UnityEngine;

public class SupersonicError  {
	
	private string description;
	private int code;
	
	public SupersonicError(int errCode, string errDescription) {
		code = errCode;
		description = errDescription;
	}
	
	public int getErrorCode() {
		return code;
	}
	
	public string getDescription() {
		return description; 
	}
	
	public int getCode()
	{
	    return code;
	}

    public override string ToString()
    {
        return code + " : " + description;
    }
}
