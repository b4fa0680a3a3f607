/*
 * Empty base component that serves as the key for language-change callbacks.
 */
using UnityEngine;

namespace Tordalor.Localization
{
    public class LocalizationComponent : MonoBehaviour
    {

    }
}
