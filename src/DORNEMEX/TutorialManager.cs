/*
 * Tracks which tutorials have been shown, with the list held in a Data object that is saved and
 * restored as a whole.
 */
using System.Collections.Generic;

namespace DORNEMEX
{
public class TutorialManager
{
    private class Data
    {
        public List<TutorialType> shownTutorials = new List<TutorialType>();
    }

    private Data m_data = new Data();

    public bool ShouldShowTutorial(TutorialType tutorial_type)
    {
        return !m_data.shownTutorials.Contains(tutorial_type);
    }
    
    public void NotifyTutorialShown(TutorialType tutorial_type)
    {
        m_data.shownTutorials.Add(tutorial_type);
    }

    public object GetSaveData()
    {
        return m_data;
    }

    public bool NotifyLoad(object data)
    {
        // A non-Data object sets m_data to null and returns false.
        m_data = data as Data;
        return m_data != null;
    }
}
}
