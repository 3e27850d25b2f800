namespace PkgDefFileUpdater
{
  /// <summary>
  /// The IDEs that /idetype names; each <see cref="IdeInfo"/> class answers one of them.
  /// </summary>
  enum IdeType
  {
    SSMS2011,
    SSMS2014,
    SSMS2016,
    SSMS2017,
    VS2010,
    VS2012,
    VS2013,
    VS2015,
    VS2017
  }
}
