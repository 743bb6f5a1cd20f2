/*
 * Builds a ticker of car numbers and driver names on enable and puts the same string into two text
 * objects. Each frame it scrolls this object left, wrapping back by one text width.
 */
using TMPro;
using UnityEngine;

public class VSScrollingDriversList : MonoBehaviour
{
    TextMeshProUGUI m_racers_names_text;
    TextMeshProUGUI m_racers_names_dupe_text;
    float m_starting_pos_x;
    
    void Awake()
    {
        m_racers_names_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "RacersNamesText");
        m_racers_names_dupe_text = VSUtil.FindChildComponent<TextMeshProUGUI>(gameObject, "RacersNamesTextDupe");
    }

    void OnEnable()
    {
        var cars = CarList.GetGlobal();
        string names = "";
        int count = cars.GetRacingCarCount();
        for (int i = 0; i < count; ++i)
        {
            var persona = cars[i].persona;
            // Each entry gets eight spaces before the number and two before the name.
            names += "        " + persona.carNumberString + "  " + persona.driverName;
        }
        m_racers_names_text.text = names;
        m_racers_names_dupe_text.text = names;

        // The position at enable is the origin for wrapping.
        m_starting_pos_x = transform.localPosition.x;
    }

    void Update()
    {
        var local_pos = transform.localPosition;
        var width = m_racers_names_text.rectTransform.sizeDelta.x;
        // Moves 50 units per second. With start x 0 and width 800, passing -800 jumps right by
        // 800, so the scroll repeats instead of drifting off.
        local_pos.x -= Time.deltaTime * 50;
        if (local_pos.x < -width + m_starting_pos_x)
        {
            local_pos.x+= width;
        }
        transform.localPosition = local_pos;
    }
 }
