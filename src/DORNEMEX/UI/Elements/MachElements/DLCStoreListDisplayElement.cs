/*
 * Unity view for one DLC store tile in a menu list. SetData takes a row and puts the
 * OverlapingButtonAnimationSystem into the selected, regular or disabled state. It then hides the
 * tile if the row is not visible and redraws it. Update redraws every frame: it writes the row's
 * title, its label as price text and its image as the background, then tints the title and tile
 * pieces between normal and selected colors by the animation system's zoom amount. Selection calls
 * from the list go straight to the animation system, so the tint follows the zoom animation frame
 * by frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.UI.Screens;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class DLCStoreListDisplayElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        // #####
        // data
        // #####
        [SerializeField]
        private TextMeshProUGUI m_title_text;

        [SerializeField]
        private TextMeshProUGUI m_price_text;

        [SerializeField]
        private GameObject m_price_tag;

        [SerializeField]
        private Image m_selected_background;

        [SerializeField]
        private Image m_deselected_background;

        /// <summary>
        /// Fallback sprites that update_helper applies whenever the row has no image.
        /// </summary>
        [SerializeField]
        private Sprite erase_selected_background_image;

        [SerializeField]
        private Sprite erase_deselected_background_image;

        /// <summary>
        /// Entries may be null; do_update skips them when tinting.
        /// </summary>
        [SerializeField]
        private Image[] m_tile_pieces_to_color;

        [SerializeField]
        private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;

        /// <summary>
        /// Null until SetData runs. do_update draws an empty tile in that case, but the
        /// IMachListable flag queries and set_state_to_deselected use it without a null check.
        /// </summary>
        private IMachMenuButtonDisplayable m_data = null;

        // #####
        // display
        // #####

        private void set_state_to_regular(bool instant)
        {
            // set_state_to_regular and set_state_to_disabled both only deselect the animation
            // system, so the two states look alike on this tile.
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        private void set_state_to_disabled(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        private void set_state_to_selected(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(true, instant);
        }

        /// <summary>
        /// Passes instant as false, unlike the instant calls SetData makes for non-selected states.
        /// </summary>
        private void set_state_to_deselected()
        {

            if (m_data.IsEnabled() == false)
            {
                set_state_to_disabled(false);
            }
            else
            {
                set_state_to_regular(false);
            }
        }

        /// <summary>
        /// Runs every frame. An empty price string blanks the price text and also hides the tag.
        /// </summary>
        private void update_helper(string title, string price, Sprite background_image)
        {
            if (title != "")
            {
                m_title_text.text = title;
            }
            else
            {
                m_title_text.text = "";
            }

            if (price != "")
            {
                m_price_text.text = price;
            }
            else
            {
                m_price_text.text = "";
            }

            // only show the price tag when there is a price
            if (price != "")
            {
                m_price_tag.SetActive(true);
            }
            else m_price_tag.SetActive(false);

            // update the background image combo logic
            if (background_image != null)
            {
                // The same sprite goes to both layers, so the selected and deselected layers
                // differ only by the grayscale material set below.
                m_selected_background.sprite = background_image;
                m_deselected_background.sprite = background_image;
            }
            else
            {
                // default to whatever the erase elements are
                m_selected_background.sprite = erase_selected_background_image;
                m_deselected_background.sprite = erase_deselected_background_image;
            }

            // always gray scale the deselected background
            m_deselected_background.material = MachStyleSupplier.grayscaleUIMaterial;
        }

        private void do_update()
        {
            if (m_data != null)
            {
                // The row's label slot supplies the price text and its image slot supplies the
                // background. A row left at base defaults shows no price tag and uses the erase
                // sprites.
                update_helper(m_data.GetTitle(), m_data.GetLabel(), m_data.GetImage());
            }
            else
            {
                update_helper("", "", null);
            }

            //set the color of the entire element, lerping bw the 2 colors on a normalized value
            m_title_text.color = Color.Lerp(MachStyleSupplier.tileTitleTextColor, MachStyleSupplier.tileTitleSelectedTextColor, m_overlaping_button_anim_sys.GetZoomAmt());

            // GetZoomAmt is the lerp factor for both the title and the tile color. Color.Lerp
            // clamps it to 0..1: 0 gives the normal colors, 1 the selected ones, and 0.5 the
            // midpoint.
            Color new_color = Color.Lerp(MachStyleSupplier.tileBackgroundColor, MachStyleSupplier.tileBackgroundSelectedColor, m_overlaping_button_anim_sys.GetZoomAmt());

            // Null slots in the array are skipped instead of throwing.
            for (int i = 0; i < m_tile_pieces_to_color.Length; ++i)
            {
                if (m_tile_pieces_to_color[i] != null)
                {
                    m_tile_pieces_to_color[i].color = new_color;
                }
            }
        }

        // #####
        // unity
        // #####
        private void Start()
        {
            // Init runs once here, before the first Update redraw of an active tile.
            m_overlaping_button_anim_sys.Init();
        }

        private void Update()
        {
            // Redraws every frame rather than only in SetData. The tint thus follows the zoom
            // animation, and the text reflects the row's current getter values.
            do_update();
        }

        // #####
        // IMachListable
        // #####
        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;

            // For an enabled row, a tile the animation system already marks selected is
            // re-selected with animation; otherwise it snaps to regular. A disabled row snaps to
            // disabled. This keeps the selection when a selected tile receives new data.
            if (m_data.IsEnabled())
            {
                if (m_overlaping_button_anim_sys.GetSelected())
                {
                    set_state_to_selected(false);
                }
                else
                {
                    set_state_to_regular(true);
                }
            }
            else
            {
                set_state_to_disabled(true);
            }

            // hide the element when its data is not visible
            this.gameObject.SetActive(m_data.IsVisible());

            // The visibility call just above deactivates hidden tiles, which stops their Update
            // redraws. This call still draws once with the new data.
            do_update();
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            // Animated rather than instant.
            set_state_to_selected(false);
        }

        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            // Forwards the animation system's interaction enumerator, so whatever runs this
            // coroutine waits on that animation.
            yield return m_overlaping_button_anim_sys.OnInteracted();
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            set_state_to_deselected();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled()
        {
            // These three queries forward to the row and throw if SetData has not been called yet.
            return m_data.IsEnabled();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable()
        {
            return m_data.IsSelectable();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsVisible()
        {
            return m_data.IsVisible();
        }
    }
}
