/*
 * Draws an immediate-mode debug overlay in which registered displays appear as a row of exclusive
 * toggles, and the selected display writes text, bars, toggles, sliders and scrolling graphs
 * through a shared output context. Each OnGUI pass resets static layout cursors, draws the toggle
 * row, then lets the selected display call the context. The context's methods move a cursor down a
 * column and widen that column as items are drawn. Toggle and slider values live in static lists
 * keyed by hotkey or label, so they persist across frames until the mouse selects another display.
 * Update reads the keyboard to switch displays, flip toggles and step the active slider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DORNEMEX.Input;
using DORNEMEX.Types;

namespace DORNEMEX.AudioSystem
{
  public class DORNEMEXAudioDiagnostics : MonoSingleton<DORNEMEXAudioDiagnostics>
  {
    public enum Orientation { HORIZONTAL, VERTICAL }
    public enum PlotMode { ZERO_TO_ONE, NEGATIVE_ONE_TO_ONE }

    /// <summary>
    /// Objects come from MakeScrollingGraph; Plot pushes one sample per call, and Destroy releases
    /// the texture, after which IsValid reports false.
    /// </summary>
    public interface IScrollingGraph
    {
      void Plot(float value);
      void Destroy();
    }

    public static void Register(IDiagnosticDisplay d) { register_impl(d); }
    public static void Unregister(IDiagnosticDisplay d) { unregister_impl(d); }
    /// <summary>
    /// Width and height set only the on-screen rect; the backing texture is always 128 by 128 and
    /// is stretched to fit it.
    /// </summary>
    public static IScrollingGraph MakeScrollingGraph(int w,
                                                     int h,
                                                     Color c,
                                                     PlotMode pmode,
                                                     Orientation o)
    {
      return new ScrollingGraph(w, h, c, pmode, o);
    }

    void OnGUI() { show_diagnostics(); }

    /// <summary>
    /// A display hotkey hit returns early, so local toggle and slider keys are not handled on that
    /// frame; the early return also happens when there is no keyboard or no registered display.
    /// </summary>
    void Update()
    {
      if (handle_diagnostic_activation_hotkeys()) return;

      handle_local_toggle_hotkeys();
      handle_slider_hotkeys();
    }

    /// <summary>
    /// Only the display list is cleared here; toggle and slider states and the lazily made textures
    /// stay in their static fields.
    /// </summary>
    protected override void OnDestroy()
    {
      base.OnDestroy();
      m_diags.Clear();
    }

    /// <summary>
    /// Every method forwards to a static helper, so all drawing shares the static cursor fields
    /// that show_diagnostics resets at the start of each OnGUI pass.
    /// </summary>
    private class OutputContext : IDiagnosticOutputContext
    {
      void IDiagnosticOutputContext.PrintLn(string s) { print_impl(s); }
      void IDiagnosticOutputContext.PrintLnBold(string s) { bold_impl(s); }
      void IDiagnosticOutputContext.PrintLnHilite(string s) { hilite_impl(s); }
      void IDiagnosticOutputContext.NewColumn(string s) { column_impl(s); }

      void IDiagnosticOutputContext.ValueGraph(string label, float t)
      {
        value_graph_impl(label, t);
      }

      void IDiagnosticOutputContext.ThruZeroValueGraph(string label, float t)
      {
        thru_zero_graph_impl(label, t);
      }

      void IDiagnosticOutputContext.DrawScrollingGraph(IScrollingGraph graph)
      {
        // The cast requires a graph made by MakeScrollingGraph; any other IScrollingGraph
        // implementation throws InvalidCastException here.
        draw_cart_graph_impl((ScrollingGraph) graph);
      }

      void IDiagnosticOutputContext.BeginOverrideGraphLabelWidth(string s)
      {
        // The label is measured with two trailing spaces, as in "Volume  ". While the override is
        // on, value bars use this width instead of their own label width, so a run of bars lines
        // up.
        m_ovrd_graph_label_width = content_size(s + "  ", ContentType.LABEL).x;
        m_should_ovrd_graph_label_width = true;
      }

      void IDiagnosticOutputContext.EndOverrideGraphLabelWidth()
      {
        m_should_ovrd_graph_label_width = false;
      }

      bool IDiagnosticOutputContext.Toggle(string label, bool state, DORNEMEXKeyCode hotkey)
      {
        return ctx_toggle_impl(label, state, hotkey);
      }

      float IDiagnosticOutputContext.HSlider(string label,
                                             float value,
                                             float min,
                                             float max,
                                             float step,
                                             string format,
                                             DORNEMEXKeyCode activation_key)
      {
        return hslider_impl(label, value, min, max, step, format, activation_key);
      }
    }

    static private OutputContext m_output_context = new OutputContext();

    private class DiagnosticDisplay
    {
      public IDiagnosticDisplay diag_object;
      public bool should_display;
    }

    private class ScrollingGraph : IScrollingGraph
    {
      private const float GRAPH_FILL_LEVEL = 0.75f;
      private const int TEXTURE_SIZE = 128;

      private Color32 m_background_color;
      private Color32 m_plot_color;
      private Color32 m_fill_color;
      private readonly PlotMode m_plot_mode;
      private readonly Orientation m_orientation;
      /// <summary>
      /// CPU-side copy of the texture that Plot edits; Draw uploads it only when m_graph_changed is
      /// set.
      /// </summary>
      private Texture2D m_tex;
      private Color32[] m_pixels;
      /// <summary>
      /// One row of background pixels, copied from the freshly filled texture, used to blank the
      /// newest row on each Plot.
      /// </summary>
      private readonly Color32[] m_empty_column;
      private bool m_is_valid;
      private bool m_graph_changed;
      private int gui_width;
      private int gui_height;

      public ScrollingGraph(int w, int h, Color c, PlotMode m, Orientation o)
      {
        gui_width = w;
        gui_height = h;

        // The three colours differ only in alpha: 0.2 for the background, 0.75 for the fill and
        // 1.0 for the plotted point.
        c.a = GRAPH_BACKGROUND_LEVEL;
        m_background_color = c;

        c.a = GRAPH_FILL_LEVEL;
        m_fill_color = c;

        c.a = GRAPH_FOREGROUND_LEVEL;
        m_plot_color = c;

        m_plot_mode = m;
        m_orientation = o;

        m_tex = make_texture(TEXTURE_SIZE, TEXTURE_SIZE, m_background_color);
        m_pixels = m_tex.GetPixels32();

        m_empty_column = new Color32[m_tex.width];
        Array.Copy(m_pixels, m_empty_column, m_tex.width);

        m_is_valid = true;
      }

      public bool IsValid() { return m_is_valid; }

      /// <summary>
      /// Uploads any pending pixels, then draws the texture rotated about the rect centre. Returns
      /// the requested size so the caller can advance the layout.
      /// </summary>
      public Vector2 Draw(float x, float y)
      {
        int width = gui_width;
        int height = gui_height;

        maybe_update_texture();

        Vector2 pivot = new Vector2(x + (width / 2), y + (height / 2));
        float angle = m_orientation == Orientation.HORIZONTAL ? 90f : 180f;
        // The rect starts one pixel lower and is one pixel shorter than the requested area.
        Rect r = new Rect(x, y + 1, width, height - 1);

        GUIUtility.RotateAroundPivot(angle, pivot);
        GUI.DrawTexture(r, m_tex);
        // Rotating back restores the GUI matrix so later elements are not drawn rotated.
        GUIUtility.RotateAroundPivot(-angle, pivot);

        return new Vector2(width, height);
      }

      void IScrollingGraph.Plot(float value)
      {
        value = DORNEMEXMath.Bound(value, -1.0f, 1.0f);

        // Example: in NEGATIVE_ONE_TO_ONE the height is (128 - 1) / 2 = 63 and the offset is 64,
        // so -1 maps to 1, 0 to 64 and 1 to 127. In ZERO_TO_ONE the height is 127 with no offset,
        // so 0.5 maps to 63 because the cast truncates.
        int height = (m_plot_mode == PlotMode.ZERO_TO_ONE
                      ? m_tex.height - 1
                      : (m_tex.height - 1) / 2);
        int x = m_tex.width - 1;
        int y = (int)(value * height);
        y += get_y_offset();

        // Shifts every row one row toward index 0, dropping row 0, then blanks the last row with
        // the background, so each texture row holds one sample in time.
        Array.Copy(m_pixels, m_tex.width, m_pixels, 0, m_pixels.Length - m_tex.width);
        Array.Copy(m_empty_column, 0, m_pixels, m_pixels.Length - m_tex.width, m_tex.width);

        // The point is drawn first, then fill paints from the next pixel toward the baseline.
        map_sideways(x, y, m_plot_color);
        fill(x, y);

        m_graph_changed = true;
      }

      void IScrollingGraph.Destroy()
      {
        Destroy(m_tex);
        m_tex = null;
        m_is_valid = false;
      }

      /// <summary>
      /// Walks one pixel at a time from y toward ground, painting each step including the ground
      /// pixel itself. Example: y 67 with ground 64 paints 66, 65 and 64.
      /// </summary>
      private void fill(int x, int y)
      {
        int ground = (m_plot_mode == PlotMode.NEGATIVE_ONE_TO_ONE
                      ? TEXTURE_SIZE / 2
                      : 0);

        // Needed because the do-while paints before testing: starting at ground it would step away
        // and never meet ground again.
        if (y == ground) return;

        int increment = y > ground ? -1 : 1;

        do {
          y += increment;
          map_sideways(x, y, m_fill_color);
        }
        while (y != ground);
      }

      // Does the logical equivalent of mapping pixels "onto their sides", for horizontal
      // orientation.
      private void map_sideways(int x, int y, Color32 c)
      {
        if (m_plot_mode == PlotMode.ZERO_TO_ONE && y == 0)
        {
          // This line prevents some subtle "wrap-around" graphic artifacts.
          y = 1;
        }

        // The index is x * width - y. For x 127 and y 64 it is 127 * 128 - 64 = 16192, which is
        // column 64 of row 126. A y of 0 would be the first pixel of row 127.
        m_pixels[xy_to_idx(-y, x)] = c;
      }

      private void maybe_update_texture()
      {
        // Skipping the upload when nothing changed avoids an Apply on every OnGUI call.
        if (! m_graph_changed) return;

        m_tex.SetPixels32(m_pixels);
        m_tex.Apply();
        m_graph_changed = false;
      }

      private int xy_to_idx(int x, int y) { return x + m_tex.width * y; }
      private void idx_to_xy(out int x, out int y, int idx)
      {
        x = idx % m_tex.width;
        y = idx / m_tex.width;
      }

      private int get_y_offset()
      {
        return (m_plot_mode == PlotMode.ZERO_TO_ONE
                ? 0
                : m_tex.height / 2);
      }
    }

    /// <summary>
    /// Registered displays in registration order. The first entry with should_display set is drawn,
    /// and both selection paths leave at most one entry set.
    /// </summary>
    static private List<DiagnosticDisplay> m_diags = new List<DiagnosticDisplay>();

    static private Texture2D m_diags_background = null;
    static private Texture2D m_hilite_background = null;
    static private Texture2D m_value_bar_background = null;
    static private Texture2D m_value_bar_forground = null;

    /// <summary>
    /// Layout cursor: m_x and m_y give the next draw position, m_dx the widest item plus PAD in the
    /// current column, and m_column_cnt the number of columns started this pass.
    /// </summary>
    static private int m_column_cnt = 0;
    static private float m_x = _X;
    static private float m_y = _Y;
    static private float m_dx = 0f;
    /// <summary>
    /// Height of the header strip, set by draw_background; column titles are drawn this far above
    /// _Y.
    /// </summary>
    static private float m_bar_height = 0f;

    private const float _X = 10f;
    private const float _Y = 192f;
    private const float PAD = 10f;

    static private bool m_should_ovrd_graph_label_width = false;
    static private float m_ovrd_graph_label_width;

    /// UI CONTROL ELEMENT STATES ///
    static private List<LocalToggleState> m_local_toggle_states = new List<LocalToggleState>();
    static private List<SliderState> m_slider_states = new List<SliderState>();
    /// <summary>
    /// Name of the slider that the comma and period keys act on, set when that slider's activation
    /// key is hit.
    /// </summary>
    static private string m_current_slider_id = null;

    private class LocalToggleState
    {
      public DORNEMEXKeyCode hotkey;
      public bool state;
    }

    private class SliderState
    {
      public string name;
      public DORNEMEXKeyCode activation_key;
      public float value, min, max, step;

      /// <summary>
      /// The fast step is ten times step, and the result is clamped to min..max. Example: step 0.1
      /// from 0.95 with max 1 gives 1 rather than 1.05.
      /// </summary>
      public void Increase(bool fast = false) { change_value(get_step(fast)); }
      public void Decrease(bool fast = false) { change_value(-get_step(fast)); }

      private float get_step(bool fast) { return step * (fast ? 10f : 1f); }

      private void change_value(float delta)
      {
        value = Mathf.Clamp(value + delta, min, max);
      }
    }
    /////////////////////////////////

    static private void register_impl(IDiagnosticDisplay d)
    {
      // Returns without adding unless isInstantiated is true; a display already in the list is not
      // added twice.
      if (! isInstantiated) return;

      if (m_diags.Find(x => x.diag_object == d) == null)
      {
        m_diags.Add(new DiagnosticDisplay {
          diag_object = d,
          should_display = false
        });
      }
    }

    static private void unregister_impl(IDiagnosticDisplay d)
    {
      if (! isInstantiated) return;
      if (m_diags == null) return;

      DiagnosticDisplay diag = m_diags.Find(x => x.diag_object == d);
      if (diag != null) m_diags.Remove(diag);
    }

    static private void show_diagnostics()
    {
      // While no display is registered, nothing is drawn, not even the toggle row.
      if (m_diags == null || m_diags.Count == 0) return;

      // The cursor is reset on every call because Unity runs OnGUI more than once per frame for
      // layout and repaint events, and each pass must lay out from the same origin.
      m_x = _X;
      m_y = _Y;
      m_column_cnt = 0;

      do_diagnostic_display_toggles();

      DiagnosticDisplay target = m_diags.Find(d => d.should_display);
      if (target != null)
      {
        draw_background();

        target.diag_object.ShowDiagnostics(m_output_context);
      }
    }

    static private void print_impl(string s)
    {
      // Text printed before any NewColumn opens a default column titled with the file name.
      if (m_column_cnt == 0) column_impl("DORNEMEXAudioDiagnostics.cs");

      if (s == null) s = "";

      // Each line becomes its own label and moves the cursor down by that label's height.
      string[] lines = s.Split('\n');
      foreach (string l in lines)
      {
        Vector2 sizeof_s = label(l, m_x, m_y);
        update_spacing(sizeof_s.x, sizeof_s.y);
      }
    }

    static private void column_impl(string s)
    {
      if (s == null) s = "";

      // Only the first line of a column title is drawn. Each column after the first shifts right
      // by the previous column's widest item plus PAD and restarts at _Y, with its title drawn in
      // the header strip above.
      s = s.Split('\n')[0];
      m_x += (m_column_cnt == 0 ? 0f : m_dx);
      m_y = _Y;
      m_dx = 0f;

      update_column_spacing(label(s, m_x, m_y - m_bar_height).x);
      m_column_cnt++;
    }

    static private void bold_impl(string s, Texture2D bkg = null)
    {
      if (s == null) s = "";
      if (bkg == null) bkg = m_diags_background;

      // The background covers only the width of the first line.
      Vector2 sizeof_line = content_size(s.Split('\n')[0], ContentType.LABEL);
      GUI.DrawTexture(new Rect(m_x, m_y, sizeof_line.x, sizeof_line.y), bkg);
      print_impl(s);
    }

    static private void hilite_impl(string s)
    {
      if (m_hilite_background == null)
      {
        // Translucent yellow, created once and reused afterwards.
        m_hilite_background = make_tiny_texture(new Color(1f, 0.92f, 0.016f, 0.6f));
      }

      bold_impl(s, m_hilite_background);
    }

    static private void value_graph_impl(string label, float t)
    {
      t = Mathf.Clamp01(t);
      draw_value_bar(label, t, 40f, false);
    }

    static private void thru_zero_graph_impl(string label, float t)
    {
      t = Mathf.Clamp(t, -1f, 1f);
      draw_value_bar(label, t, 40f, true);
    }

    static private void draw_cart_graph_impl(ScrollingGraph g)
    {
      Vector2 diff = g.Draw(m_x, m_y);
      update_spacing(diff.x, diff.y);
    }

    /// <summary>
    /// State is keyed by hotkey, so default_state matters only on the first call; later calls keep
    /// the clicked or hotkey-flipped value. Two toggles given the same hotkey share one state.
    /// </summary>
    static private bool ctx_toggle_impl(string label, bool default_state, DORNEMEXKeyCode hotkey)
    {
      LocalToggleState target = m_local_toggle_states.Find(x => x.hotkey == hotkey);

      // If no existing LocalToggleState for this hotkey exists, create one.

      if (target == null)
      {
        target = new LocalToggleState {
          hotkey = hotkey,
          state = default_state
        };

        m_local_toggle_states.Add(target);
      }

      Vector2 size = content_size(label, ContentType.TOGGLE);
      Rect r = new Rect(m_x, m_y, size.x, size.y);

      target.state = GUI.Toggle(r,
                                target.state,
                                label);

      update_spacing(size.x, size.y);

      return target.state;
    }

    static private float hslider_impl(string s,
                                      float default_value,
                                      float min,
                                      float max,
                                      float step,
                                      string format,
                                      DORNEMEXKeyCode key)
    {
      // Append the trigger key to the slider label so the user doesn't have to remember it.
      s = $"({key}) {s}";

      // Sliders are found by the prefixed label, so the step and the keyboard clamp range stay as
      // given on the first call, while the mouse slider uses the min and max passed on each call.
      SliderState target = m_slider_states.Find(x => x.name == s);

      // If no existing LocalSliderState for this slider exists, create one.

      if (target == null)
      {
        target = new SliderState {
          name = s,
          activation_key = key,
          value = default_value,
          min = min,
          max = max,
          step = step
        };

        m_slider_states.Add(target);
      }

      // The label shows the stored value formatted with format; the slider sits to its right with
      // a fixed width of 100.
      Vector2 label_size = label(s + ": " + target.value.ToString(format), m_x, m_y);
      Rect slider_rect = new Rect(m_x + label_size.x, m_y, 100f, label_size.y);

      target.value = GUI.HorizontalSlider(slider_rect, target.value, min, max);

      update_spacing(label_size.x + 100f, label_size.y);

      return target.value;
    }

    static private Vector2 label(string s, float pos_x, float pos_y)
    {
      // NOTE: in theory we'd want to pad each side of the label, but because the toggle
      // coming next already supplies left padding, and because all other diags do just tail
      // padding as well, we just opt to keep all diags with tail padding only (in the pragmatic
      // world of getting things done).
      s += " "; // Pad label

      Vector2 size = content_size(s, ContentType.LABEL);
      GUI.Label(new Rect(pos_x, pos_y, size.x, size.y), s);

      return size;
    }

    private enum ContentType { LABEL, TOGGLE }

    /// <summary>
    /// Measures s with the skin's toggle or label style, so one size serves both for the draw rect
    /// and for advancing the cursor.
    /// </summary>
    static private Vector2 content_size(string s, ContentType ct)
    {
      GUIContent gui_content = new GUIContent(s);

      GUIStyle style;

      switch (ct)
      {
      case ContentType.TOGGLE: style = GUI.skin.toggle; break;
      case ContentType.LABEL: style = GUI.skin.label; break;
      default: style = null; break;
      }

      return style.CalcSize(gui_content);
    }

    static private bool handle_diagnostic_activation_hotkeys()
    {
      IMGIKeyboard kb = InputSys.Global().GetKeyboard();
      if (kb == null) return true;

      if (m_diags == null || m_diags.Count == 0) return true;

      // Only the first display whose hotkey was hit is chosen. It flips and every other display
      // turns off, so pressing the same key again hides it.
      DiagnosticDisplay target = m_diags.Find(x => kb.GetKeyHit(x.diag_object.GetHotKey()));

      if (target != null)
      {
        m_diags.ForEach(x => x.should_display = (x == target ? ! x.should_display : false));
        return true;
      }

      return false;
    }

    static private void handle_local_toggle_hotkeys()
    {
      IMGIKeyboard kb = InputSys.Global().GetKeyboard();
      if (kb == null) return;

      // Hotkeys make local toggles act as a radio group: the hit toggle flips and every other
      // toggle turns off, whereas a mouse click in ctx_toggle_impl changes only one.
      LocalToggleState target = m_local_toggle_states.Find(x => kb.GetKeyHit(x.hotkey));

      if (target != null)
      {
        m_local_toggle_states.ForEach(x => x.state = (x == target ? ! x.state : false));
      }
    }

    static private void handle_slider_hotkeys()
    {
      IMGIKeyboard kb = InputSys.Global().GetKeyboard();
      if (kb == null) return;

      // Activation is checked inside the loop, so a slider selected here is stepped on the same
      // frame if comma or period is down.
      foreach (SliderState slider in m_slider_states)
      {
        // First take care of the activation key, if any.
        if (kb.GetKeyHit(slider.activation_key)) m_current_slider_id = slider.name;

        // If this is not the current slider, move on.
        if (slider.name != m_current_slider_id) continue;

        // "Fast mode" means you hold down a SHIFT key to increment/decrement 10x the amount.
        bool fast_mode = (kb.GetKeyDown(DORNEMEXKeyCode.LEFT_SHIFT) ||
                          kb.GetKeyDown(DORNEMEXKeyCode.RIGHT_SHIFT));

        // Using key-down style so you can hold down the key to continuously increment/decrement.
        if (kb.GetKeyDown(DORNEMEXKeyCode.COMMA)) slider.Decrease(fast_mode);
        if (kb.GetKeyDown(DORNEMEXKeyCode.PERIOD)) slider.Increase(fast_mode);
      }
    }

    /// <summary>
    /// Draws one toggle per display in a row at y 127, starting at _X, each labelled with its title
    /// and hotkey. If several change in one pass, the last one changed wins.
    /// </summary>
    static private void do_diagnostic_display_toggles()
    {
      int redoing_idx = -1;

      float x = _X;
      float y = 127f;

      for (int i = 0; i < m_diags.Count; i++)
      {
        DiagnosticDisplay d = m_diags[i];

        string label = d.diag_object.GetTitle();
        string hotkey = " (" + d.diag_object.GetHotKey() + ")";

        Vector2 size = content_size(label + hotkey, ContentType.TOGGLE);
        Rect r = new Rect(x, y, size.x, size.y);
        bool old_state = d.should_display;
        bool new_state = GUI.Toggle(r, d.should_display, label + hotkey);

        if (old_state != new_state) redoing_idx = i;

        x += (size.x + PAD);
      }

      // A mouse change applies the same exclusive flip as the hotkey path and also drops all
      // toggle and slider states, so the newly shown display starts from its defaults.
      if (redoing_idx >= 0)
      {
        m_dx = 0f;
        for (int i = 0; i < m_diags.Count; i++)
        {
          m_diags[i].should_display = (i == redoing_idx ? ! m_diags[i].should_display : false);
        }

        m_local_toggle_states.Clear();
        m_slider_states.Clear();
        m_current_slider_id = null;
      }
    }

    private const float GRAPH_BACKGROUND_LEVEL = 0.2f;
    private const float GRAPH_FOREGROUND_LEVEL = 1.0f;
    /// <summary>
    /// Draws the label, then a w-wide translucent red track with an opaque fill. In thru-zero mode
    /// the fill starts at the track centre. Example: with w 40, t -0.5 fills from 10 to 20 and t
    /// 0.5 fills from 20 to 30, measured from the track start.
    /// </summary>
    static private void draw_value_bar(string s, float t, float w, bool thru_zero)
    {
      if (m_value_bar_background == null)
      {
        m_value_bar_background = make_tiny_texture(new Color(1f, 0f, 0f, GRAPH_BACKGROUND_LEVEL));
      }

      if (m_value_bar_forground == null)
      {
        m_value_bar_forground = make_tiny_texture(new Color(1f, 0f, 0f, GRAPH_FOREGROUND_LEVEL));
      }

      if (s == null) s = "";
      // label appends one more space, so the label text is followed by two spaces.
      Vector2 sizeof_label = label(s + " ", m_x, m_y);

      if (m_should_ovrd_graph_label_width) sizeof_label.x = m_ovrd_graph_label_width;

      float h = sizeof_label.y;

      float pos_x = m_x + sizeof_label.x;

      GUI.DrawTexture(new Rect(pos_x, m_y + 1f, w, h - 1f), m_value_bar_background);
      if (! thru_zero)
      {
        GUI.DrawTexture(new Rect(pos_x, m_y + 1f, t * w, h - 1f), m_value_bar_forground);
      }
      else
      {
        float hw = Mathf.Abs(t * (w/2f));
        pos_x = (t < 0f ? pos_x + (1f + t) * (w/2f) : pos_x + (w/2f));

        GUI.DrawTexture(new Rect(pos_x, m_y + 1f, hw, h - 1f), m_value_bar_forground);
      }

      update_spacing(w + sizeof_label.x, h);
    }

    static private void draw_background()
    {
      if (m_diags_background == null) m_diags_background = make_tiny_texture(new Color(0f, 0f, 0f, 0.3f));

      // The strip is one label line high, measured from a sample string.
      m_bar_height = content_size("TEXT", ContentType.LABEL).y;

      // The panel starts at the top of the strip, and the second draw covers the strip again, so
      // the 0.3 alpha is layered twice and the strip is darker than the panel below.
      GUI.DrawTexture(new Rect(0f, _Y - m_bar_height, Screen.width, Screen.height - _Y + m_bar_height), m_diags_background);
      GUI.DrawTexture(new Rect(0f, _Y - m_bar_height, Screen.width, m_bar_height), m_diags_background);
    }

    static private void update_spacing(float w, float h)
    {
      update_row_spacing(h);
      update_column_spacing(w);
    }

    static private void update_row_spacing(float y)
    {
      m_y += y;
    }

    static private void update_column_spacing(float x)
    {
      // Columns only widen: m_dx keeps the widest item seen in the column plus PAD.
      m_dx = Mathf.Max(m_dx, x + PAD);
    }

    /// <summary>
    /// Sets every pixel to c and uploads once with Apply; the 1-by-1 form is used for the flat
    /// backgrounds.
    /// </summary>
    static private Texture2D make_texture(int w, int h, Color c)
    {
      Texture2D tex = new Texture2D(w, h);

      int n = w * h;
      Color[] pixels = new Color[n];
      for (int i = 0; i < n; i++) pixels[i] = c;

      tex.SetPixels(pixels);

      tex.Apply();
      return tex;
    }

    static private Texture2D make_tiny_texture(Color c) { return make_texture(1, 1, c); }
  }
}
