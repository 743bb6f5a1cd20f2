/*
 * Declares the contract between a list item's data and the visual element that draws it. Data
 * classes derived from AMachListDataElement override only the getters for the slots they fill.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.GameState;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// The data of one list or menu item as its visual element reads it: the control flags and the
    /// numbered value slots (see AMachListDataElement).
    /// </summary>
    public interface IMachMenuButtonDisplayable
    {
        /// <summary>
        /// Each data class picks its own id: the results row uses its place, the store tile its
        /// title, the lobby row an id its caller passes.
        /// </summary>
        string GetId();

        void SetIsEnabled(bool is_enabled);
        void SetIsSelectable(bool is_selectable);
        void SetIsVisible(bool is_visible);
        void SetIsBlankLine(bool is_blank_line);
        bool IsEnabled();
        bool IsSelectable();
        bool IsVisible();
        bool IsBlankLine();

        /// <summary>
        /// The slots carry no fixed meaning. The results row puts points in GetLabel and wins in
        /// GetLabel2, while the lobby row puts position in GetInt, so a visual element must read
        /// the slots its data class writes.
        /// </summary>
        string GetTitle();
        string GetSubHeading();
        string GetLabel();
        string GetLabel2();
        string GetLabel3();
        string GetLabel4();
        string GetLabel5();
        float GetFloat();
        float GetFloat2();
        float GetFloat3();
        float GetFloat4();
        Sprite GetImage();
        Sprite GetImage2();
        Sprite GetImage3();
        bool GetBool();
        bool GetBool2();
        bool GetBool3();
        bool GetBool4();
        bool GetBool5();
        bool GetBool6();
        bool GetBool7();
        bool GetBool8();
        bool GetBool9();
        bool GetBool10();
        bool GetBool11();
        Color GetColor();
        int GetInt();
        int GetInt2();
        int GetInt3();
        int GetInt4();
        int GetInt5();
        int GetInt6();
        int GetInt7();
        int GetInt8();
        int GetInt9();
        int GetInt10();
        CarPartDisplay GetCarPartDisplay();
        PerDifficultyData[] GetPDD();
        List<RecordData> GetRecordData();
    }
}
