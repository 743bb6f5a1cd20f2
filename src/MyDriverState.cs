/*
 * Holds the player's custom driver name, hometown, car number string and character state;
 * CreateDefault fills the text fields and leaves character_state unset.
 */
using System;
using UnityEngine;
using CharacterManager = DORNEMEX.CharacterManager;
using Newtonsoft.Json;

// DORNEMEX
using DORNEMEX;

[Serializable]
public class MyDriverState
{
	public string first_name;
	public string last_name;
	public string hometown;

	public string car_number_string;
	public CharacterManager.CharacterState character_state;

	public static MyDriverState CreateDefault()
	{
		return new MyDriverState()
		{
			 first_name = ""
			,last_name  = "Custom"
			,hometown   = ""
			,car_number_string = "123"
		};
	}
}
