/*
 * Builds the contour learning page: a header with terrain-kind tabs, a canvas hosting ContourView
 * beside a side panel of feature and rule texts, and a footer with a height readout, a colour
 * toggle and a feature label. The page holds the current terrain kind and field. Clicking a tab
 * swaps the field in place on the existing view, and the view's HoverChanged event drives the
 * footer text. Build must run before ToggleColor or OnHover have any effect, because both return
 * early while the controls they update are still null.
 */
using System.Globalization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

namespace QuabeTec.ContourMap;

/// <summary>模拟等高线学习器：左交互地形图，右规则与指标。</summary>
public sealed class ContourPage
{
    /// <summary>
    /// Shared palette. B wraps a colour in a new brush on every call, so no brush instance is
    /// shared between controls.
    /// </summary>
    private static readonly Color CAppBg = Color.Parse("#0B1524");
    private static readonly Color CPanel = Color.Parse("#101E31");
    private static readonly Color CLine = Color.Parse("#1E3350");
    private static readonly Color CInk = Color.Parse("#EAF2FF");
    private static readonly Color CInkDim = Color.Parse("#93A8C6");
    private static readonly Color CInkFaint = Color.Parse("#6A80A0");
    private static readonly Color CAccent = Color.Parse("#4D8CFF");
    private static readonly Color CWarn = Color.Parse("#FFB454");
    private static readonly Color CGood = Color.Parse("#5FD69B");

    /// <summary>
    /// One field per terrain kind, created the first time that kind is asked for and kept for the
    /// page's lifetime. Switching back to a kind reuses its field instead of regenerating it.
    /// </summary>
    private readonly Dictionary<TerrainKind, TerrainField> _cache = new();
    private readonly Dictionary<string, string> _texts;
    private Border? _colorBtn;
    private TextBlock? _colorBtnText;
    /// <summary>
    /// The field currently shown. It is read by OnHover for the relative height and is replaced on
    /// every tab click.
    /// </summary>
    private TerrainField _field;
    /// <summary>
    /// The kind of the tab last clicked. Comparing it with each tab's Tag decides which tab is
    /// drawn as active.
    /// </summary>
    private TerrainKind _kind;
    private ContourView? _view;
    private TextBlock? _readout;
    private TextBlock? _featureText;

    public ContourPage(Dictionary<string, string> texts)
    {
        _texts = texts;
        _field = GetField(TerrainKind.Mountain);
    }

    private TerrainField GetField(TerrainKind kind)
    {
        if (!_cache.TryGetValue(kind, out var f))
        {
            f = new TerrainField(kind, 192);
            _cache[kind] = f;
        }
        return f;
    }

    /// <summary>
    /// A missing key returns the key itself, so an untranslated entry shows its raw name, for
    /// example "feature.slope", instead of failing.
    /// </summary>
    private string T(string key)
    {
        return _texts.TryGetValue(key, out var s) ? s : key;
    }

    private static SolidColorBrush B(Color c)
    {
        return new SolidColorBrush(c);
    }

    public Control Build()
    {
        // Three rows: the header and footer size to their content, and the middle row takes all
        // remaining height.
        Grid root = new()
        {
            Background = B(CAppBg),
            RowDefinitions = new RowDefinitions("Auto,*,Auto")
        };

        // 顶部工具条
        root.Children.Add(BuildHeader());

        // 主体：左画布 + 右面板
        Grid main = new()
        {
            ColumnDefinitions = new ColumnDefinitions("*,288"),
            Margin = new Thickness(14, 8, 14, 6)
        };

        // The view receives the same T lookup as the page, so its labels follow the chosen
        // language. Subscribing to HoverChanged here, before the view is shown, means every hover
        // reaches OnHover.
        _view = new ContourView(_field, T);
        _view.HoverChanged += OnHover;
        Border canvasB = new()
        {
            Background = B(Color.Parse("#08111E")),
            BorderBrush = B(CLine),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(12),
            ClipToBounds = true,
            Child = _view
        };
        // The canvas fills the star column, and the side panel sits in the fixed 288-wide second
        // column.
        Grid.SetColumn(canvasB, 0);
        main.Children.Add(canvasB);

        Control side = BuildSidePanel();
        Grid.SetColumn(side, 1);
        main.Children.Add(side);

        Grid.SetRow(main, 1);
        root.Children.Add(main);

        // 底部状态条
        Control footer = BuildFooter();
        root.Children.Add(footer);
        // Setting the row after adding still works, because Grid reads the attached row value at
        // layout time.
        Grid.SetRow(footer, 2);

        return root;
    }

