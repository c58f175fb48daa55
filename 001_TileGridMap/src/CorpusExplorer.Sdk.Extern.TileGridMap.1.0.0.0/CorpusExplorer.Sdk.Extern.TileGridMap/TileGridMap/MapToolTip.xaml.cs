namespace CorpusExplorer.Sdk.Extern.TileGridMap
{
  /// <summary>
  /// Interaktionslogik für MapToolTip.xaml
  /// </summary>
  public partial class MapToolTip
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MapToolTip"/> class.
    /// </summary>
    public MapToolTip()
    {
      // InitializeComponent must run first: it creates LabelText and ValueText, which Label and
      // Value read and write.
      this.InitializeComponent();
    }
    /// <summary>
    /// Gets or sets the label (country alpha2).
    /// </summary>
    public string Label
    {
      // Label keeps no state of its own and passes straight through to the text element.
      get => this.LabelText.Text;
      set => this.LabelText.Text = value;
    }
    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    public string Value
    {
      get => this.ValueText.Text;
      set => this.ValueText.Text = value;
    }
  }
}
