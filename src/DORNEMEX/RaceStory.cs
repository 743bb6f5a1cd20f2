/*
 * Wraps one race story definition and, when applied at its category's apply time, picks a target
 * car for the effect and adjusts that car through the physics layer. A car index of -1 means no
 * target yet, and IsActive reports whether one was found. The title and description returned
 * through the interface get the target driver's name substituted in.
 */
using System;
using UnityEngine;

using DORNEMEX;
using DORNEMEX.GameState;

namespace DORNEMEX
{
public class RaceStory : IRaceStory
{
    IRaceStoryDefinition    m_def;
    int                     m_car_idx; 

    /// <summary>
    /// Replaces every [NAME] token with the driver name of the car at index car in the global car
    /// list; other text passes through unchanged.
    /// </summary>
    static string replace_fields(int car, string text)
    {
        IPersona persona = CarList.GetGlobal()[car].persona; 
        text = text.Replace("[NAME]", persona.driverName);
        return text;
    }

    private void set_target()
    {
        // Pole position targets the car that qualified first, rival and friend effects look for
        // such a car, and every other effect takes a random fresh non-player car; a negative
        // result leaves the story inactive.
        switch (m_def.GetEffect())
        {
            case RaceStoryEffect.POLE_POSITION:     m_car_idx = RaceStoryUtil.FindCarByQualifyPos(1); break;
            case RaceStoryEffect.RIVAL:             m_car_idx = RaceStoryUtil.FindAngryCar(); break;
            case RaceStoryEffect.FRIEND:            m_car_idx = RaceStoryUtil.FindFriendCar(); break;
            default:                                m_car_idx = RaceStoryUtil.GetRandomFreshNonplayerCar(); break;
        }

        if (m_car_idx >= 0)
        {
            PersonaId persona_id             = CarList.GetGlobal()[m_car_idx].passport.persona_id;
            IPersona  persona                = GSProxy.gameState.GetGameDataProvider().personaList.GetById(persona_id);
        }
    } 

    private void apply()
    {
        set_target();
        if (m_car_idx >=0 )
        {
            switch(m_def.GetEffect())
            {
                case RaceStoryEffect.NONE: break;
                case RaceStoryEffect.POLE_POSITION: break;
                case RaceStoryEffect.RIVAL: break;
                case RaceStoryEffect.FRIEND: break; 

                case RaceStoryEffect.FAST_CAR:    
                case RaceStoryEffect.SLOW_CAR:    
                    // Rounds the parameter to whole skill positions, e.g. 2.6 becomes 3; fast and
                    // slow stories share this call and differ only by their parameter.
                    int skill_adj = Mathf.RoundToInt( m_def.GetParam());
                    PhysDLL.AIAdjustSkillPosition(m_car_idx, skill_adj); 
                    break;

                case RaceStoryEffect.START_AT_BACK:
                    PhysDLL.QMDisallowQualifyTime(m_car_idx); 
                    break; 
            }
        }
    }

    public RaceStory(IRaceStoryDefinition def)
    {
        m_def = def;
        m_car_idx = -1; 
    }

    public IRaceStoryDefinition GetDef()
    {
        return m_def; 
    }

    public void Apply(RaceStoryApplyTime t)
    {
        if (m_def.GetCategory().GetApplyTime() == t)
        {
            apply();
        }
    }

    public bool IsActive()
    {
        return m_car_idx >= 0; 
    }

    int IRaceStory.GetTargetCar()
    { 
        return m_car_idx; 
    }

    string IRaceStory.GetCategory()
    {
        return m_def.GetCategory().GetName(); 
    }

    string IRaceStory.GetTitle()      
    { 
        return replace_fields(m_car_idx, m_def.GetTitle()); 
    }

    string IRaceStory.GetEffectText() 
    { 
        return replace_fields(m_car_idx, m_def.GetDesc()); 
    }

    RaceStoryEffect IRaceStory.GetEffect()  
    { 
        return m_def.GetEffect(); 
    }

}
}
