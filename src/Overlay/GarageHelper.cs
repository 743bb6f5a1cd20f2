/*
 * Builds the chain of garage screens a player moves through from the raceday menu: a
 * preset-or-custom chooser, the garage editor, its options page, a default-setup popup, and a
 * popup for when setups are locked. Each screen is a GenericOverlay whose handler first narrows
 * input to one player with FilterForPlayer, passes it to the screen's component, and then returns
 * the next overlay, or null to stay put. Every builder takes return_to_overlay and passes it along
 * unchanged, so leaving any screen in the chain lands back on the overlay that opened it. The
 * chooser and the default popup change the player's setup through the global GarageSetupManager.
 */
using DORNEMEX;
using DORNEMEX.AudioSystem;
using System;
using System.Collections.Generic;

namespace Overlay
{
    class GarageHelper
    {
        /// <summary>
        /// Advances the enumerator from wherever it currently stands and returns the first visual
        /// whose lowercased name matches, so the match ignores case. The enumerator is used up, so
        /// each search needs a fresh one. Returns null when nothing matches.
        /// </summary>
        static IVisual find_pregarageselector(IEnumerator<IVisual> ve)
        {
            while (ve.MoveNext())
                if (ve.Current.GetName().ToLower().Equals("dialog_pregarageselector"))
                    return ve.Current;
            return null;
        }
        /// <summary>
        /// Same case-insensitive scan as find_pregarageselector, looking for a different visual
        /// name. The enumerator is consumed, and the result is null when the name is absent.
        /// </summary>
        static IVisual find_pregaragecustomorrecommended(IEnumerator<IVisual> ve)
        {
            while (ve.MoveNext())
                if (ve.Current.GetName().ToLower().Equals("garagesetup_customorrecommended"))
                    return ve.Current;
            return null;
        }
        /// <summary>
        /// Garage editor screen. Activate assigns the player to the VSGarage component, and key
        /// presses are forwarded only while that component is active and enabled. PrimarySelect
        /// opens the options page and SecondarySelect opens the default-setup popup. Cancel goes
        /// straight back when nothing was edited, or shows a confirm dialog when the garage is
        /// dirty. TertiarySelect shows the confirm dialog in its other mode (false), with a newly
        /// built garage screen as the place to return to.
        /// </summary>
        static IOverlay make_garage(IVisualLibrary vl, IOverlay return_to_overlay, int player_idx)
        {
            // The component is looked up once, when the overlay is built, and the lambda captures
            // it for every later message.
            VSGarage garage = OverlayHelper.GetComponentFromVisualPackage<VSGarage>(vl["Garage"]);
            return new GenericOverlay(vl["Garage"], k =>
            {
                k = OverlayMessage.FilterForPlayer(k, player_idx);
                if (k.msg == Message.Activate)
                    garage.SetSubjectPlayer(player_idx);
                if (garage.isActiveAndEnabled)
                    garage.ButtonPress(k);
                if (k.msg == Message.PrimarySelect)
                {
                    OverlayHelper.PlaySound(UISound.Action);
                    return make_garage_options(vl, return_to_overlay, player_idx);
                }
                if (k.msg == Message.SecondarySelect)
                {
                    OverlayHelper.PlaySound(UISound.Action);
                    return make_garage_default_selector(vl, return_to_overlay, player_idx);
                }
                if (k.msg == Message.Cancel)
                {
                    OverlayHelper.PlaySound(UISound.Back);
                    if (garage.IsDirty() == false)
                        return return_to_overlay;
                    return OverlayHelper.MakeGarageSetupConfirmDialog(vl, return_to_overlay, true, k.controller_idx);
                }
                if (k.msg == Message.TertiarySelect)
                {
                    OverlayHelper.PlaySound(UISound.AltAction);
                    return OverlayHelper.MakeGarageSetupConfirmDialog(vl, make_garage(vl, return_to_overlay, player_idx), false, k.controller_idx);
                }
                return null;
            });
        }

        /// <summary>
        /// Shows the "GarageOptions" package but forwards input to the VSGarage component taken
        /// from the "Garage" package. Cancel rebuilds the garage screen rather than reusing an
        /// earlier instance.
        /// </summary>
        static IOverlay make_garage_options(IVisualLibrary vl, IOverlay return_to_overlay, int player_idx)
        {
            VSGarage garage_opt = OverlayHelper.GetComponentFromVisualPackage<VSGarage>(vl["Garage"]);
            return new GenericOverlay(vl["GarageOptions"], k =>
            {
                k = OverlayMessage.FilterForPlayer(k, player_idx);
                if (garage_opt.isActiveAndEnabled)
                    garage_opt.ButtonPress(k);
                if (k.msg == Message.Cancel)
                {
                    OverlayHelper.PlaySound(UISound.Back);
                    return make_garage(vl, return_to_overlay, player_idx);
                }
                return null;
            });
        }

        /// <summary>
        /// Popup that resets the player's setup to a default. PrimarySelect turns the selected
        /// button into a fraction and stores the resulting default setup as the player's current
        /// one. Both PrimarySelect and Cancel then return to a newly built garage screen.
        /// </summary>
        static IOverlay make_garage_default_selector(IVisualLibrary vl, IOverlay return_to_overlay, int player_idx)
        {
            GarageSetupManager garage_setup_manager = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
            VSGarageDefaultSetupResetChooser setup_chooser = OverlayHelper.GetComponentFromVisualPackage<VSGarageDefaultSetupResetChooser>(vl["GarageDefaultPopup"]);
            return new GenericOverlay(vl["GarageDefaultPopup"], k =>
            {
                k = OverlayMessage.FilterForPlayer(k, player_idx);
                if (setup_chooser != null)
                    setup_chooser.ButtonPress(k);
                if (k.msg == Message.PrimarySelect)
                {
                    int button = setup_chooser.GetSelectButton();
                    CarDataProvider cdp = CarDataProvider.GetGlobal();
                    // Button index divided by 8, so button 4 gives 0.5 and button 8 gives 1.0. The
                    // fraction is passed to GetDefaultPlayerSetup.
                    float frac = button / 8f;
                    NHostData.GarageSetup gs = cdp.GetDefaultPlayerSetup(frac);
                    garage_setup_manager.SetCurrentSetup(player_idx, gs);
                    return make_garage(vl, return_to_overlay, player_idx);
                }
                if (k.msg == Message.Cancel)
                {
                    OverlayHelper.PlaySound(UISound.Back);
                    return make_garage(vl, return_to_overlay, player_idx);
                }
                return null;
            });
        }

