/*
 * MonoBehaviour with only an empty, explicit parameterless constructor.
 */
using UnityEngine;

public class OptionManager : MonoBehaviour
{
    public OptionManager()
    {

    }
}
