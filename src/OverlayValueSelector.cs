/*
 * Shows one integer setting as a row that steps through indices 0 to max_idx - 1, rendering each
 * one through a display function into the child text named "Field". Left and Right step the value
 * only while the row is selected, play a bonk at either end, and fire the value update action on
 * each step. The row is dirty while the shown index differs from a baseline, which Init and Reset
 * set cleanly without firing the action. Three state calls restyle the texts, background sprite
 * and arrow groups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI;
using UnityEngine.UI;
using DORNEMEX.AudioSystem;
using TMPro;
using DORNEMEX;

public class OverlayValueSelector : MonoBehaviour, IOverlaySelectable, IOverlayNavable
{
  private enum SelectionChangeDirection
  {
    LEFT,
    RIGHT,
  }

  /// <summary>
  /// Chooses how set_index treats a change. ALLOW_DIRTY_IF_CHANGED compares the new index with the
  /// baseline and fires the value update action, while CHANGE_BUT_MAKE_CLEAN does neither.
  /// </summary>
  public enum IndexChangeBehaviour
  {
    ALLOW_DIRTY_IF_CHANGED,
    CHANGE_BUT_MAKE_CLEAN,
  }

  const int SELECTED_FONT_SIZE = 26;
  const int DEFAULT_FONT_SIZE = 26;

  [SerializeField] private Animator m_animator;

  private const string ARROW_ANIM_LEFT = "left";
  private const string ARROW_ANIM_RIGHT = "right";
  private const string ARROW_ANIM_IDLE = "Idle";

  private const string DISPLAY_TEXT_NAME = "Field";

  [SerializeField] private GameObject m_leftArrow;
  [SerializeField] private GameObject m_rightArrow;

  [SerializeField] private Sprite m_selected;
  [SerializeField] private Sprite m_deselected;
  [SerializeField] private Sprite m_highlighted;
  [SerializeField] private Image m_background;

  List<TextMeshProUGUI> m_texts;

  int m_max_idx;
  int m_initial_idx;
  int m_default_idx;
  int m_idx;

  TextMeshProUGUI m_field_text;

  Func<int, string> m_display_func;
  Action<int> m_value_update_action;

  bool m_is_selected = false;
  bool m_is_selectable = false;
  bool m_is_dirty = false;

  public void Init(int max_idx, int initial_idx, int default_idx, string title_name,
                   Func<int, string> display_func, Action<int> value_update_action)
  {
    init(max_idx, initial_idx, default_idx, title_name, display_func, value_update_action);
  }

  public bool IsDirty() { return m_is_dirty; }
  /// <summary>
  /// Only clears the flag. m_initial_idx is kept, so the next step is still compared against the
  /// old baseline.
  /// </summary>
  public void SetClean() { m_is_dirty = false; }

  public bool IsSelectable() { return m_is_selectable; }
  public bool IsSelected() { return m_is_selected; }

  /// <summary>
  /// Makes idx the new baseline and shows it clean without firing the value update action.
  /// </summary>
  public void Reset(int idx) { reset(idx); }

  public void SetToDefault()
  {
    set_index(m_default_idx, IndexChangeBehaviour.ALLOW_DIRTY_IF_CHANGED);
  }

  public void SetSelectable()
  {
    var color = MachStyleSupplier.inGameVerticalListTextColor;
    int size = SELECTED_FONT_SIZE;
    m_texts.ForEach(t => { set_font_properties(t, color, size); });

    m_background.sprite = m_highlighted;
    enable_arrows(false);

    m_is_selected = false;
    m_is_selectable = true;
  }

  public void SetSelected()
  {
    var color = MachStyleSupplier.inGameVerticalListSelectedTextColor;
    int size = SELECTED_FONT_SIZE;
    m_texts.ForEach(t => { set_font_properties(t, color, size); });

    m_background.sprite = m_selected;
    enable_arrows(true);

    m_is_selected = true;
    m_is_selectable = true;
  }

  public void SetUnselectable()
  {
    var color = MachStyleSupplier.inGameVerticalListDisabledTextColor;
    int size = DEFAULT_FONT_SIZE;
    m_texts.ForEach(t => { set_font_properties(t, color, size); });

    m_background.sprite = m_deselected;
    enable_arrows(false);

    m_is_selected = false;
    m_is_selectable = false;
  }

  public void Left()  { change_selection(SelectionChangeDirection.LEFT); }
  public void Right() { change_selection(SelectionChangeDirection.RIGHT); }
  public void Up()    { }
  public void Down()  { }

  void init(int max_idx, int initial_idx, int default_idx, string title_name,
            Func<int, string> display_func, Action<int> value_update_action)
  {
    m_default_idx = default_idx;
    m_initial_idx = initial_idx;
    m_max_idx = max_idx;
    // Null delegates are replaced so later calls need no null checks. The default display shows
    // the bare index.
    m_display_func = display_func ?? (x => x.ToString());
    m_value_update_action = value_update_action ?? (x => {});

    find_text_objects();

    var title_text = m_texts?.Find(x => x.gameObject.name == "Title");
    if (title_text != null) {
      title_text.text = title_name;
    }

    // Needs a child text named "Field", since set_index writes to m_field_text without a check.
    set_index(m_initial_idx, IndexChangeBehaviour.CHANGE_BUT_MAKE_CLEAN);
  }

  void change_selection(SelectionChangeDirection d)
  {
    if (!m_is_selected) {
      return;
    }

    // Example with max_idx 3: indices run 0 to 2, so Right at 2 or Left at 0 plays the bonk and
    // leaves the value unchanged.
    if (((d == SelectionChangeDirection.LEFT) && (m_idx <= 0)) || ((d == SelectionChangeDirection.RIGHT) && (m_idx >= (m_max_idx - 1)))) {
      DORNEMEXAudio.PlayUISound(UISound.Bonk);
      return;
    }

    DORNEMEXAudio.PlayUISound(UISound.Select);
    animate_arrow((d == SelectionChangeDirection.LEFT) ? ARROW_ANIM_LEFT : ARROW_ANIM_RIGHT);

    var change = (d == SelectionChangeDirection.LEFT) ? -1 : 1;
    set_index(m_idx + change, IndexChangeBehaviour.ALLOW_DIRTY_IF_CHANGED);
  }

  void reset(int idx)
  {
    m_initial_idx = idx;
    set_index(m_initial_idx, IndexChangeBehaviour.CHANGE_BUT_MAKE_CLEAN);
  }

  void find_text_objects()
  {
    m_texts = new List<TextMeshProUGUI>(GetComponentsInChildren<TextMeshProUGUI>());
    foreach (var t in m_texts) {
      if (t.gameObject.name == DISPLAY_TEXT_NAME) {
        m_field_text = t;
        return;
      }
    }
  }

  void set_index(int idx, IndexChangeBehaviour change_behaviour)
  {
    m_idx = idx;
    m_field_text.text = m_display_func(m_idx);

    // These arrows show only where another value exists, while enable_arrows toggles their parents
    // with the selected state. An arrow therefore appears only when both allow it.
    m_leftArrow.SetActive(m_idx > 0);
    m_rightArrow.SetActive(m_idx < (m_max_idx - 1));

    m_is_dirty = false;
    if (change_behaviour == IndexChangeBehaviour.ALLOW_DIRTY_IF_CHANGED) {
      // Example: with baseline 1, stepping to 2 makes the row dirty and stepping back to 1 makes
      // it clean again. The action fires even when idx is unchanged.
      m_is_dirty = (m_idx != m_initial_idx);
      m_value_update_action(m_idx);
    }
  }

  void animate_arrow(string trigger)
  {
    // Triggers fire only from the Idle state on layer 0, so fast presses still change the value
    // but don't queue extra arrow animations.
    if (m_animator.GetCurrentAnimatorStateInfo(0).IsName(ARROW_ANIM_IDLE)) {
      m_animator.SetTrigger(trigger);
    }
  }

  void enable_arrows(bool b)
  {
    if (m_leftArrow != null) {
      m_leftArrow.transform.parent.gameObject.SetActive(b);
    }

    if (m_rightArrow != null) {
      m_rightArrow.transform.parent.gameObject.SetActive(b);
    }
  }

  /// <summary>
  /// A null font keeps the text's current font, and every caller here omits it.
  /// </summary>
  static void set_font_properties(TextMeshProUGUI text, Color color, int size, TMP_FontAsset font = null) {
    text.color = color;
    text.fontSize = size;
    if (font != null) {
      text.font = font;
    }
  }
}
