/*
 * Builds a looping, scrolling music credits list. Start instantiates one panel per track, sorted
 * by title, and pads with blank panels so the child count is even. It then derives the loop
 * distance from that count and adds the whole track list a second time. Update moves the rect's
 * local y by 30 units per second and snaps back to 0 after the loop distance, with the second copy
 * filling the view as the first scrolls away. A GridLayoutGroup on the same object is required.
 */
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.MusicCredits
{
    public class MusicCreditsPopulator : MonoBehaviour
    {
        [SerializeField]
        private MusicCreditPanel m_panel_prefab;

        private RectTransform m_our_rect_t;
        private float m_offset_amt;
        private float m_cur_offset;
        private float m_loop_start_pos;
        private float m_loop_end_pos;

        private void Start()
        {
            m_our_rect_t = this.GetComponent<RectTransform>();
            
            add_song_titles();
            
            // Add empty containers at the end to aid with the loop.

            var grid     = this.GetComponent<GridLayoutGroup>();
            // The height of one grid row: cell height plus vertical spacing.
            var cell_pad = grid.cellSize.y + grid.spacing.y;
            var to_add   = 2;
            
            // This makes the child count even. Example: 7 tracks give childCount 7, which is odd,
            // so 3 blanks are added, for 10.
            if (this.transform.childCount % 2 == 1) { to_add++; }

            for (int i=0; i<to_add; i++)
            {
                add_blank_song();
            }
            
            // Set boundaries.
            m_offset_amt     = (this.transform.childCount / 2) * cell_pad;
            // Example: 10 children and cell_pad 50 give m_offset_amt (10 / 2) * 50 = 250, an exact
            // integer division because the count is even.
            m_loop_start_pos = 0.0f;
            m_loop_end_pos   = m_offset_amt;
            m_cur_offset     = m_loop_start_pos;

            var new_pos = m_our_rect_t.localPosition;
            new_pos.y = m_cur_offset;

            m_our_rect_t.localPosition = new_pos;

            // Add twice for the loop portion.
            add_song_titles();
        }
        
        private void Update()
        {
            // Multiplying by deltaTime makes the speed 30 units per second regardless of frame
            // rate.
            m_cur_offset += (Time.deltaTime * 30.0f);
            // With a loop end of 250, the reset happens about every 8.3 seconds.
            if (m_cur_offset > m_loop_end_pos) { m_cur_offset = m_loop_start_pos; }
            
            var new_pos = m_our_rect_t.localPosition;
            new_pos.y = m_cur_offset;

            m_our_rect_t.localPosition = new_pos;
        }

        private void add_blank_song()
        {
            var new_panel                 = Instantiate<MusicCreditPanel>(m_panel_prefab);
            new_panel.transform.SetParent(this.transform, false);
            new_panel.SetData("", "", true);
        }
        
        private void add_song_titles()
        {
            var name_sorted   = DORNEMEXAudio.musicPlayer.GetMusicInfo();
            
            name_sorted.Sort((DORNEMEXMusicPlayer.MusicInfo a, DORNEMEXMusicPlayer.MusicInfo b) =>
            {
                // Titles are ordered with string.CompareTo, which is culture-sensitive.
                return a.song_title.CompareTo(b.song_title);
            });

            name_sorted.ForEach((info) => 
            {
                var new_panel                 = Instantiate<MusicCreditPanel>(m_panel_prefab);
                new_panel.transform.SetParent(this.transform, false);

                string artist = info.artist;
                // The album is appended only when present, giving "artist - album"; otherwise only
                // the artist is shown.
                if (!string.IsNullOrEmpty(info.album_title))
                {
                    artist = artist + " - " + info.album_title;
                }

                new_panel.SetData(info.song_title, artist, false);
            });
        }
    }
}
