// Stand-in for Feel's feedback player: it plays nothing.
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class MMF_Player : MonoBehaviour
    {
        public void PlayFeedbacks() { }
    }
}
