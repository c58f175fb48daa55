/*
 * A WPF user control that indexes a world map's shapes by two-character element names, so callers
 * can recolor regions and show a value in each region's tooltip. The constructor loads the XAML
 * and then walks the canvas g5838 recursively. Each Canvas or Path whose Name has exactly two
 * characters is stored in a shared dictionary and given a MapToolTip. The public setters look up
 * that dictionary by the lowercased argument. A Canvas entry is colored through SetCanvasFill,
 * which reaches every nested Path. Resizing the control scales the zoom slider by the relative
 * size change.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CorpusExplorer.Sdk.Extern.TileGridMap
{
  /// <summary>
  /// Interaktionslogik für RealMap.xaml
  /// </summary>
  public partial class RealMap
  {
    /// <summary>
    /// The dic
    /// </summary>
    private readonly Dictionary<string, UIElement> _dic =
      new Dictionary<string, UIElement>();

    /// <summary>
    /// Initializes a new instance of the <see cref="RealMap"/> class.
    /// </summary>
    public RealMap()
    {
      this.InitializeComponent();
      // Must follow InitializeComponent, because the named XAML elements only exist after it runs.
      this.BuildDictionary(this.g5838);
    }
    /// <summary>
    /// Gets all country alpha2.
    /// </summary>
    public IEnumerable<string> AllCountryAlpha2 => this._dic.Keys;
    /// <summary>
    /// Gets or sets the no country.
    /// </summary>
    public Brush NoCountry
    {
      get => this.worldmap.Background;
      set => this.worldmap.Background = value;
    }
    /// <summary>
    /// Gets the country grid.
    /// </summary>
    /// <param name="alpha2">The alpha2.</param>
    /// <returns></returns>
    public UIElement GetCountryGrid(string alpha2)
    {
      // Unlike the setters, this throws KeyNotFoundException for an unregistered code instead of
      // returning silently.
      return this._dic[alpha2.ToLower()];
    }
    /// <summary>
    /// Sets the all country background.
    /// </summary>
    /// <param name="brush">The brush.</param>
    public void SetAllCountryBackground(Brush brush)
    {
      foreach (var pair in this._dic)
      {
        // Path entries are filled directly and get their outline reset; Canvas entries are
        // recolored through every nested Path.
        if (pair.Value is Path p)
        {
          p.Fill = brush;
          p.StrokeThickness = 0.3;
          p.Stroke = new SolidColorBrush(Colors.Black);
        }

        if (pair.Value is Canvas canvas)
        {
          this.SetCanvasFill(canvas, brush);
        }
      }
    }

    /// <summary>
    /// Sets the country background.
    /// </summary>
    /// <param name="alpha2">The alpha2.</param>
    /// <param name="brush">The brush.</param>
    public void SetCountryBackground(string alpha2, Brush brush)
    {
      // Keys keep their XAML spelling, so only entries whose names are lowercase can be found
      // here.
      alpha2 = alpha2.ToLower();
      if (!this._dic.ContainsKey(alpha2))
      {
        return;
      }
      var e = this._dic[alpha2];
      if (e is Path path)
      {
        path.Fill = brush;
      }

      if (e is Canvas canvas)
      {
        this.SetCanvasFill(canvas, brush);
      }
    }

    public void SetCountryBackground(IEnumerable<string> alpha2, Brush brush)
    {
      foreach (var s in alpha2)
      {
        this.SetCountryBackground(s.ToLower(), brush);
      }
    }
    /// <summary>
    /// Sets the country value.
    /// </summary>
    /// <param name="alpha2">The alpha2.</param>
    /// <param name="value">The value.</param>
    public void SetCountryValue(string alpha2, double value)
    {
      alpha2 = alpha2.ToLower();
      if (!this._dic.ContainsKey(alpha2))
      {
        return;
      }
      var e = this._dic[alpha2];
      // The cast holds for every registered entry, because BuildDictionary assigned a MapToolTip
      // to each one. value.ToString() uses the current culture, so 1.5 may show as "1,5".
      if (e is Path path)
      {
        ((MapToolTip)path.ToolTip).Value = value.ToString();
      }

      if (e is Canvas canvas)
      {
        ((MapToolTip)canvas.ToolTip).Value = value.ToString();
      }
    }

    #region Private Method(s)
    /// <summary>
    /// Builds up dictionary of all grids
    /// </summary>
    /// <param name="canvas">Current canvas</param>
    private void BuildDictionary(Canvas canvas)
    {
      foreach (var t in canvas.Children)
      {
        if (t is Canvas xt)
        {
          if (!string.IsNullOrEmpty(xt.Name) &&
              xt.Name.Length == 2)
          {
            // Dictionary.Add throws ArgumentException if two elements share a two-character name.
            this._dic.Add(xt.Name, xt);   
            xt.ToolTip =
              new MapToolTip
              {
                Label = xt.Name,
                Value = ""
              };
          }
          // Recursion happens whether or not this canvas was registered, so two-character children
          // nested inside it are registered too.
          this.BuildDictionary(xt);
        }
        else if (t is Path xp)
        {
          if (!string.IsNullOrEmpty(xp.Name) &&
              xp.Name.Length == 2)
          {
            xp.ToolTip =
              new MapToolTip
              {
                Label = xp.Name,
                Value = ""
              };
            // Only Path entries get an outline here; paths inside a registered Canvas get one only
            // when SetCanvasFill colors them.
            xp.StrokeThickness = 0.3;
            xp.Stroke = new SolidColorBrush(Colors.Black);
            this._dic.Add(xp.Name, xp);
          }
        }
      }
    }
    #endregion

    private void SetCanvasFill(Canvas canvas, Brush brush)
    {
      foreach (var o in canvas.Children)
      {
        if (o is Canvas child)
        {
          this.SetCanvasFill(child, brush);
        }

        if (o is Path path)
        {
          path.Fill = brush;
          path.StrokeThickness = 0.3;
          path.Stroke = new SolidColorBrush(Colors.Black);
        }
      }
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // Sets the starting zoom once the control has loaded.
      this.ZoomSlider.Value = 0.8;
    }

    private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      var scaleX = e.NewSize.Width - e.PreviousSize.Width;
      var scaleY = e.NewSize.Height - e.PreviousSize.Height;

      // The axis that grew less sets the ratio. Example: width 100→120 and height 100→110 give
      // scaleX 20 and scaleY 10, so scale is 10/100 = 0.1, and a slider value of 0.8 becomes 0.88.
      var scale = scaleY < scaleX
        ? scaleY / e.PreviousSize.Height
        : scaleX / e.PreviousSize.Width;

      // On the first layout the previous size is zero, so the division yields infinity or NaN and
      // the zoom is left unchanged.
      if (double.IsInfinity(scale) || double.IsNaN(scale))
      {
        return;
      }

      this.ZoomSlider.Value += ZoomSlider.Value * scale;
    }
  }
}
