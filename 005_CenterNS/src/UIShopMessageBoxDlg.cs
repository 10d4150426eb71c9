/*
 * Shop variant of the message box that adds a second status line, found as TX_Status1, and a
 * yes/no show method that also fills it; click handling and the shared result come from the base
 * dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 商店专用通知框
/// </summary>
public class UIShopMessageBoxDlg : UIMessageBoxDlg
{
    public Text   TxStatus1;
    public UIShopMessageBoxDlg(Transform obj) :base(obj)
    {
        TxStatus1 = obj.Find("TX_Status1").GetComponent<Text>();
    }

    /// <summary>
    /// 显示一个
    /// </summary>
    public void ShowYesNo(string title, string status, string status1, string bt0, string bt1, System.Action<AsyncResult> onResponse, object param)
    {
        bt0GO.SetActive(true);
        bt1GO.SetActive(true);
        btDoneGO.SetActive(false);
        TxTitle.text    = title.ToString();
        TxStatus.text   = status.ToString();
        TxStatus1.text  = status1.ToString();
        TxBt0.text      = bt0;
        TxBt1.text      = bt1;
        _onResponse     = onResponse;
        _ar.Param       = param;
        if ( !Obj.activeSelf )
            Obj.SetActive(true);
    }
}
