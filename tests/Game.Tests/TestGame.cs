using System.Collections.Generic;
using System.Reflection;
using DORNEMEX.GameState;
using DORNEMEX.Globals;
using DORNEMEX.Utility.MemCard;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

// What the engine and the game's start do before a test: the start itself, and the fields of an
// asset or scene object set as the engine loads them.
public static class TestGame
{
	// The start (begun anew once a quit has ended the last one) runs its frames until it is
	// inited or, without league data, stops. A game state made earlier whose start failed (its
	// save names were taken in the save system it found) is replaced by one with a save system of
	// its own; its start makes the player state.
	public static PlayerState Start()
	{
		AppManager.IsInited();
		for (int frame = 0; frame < 30 && !AppManager.IsInited(); ++frame)
			StandInPlayer.Step();
		if (!GSProxy.isInstantiated || GSProxy.playerState == null)
		{
			if (GSProxy.isInstantiated)
				Object.DestroyImmediate(Object.FindObjectOfType<GSProxy>().gameObject);
			new MemCardSystem();
			GSProxy.IsInited();
		}
		for (int frame = 0; frame < 10 && GSProxy.playerState == null; ++frame)
			StandInPlayer.Step();
		return GSProxy.playerState;
	}

	// Sets public and [SerializeField] fields of `target` from `json`.
	public static void Populate(string json, object target)
	{
		JsonConvert.PopulateObject(json, target, new JsonSerializerSettings { ContractResolver = new SerializedFields() });
	}

	class SerializedFields : DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(System.Type t)
		{
			var members = new List<MemberInfo>();
			for (var x = t; x != null && x != typeof(object); x = x.BaseType)
				foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) members.Add(f);
			return members;
		}

		protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
		{
			var p = base.CreateProperty(m, ms);
			p.Readable = p.Writable = true;
			return p;
		}
	}
}
