using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Asset that configures wall chunking (to prevent long walls from being ugly when they cave in)
/// </summary>
[CreateAssetMenu(fileName = "TrackWallChunkerAsset.asset", menuName = "DORNEMEX/TrackExtruder/TrackWallChunkerAsset")]
public class TrackWallChunkerAsset : ScriptableObject
{

    // ----------------------------------------------------------------------
    // Serialized data
    // ----------------------------------------------------------------------

    public GameObject profile_model;

    public bool inside_wall;




    [System.Serializable]
    public class Section
    {
        [SerializeField] public float start_nlon;
        [SerializeField] public bool make_chunk;
        [SerializeField] public List<string> disabled;

        /// <summary>
        /// A new section starts with an empty, non-null disabled list and make_chunk false.
        /// </summary>
        public Section(float lon)
        {
            start_nlon = lon;
            disabled = new List<string>();
        }
    }


    public List<Section> list;

    // editor convenience to avoid too much shifting around
    public int cur_edit_idx;


    public bool can_edit_core_properties;
    public bool can_edit_sections;



    // ----------------------------------------------------------------------
    // Utility functions
    // ----------------------------------------------------------------------

    /// <summary>
    /// Map inner wall bool to an FBX category string (InnerWall/OuterWall)
    /// </summary>
    public static string FBXCategoryNameForWallType(bool inner_wall)
    {
        string cat;
        if (inner_wall)
            cat = "InnerWall";
        else
            cat = "OuterWall";
        return (cat);
    }

    /// <summary>
    /// Get the cat name corresponding to us.
    /// See: FBXCategoryNameForWallType
    /// </summary>
    public string FBXCategoryName()
    {
        return (FBXCategoryNameForWallType(inside_wall));
    }

    /// <summary>
    /// Make sure the section list exists, has default sections and a valid edit index.
    /// </summary>
    public void BlessForInspection()
    {
        // The null check must come first so the Count check below cannot throw.
        if (list == null)
            list = new List<Section>();

        // An empty list is seeded with two sections, at start_nlon 0.1 and 0.6.
        if (list.Count == 0)
        {
            list.Add(new Section(0.1f));
            list.Add(new Section(0.6f));
        }

        // This runs after seeding, so Count is at least 2 here and index 0 always exists.
        if (cur_edit_idx < 0 || cur_edit_idx >= list.Count)
            cur_edit_idx = 0;
    }

}
