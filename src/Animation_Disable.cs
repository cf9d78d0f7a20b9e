/*
 * Hides its own GameObject when f_DisableAnimation is called.
 */
using UnityEngine;

public class Animation_Disable : MonoBehaviour
{
    public void f_DisableAnimation()
    {
        this.gameObject.SetActive(false);
    }
}
