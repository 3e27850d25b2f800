namespace VelneNo.Syntax
{
  /// <summary>
  /// GroupCollection's IGroupCollection name that it does not declare itself: a3m() is GroupAt().
  /// </summary>
  internal partial class GroupCollection
  {
    Group IGroupCollection.a3m(int index)
    {
      return this.GroupAt(index);
    }
  }
}
