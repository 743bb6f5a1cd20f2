/*
 * Shows which networked players are currently speaking in voice chat, newest speaker first, in as
 * many rows as the prefab provides. Awake snapshots the connection's user list. If there is no net
 * model or connection, that list stays null and Update does nothing. Each frame, a per-user
 * activity array indexed by mpidx is read, and only users whose talking state flipped are added to
 * or removed from the ordered talker list. The rows are redrawn only when such a change happened.
 */
using System.Collections.Generic;
using DORNEMEX.GameState;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VSChatActivity : MonoBehaviour
{
	private class DisplayRow
	{
		private GameObject m_row;
		private TextMeshProUGUI m_text;
		private UserInfo owner;

		public DisplayRow(GameObject row)
		{
			m_row = row;
			m_text = VSUtil.FindChildComponent<TextMeshProUGUI>(m_row, "Text");
			owner = null;
			m_row.SetActive(value: false);
		}

		public void Set(UserInfo u)
		{
			if (u != owner)
			{
				owner = u;
				if (owner == null)
				{
					m_row.SetActive(value: false);
					return;
				}
				m_text.text = owner.name;
				m_row.SetActive(value: true);
			}
		}
	}

	private class UserInfo
	{
		public int mpidx;

		public string name;

		public bool is_verified;

		public bool was_talking;

		public UserInfo(INetUser u)
		{
			mpidx = u.mpIdx;
			name = u.name;
			is_verified = u.isVerifiedUser;
			was_talking = false;
		}
	}

	private CryptoDLL.ChatActivity m_activity;

	private List<DisplayRow> m_display;

	private List<UserInfo> m_user;

	private List<UserInfo> m_talker;

	private static bool should_be_enabled_on_this_platform()
	{
		return true;
	}

	/// <summary>
	/// Scans consecutive names VoiceChatRow0, VoiceChatRow1 and so on, stopping at the first
	/// missing one, so any row after a numbering gap is ignored.
	/// </summary>
	private static List<DisplayRow> init_display_rows(GameObject parent)
	{
		List<DisplayRow> result = new List<DisplayRow>();
		int num = 0;
		while (true)
		{
			string path = $"VoiceChatRow{num}";
			Transform transform = VSUtil.FindOptionalChildComponent<Transform>(parent, path);
			if (!(transform == null))
			{
				result.Add(new DisplayRow(transform.gameObject));
				num++;
				continue;
			}
			break;
		}
		return result;
	}

	private static List<UserInfo> init_user_info()
	{
		if (!should_be_enabled_on_this_platform())
		{
			return null;
		}
		// Any null here leaves m_user null, which keeps should_be_active false for the whole life
		// of this component.
		INetGameModel netGameModel = GSProxy.gameState.GetNetGameModel();
		if (netGameModel == null)
		{
			return null;
		}
		INetGameConnection netGameConnection = netGameModel.Connection();
		if (netGameConnection == null)
		{
			return null;
		}
		IList<INetUser> users = netGameConnection.GetUsers();
		List<UserInfo> list = new List<UserInfo>(users.Count);
		for (int i = 0; i < users.Count; i++)
		{
			list.Add(new UserInfo(users[i]));
		}
		return list;
	}

	private bool should_be_active()
	{
		return m_user != null;
	}

	private void add_talker(UserInfo u)
	{
		m_talker.Add(u);
	}

	private void remove_talker(UserInfo u)
	{
		for (int i = 0; i < m_talker.Count; i++)
		{
			if (m_talker[i].mpidx == u.mpidx)
			{
				m_talker.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Returns true only if some user's talking state changed, which lets update_chat_display skip
	/// redrawing rows on quiet frames.
	/// </summary>
	private bool update_talkers()
	{
		bool result = false;
		for (int i = 0; i < m_user.Count; i++)
		{
			UserInfo userInfo = m_user[i];
			// The activity array is indexed by each user's mpidx, so that index must be within the
			// array's length.
			bool flag = m_activity.activity[userInfo.mpidx] != 0;
			if (userInfo.was_talking != flag)
			{
				userInfo.was_talking = flag;
				if (flag)
				{
					add_talker(userInfo);
				}
				else
				{
					remove_talker(userInfo);
				}
				result = true;
			}
		}
		return result;
	}

	/// <summary>
	/// Reads the list from the end, so the newest talker fills row 0: with talkers [A, B, C], index
	/// 0 is C; indices past the count return null, which hides the row.
	/// </summary>
	private UserInfo get_talker(int idx)
	{
		if (idx >= m_talker.Count)
		{
			return null;
		}
		return m_talker[m_talker.Count - 1 - idx];
	}

	private void update_display_rows()
	{
		for (int i = 0; i < m_display.Count; i++)
		{
			m_display[i].Set(get_talker(i));
		}
	}

	private void update_chat_activity()
	{
		// A failed fetch zeroes all entries, so every current talker is treated as having stopped
		// and is removed.
		if (!CryptoDLL.GetChatActivity(m_activity))
		{
			for (int i = 0; i < m_activity.activity.Length; i++)
			{
				m_activity.activity[i] = 0;
			}
		}
	}

	private void update_chat_display()
	{
		update_chat_activity();
		if (update_talkers())
		{
			update_display_rows();
		}
	}

	private void Awake()
	{
		m_activity = new CryptoDLL.ChatActivity();
		m_display = init_display_rows(base.gameObject);
		// m_talker must exist before update_display_rows runs, since get_talker reads it even
		// while the list is empty.
		m_talker = new List<UserInfo>();
		m_user = init_user_info();
		update_display_rows();
	}

	private void Update()
	{
		if (should_be_active())
		{
			update_chat_display();
		}
	}
}
