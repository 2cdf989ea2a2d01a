/*
 * Groups a blend time with transition and modifier arrays, all settable.
 */
namespace Crashers {
	public interface IAnimationSettings {
		float BlendTime { get; set; }
		AnimationTransitionBase[] Transitions { get; set; }
		AnimationModifier[] Modifiers { get; set; }
	}
}
