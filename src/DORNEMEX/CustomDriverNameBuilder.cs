using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.GameState;
using DORNEMEX.Types;

namespace DORNEMEX
{
    /// <summary>
    /// Puts the player's driver name on car bodies (from a name prefab with a text under it), and
    /// rewrites the names it made when the player's name changes.
    /// </summary>
    public class CustomDriverNameBuilder : MonoSingleton<CustomDriverNameBuilder>
    {
        [SerializeField] private GameObject m_name_prefab = null;

        private readonly List<GameObject> m_names = new List<GameObject>();
        private string m_name;

        /// <summary>
        /// The career driver's name once one is created, else the player's name.
        /// </summary>
        private static string current_name()
        {
            ICareerCompany company = GSProxy.gameState != null ? GSProxy.gameState.GetCareerCompany() : null;
            if (company != null)
            {
                ICareerCharacter character = company.GetCharacterCreatorControls();
                string first = character.GetCharacterFirstName();
                string last = character.GetCharacterLastName();
                if (!string.IsNullOrEmpty(first) || !string.IsNullOrEmpty(last))
                {
                    return string.Format("{0} {1}", first, last).Trim();
                }
            }
            return GSProxy.GetPlayerName(0);
        }

        private static void set_text(GameObject name_object, string text)
        {
            TMPro.TMP_Text t = name_object.GetComponentInChildren<TMPro.TMP_Text>();
            if (t != null)
            {
                t.text = text;
            }
        }

        public GameObject CreateAndPositionCustomCarName(Transform body, ChassisId chassis, ManufacturerId manufacturer)
        {
            if (m_name_prefab == null)
            {
                return null;
            }

            if (m_name == null)
            {
                m_name = current_name();
            }
            GameObject name_object = Instantiate(m_name_prefab, body, false);
            set_text(name_object, m_name);
            m_names.Add(name_object);
            return name_object;
        }

        /// <summary>
        /// Rewrites the names made so far if the player's name has changed since.
        /// </summary>
        public IEnumerator MaybeUpdateDriverName()
        {
            string name = current_name();
            if (name == m_name)
            {
                yield break;
            }

            m_name = name;
            m_names.RemoveAll(x => x == null);
            for (int i = 0; i < m_names.Count; i++)
            {
                set_text(m_names[i], m_name);
            }
        }
    }
}
