/*
 * Lists human network drivers with their car-number sprites, plus an icon per row showing who is
 * talking in chat. It only runs where is_enabled allows it: under the IsPS4 policy or in test
 * mode. Otherwise Awake hides the prototype row and leaves m_activity null, and Start and Update
 * take that as the signal to do nothing. Awake clones rows from the prototype into columns, and
 * Update polls chat activity each frame and passes it to every row. FAKE_TEST adds rows for all
 * cars, random activity and long names.
 */
using DORNEMEX;
using System.Collections.Generic;
using UnityEngine;

public class VSMultiplayerUserList : MonoBehaviour
{
    private CryptoDLL.ChatActivity m_activity;

    const bool FAKE_TEST = false;
    static bool is_testing()
    {
        return FAKE_TEST;
    }

    static bool is_enabled()
    {
        if (is_testing())
        {
            return true;
        }

        return DORNEMEX.Policy.IsPS4();
    }
    static bool should_add_all_cars()
    {
        return is_testing();
    }

    static bool should_make_fake_activity()
    {
        return is_testing();
    }

    List<VSMultiplayerUserListRow> m_rows;

    [SerializeField]
    GameObject m_controller_art;

    [SerializeField]
    GameObject m_background_darkener;

    [SerializeField]
    VSMultiplayerUserListRow m_prototype_row;

	[SerializeField]
	Transform[] m_columns;

    [SerializeField]
    int m_max_rows_per_column;

    static Sprite get_sprite(CarEntry e)
    {
        return CarAppearanceManager.GetCarAppearance(e.passport.appearance_id).car_number_sprite;
    }

    void update_chat_activity()
    {
        // When chat activity can't be read, every entry is cleared so no row shows as talking.
        if (!CryptoDLL.GetChatActivity(m_activity))
        {
            for (int i = 0; i < m_activity.activity.Length; i++)
            {
                m_activity.activity[i] = 0;
            }
        }

        if (should_make_fake_activity())
        {
            for (int i = 0; i < m_activity.activity.Length; i++)
            {
                m_activity.activity[i] = (byte)(Random.value > 0.5f ? 1 : 0);
            }
        }


        for (int i = 0; i < m_rows.Count; i++)
        {
            m_rows[i].UpdateActivity(m_activity);
        }
    }

    VSMultiplayerUserListRow add_new_row()
    {
        // Rows fill each column up to m_max_rows_per_column and then overflow into the last one.
        // With 8 per column and 3 columns, rows 0-7 go to column 0, rows 8-15 to column 1 and all
        // later rows to column 2.
        int column = m_rows.Count / m_max_rows_per_column;
        column = DORNEMEXMath.iMin(m_columns.Length - 1, column);
        // Clones are made in Awake while the prototype is still active, so they start active;
        // Start later hides only the prototype.
        VSMultiplayerUserListRow r = GameObject.Instantiate(m_prototype_row, m_columns[column]);

        m_rows.Add(r);
        return r;
    }

    static string maybe_replace_with_long_name(string s, int idx)
    {
        if (!is_testing())
        {
            return s;
        }
        // In test mode only odd indices get the long placeholder name.
        if ((idx & 1) == 0)
        {
            return s;
        }

        return "WWWWWWWWWWWWWWWW";
    }

    void init_rows()
    {
        CarList cl = CarList.GetGlobal();
        for (int i = 0; i < cl.GetRacingCarCount(); i++)
        {
            if (cl[i].IsNetCar())
            {
                NetCarEntry net_car = (NetCarEntry)cl[i];
                // Network AI cars are skipped, and each human gets a row keyed by its multiplayer
                // index.
                if (!net_car.is_human)
                {
                    continue;
                }
                add_new_row().Init((byte)net_car.mp_idx, net_car.driver_name, get_sprite(cl[i]));
            }
            else
            {
                if (should_add_all_cars())
                {
                    // Local cars only get rows in test mode, with an index derived from the car's
                    // position.
                    add_new_row().Init((byte)(i * 13), maybe_replace_with_long_name(cl[i].driver_name, i), get_sprite(cl[i]));
                }
            }
        }
    }

    void Awake()
    {
        if (!is_enabled())
        {
            m_prototype_row.gameObject.SetActive(false);
            return;
        }

        if (m_controller_art != null)
        {
            m_controller_art.SetActive(false);
        }

        m_activity = new CryptoDLL.ChatActivity();
        m_rows = new List<VSMultiplayerUserListRow>(40);
        // Keeping at least one row per column keeps the divisor in add_new_row from being zero.
        m_max_rows_per_column = DORNEMEXMath.iMax(1, m_max_rows_per_column);
        init_rows();
    }

    void Start()
    {
        if (m_activity == null)
        {
            return;
        }

        if (m_background_darkener != null)
        {
            m_background_darkener.SetActive(true);
        }

        m_prototype_row.gameObject.SetActive(false);
    }

    void Update()
    {
        if (m_activity == null)
        {
            return;
        }

        update_chat_activity();
    }
}
