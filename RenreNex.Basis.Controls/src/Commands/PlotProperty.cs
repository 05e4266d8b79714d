namespace Commands
{
  ///<summary>
  /// The properties of a plot layer.
  ///</summary>
  public enum PlotProperty : int
  {
    /// <summary>
    /// Each value names one Plot setter. The binder switches throw for any value not listed here.
    /// </summary>
    Template = 0,
    PlotKind = 1,
    PlotTypeFormatter = 2,
    DataStep = 3,
    ShowMarks = 4,
    ShowGrid = 5,
  }
}
