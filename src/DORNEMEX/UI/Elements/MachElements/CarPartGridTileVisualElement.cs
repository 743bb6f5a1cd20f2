/*
 * Shows a car part as a grid tile with name, brand logos, performance, durability and condition
 * bars, and a status strip that shows a price or an owned or installed badge. SetData fills the
 * content once through set_data_helper, then asks OverlapingButtonAnimationSystem for the selected
 * or regular state, snapping without animation. Selection changes only toggle that animation
 * system; every frame, Update reads its zoom amount and blends the fill bar colors and, for priced
 * parts, the status text, background and icon between unselected and selected colors. A GetInt
 * above zero marks a priced part, GetBool chooses affordable or unaffordable styling, and GetInt4
 * holds a discount.
 */
using DORNEMEX;
using DORNEMEX.Game;
using DORNEMEX.UI.Elements.MachElements;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
	
namespace DORNEMEX.UI.Elements.MachElements
{
    public class CarPartGridTileVisualElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        #region cached components
        [SerializeField] private TextMeshProUGUI m_part_name;
        /// <summary>
        /// Every image in this array receives the same brand logo sprite.
        /// </summary>
        [SerializeField] private Image[] m_brand_logos;
        [SerializeField] private FillBar m_performance_fillbar;
        [SerializeField] private FillBar m_durability_fillbar;
        [SerializeField] private FillBar m_condition_fillbar;
        [SerializeField] private TextMeshProUGUI m_performance_text;
        [SerializeField] private TextMeshProUGUI m_durability_text;
        [SerializeField] private TextMeshProUGUI m_condition_text;
        [SerializeField] private Image m_status_back;
        [SerializeField] private Image m_status_icon;
        [SerializeField] private TextMeshProUGUI m_status_text;
        [SerializeField] private GameObject m_discount_box;
        [SerializeField] private GameObject m_discount_icon;
        [SerializeField] private GameObject m_condition_box;
        [SerializeField] private TextMeshProUGUI m_sponsor_discount_label;
        [SerializeField] private TextMeshProUGUI m_sponsor_discount;
        /// <summary>
        /// Drives highlight and zoom; its zoom amount is the blend factor that do_update reads each
        /// frame.
        /// </summary>
        [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;
        #endregion
        #region private members
        private IMachMenuButtonDisplayable m_data = null;
        #endregion
        #region private

        private void set_state_to_regular(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        private void set_state_to_selected(bool instant)
        {
            m_overlaping_button_anim_sys.SetSelected(true, instant);
        }

        /// <summary>
        /// Disabled tiles look the same as unselected ones; only the animation system's selected
        /// flag is set.
        /// </summary>
        private void set_state_to_disabled(bool instant)
        {
            set_state_to_regular(instant);
        }

        /// <summary>
        /// Runs each frame while data is set, using the zoom amount as the Lerp factor: at 0 the
        /// bars show the base fill and condition threshold colors, at 1 all three bars use the
        /// selected fill color.
        /// </summary>
        private void do_update()
        {
            float zoom = m_overlaping_button_anim_sys.GetZoomAmt();

            Color condition = Color.Lerp(
                Utility.CareerProgressUtil.GetPartConditionThresholdColor(
                    m_data.GetCarPartDisplay().conditionStatus),
                    MachStyleSupplier.fillbarFillColorSelected,
                    zoom);
            Color fill = Color.Lerp(
                MachStyleSupplier.fillbarFillColor,
                MachStyleSupplier.fillbarFillColorSelected,
                zoom);

            m_performance_fillbar.SetFillColor(fill);
            m_durability_fillbar.SetFillColor(fill);
            m_condition_fillbar.SetFillColor(condition);

            bool affordable_or_owned = m_data.GetInt() > 0;
            bool can_afford = m_data.GetBool();

            // Only priced parts get animated status colors; owned and installed tiles keep the
            // colors set by set_data_helper.
            if (affordable_or_owned)
            {
                Color unselected_color = can_afford ?
                    MachStyleSupplier.tileTitleSelectedTextColor : MachStyleSupplier.badStateColor;
                Color selected_color = can_afford ?
                    MachStyleSupplier.tileTitleSelectedTextColor : MachStyleSupplier.badStateColor;
                m_status_text.color = Color.Lerp(unselected_color, selected_color, zoom);

                // The unselected end is the unpurchased background at 0.3 alpha; the selected end
                // is the owned color at 0.9 alpha when affordable, or the unaffordable color at
                // 0.5 alpha. At zoom 0.5 an affordable tile's alpha is 0.6.
                Color unselected_bg_color = MachStyleSupplier.careerCarPartUnpurchasedBackground;
                unselected_bg_color.a = 0.3f;
                Color selected_bg_color = can_afford ?
                    MachStyleSupplier.careerCarPartOwnedBackground : MachStyleSupplier.careerCarPartUnaffordableBackground;
                selected_bg_color.a = can_afford ? 0.9f : 0.5f;
                m_status_back.color = Color.Lerp(unselected_bg_color, selected_bg_color, zoom);

                // The status icon is only shown for unaffordable parts, so only then is it tinted.
                if (!can_afford)
                {
                    unselected_color = MachStyleSupplier.badStateColor;
                    selected_color = MachStyleSupplier.badStateColor;
                    m_status_icon.color = Color.Lerp(unselected_color, selected_color, zoom);
                }
            }
        }

        /// <summary>
        /// Writes all tile content from the stored item; with no item it blanks the tile to empty
        /// bars and a zero price.
        /// </summary>
        private void set_data_helper()
        {
            if (m_data != null)
            {
                GameState.CarPartDisplay display = m_data.GetCarPartDisplay();
                m_part_name.text = display.name;
                foreach (var image in m_brand_logos)
                {
                    image.sprite = display.brandLogo;
                }

                // A positive GetInt is the price printed in the status strip; zero or less selects
                // the owned or installed layout.
                bool affordable_or_owned = m_data.GetInt() > 0;
                LeagueId id = LeagueManager.GetCurrentLeagueId();
                // The performance bar covers only the band of the part's rank within the current
                // league's caps: rank 1 runs from minimum to low cap, rank 2 from low to mid cap,
                // rank 3 from mid to high cap. With low cap 40, mid cap 70 and a rank 2 part at
                // 55, the bar gets 15 of 30, half full, and the text reads 55 over 70. Any other
                // rank leaves the bar and text as they were.
                switch (display.rank)
                {
                    case 1:
                    m_performance_fillbar.SetFillBar(
                        display.performanceSkillMax - TeamDataLibrary.GetPartPerformanceMinimum(id),
                        TeamDataLibrary.GetPartPerformanceLowCap(id) - TeamDataLibrary.GetPartPerformanceMinimum(id),
                        false);
                    m_performance_text.text = string.Format("{0}<size=50%> / {1}</size>",
                        display.performanceSkillMax, TeamDataLibrary.GetPartPerformanceLowCap(id));
                    break;
                    case 2:
                    m_performance_fillbar.SetFillBar(
                        display.performanceSkillMax - TeamDataLibrary.GetPartPerformanceLowCap(id), 
                        TeamDataLibrary.GetPartPerformanceMidCap(id) - TeamDataLibrary.GetPartPerformanceLowCap(id),
                        false);
                    m_performance_text.text = string.Format("{0}<size=50%> / {1}</size>",
                        display.performanceSkillMax, TeamDataLibrary.GetPartPerformanceMidCap(id));
                    break;
                    case 3:
                    m_performance_fillbar.SetFillBar(
                        display.performanceSkillMax - TeamDataLibrary.GetPartPerformanceMidCap(id),
                        TeamDataLibrary.GetPartPerformanceHighCap(id) - TeamDataLibrary.GetPartPerformanceMidCap(id),
                        false);
                    m_performance_text.text = string.Format("{0}<size=50%> / {1}</size>",
                        display.performanceSkillMax, TeamDataLibrary.GetPartPerformanceHighCap(id));
                    break;
                }

                int durability = m_data.GetCarPartDisplay().durability;
                // Zero or negative durability shows "--"; otherwise the raw number gets a small
                // percent sign, e.g. 85 becomes "85%".
                m_durability_text.text = (durability <= 0) ? "--" : string.Format("{0}<size=50%>%</size>", durability);
                m_durability_fillbar.SetFillBar(display.durability, display.durabilityMax, false);
                m_condition_fillbar.SetFillBar(display.condition, display.conditionMax, false);
                m_condition_fillbar.SetFillColor(Utility.CareerProgressUtil.GetPartConditionThresholdColor(display.conditionStatus));
                m_condition_text.text = string.Format("{0} Condition", 
                    Utility.CareerProgressUtil.GetPartConditionThresholdName(display.conditionStatus));
                // The condition box is shown only for owned or installed parts, never for priced
                // ones.
                m_condition_box.SetActive(!affordable_or_owned);

                if (affordable_or_owned)
                {
                    bool can_afford = m_data.GetBool();
                    m_status_text.text = Utility.StringUtil.MakeCashString(m_data.GetInt());
                    // These colors are a starting point; while the tile is active, do_update
                    // overwrites the status text and background each frame.
                    m_status_text.color = can_afford ?
                        MachStyleSupplier.tileTitleSelectedTextColor : MachStyleSupplier.badStateColor;

                    Color back_color = can_afford ?
                        MachStyleSupplier.careerCarPartUnpurchasedSelectedBackground : 
                        MachStyleSupplier.careerCarPartUnaffordableBackground;
                    back_color.a = can_afford ? 0.3f : 0.5f;
                    m_status_back.color = back_color;
                    m_status_icon.gameObject.SetActive(!can_afford);
                    if (!can_afford)
                    {
                        m_status_icon.sprite = MachStyleSupplier.carPartCantAffordSprite;
                        m_status_icon.color = MachStyleSupplier.badStateColor;
                    }
                    // A positive GetInt4 is the discount amount; it shows the discount box and
                    // icon and is printed as a negative cash value.
                    bool discount = m_data.GetInt4() > 0;
                    m_discount_box.SetActive(discount);
                    m_discount_icon.SetActive(discount);
                    m_sponsor_discount_label.text = string.Format("Discount",
                        m_data.GetFloat());
                    m_sponsor_discount.text = String.Format("-{0}", Utility.StringUtil.MakeCashString(m_data.GetInt4()));
                }
                else
                {
                    // GetBool2 true shows "Installed", false shows "Owned"; both share the owned
                    // background and selected-alt colors and differ only in text and icon sprite.
                    bool owned = m_data.GetBool2();
                    m_status_text.text = owned ? "Installed" : "Owned";
                    m_status_back.color = MachStyleSupplier.careerCarPartOwnedBackground;
                    m_status_text.color = MachStyleSupplier.mainTextColorSelectedAlt;
                    m_status_icon.gameObject.SetActive(true);
                    m_status_icon.sprite = owned ? 
                        MachStyleSupplier.carPartInstalledSprite : MachStyleSupplier.carPartOwnedSprite;
                    m_status_icon.color = MachStyleSupplier.iconColorSelectedAlt;
                    m_discount_box.SetActive(false);
                    m_discount_icon.SetActive(false);
                }
            }
            else
            {
                // No item: clear name and logos, empty every bar with 0 of 1, and show a zero
                // price with no icon or discount.
                m_part_name.text = "";

                foreach (var image in m_brand_logos)
                {
                    image.sprite = null;
                }

                m_performance_fillbar.SetFillBar(0, 1, false);
                m_durability_fillbar.SetFillBar(0, 1, false);
                m_condition_fillbar.SetFillBar(0, 1, false);
                m_status_text.text = Utility.StringUtil.MakeCashString(0);
                m_status_text.color = MachStyleSupplier.mainTextColorSelectedAlt;
                m_status_icon.gameObject.SetActive(false);
                m_discount_box.SetActive(false);
                m_discount_icon.SetActive(false);
            }
        }
 
        #endregion
        /// <summary>
        /// Snaps the tile to its unselected look, then initializes the animation system.
        /// </summary>
        public void Init()
        {
            set_state_to_regular(true);
            m_overlaping_button_anim_sys.Init();
         }

        /// <summary>
        /// Plays the animation system's interaction; the explicit interface method below does the
        /// same.
        /// </summary>
        public IEnumerator OnInteracted()
        {
            yield return m_overlaping_button_anim_sys.OnInteracted();
        }

        /// <summary>
        /// Color blending waits until SetData has supplied an item, since do_update reads it.
        /// </summary>
        void Update()
        {
            if (m_data != null) do_update();
        }

        #region IMachListable interface

        /// <summary>
        /// Instant state changes let a reused tile show its new state without animating from the
        /// old one; a tile with no item is treated as disabled and hidden.
        /// </summary>
        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            set_data_helper();

            if (m_data != null && m_data.IsEnabled())
            {
                if (m_overlaping_button_anim_sys.GetSelected())
                {
                    set_state_to_selected(true);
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

            this.gameObject.SetActive(m_data != null && m_data.IsVisible());
        }

        /// <summary>
        /// Selection changes animate, unlike the snaps in SetData and Init.
        /// </summary>
        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected(false);
        }

        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield return m_overlaping_button_anim_sys.OnInteracted();
         }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            if (m_data.IsEnabled())
            {
                set_state_to_regular(false);
            }
            else
            {
                set_state_to_disabled(false);
            }
        }
        /// <summary>
        /// These queries read the stored item and expect SetData to have supplied a non-null one.
        /// </summary>
        bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled()
        {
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

        #endregion
    }
}
