// Stand-in for the RandomchaosLtd UI soft-mask plugin (SAUIM): the mask component only, nothing is masked.
using UnityEngine;

namespace RandomchaosLtd.SAUIM
{
    public class SoftMaskScript : MonoBehaviour
    {
    }
}
