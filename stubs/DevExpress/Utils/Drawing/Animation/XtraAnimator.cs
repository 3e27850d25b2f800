// Stand-in for DevExpress.Utils.Drawing.Animation: the animator's list of running animations, each under its
// owner and id. The stand-in's editors draw no animation, so nothing adds one; owners still drop theirs here.
using System.Collections.Generic;

namespace DevExpress.Utils.Drawing.Animation
{
  public interface IAnimatedItem
  {
    void OnStop();
  }

  public class BaseAnimationInfo
  {
    public BaseAnimationInfo(object owner, object animationId)
    {
      Owner = owner;
      AnimationId = animationId;
    }

    public object Owner { get; private set; }

    public object AnimationId { get; private set; }
  }

  /// <summary>An animation of an editor drawn in a cell (its view info, such as an animated picture).</summary>
  public class EditorAnimationInfo : BaseAnimationInfo
  {
    public EditorAnimationInfo(object owner, object animationId, DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo viewInfo)
      : base(owner, animationId)
    {
      ViewInfo = viewInfo;
    }

    public DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo ViewInfo { get; private set; }
  }

  public class XtraAnimator
  {
    private static readonly XtraAnimator current = new XtraAnimator();
    private readonly List<BaseAnimationInfo> animations = new List<BaseAnimationInfo>();

    public static XtraAnimator Current
    {
      get { return current; }
    }

    public List<BaseAnimationInfo> Animations
    {
      get { return animations; }
    }

    /// <summary>Stops and drops the owner's animation of that id.</summary>
    public static void RemoveObject(object owner, object animationId)
    {
      current.animations.RemoveAll(a => a.Owner == owner && Equals(a.AnimationId, animationId));
    }
  }
}
