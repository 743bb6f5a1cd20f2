using UnityEngine;

using DORNEMEX;
using DORNEMEX.Input;
using DORNEMEX.Types;

// This class encapsulates the math for computing rumble (vibration) settings.
public class DORNEMEXRumbleController:MonoLazySingleton<DORNEMEXRumbleController>,IPauseListener
{
	const float DRAFT_K=0.275f;
	const float MIN_DRAFT_V=44.7f;
	const float MAX_DRAFT_V=90f;
	bool m_is_paused;
	class controller_info
	{
		public float r1;
		public float r2;
		public IPlayerControls pc;
		public void Set(float r1,float r2)
		{
			// Several SetRumble calls in one frame are merged here and sent once in Update.
			this.r1=DORNEMEXMath.AbsMax(this.r1,r1);
			this.r2=DORNEMEXMath.AbsMax(this.r2,r2);
		}
		public void Clear()
		{
			r1=r2=0;
		}
		public void Flush()
		{
			pc.SetRumble(r1,r2);
			Clear();
		}
	}
	controller_info[] m_controller;
	void clear_rumble()
	{
		if(m_controller==null)
		{
			return;
		}
		for(int i=0;i<m_controller.Length;++i)
		{
			// Clear then Flush sends zeros to the controller immediately.
			m_controller[i].Clear();
			m_controller[i].Flush();
		}
	}
	static float snap_to_zero(float f)
	{
		const float THRESH=0.000175f;
		// Negative values also become 0, which is why impact is made absolute first.
		if(f<THRESH)
		{
			return 0f;
		}
		return f;
	}
	static float calc_r1(float berm,float impact,float skid,float offroad)
	{
		//Effects compound, no exclusive-or option.
		float r1=0f;
		r1+=Mathf.Clamp(impact*0.4f,0,0.8f);
		r1+=Mathf.Clamp(offroad*0.5f+berm,0,0.2f);
		// Range is 0 to 0.5. Impact 1 and offroad 0.2 give (0.4+0.1)*0.5 = 0.25.
		r1*=0.5f;
		//Snap small values to zero.
		if(r1<0.05f)
		{
			r1=0;
		}
		return r1;
	}
	static float calc_r2(float aero,float skid)
	{
		//Effects compound, no exclusive-or option.
		float r2=0f;
		r2+=Mathf.Clamp(aero,0f,0.25f);
		r2+=Mathf.Clamp(skid,0,0.25f);
		// Range is 0 to 0.4.
		r2*=0.8f;
		if(r2<0.05f)
		{
			r2=0;
		}
		return r2;
	}
	public void SetRumble(int controller_idx,float berm,float impact,float skid,float offroad,float draft_gauge,float car_speed)
	{
		if(m_is_paused)
		{
			return;
		}
		// This setting does not cover draft rumble, which has its own check in
		// get_controller_aero.
		if(DORNEMEX.GameState.GSProxy.playerState.GetPerPlayerSettingsData(controller_idx).rumbleEnabled==0)
		{
			//Zero effects to bypass logic
			berm=impact=skid=offroad=0f;
		}
		float controller_aero=get_controller_aero(controller_idx,draft_gauge,car_speed);
		//Compute the magnitude here.  Other code can come along and add its values on the exact same frame.
		impact=Mathf.Abs(impact);
		//Snap back to zero
		berm=snap_to_zero(berm);
		impact=snap_to_zero(impact);
		skid=snap_to_zero(skid);
		offroad=snap_to_zero(offroad);
		float r1=calc_r1(berm,impact,skid,offroad);
		float r2=calc_r2(controller_aero,skid);
		// m_controller is null until Start finds the pause controller, and controller_idx must be
		// below its length.
		m_controller[controller_idx].Set(r1,r2);
	}
    System.Collections.IEnumerator Start()
    {
    	//Wait until the pause controller exists
		DORNEMEXPauseController pc=null;
    	do
    	{
			yield return null;
			pc=DORNEMEXPauseController.TryGlobal();
    	}
    	while(pc==null);
		//Hook up pause
		pc.Register(this);
		// At least one slot, even with no players.
		int n=DORNEMEXMath.iMax(1,CarList.GetGlobal().CountPlayers());
		m_controller=new controller_info[n];
		for(int i=0;i<m_controller.Length;++i)
		{
			m_controller[i]=new controller_info();
			//Cache the controls for flushing later
			m_controller[i].pc=InputSys.Global().GetPlayerControls(i);
		}
    }
    void Update()
    {
		if(m_controller==null)
		{
			return;
		}
		//Flush accumulated values, then clear
		for(int i=0;i<m_controller.Length;++i)
		{
			m_controller[i].Flush();
			m_controller[i].Clear();
		}
    }
    void OnDisable()
    {
		clear_rumble();
    }
    public static float GetAero(float draft,float car_speed)
    {
		float base_d=draft*DRAFT_K;
		//Suppress the effect at low speeds.
		float suppress_v=Mathf.Clamp01((car_speed-MIN_DRAFT_V)/(MAX_DRAFT_V-MIN_DRAFT_V));
		return base_d*suppress_v;
    }
	static float get_controller_aero(int controller_idx,float draft_gauge,float speed)
	{
		if(DORNEMEX.GameState.GSProxy.playerState.GetPerPlayerSettingsData(controller_idx).draftRumbleEnabled==0)
		{
			return 0;
		}
		return GetAero(draft_gauge,speed)*0.3f;
	}
	void IPauseListener.NotifyPauseStatus(bool is_paused)
	{
		m_is_paused=is_paused;
		if(is_paused)
		{
			// Zero the controllers now rather than on the next Update.
			clear_rumble();
		}
	}//Clear effects immediately
}
