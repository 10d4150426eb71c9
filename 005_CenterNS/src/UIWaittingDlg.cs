/*
 * Wraps a waiting panel with one status text found as TX_Status; Show sets the text and activates
 * the panel, Hide clears the text and deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 通用等待框
/// </summary>
public class UIWaittingDlg
{
    Text TxStatus;
    public GameObject Obj = null;

    public UIWaittingDlg(Transform obj)
    {
        Obj             = obj.gameObject;
        TxStatus        = obj.Find("TX_Status").GetComponent<Text>();
        TxStatus.text   = "";
    }

    public void Show(string info)
    {
        TxStatus.text = info;
        if ( !Obj.activeSelf )
            Obj.SetActive(true);
    }

    public void Hide()
    {
        TxStatus.text = "";
        if ( Obj.activeSelf )
            Obj.SetActive(false);
    }
}
