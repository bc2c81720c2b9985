/*
 * Toggles the child named "root" on and off, reached through the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiStageSelect : MonoBehaviour
{
    public static UiStageSelect ins;
    private Transform root;

    private void Awake()
    {
        root = transform.FindChild( "root" );
        ins = this;
    }
    public void Toggle( bool isOn )
    {
        root.gameObject.SetActive( isOn );
    }
}
