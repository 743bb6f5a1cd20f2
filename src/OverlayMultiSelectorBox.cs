/*
 * Turns the child OverlayValueSelector rows into one vertically navigated list. Init asks a
 * callback for a setup record per row, hides rows that get none, and pairs each kept row with a
 * predicate that decides whether it may be chosen. Up and Down move the highlighted row, and Left
 * and Right reach it, only while the box is SELECTED. Every frame, Update either re-applies each
 * row's predicate or greys out all rows. Clean and set-all-to-default calls fan out to every kept
 * row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI;

using DORNEMEX;
using DORNEMEX.AudioSystem;

public class OverlayMultiSelectorBox : MonoBehaviour, IOverlaySelectable, IOverlayNavable
{
  /// <summary>
  /// The Init callback returns one of these per row. A null canBeSelectedPredicate makes the row
  /// always selectable, and the other fields go straight to OverlayValueSelector.Init.
  /// </summary>
  public class ValueSelectorInitializer
  {
    public int maxIndex;
    public int initialIndex;
    public int defaultIndex;
    public string titleName;
    public Func<int, string> displayFunction;
    public Action<int> valueChangedAction;
    public Func<bool> canBeSelectedPredicate;
  }

  /// <summary>
  /// Held by value in m_selectors, but both fields are references, so calls made through a copied
  /// element still reach the same selector and predicate.
  /// </summary>
  private struct ValueSelector
  {
    public OverlayValueSelector selector;
    public Func<bool> canBeSelected;

    /// <summary>
    /// Leaves the currently selected row alone so the highlight is kept, and otherwise shows the
    /// row as selectable or greyed out according to its predicate.
    /// </summary>
    public void MaybeSetSelectable()
    {
      if (selector.IsSelected()) {
        return;
      }

      if (canBeSelected()) {
        selector.SetSelectable();
      } else {
        selector.SetUnselectable();
      }
    }
  }

  [SerializeField] private GameObject m_list_highlight;
  [SerializeField] private GameObject m_list_darkener;
  [SerializeField] private CanvasGroup m_list_canvas_group;

  List<ValueSelector> m_selectors;

  private State m_state;
  private int m_idx;

  bool m_is_initialized = false;

  /// <summary>
  /// Before Init, m_selectors is null, so the row reset is skipped. After that, each re-enable
  /// starts back at the first selectable row.
  /// </summary>
  void OnEnable()
  {
    if (m_is_initialized) {
      set_index(first_selectable_index());
    }
  }

  void Update()
  {
    update_selector_states();
  }

  public void Left() { m_selectors[m_idx].selector.Left(); }
  public void Right() { m_selectors[m_idx].selector.Right(); }
  public void Up() { change_index(Direction.UP); }
  public void Down() { change_index(Direction.DOWN); }

  public void SetUnselectable() { set_state(State.UNSELECTABLE); }
  public void SetSelectable() { set_state(State.SELECTABLE); }
  public void SetSelected() { set_state(State.SELECTED); }

  public void Init(Func<OverlayValueSelector, ValueSelectorInitializer> get_initializer_f) { init(get_initializer_f); }

  public bool IsInitialized() { return m_is_initialized; }

  public bool IsDirty() {
    return m_selectors.DORNEMEXAny(x => x.selector.IsDirty());
  }

  public void SetClean() {
    m_selectors.ForEach(x => { x.selector.SetClean(); });
  }

  public void Reset(Func<OverlayValueSelector, int> get_inital_values_f) {
    reset_impl(get_inital_values_f);
  }

  public void SetCurrentSelectorToDefault() {
    var selector = m_selectors[m_idx];
    selector.selector.SetToDefault();
  }

  public void SetAllToDefaults() {
    m_selectors.ForEach(x => { x.selector.SetToDefault(); });
  }

  void init(Func<OverlayValueSelector, ValueSelectorInitializer> get_initializer_f)
  {
    var selection_list = GetComponentsInChildren<OverlayValueSelector>();
    m_selectors = new List<ValueSelector>();

    foreach (var value_selector in selection_list) {
      var initializer = get_initializer_f(value_selector);
      // Rows without an initializer are deactivated and never added to m_selectors, so list
      // indices count only kept rows.
      value_selector.gameObject.SetActive(initializer != null);

      if (initializer != null) {
        value_selector.Init(initializer.maxIndex, initializer.initialIndex, initializer.defaultIndex,
                            initializer.titleName, initializer.displayFunction, initializer.valueChangedAction);

        m_selectors.Add(new ValueSelector()
                        { selector = value_selector,
                          canBeSelected = initializer.canBeSelectedPredicate ?? (() => true) });
      }
    }

    // SELECTABLE turns every row unselectable. Then set_index(0) highlights row 0, which needs at
    // least one kept row, and the next Update greys it out again while the box is not SELECTED.
    set_state(State.SELECTABLE);
    set_index(0);

    m_is_initialized = true;
  }

  void reset_impl(Func<OverlayValueSelector, int> get_inital_values_f)
  {
    // Each row gets its new baseline, which leaves it clean. The highlight then moves to the first
    // row whose predicate allows selection, or to row 0 if none does.
    for (int i = 0; i < m_selectors.Count; ++i) {
      m_selectors[i].selector.Reset(get_inital_values_f(m_selectors[i].selector));
    }

    set_index(first_selectable_index());
  }

  int first_selectable_index()
  {
    for (int i = 0; i < m_selectors.Count; ++i) {
      if (m_selectors[i].canBeSelected()) {
        return i;
      }
    }

    return 0;
  }

  void update_selector_states()
  {
    if (m_state == State.SELECTED) {
      m_selectors.ForEach(x => { x.MaybeSetSelectable(); });
    } else {
      m_selectors.ForEach(x => { x.selector.SetUnselectable(); });
    }
  }

  /// <summary>
  /// Scans from the neighbouring row in direction d and returns the first row currently showing as
  /// selectable, or m_idx if there is none. Example: m_idx 2 of 5 going DOWN checks rows 3 and 4,
  /// while at row 0 going UP start and end are both -1, so nothing is checked.
  /// </summary>
  int get_next_valid_index(Direction d)
  {
    int start = m_idx + (int) d;
    int end = (d == Direction.UP) ? -1 : m_selectors.Count;

    int rval = m_idx;
    for (int i = start; i != end; i += (int) d) {
      if (m_selectors[i].selector.IsSelectable()) {
        rval = i;
        break;
      }
    }

    return rval;
  }

  void change_index(Direction d)
  {
    if (m_state != State.SELECTED) {
      return;
    }

    set_index(get_next_valid_index(d), true);
  }

  void set_index(int idx, bool play_sound = false)
  {
    // The old row goes back to selectable whatever its predicate says. The next Update re-applies
    // the predicate because that row is no longer selected.
    m_selectors[m_idx].selector.SetSelectable();

    if (play_sound) {
      // An unchanged index means the scan found no row, so the bonk sound plays instead of the
      // select sound.
      if (m_idx != idx) {
        DORNEMEXAudio.PlayUISound(UISound.Select);
      } else {
        DORNEMEXAudio.PlayUISound(UISound.Bonk);
      }
    }

    m_idx = idx;
    m_selectors[m_idx].selector.SetSelected();
  }

  void set_state(State state)
  {
    m_state = state;
    update_selector_states();

    if (m_list_highlight != null) {
      m_list_highlight.SetActive(state == State.SELECTED || state == State.SELECTABLE);
    }

    if (m_list_darkener != null) {
      m_list_darkener.SetActive(state == State.UNSELECTABLE);
    }

    // m_list_canvas_group is used without a null check, unlike the two objects above, so it must
    // be assigned. Only UNSELECTABLE dims it, to 0.8 alpha.
    switch (state) {
      case State.UNSELECTABLE:
        m_list_canvas_group.alpha = 0.8f;
        m_list_canvas_group.gameObject.transform.localScale = Vector3.one;
        break;
      case State.SELECTABLE:
        m_list_canvas_group.alpha = 1.0f;
        m_list_canvas_group.gameObject.transform.localScale = Vector3.one;
        break;
      case State.SELECTED:
      default:
        m_list_canvas_group.alpha = 1.0f;
        m_list_canvas_group.gameObject.transform.localScale = Vector3.one;
        // Entering SELECTED always jumps back to the first row whose predicate allows selection.
        m_idx = first_selectable_index();
        var first = m_selectors[m_idx];
        first.selector.SetSelected();
        break;
    }
  }

  enum State
  {
    UNSELECTABLE,
    SELECTABLE,
    SELECTED,
  }

  enum Direction
  {
    UP = -1,
    DOWN = 1,
  }
}
