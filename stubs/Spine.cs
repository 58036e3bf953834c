// Stands in for Spine's runtime for Unity (Spine.Unity), which draws the gods' skeleton
// animations: here it only keeps the name of the animation that shows.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public string AnimationName;
    }
}