    // ---- 头部 ----
    private Control BuildHeader()
    {
        TextBlock title = new()
        {
            Text = T("app.title"),
            Foreground = B(CInk),
            FontSize = 16,
            FontWeight = FontWeight.SemiBold
        };
        TextBlock sub = new()
        {
            Text = T("app.subtitle"),
            Foreground = B(CInkFaint),
            FontSize = 10.5
        };
        StackPanel titleStack = new() { Spacing = 2 };
        titleStack.Children.Add(title);
        titleStack.Children.Add(sub);

        // 地貌切换
        (TerrainKind kind, string key)[] opts =
        [
            (TerrainKind.Mountain, "kind.mountain"),
            (TerrainKind.Basin, "kind.basin"),
            (TerrainKind.Hill, "kind.hill"),
            (TerrainKind.Plateau, "kind.plateau"),
            (TerrainKind.Plain, "kind.plain")
        ];
        StackPanel tabs = new() { Orientation = Orientation.Horizontal, Spacing = 6, Margin = new Thickness(0, 9, 0, 0) };
        // Tabs appear in the order of opts, so reordering that array reorders the buttons.
        foreach ((TerrainKind kind, string key) in opts)
        {
            Button btn = MakeKindTab(kind, T(key));
            tabs.Children.Add(btn);
        }

        StackPanel top = new();
        top.Children.Add(titleStack);
        top.Children.Add(tabs);

        Border bar = new()
        {
            Background = B(CPanel),
            BorderBrush = B(CLine),
            BorderThickness = new Thickness(0, 0, 0, 1),
            Padding = new Thickness(18, 11, 18, 12),
            Child = top
        };
        return bar;
    }

    /// <summary>
    /// The Tag stores the tab's kind so the click handler can find and recolour its sibling tabs.
    /// The local Set only paints the initial state; the handler repeats the same colour choice for
    /// every sibling.
    /// </summary>
    private Button MakeKindTab(TerrainKind kind, string label)
    {
        Button b = new()
        {
            Content = label,
            FontSize = 11.5,
            Padding = new Thickness(13, 5),
            CornerRadius = new CornerRadius(8),
            BorderThickness = new Thickness(1),
            Cursor = new Cursor(StandardCursorType.Hand),
            Tag = kind
        };
        void Set(bool active)
        {
            b.Background = B(active ? CAccent : Color.Parse("#16263C"));
            b.BorderBrush = B(active ? CAccent : Color.Parse("#263A56"));
            b.Foreground = B(active ? Colors.White : CInkDim);
        }
        Set(_kind == kind);
        b.Click += (_, _) =>
        {
            // Order matters: _kind must change before the recolour loop compares each tag against
            // it, and the field is fetched from the cache before the view is told to switch.
            _kind = kind;
            _field = GetField(kind);
            _view?.SetField(_field);
            // The recolour only happens while the tab's direct parent is a StackPanel. If the tab
            // were wrapped in another container, the highlight would stop updating.
            StackPanel? parent = b.Parent as StackPanel;
            if (parent != null)
                foreach (Control c in parent.Children)
                    if (c is Button bb && bb.Tag is TerrainKind tk)
                    {
                        bool active = tk == _kind;
                        bb.Background = B(active ? CAccent : Color.Parse("#16263C"));
                        bb.BorderBrush = B(active ? CAccent : Color.Parse("#263A56"));
                        bb.Foreground = B(active ? Colors.White : CInkDim);
                    }
        };
        return b;
    }

    // ---- 右面板 ----
    private Control BuildSidePanel()
    {
        StackPanel stack = new() { Spacing = 10, Margin = new Thickness(12, 0, 0, 0) };

        stack.Children.Add(Section(T("side.features")));
        (string name, string desc)[] feats =
        [
            ("feature.peak", "feature.peakDesc"),
            ("feature.ridge", "feature.ridgeDesc"),
            ("feature.valley", "feature.valleyDesc"),
            ("feature.saddle", "feature.saddleDesc"),
            ("feature.cliff", "feature.cliffDesc")
        ];
        // Each pair is a name key and a description key. Both go through T, so missing
        // translations show as raw keys.
        foreach ((string name, string desc) in feats)
        {
            stack.Children.Add(FeatureRow(T(name), T(desc)));
        }

        stack.Children.Add(Section(T("side.rules")));
        stack.Children.Add(Bullet(T("rule.interval")));
        stack.Children.Add(Bullet(T("rule.dense")));
        stack.Children.Add(Bullet(T("rule.index")));
        stack.Children.Add(Bullet(T("rule.height")));

        // The side panel has a fixed width, so long texts wrap; the ScrollViewer shows a scroll
        // bar only when the wrapped content is taller than the row.
        ScrollViewer scroll = new()
        {
            Content = new Border
            {
                Background = B(CPanel),
                BorderBrush = B(CLine),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(12),
                Padding = new Thickness(14, 12),
                Child = stack
            },
            VerticalScrollBarVisibility = Avalonia.Controls.Primitives.ScrollBarVisibility.Auto
        };
        return scroll;
    }

    private Control Section(string text)
    {
        return new TextBlock
        {
            Text = text,
            Foreground = B(CInkDim),
            FontSize = 11.5,
            FontWeight = FontWeight.SemiBold,
            Margin = new Thickness(0, 4, 0, 0)
        };
    }

