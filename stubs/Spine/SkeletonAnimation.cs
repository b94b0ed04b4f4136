// Stand-in for the Spine runtime's animated skeleton: it keeps the name of the animation it plays.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public string AnimationName;
    }
}
