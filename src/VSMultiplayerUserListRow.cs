/*
 * One user-list entry: a name, a car-number sprite, and a chat icon toggled from the activity
 * array at this row's multiplayer index.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VSMultiplayerUserListRow : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI m_text;

    [SerializeField]
    GameObject m_active_chat_icon;

    [SerializeField]
    Image m_car_number_sprite;

    bool m_was_chatting;
    byte m_mpidx;

    public void Init(byte mpidx, string name, Sprite s)
    {
        m_mpidx = mpidx;
        m_text.text = name;
        m_car_number_sprite.sprite = s;
        // Starting as chatting with the icon shown means the first update hides the icon if the
        // user is silent.
        m_was_chatting = true;
        m_active_chat_icon.SetActive(m_was_chatting);
    }

    public void UpdateActivity(CryptoDLL.ChatActivity a)
    {
        bool is_chatting = a.activity[m_mpidx] != 0;
        // The icon is only touched when the chat state changes.
        if (is_chatting == m_was_chatting)
        {
            return;
        }
        m_active_chat_icon.SetActive(is_chatting);
        m_was_chatting = is_chatting;
    }
}