    private Control Bullet(string text)
    {
        return new TextBlock
        {
            Text = "•  " + text,
            Foreground = B(CInkDim),
            FontSize = 11,
            TextWrapping = TextWrapping.Wrap,
            LineHeight = 17
        };
    }

    private Control FeatureRow(string name, string desc)
    {
        TextBlock n = new()
        {
            Text = name,
            Foreground = B(CWarn),
            FontSize = 12,
            FontWeight = FontWeight.SemiBold
        };
        TextBlock d = new()
        {
            Text = desc,
            Foreground = B(CInkFaint),
            FontSize = 10.5,
            TextWrapping = TextWrapping.Wrap,
            LineHeight = 16
        };
        StackPanel sp = new() { Spacing = 1 };
        sp.Children.Add(n);
        sp.Children.Add(d);
        return sp;
    }

    // ---- 底部状态条 ----
    private Control BuildFooter()
    {
        // Shows the hint text until the first hover replaces it with the formatted readout.
        _readout = new TextBlock
        {
            Text = T("footer.hint"),
            Foreground = B(CInkDim),
            FontSize = 11.5
        };
        // Stays empty until the first hover reports a feature.
        _featureText = new TextBlock
        {
            Text = "",
            Foreground = B(CGood),
            FontSize = 11.5,
            FontWeight = FontWeight.SemiBold,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        _colorBtnText = new TextBlock
        {
            Text = T("btn.colorOn"),
            FontSize = 11.5,
            Foreground = B(Colors.White)
        };
        // The Border acts as a button and reacts to PointerPressed, so any pointer button toggles
        // it, and it has no keyboard activation. It starts in the accent style with the "on"
        // label.
        _colorBtn = new Border
        {
            Background = B(CAccent),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(13, 6),
            Margin = new Thickness(0, 0, 12, 0),
            Cursor = new Cursor(StandardCursorType.Hand),
            Child = _colorBtnText
        };
        _colorBtn.PointerPressed += (_, _) => ToggleColor();

        // Nested grids: the inner one puts the readout beside the colour button, and the outer one
        // places that pair in its star column with the feature label right-aligned in the Auto
        // column.
        Grid left = new() { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        left.Children.Add(_readout);
        Grid.SetColumn(_colorBtn, 1);
        left.Children.Add(_colorBtn);

        Grid right = new() { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        right.Children.Add(left);
        Grid.SetColumn(_featureText, 1);
        right.Children.Add(_featureText);
        Border bar = new()
        {
            Background = B(CPanel),
            BorderBrush = B(CLine),
            BorderThickness = new Thickness(0, 1, 0, 0),
            Padding = new Thickness(18, 9),
            Child = right
        };
        return bar;
    }

    /// <summary>
    /// Flips the view's flag first, then derives the button's background and label from the new
    /// value: accent with "btn.colorOn" when on, grey with "btn.color" when off.
    /// </summary>
    private void ToggleColor()
    {
        if (_view == null) return;
        _view.Colored = !_view.Colored;
        if (_colorBtn != null)
            _colorBtn.Background = B(_view.Colored ? CAccent : Color.Parse("#2A3B55"));
        if (_colorBtnText != null)
            _colorBtnText.Text = _view.Colored ? T("btn.colorOn") : T("btn.color");
    }

    private void OnHover(double u, double v, float height, TerrainFeature feature)
    {
        if (_readout == null || _featureText == null) return;
        // Height above the lowest point of the current field. For example, a height of 1250.7 with
        // a minimum of 800 gives a relative height of 450.7. Both values are truncated by the int
        // casts, giving 1250 and 450, and fill slots {0} and {1} of the readout template, with
        // invariant-culture formatting.
        float rel = height - _field.MinHeight;
        _readout.Text = string.Format(CultureInfo.InvariantCulture,
            T("footer.readout"), (int)height, (int)rel);
        _featureText.Text = FeatureName(feature);
        // Slope and any other unlisted feature fall back to the dim ink colour.
        _featureText.Foreground = B(feature switch
        {
            TerrainFeature.Peak => Color.Parse("#FFD166"),
            TerrainFeature.Cliff => Color.Parse("#FF7B7B"),
            TerrainFeature.Saddle => Color.Parse("#C08CFF"),
            TerrainFeature.Ridge => Color.Parse("#5FD69B"),
            TerrainFeature.Valley => Color.Parse("#5BC8FF"),
            _ => CInkDim
        });
    }

    /// <summary>
    /// Slope has a name here but no colour of its own in OnHover. Any value not listed maps to an
    /// empty label, which clears the footer text.
    /// </summary>
    private string FeatureName(TerrainFeature f)
    {
        return f switch
        {
            TerrainFeature.Peak => T("feature.peak"),
            TerrainFeature.Ridge => T("feature.ridge"),
            TerrainFeature.Valley => T("feature.valley"),
            TerrainFeature.Saddle => T("feature.saddle"),
            TerrainFeature.Cliff => T("feature.cliff"),
            TerrainFeature.Slope => T("feature.slope"),
            _ => ""
        };
    }
}