        /// <summary>
        /// Entry point into the garage flow. It tells the custom-enabler, preset-enabler and
        /// slide-on components under two named child visuals which player is choosing. It then
        /// returns an overlay where the chooser component gets the first chance at each key press.
        /// </summary>
        public static IOverlay MakePreGarageSelectPresetOrCustom(IVisualLibrary vl, IOverlay return_to_overlay, int player_idx)
        {
            VSGarageSetupChooser garage_setup_chooser = OverlayHelper.GetComponentFromVisualPackage<VSGarageSetupChooser>(vl["PreGarageSelectPresetOrCustom"]);
            IVisualPackage p = vl["PreGarageSelectPresetOrCustom"];
            List<IVisual> component_sources = new List<IVisual>();
            // Each lookup is given its own enumerator because the find helpers consume the one
            // they receive. The list can hold null entries, which the loop below skips.
            component_sources.Add(find_pregaragecustomorrecommended(p.GetVisuals().GetEnumerator()));
            component_sources.Add(find_pregarageselector(p.GetVisuals().GetEnumerator()));
            for (int i = 0; i < component_sources.Count; ++i)
                if (component_sources[i] != null)
                {
                    foreach (VSCarSetupCustomEnabler c in OverlayHelper.GetAllComponentsFromVisualHierarchy<VSCarSetupCustomEnabler>(component_sources[i]))
                        c.SetSelectedPlayer(player_idx);
                    foreach (VSCarSetupPresetEnabler c in OverlayHelper.GetAllComponentsFromVisualHierarchy<VSCarSetupPresetEnabler>(component_sources[i]))
                        c.SetSelectedPlayer(player_idx);
                    foreach (MachVisualComponentSlideOnForGaragePresets q in OverlayHelper.GetAllComponentsFromVisualHierarchy<MachVisualComponentSlideOnForGaragePresets>(component_sources[i]))
                        q.SetSelectedPlayer(player_idx);
                }

            GarageSetupManager garage_setup_manager = DORNEMEXProviderManager.GetGlobal().GetGarageSetupManager();
            // Captured when the overlay is built, not when it is activated. Cancel restores this
            // index, so any changes made while browsing are discarded.
            int original_setup_idx = garage_setup_manager.GetSelectedSetupIdx(player_idx);

            return new GenericOverlay(vl["PreGarageSelectPresetOrCustom"], k =>
            {
                k = OverlayMessage.FilterForPlayer(k, player_idx);
                if (k.msg == Message.Activate)
                {
                    // Activate only re-initialises the chooser for this player. Nothing is passed
                    // to ButtonPress in this case, and the overlay stays.
                    garage_setup_chooser.Init(player_idx);
                }
                else if (k.msg == Message.Cancel)
                {
                    OverlayHelper.PlaySound(UISound.Back);
                    // put back the original value
                    garage_setup_manager.SetSelectedSetupIdx(player_idx, original_setup_idx);
                    // The chooser is notified before control goes back, on both the Cancel path
                    // and the PrimarySelect path.
                    garage_setup_chooser.LeavingScreen();
                    return return_to_overlay;
                }
                else
                {
                    // skip secondary selection if garage is locked
                    bool used = false;
                    // ButtonPress reports whether the chooser consumed the key. PrimarySelect and
                    // SecondarySelect are handled here only when it did not.
                    if (garage_setup_chooser != null)
                        used = garage_setup_chooser.ButtonPress(k);
                    if (!used)
                    {
                        // Confirms the selected setup by leaving without restoring
                        // original_setup_idx.
                        if (k.msg == Message.PrimarySelect)
                        {
                            OverlayHelper.PlaySound(UISound.Action);
                            garage_setup_chooser.LeavingScreen();
                            return return_to_overlay;
                        }
                        else if (k.msg == Message.SecondarySelect)
                        {
                            // Only an adjustable current setup opens the editor. Otherwise
                            // SecondarySelect falls through and the overlay stays.
                            if (garage_setup_manager.GetCurrentSetupInfo(player_idx).adjustable)
                            {
                                OverlayHelper.PlaySound(UISound.Action);
                                return make_garage(vl, return_to_overlay, player_idx);
                            }
                        }
                    }
                }
                return null;
            });
        }

        /// <summary>
        /// Notice shown when setup changes are not allowed. Only PrimarySelect dismisses it and
        /// returns to return_to_overlay; every other message keeps it on screen.
        /// </summary>
        public static IOverlay MakeSetupChangeLockedPopup(IVisualLibrary vl, IOverlay return_to_overlay, int player_idx)
        {
            _ = vl["SetupChangeLockedPopup"];
            return new GenericOverlay(vl["SetupChangeLockedPopup"], k =>
            {
                k = OverlayMessage.FilterForPlayer(k, player_idx);
                if (k.msg == Message.PrimarySelect)
                {
                    OverlayHelper.PlaySound(UISound.Action);
                    return return_to_overlay;
                }
                return null;
            });
        }
    }
};
