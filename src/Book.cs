/*
 * Builds and draws an in-game recipe browser with Unity's immediate-mode GUI. Refresh scans the
 * game's recipe database into entries for the recipes the given player knows. It also collects the
 * metals those recipes consume and keeps the current selection if its recipe is still present.
 * Draw runs on each GUI pass: it lays out the view tabs, search, category, stage and metal
 * filters, reruns Filter whenever a control has marked the list dirty, then draws the list and the
 * selected recipe. Clicking a material switches the list to a reverse lookup of the recipes that
 * consume it. All state is static and shared, so Refresh must fill it before Draw has anything to
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RecipeBook
{
    internal static class Book
    {
        /// <summary>
        /// Window size in unscaled units. Draw divides the screen size by its scale factor so this
        /// box stays centered at any resolution.
        /// </summary>
        private const float W = 1120f, H = 700f;

        /// <summary>
        /// One list row. Name is the localized display text, while Key is the untranslated item
        /// name used for matching. Order and Day come from unlock records, and Day is -1 when there
        /// is no record.
        /// </summary>
        internal class Entry
        {
            public Recipe R;
            public string Name, Key, Station, Tag;
            public Sprite Icon;
            public int Stage, Order, Day;
        }

        /// <summary>
        /// Every known recipe as built by Refresh. Shown is the filtered, sorted subset that the
        /// list draws.
        /// </summary>
        private static readonly List<Entry> All = new List<Entry>();
        /// <summary>
        /// True while the search field holds keyboard focus. Draw recomputes it once per pass,
        /// after drawing the field.
        /// </summary>
        internal static bool SearchFocused;
        private static readonly List<Entry> Shown = new List<Entry>();

        private static string _search = "";
        /// <summary>
        /// Search text seen on the previous pass, so a change in the field can mark the list dirty.
        /// </summary>
        private static string _lastSearch = "";
        private static bool _recent;
        /// <summary>
        /// 0 means any stage, otherwise only entries of that stage pass. A null _tag means all
        /// categories.
        /// </summary>
        private static int _stage;
        private static string _tag;
        private static bool _tagPop;
        /// <summary>
        /// Untranslated name of the material for reverse lookup, or null when the lookup is off.
        /// Its label and icon are cached when it is picked.
        /// </summary>
        private static string _material;
        private static string _materialLabel;
        private static Sprite _materialIcon;
        private static Entry _sel;
        private static Vector2 _listScroll, _detailScroll;
        /// <summary>
        /// Set by any filter change and cleared by Filter, so the list is rebuilt at most once per
        /// pass and only when needed. It starts true so the first Draw builds the list.
        /// </summary>
        private static bool _dirty = true;

        /// <summary>
        /// Metals and MetalNames are parallel lists: MetalNames[i] is the localized name of
        /// Metals[i].Key.
        /// </summary>
        private static readonly List<KeyValuePair<string, Sprite>> Metals = new List<KeyValuePair<string, Sprite>>();
        private static readonly List<string> MetalNames = new List<string>();

        /// <summary>
        /// Stages.Reset runs before the early return, so when the object database is not loaded,
        /// All stays empty and no entry is added.
        /// </summary>
        internal static void Refresh(Player p)
        {
            All.Clear();
            Stages.Reset();
            if (ObjectDB.instance == null) return;

            // Unlocks.Check runs before Unlocks.Load, which returns unlock info keyed by
            // untranslated item name.
            Unlocks.Check(p);
            var info = Unlocks.Load(p);

            foreach (Recipe r in ObjectDB.instance.m_recipes)
            {
                if (r == null || !r.m_enabled || r.m_item == null) continue;
                if (r.m_resources == null || r.m_resources.Length == 0) continue;

                string shared = r.m_item.m_itemData.m_shared.m_name;
                if (!p.IsRecipeKnown(shared)) continue; // only what this player knows

                // Skip recipes whose requirements name no item at all.
                bool real = false;
                foreach (Piece.Requirement q in r.m_resources)
                    if (q != null && q.m_resItem != null) { real = true; break; }
                if (!real) continue;

                // The name is localized once here, and search compares against it.
                var e = new Entry
                {
                    R = r,
                    Key = shared,
                    Name = L(shared),
                    Icon = Icon(r.m_item),
                    Stage = Stages.Of(r)
                };
                e.Station = StationText(r);
                e.Tag = Tags.Category(r.m_item);
                Unlocks.Info i;
                // A recipe with no unlock record gets Order 0, so it falls below any positive
                // order in the descending Recent sort, and it shows no day.
                if (info.TryGetValue(shared, out i))
                {
                    e.Order = i.Order;
                    e.Day = i.Day;
                }
                else
                {
                    e.Order = 0;
                    e.Day = -1;
                }
                All.Add(e);
            }

            // Every metal that any known recipe costs.
            Metals.Clear();
            // Each name is looked up as an item prefab, and missing prefabs are skipped. The array
            // order sets the order of the metal buttons.
            string[] metals = { "Copper", "Tin", "Bronze", "Iron", "Silver", "BlackMetal", "Eitr", "Flametal", "FlametalNew" };
            foreach (string m in metals)
            {
                GameObject go = ObjectDB.instance.GetItemPrefab(m);
                if (go == null) continue;
                ItemDrop it = go.GetComponent<ItemDrop>();
                if (it == null) continue;
                // UsedBy scans All, so this filter only works after the recipe loop above has
                // filled it. Only metals that a known recipe consumes get a button.
                if (!UsedBy(it.m_itemData.m_shared.m_name)) continue;
                bool seen = false;
                // Two prefab names can share one shared name, and this check keeps a single button
                // per shared name.
                foreach (var a in Metals) if (a.Key == it.m_itemData.m_shared.m_name) seen = true;
                if (!seen) Metals.Add(new KeyValuePair<string, Sprite>(it.m_itemData.m_shared.m_name, Icon(it)));
            }
            MetalNames.Clear();
            foreach (var a in Metals) MetalNames.Add(L(a.Key));

            // Keep the open recipe open, if it's still here.
            if (_sel != null)
            {
                Entry found = null;
                // Entries are rebuilt as new objects, so the match is by Recipe reference. If the
                // recipe is gone, the selection becomes null.
                foreach (Entry e in All) if (e.R == _sel.R) found = e;
                _sel = found;
            }
            _dirty = true;
        }

        /// <summary>
        /// Returns true if any known recipe lists the material, by untranslated name, as a
        /// requirement.
        /// </summary>
        private static bool UsedBy(string material)
        {
            foreach (Entry e in All)
                foreach (Piece.Requirement q in e.R.m_resources)
                    if (q != null && q.m_resItem != null && q.m_resItem.m_itemData.m_shared.m_name == material) return true;
            return false;
        }

        /// <summary>
        /// Each filter must pass in turn: stage, category, material, then search. Search is
        /// case-insensitive and matches the display name or any ingredient's localized name. For
        /// example, "bronze" keeps a recipe with another name if one requirement localizes to text
        /// containing it. A search that is empty or only whitespace keeps everything.
        /// </summary>
        private static void Filter()
        {
            Shown.Clear();
            string lower = (_search ?? "").Trim().ToLowerInvariant();
            foreach (Entry e in All)
            {
                if (_stage != 0 && e.Stage != _stage) continue;
                if (_tag != null && e.Tag != _tag) continue;
                if (_material != null && !Uses(e.R, _material)) continue;
                if (lower.Length > 0)
                {
                    if (e.Name.ToLowerInvariant().IndexOf(lower, StringComparison.Ordinal) < 0 && !UsesNamed(e.R, lower)) continue;
                }
                Shown.Add(e);
            }

            // The Recent view puts the highest Order first, breaks ties by higher stage, then by
            // name ignoring case. The All view sorts by stage ascending, then name. That stage
            // order lets Draw print a header each time the stage changes.
            if (_recent)
                Shown.Sort((a, b) => a.Order == b.Order ? (a.Stage == b.Stage ? string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase) : b.Stage.CompareTo(a.Stage)) : b.Order.CompareTo(a.Order));
            else
                Shown.Sort((a, b) => a.Stage == b.Stage ? string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase) : a.Stage.CompareTo(b.Stage));

            _dirty = false;
        }

        /// <summary>
        /// Uses compares untranslated names, while UsesNamed compares localized, lowercased names
        /// with the already lowercased search text.
        /// </summary>
        private static bool Uses(Recipe r, string material)
        {
            foreach (Piece.Requirement q in r.m_resources)
                if (q != null && q.m_resItem != null && q.m_resItem.m_itemData.m_shared.m_name == material) return true;
            return false;
        }

        private static bool UsesNamed(Recipe r, string lower)
        {
            foreach (Piece.Requirement q in r.m_resources)
                if (q != null && q.m_resItem != null && L(q.m_resItem.m_itemData.m_shared.m_name).ToLowerInvariant().IndexOf(lower, StringComparison.Ordinal) >= 0) return true;
            return false;
        }

        /// <summary>
        /// Turns on reverse lookup and resets the list scroll so the new results start at the top.
        /// </summary>
        private static void PickMaterial(ItemDrop item)
        {
            _material = item.m_itemData.m_shared.m_name;
            _materialLabel = L(_material);
            _materialIcon = Icon(item);
            _listScroll = Vector2.zero;
            _dirty = true;
        }

        /// <summary>
        /// The cached label and icon are left in place, since they are only drawn while _material
        /// is set.
        /// </summary>
        private static void ClearMaterial()
        {
            _material = null;
            _dirty = true;
        }

        /// <summary>
        /// These styles copy GUI.skin, which Unity only allows inside a GUI call, so Styles builds
        /// them on the first Draw rather than at load.
        /// </summary>
        private static GUIStyle _bg, _panel, _title, _text, _small, _row, _rowSel, _tab, _tabOn, _chip, _head, _link, _tip;

        private static void Styles()
        {
            // _bg is set first, so a non-null _bg means every style already exists.
            if (_bg != null) return;

            _bg = new GUIStyle(GUI.skin.box) { normal = { background = Tex(new Color(0.08f, 0.07f, 0.06f, 0.94f)) } };
            _panel = new GUIStyle(GUI.skin.box) { normal = { background = Tex(new Color(0f, 0f, 0f, 0.35f)) }, padding = new RectOffset(8, 8, 8, 8) };
            _title = new GUIStyle(GUI.skin.label) { fontSize = 22, fontStyle = FontStyle.Bold, normal = { textColor = new Color(1f, 0.82f, 0.45f) } };
            _head = new GUIStyle(GUI.skin.label) { fontSize = 16, fontStyle = FontStyle.Bold, normal = { textColor = new Color(1f, 0.82f, 0.45f) } };
            _text = new GUIStyle(GUI.skin.label) { fontSize = 15, wordWrap = true, normal = { textColor = new Color(0.92f, 0.9f, 0.85f) } };
            _small = new GUIStyle(GUI.skin.label) { fontSize = 12, normal = { textColor = new Color(0.7f, 0.68f, 0.62f) } };
            // The left padding of 44 leaves room for the 30-wide icon drawn at x+6 over the
            // button.
            _row = new GUIStyle(GUI.skin.button)
            {
                alignment = TextAnchor.MiddleLeft, fontSize = 15,
                padding = new RectOffset(44, 6, 2, 2),
                normal = { background = Tex(new Color(1f, 1f, 1f, 0.03f)), textColor = new Color(0.92f, 0.9f, 0.85f) },
                hover = { background = Tex(new Color(1f, 0.8f, 0.4f, 0.12f)), textColor = Color.white }
            };
            // Derived from _row, so only the normal state differs from a plain row.
            _rowSel = new GUIStyle(_row)
            {
                normal = { background = Tex(new Color(1f, 0.75f, 0.3f, 0.3f)), textColor = Color.white }
            };
            _tab = new GUIStyle(GUI.skin.button)
            {
                fontSize = 15,
                normal = { background = Tex(new Color(0f, 0f, 0f, 0.5f)), textColor = new Color(0.85f, 0.83f, 0.78f) },
                hover = { background = Tex(new Color(1f, 0.8f, 0.4f, 0.2f)), textColor = Color.white }
            };
            _tabOn = new GUIStyle(_tab) { normal = { background = Tex(new Color(0.95f, 0.72f, 0.3f, 0.85f)), textColor = Color.black }, fontStyle = FontStyle.Bold };
            _chip = new GUIStyle(_tab) { fontSize = 13, padding = new RectOffset(4, 4, 2, 2) };
            // The left padding of 36 clears the 24-wide material icon drawn at x+5.
            _link = new GUIStyle(_row) { fontSize = 15, padding = new RectOffset(36, 6, 2, 2) };
            _tip = new GUIStyle(_small) { normal = { background = Tex(new Color(0, 0, 0, 0.85f)), textColor = Color.white }, padding = new RectOffset(6, 6, 3, 3) };
        }

        /// <summary>
        /// Must be called from a GUI pass. It changes GUI.matrix and restores it at the end.
        /// </summary>
        internal static void Draw()
        {
            Styles();

            // Scale with the screen, and with your setting.
            float scale = Screen.height / 1080f * Plugin.Scale.Value;
            // Scale is screen height over 1080 times the user setting. A 1440-high screen with
            // setting 1 gives 1.333, so the 1120×700 window covers about 1493×933 pixels. sw and
            // sh are the screen size in scaled units, which centers the window.
            Matrix4x4 old = GUI.matrix;
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));
            float sw = Screen.width / scale, sh = Screen.height / scale;

            Rect win = new Rect((sw - W) / 2f, (sh - H) / 2f, W, H);

            GUI.Box(win, GUIContent.none, _bg);
            GUI.Box(win, GUIContent.none, _bg);

            GUILayout.BeginArea(new Rect(win.x + 14, win.y + 10, W - 28, H - 20));

            GUILayout.BeginHorizontal();
            GUILayout.Label("Recipe Book", _title);
            GUILayout.FlexibleSpace();
            // The count is of all known recipes, not of the filtered list.
            GUILayout.Label(All.Count + " recipes known   ·   " + Plugin.Key.Value + " or Esc to close", _small);
            if (GUILayout.Button("✕", _tab, GUILayout.Width(32)))
            {
                // This only clears Plugin.Open. Nothing else happens here.
                Plugin.Open = false;
            }
            GUILayout.EndHorizontal();

            GUILayout.Space(6);

            GUILayout.BeginHorizontal();

            // ---------------- left: the list ----------------
            GUILayout.BeginVertical(GUILayout.Width(470));

            GUILayout.BeginHorizontal();
            // Switching views changes the sort, so the list is marked dirty and scrolled back to
            // the top.
            if (GUILayout.Button("All", _recent ? _tab : _tabOn, GUILayout.Height(30))) { _recent = false; _dirty = true; _listScroll = Vector2.zero; }
            if (GUILayout.Button("Recent", _recent ? _tabOn : _tab, GUILayout.Height(30))) { _recent = true; _dirty = true; _listScroll = Vector2.zero; }
            GUILayout.EndHorizontal();

            GUILayout.Space(4);

            GUILayout.BeginHorizontal();
            GUILayout.Label("Search", _small, GUILayout.Width(46));
            // Naming the field lets the focus check below recognize it. Input is capped at 40
            // characters.
            GUI.SetNextControlName("rb_search");
            _search = GUILayout.TextField(_search ?? "", 40);
            GUILayout.EndHorizontal();
            SearchFocused = GUI.GetNameOfFocusedControl() == "rb_search";

            GUILayout.Space(4);

            // Filter by what an item is, not by which bench makes it.
            if (GUILayout.Button(_tag == null ? "Filter: All" : "Filter: " + _tag, _tag == null ? _chip : _tabOn, GUILayout.Height(26)))
            {
                // Toggles the category popup, which also closes after a pick.
                _tagPop = !_tagPop;
            }

            if (_tagPop)
            {
                // Only categories that at least one known entry uses get a button, in Tags.All
                // order after "All". Five fit per row: at i = 0, 5, 10 a row opens and the
                // previous one closes, and the final EndHorizontal closes the last row.
                var tags = new List<string> { "All" };
                foreach (string t in Tags.All) foreach (Entry e in All) if (e.Tag == t) { tags.Add(t); break; }
                for (int i = 0; i < tags.Count; i++)
                {
                    if (i % 5 == 0)
                    {
                        if (i > 0) GUILayout.EndHorizontal();
                        GUILayout.BeginHorizontal();
                    }
                    string n = tags[i];
                    bool on = n == "All" ? _tag == null : n == _tag;
                    if (GUILayout.Button(n, on ? _tabOn : _chip, GUILayout.Width(88)))
                    {
                        _tag = n == "All" ? null : n;
                        _tagPop = false;
                        _dirty = true;
                        _listScroll = Vector2.zero;
                    }
                }
                GUILayout.EndHorizontal();
            }

            // Checked after the text field has updated _search, so a typed change refilters in the
            // same pass.
            if (_search != _lastSearch) { _lastSearch = _search; _dirty = true; }

            GUILayout.Space(4);

            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Any stage", _stage == 0 ? _tabOn : _chip)) { _stage = 0; _dirty = true; }
            // Stage buttons run from 1 to Stages.Count, and a new row starts before stage 5 even
            // when earlier stages are hidden. Clicking the active stage again returns to 0.
            for (int s = 1; s <= Stages.Count; s++)
            {
                if (s == 5) { GUILayout.EndHorizontal(); GUILayout.BeginHorizontal(); }
                if (!Stages.Present(s, All)) continue;
                // Long name on hover; short name on the button.
                if (GUILayout.Button(new GUIContent(Stages.Short[s], Stages.Long[s]), _stage == s ? _tabOn : _chip))
                {
                    _stage = _stage == s ? 0 : s;
                    _dirty = true;
                }
            }
            GUILayout.EndHorizontal();

            // ---------------- metals ----------------
            {
                // Clicking the active metal clears the lookup. Otherwise the item prefab is found
                // by its untranslated name and its ItemDrop is picked.
                if (Metals.Count > 0)
                {
                    GUILayout.BeginHorizontal();
                    for (int i = 0; i < Metals.Count; i++)
                    {
                        bool on = _material == Metals[i].Key;
                        if (GUILayout.Button(MetalNames[i], on ? _tabOn : _chip))
                        {
                            if (on) ClearMaterial();
                            else
                            {
                                GameObject go = FindItem(Metals[i].Key);
                                if (go != null) PickMaterial(go.GetComponent<ItemDrop>());
                            }
                        }
                    }
                    GUILayout.EndHorizontal();
                }
            }

            // ---------------- reverse lookup ----------------
            if (_material != null)
            {
                GUILayout.BeginHorizontal();
                Rect ir = GUILayoutUtility.GetRect(22, 22, GUILayout.Width(22));
                DrawSprite(ir, _materialIcon);
                GUILayout.Label("Recipes that use " + _materialLabel, _head);
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("clear", _chip)) ClearMaterial();
                GUILayout.EndHorizontal();

                // ...and the recipe for the material itself.
                Entry maker = MakerOf(_material);
                // MakerOf returns the first known entry whose Key equals the material. The "Made
                // by" button therefore appears only when the player knows a recipe that produces
                // it.
                if (maker != null)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Made by:", _small, GUILayout.Width(56));
                    if (GUILayout.Button(maker.Name + "  (" + maker.Station + ")", _chip))
                    {
                        // This only changes the detail pane, and the list filter stays as it is.
                        _sel = maker;
                        _detailScroll = Vector2.zero;
                    }
                    GUILayout.EndHorizontal();
                }
            }

            // Runs after every control that can change a filter this pass, and before the list
            // reads Shown.
            if (_dirty) Filter();

            GUILayout.Space(4);
            _listScroll = GUILayout.BeginScrollView(_listScroll, false, true,
                GUIStyle.none, GUI.skin.verticalScrollbar, _panel);

            if (Shown.Count == 0)
                GUILayout.Label("Nothing here.", _small);

            int lastStage = -1;
            foreach (Entry e in Shown)
            {
                // Stage headers appear only in the All view, which relies on the stage-ascending
                // sort.
                if (!_recent && e.Stage != lastStage)
                {
                    lastStage = e.Stage;
                    GUILayout.Label(Stages.Long[e.Stage], _small);
                }

                // The Recent view shows the unlock day, left blank when Day is -1. The All view
                // shows the station text.
                string meta = _recent ? (e.Day >= 0 ? "day " + e.Day : "") : e.Station;
                GUIContent name = new GUIContent(e.Name);
                // The layout reserves the rect, then the button is drawn by hand so the icon and
                // meta label can be laid over it.
                Rect r = GUILayoutUtility.GetRect(name, _row, GUILayout.Height(36));
                if (GUI.Button(r, name, e == _sel ? _rowSel : _row))
                {
                    _sel = e;
                    _detailScroll = Vector2.zero;
                    // Clearing focus takes it away from the search field after a row is clicked.
                    GUI.FocusControl(null);
                }
                DrawSprite(new Rect(r.x + 6, r.y + 3, 30, 30), e.Icon);
                if (meta.Length > 0)
                    GUI.Label(new Rect(r.xMax - 170, r.y + 9, 164, 20), meta, new GUIStyle(_small) { alignment = TextAnchor.MiddleRight });
            }

            GUILayout.EndScrollView();
            GUILayout.EndVertical();

            GUILayout.Space(12);

            // ---------------- right: the recipe ----------------
            GUILayout.BeginVertical(_panel);
            _detailScroll = GUILayout.BeginScrollView(_detailScroll);

            if (_sel == null)
                GUILayout.Label("Pick a recipe on the left.\n\nClick a material in a recipe to see every recipe of yours that uses it.", _text);
            else
                Detail(_sel);

            GUILayout.EndScrollView();
            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
            GUILayout.EndArea();

            // The tooltip goes last, on top of everything else.
            if (!string.IsNullOrEmpty(GUI.tooltip))
            {
                // GUI.matrix is still scaled here, so the mouse position and the tooltip rect
                // share the same scaled space.
                Vector2 m = Event.current.mousePosition;
                GUI.Label(new Rect(m.x + 14, m.y + 14, 260, 24), GUI.tooltip, _tip);
            }

            // Restoring the saved matrix keeps other GUI drawing unscaled.
            GUI.matrix = old;
        }

        /// <summary>
        /// Draws the header and description, the base ingredients, then one block per upgrade
        /// quality.
        /// </summary>
        private static void Detail(Entry e)
        {
            Recipe r = e.R;
            ItemDrop.ItemData.SharedData d = r.m_item.m_itemData.m_shared;
            Player p = Player.m_localPlayer;

            GUILayout.BeginHorizontal();
            Rect ir = GUILayoutUtility.GetRect(64, 64, GUILayout.Width(64), GUILayout.Height(64));
            DrawSprite(ir, e.Icon);
            GUILayout.Space(8);
            GUILayout.BeginVertical();
            GUILayout.Label(e.Name + (r.m_amount > 1 ? "  ×" + r.m_amount : ""), _title);
            GUILayout.Label(e.Tag + "   ·   " + e.Station + "   ·   " + Stages.Long[e.Stage], _small);
            if (e.Day >= 0) GUILayout.Label("Unlocked on day " + e.Day, _small);
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();

            string desc = L(d.m_description);
            if (!string.IsNullOrEmpty(desc) && !desc.StartsWith("[")) GUILayout.Label(desc, _text);

            GUILayout.Space(8);
            GUILayout.Label(r.m_requireOnlyOneIngredient ? "Needs one of" : "Needs", _head);
            Materials(r, 1, p);

            // The upgrade section appears only when the item has more than one quality and some
            // requirement has a per-level amount.
            if (d.m_maxQuality > 1)
            {
                bool upgrade = false;
                foreach (Piece.Requirement req in r.m_resources)
                    if (req != null && req.m_resItem != null && req.m_amountPerLevel > 0) upgrade = true;

                if (upgrade)
                {
                    GUILayout.Space(10);
                    GUILayout.Label("Upgrades (up to quality " + d.m_maxQuality + ")", _head);
                    for (int q = 2; q <= d.m_maxQuality; q++)
                    {
                        // The station level for each quality comes from GetRequiredStationLevel.
                        // There is no station label without a crafting station.
                        string st = r.m_craftingStation != null ? L(r.m_craftingStation.m_name) + " level " + r.GetRequiredStationLevel(q) : "";
                        GUILayout.Label("Quality " + q + (st.Length > 0 ? "  ·  " + st : ""), _small);
                        Materials(r, q, p);
                    }
                }
            }
        }

        /// <summary>
        /// At quality 1 the amount is m_amount. At higher quality q it is m_amountPerLevel × (q −
        /// 1), so 4 per level at quality 3 gives 8. Zero amounts are skipped, so each upgrade block
        /// lists only what that step costs.
        /// </summary>
        private static void Materials(Recipe r, int quality, Player p)
        {
            foreach (Piece.Requirement q in r.m_resources)
            {
                if (q == null || q.m_resItem == null) continue;
                int amount = quality <= 1 ? q.m_amount : q.m_amountPerLevel * (quality - 1);
                if (amount <= 0) continue;

                string name = L(q.m_resItem.m_itemData.m_shared.m_name);
                // The count stays 0 when there is no local player.
                int have = p != null ? p.GetInventory().CountItems(q.m_resItem.m_itemData.m_shared.m_name, -1, true) : 0;

                GUIContent lab = new GUIContent(amount + " × " + name, "Show the recipes that use " + name);
                Rect r2 = GUILayoutUtility.GetRect(lab, _link, GUILayout.Height(30));
                // Clicking the material that is already active clears the lookup.
                bool on = _material == q.m_resItem.m_itemData.m_shared.m_name;
                if (GUI.Button(r2, lab, on ? _rowSel : _link))
                {
                    if (on) ClearMaterial();
                    else PickMaterial(q.m_resItem);
                }
                DrawSprite(new Rect(r2.x + 5, r2.y + 3, 24, 24), Icon(q.m_resItem));

                // The count turns green once it covers the amount needed.
                GUI.Label(new Rect(r2.xMax - 130, r2.y + 6, 124, 20), "you have " + have,
                    new GUIStyle(_small) { alignment = TextAnchor.MiddleRight, normal = { textColor = have >= amount ? new Color(0.6f, 0.85f, 0.5f) : new Color(0.7f, 0.68f, 0.62f) } });
            }
        }

        private static Entry MakerOf(string material)
        {
            foreach (Entry e in All) if (e.Key == material) return e;
            return null;
        }

        /// <summary>
        /// Scans all item prefabs for the untranslated shared name, skips null entries, and returns
        /// the first match or null.
        /// </summary>
        private static GameObject FindItem(string sharedName)
        {
            foreach (GameObject go in ObjectDB.instance.m_items)
            {
                ItemDrop it = go != null ? go.GetComponent<ItemDrop>() : null;
                if (it != null && it.m_itemData.m_shared.m_name == sharedName) return go;
            }
            return null;
        }

        /// <summary>
        /// A crafting station is preferred, with " lv N" added only when the minimum level is above
        /// 1. Next comes a repair station, and otherwise "By hand".
        /// </summary>
        private static string StationText(Recipe r)
        {
            if (r.m_craftingStation != null) return L(r.m_craftingStation.m_name) + (r.m_minStationLevel > 1 ? " lv " + r.m_minStationLevel : "");
            if (r.m_repairStation != null) return L(r.m_repairStation.m_name);
            return "By hand";
        }

        /// <summary>
        /// Returns an empty string for null or empty input, and the untranslated text while
        /// Localization has no instance.
        /// </summary>
        internal static string L(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            if (Localization.instance == null) return s;
            return Localization.instance.Localize(s);
        }

        /// <summary>
        /// Returns the item's first icon, or null when there is no item or no icons.
        /// </summary>
        private static Sprite Icon(ItemDrop d)
        {
            if (d == null) return null;
            Sprite[] icons = d.m_itemData.m_shared.m_icons;
            if (icons == null || icons.Length <= 0) return null;
            return icons[0];
        }

        private static void DrawSprite(Rect r, Sprite s)
        {
            if (s == null || s.texture == null) return;
            // Icons may share a texture atlas. Drawn uncropped the whole
            // atlas would be squashed into the button - so pull out just
            // this icon's own rectangle.
            Texture2D t = s.texture;
            Rect u = s.textureRect;
            // Texture coordinates run from 0 to 1, so each part is divided by the texture size. A
            // 64×64 icon at (128,0) in a 512×512 atlas gives (0.25, 0, 0.125, 0.125).
            GUI.DrawTextureWithTexCoords(r, t, new Rect(u.x / t.width, u.y / t.height, u.width / t.width, u.height / t.height));
        }

        /// <summary>
        /// Builds a 1×1 texture of one color, used as a flat style background. DontDestroyOnLoad
        /// keeps it alive across scene loads, since Styles builds the styles only once.
        /// </summary>
        private static Texture2D Tex(Color c)
        {
            Texture2D t = new Texture2D(1, 1);
            t.SetPixel(0, 0, c);
            t.Apply();
            UnityEngine.Object.DontDestroyOnLoad(t);
            return t;
        }
    }
}
